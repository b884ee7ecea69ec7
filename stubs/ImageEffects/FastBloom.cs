// Stand-in for Unity Standard Assets' FastBloom image effect: not its code. Draws nothing.
public class FastBloom : PostEffectsBase
{
}
