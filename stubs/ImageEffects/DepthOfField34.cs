// Stand-in for Unity Standard Assets' DepthOfField34 image effect: not its code. Holds the focus
// settings the game sets; draws nothing.
public class DepthOfField34 : PostEffectsBase
{
	public float focalPoint;
	public float focalSize;
	public bool visualize;
}
