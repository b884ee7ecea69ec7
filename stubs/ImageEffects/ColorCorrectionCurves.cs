// Stand-in for Unity Standard Assets' ColorCorrectionCurves image effect: not its code. Draws nothing.
public class ColorCorrectionCurves : PostEffectsBase
{
}
