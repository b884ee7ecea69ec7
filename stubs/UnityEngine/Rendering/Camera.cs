// Stand-in for UnityEngine.Camera (Unity engine): holds its settings and does the projection maths
// (screen/viewport/world points and rays); nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public DepthTextureMode depthTextureMode { get; set; }
		public bool hdr { get; set; }
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public Matrix4x4 worldToCameraMatrix { get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix; } }
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_projection.HasValue) return m_projection.Value;
				return orthographic
					? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
					: Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { m_projection = value; }
		}
		Matrix4x4? m_projection;
		public float aspect { get { return m_aspect ?? pixelWidth / (float)pixelHeight; } set { m_aspect = value; } }
		float? m_aspect;

		public Rect pixelRect
		{
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public int pixelWidth { get { return (int)(rect.width * (targetTexture != null ? targetTexture.width : Screen.width)); } }
		public int pixelHeight { get { return (int)(rect.height * (targetTexture != null ? targetTexture.height : Screen.height)); } }

		/// <summary>The first enabled camera tagged "MainCamera" in the scene.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		/// <summary>
		/// Only SetupCurrent changes this in the stub; in Unity it also points to the camera that
		/// is rendering at that moment.
		/// </summary>
		public static Camera current { get { return s_current; } }
		static Camera s_current;
		static List<Camera> s_cameras = new List<Camera>();
		public Camera() { s_cameras.Add(this); }
		/// <summary>The enabled cameras on active objects, in the order they were made.</summary>
		public static Camera[] allCameras
		{
			get
			{
				s_cameras.RemoveAll(c => c.m_destroyed);
				List<Camera> result = new List<Camera>();
				foreach (Camera c in s_cameras)
					if ((object)c.gameObject != null && c.isActiveAndEnabled) result.Add(c);
				return result.ToArray();
			}
		}
		public static void SetupCurrent(Camera cur) { s_current = cur; }

		/// <summary>
		/// Does nothing in this stub; Unity renders the camera's view into its target texture or
		/// the screen.
		/// </summary>
		public void Render() { }
		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
			orthographic = other.orthographic; orthographicSize = other.orthographicSize; depth = other.depth;
			cullingMask = other.cullingMask; backgroundColor = other.backgroundColor; clearFlags = other.clearFlags;
			rect = other.rect; targetTexture = other.targetTexture; hdr = other.hdr;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		// Points: screen (pixels, z = distance), viewport (0..1, z = distance), world.

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			Vector4 clip = projectionMatrix * new Vector4(local.x, local.y, -local.z, 1f);
			float w = orthographic ? 1f : clip.w;
			if (w == 0f) w = 1E-6f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float z = position.z;
			float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
			Vector3 local;
			if (orthographic) local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, z);
			else
			{
				float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				local = new Vector3(nx * tan * aspect * z, ny * tan * z, z);
			}
			return transform.TransformPoint(local);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}
		public Ray ViewportPointToRay(Vector3 position)
		{
			if (orthographic)
			{
				Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
				return new Ray(origin, transform.forward);
			}
			Vector3 point = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
			return new Ray(transform.position, point - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2
	}

	[System.Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1
	}
}
