// Stand-in for UnityEngine.Physics and LayerMask (Unity engine): there is no physics world, so casts hit
// nothing; layers are numbered by name (Unity's built-in ones, then project layers from 8 on first use).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int IgnoreRaycastLayer = 4;
		public const int AllLayers = -1;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray) { return false; }
		public static bool Raycast(Ray ray, float maxDistance) { return false; }
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return new RaycastHit[0]; }
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
		public static void IgnoreLayerCollision(int layer1, int layer2) { }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { }
	}

	public struct LayerMask
	{
		static readonly List<string> s_layers = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
		};

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

		/// <summary>Built-in layers keep Unity's numbers; other names get the next free layer from 8.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int index = s_layers.IndexOf(layerName);
			if (index >= 0) return index;
			if (s_layers.Count >= 32) return -1;
			s_layers.Add(layerName);
			return s_layers.Count - 1;
		}
		public static string LayerToName(int layer) { return layer >= 0 && layer < s_layers.Count ? s_layers[layer] : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
