// Stand-in for Unity Standard Assets' PostEffectsBase (base of the camera image effects): not its
// code. The effects are components on the camera that draw nothing.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
}
