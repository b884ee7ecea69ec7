// Stand-in for Unity Standard Assets' DepthOfFieldScatter image effect: not its code. Holds the
// focus settings the game sets; draws nothing.
public class DepthOfFieldScatter : PostEffectsBase
{
	public float focalLength;
	public float focalSize;
	public float aperture;
	public float maxBlurSize;
	public bool visualizeFocus;
}
