// Stand-in for Unity Standard Assets' GlobalFog image effect: not its code. Draws nothing.
public class GlobalFog : PostEffectsBase
{
}
