/*
 * Before the object renders for a camera, this shifts the object by Offset and lets its
 * SurfaceReflectionLevel re-render when dirty, then assign materials. A static flag stops renders
 * triggered inside the hook from re-entering it.
 */
using UnityEngine;

public class SurfaceReflection : MonoBehaviour
{
    public Vector3 Offset
    {
        get;
        set;
    }

    public SurfaceReflectionLevel SurfaceReflectionLevel
    {
        get;
        set;
    }
	
	/// <summary>
	/// Shared by every instance, so while one hook runs, all others return early.
	/// </summary>
	static bool s_InsideRendering;
	
	#region MonoBehaviour Functions
	public void OnWillRenderObject()
	{
        if (!enabled || !GetComponent<Renderer>() || !GetComponent<Renderer>().sharedMaterial || !GetComponent<Renderer>().enabled)
		{
            return;
        }
		
		var cam = Camera.current;
		if(!cam)
		{
			return;
		}
		
		if(s_InsideRendering)
		{
			return;
		}
		
		s_InsideRendering = true;

        // The offset is applied only for the duration of the hook and undone at the end.
        transform.position += Offset;

        if (SurfaceReflectionLevel != null)
        {
            if(SurfaceReflectionLevel.Dirty)
            {
                SurfaceReflectionLevel.OnRenderSurface(transform, GetComponent<Renderer>().materials);
                SurfaceReflectionLevel.Dirty = false;
            }

            SurfaceReflectionLevel.OnAsingMaterials(transform, GetComponent<Renderer>().materials);
        }

        s_InsideRendering = false;

        transform.position -= Offset;
	}
	#endregion//MonoBehaviour Functions
}
