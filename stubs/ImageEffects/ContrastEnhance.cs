// Stand-in for Unity Standard Assets' ContrastEnhance image effect: not its code. Draws nothing.
public class ContrastEnhance : PostEffectsBase
{
}
