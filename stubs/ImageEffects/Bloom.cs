// Stand-in for Unity Standard Assets' Bloom image effect: not its code. Draws nothing.
public class Bloom : PostEffectsBase
{
}
