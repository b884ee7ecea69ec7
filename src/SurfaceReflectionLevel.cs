using KingdomsClient;
using UnityEngine;

/// <summary>
/// One planar reflection, shared by the water and wetland surfaces of a band of five height
/// levels: the scene seen from below the surface plane is rendered into a texture that the
/// surfaces' materials read as _ReflectionTex.
/// </summary>
public class SurfaceReflectionLevel
{
	/// <summary>
	/// Layers drawn into the reflection.
	/// </summary>
	public LayerMask m_ReflectLayers;

	readonly RealmRendering m_realmRendering;
	readonly int m_textureSize;
	RenderTexture m_texture;
	Camera m_camera;

	public SurfaceReflectionLevel(RealmRendering realmRendering, int index, int textureSize)
	{
		m_realmRendering = realmRendering;
		m_textureSize = textureSize;
		Index = index;
	}

	public int Index { get; private set; }

	/// <summary>
	/// Set when the reflection must be rendered again before it is next shown.
	/// </summary>
	public bool Dirty { get; set; }

	/// <summary>
	/// Renders the reflection in the plane at the surface's height, as seen by the camera that is
	/// drawing, and binds it to the materials.
	/// </summary>
	public void OnRenderSurface(Transform surface, Material[] materials)
	{
		Camera current = Camera.current;
		if (m_camera == null)
		{
			m_texture = new RenderTexture(m_textureSize, m_textureSize, 16) { name = "RT Reflection " + Index };
			m_camera = new GameObject("Reflection Camera " + Index).AddComponent<Camera>();
			m_camera.enabled = false;
		}

		m_camera.CopyFrom(current);
		m_camera.cullingMask = m_ReflectLayers.value;
		m_camera.targetTexture = m_texture;

		// The camera is mirrored in the horizontal plane through the surface.
		float planeHeight = surface.position.y;
		Vector3 position = current.transform.position;
		m_camera.transform.position = new Vector3(position.x, 2f * planeHeight - position.y, position.z);
		Vector3 euler = current.transform.eulerAngles;
		m_camera.transform.eulerAngles = new Vector3(-euler.x, euler.y, euler.z);
		m_camera.Render();

		OnAsingMaterials(surface, materials);
	}

	/// <summary>
	/// Binds the last rendered reflection to the materials; nothing is bound before the first
	/// render.
	/// </summary>
	public void OnAsingMaterials(Transform surface, Material[] materials)
	{
		if (m_texture == null)
		{
			return;
		}
		foreach (Material material in materials)
		{
			material.SetTexture("_ReflectionTex", m_texture);
		}
	}

	public void OnDisable()
	{
		if (m_camera != null)
		{
			Object.Destroy(m_camera.gameObject);
			m_camera = null;
		}
		if (m_texture != null)
		{
			m_texture.Release();
			Object.Destroy(m_texture);
			m_texture = null;
		}
	}
}
