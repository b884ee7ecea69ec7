// Stand-in for Unity Standard Assets' ColorCorrectionLut2 image effect: not its code. Draws nothing.
public class ColorCorrectionLut2 : PostEffectsBase
{
}
