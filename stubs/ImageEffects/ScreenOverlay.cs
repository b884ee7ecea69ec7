// Stand-in for Unity Standard Assets' ScreenOverlay image effect: not its code. Draws nothing.
public class ScreenOverlay : PostEffectsBase
{
}
