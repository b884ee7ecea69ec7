// Stand-in for UnityEngine.GameObject (Unity engine): a named node holding components, with active state,
// lookups by name/path/tag, and the stand-in's "placeholder" leniency (see PlayerLoop.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_dontDestroyOnLoad;
		/// <summary>True for objects that stand for unwritten scene or prefab content: lookups on them
		/// by name or component make a blank child or component instead of failing.</summary>
		internal bool m_placeholder;
		/// <summary>True for prefab assets (loaded by Resources, not in the scene): no messages, not found.</summary>
		internal bool m_isAsset;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			PlayerLoop.AddRoot(this);
			if (components != null)
				foreach (Type t in components) AddComponent(t);
		}

		/// <summary>Makes an object outside the scene (prefab assets, clones under construction).</summary>
		internal static GameObject CreateDetached(string name, bool isAsset)
		{
			PlayerLoop.s_suppressRoot = true;
			try
			{
				GameObject go = new GameObject(name);
				go.m_isAsset = isAsset;
				return go;
			}
			finally { PlayerLoop.s_suppressRoot = false; }
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
		public bool CompareTag(string tag) { return m_tag == tag; }

		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || m_isAsset || !m_activeSelf) return false;
				Transform parent = m_transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}
		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			PlayerLoop.RefreshActivation(this);
		}

		public Component AddComponent(Type componentType)
		{
			foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent req = (RequireComponent)attr;
				foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && !t.IsAbstract && GetComponentStrict(t) == null) AddComponent(t);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			if (m_placeholder) Serialization.FillDefaults(c);
			m_components.Add(c);
			PlayerLoop.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component GetComponentStrict(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}

		/// <summary>On a placeholder a missing component is made blank (see PlayerLoop.cs).</summary>
		public Component GetComponent(Type type)
		{
			Component c = GetComponentStrict(type);
			// Where Unity gives null for a missing component, a placeholder here makes a blank one
			// instead.
			if (c == null && m_placeholder) c = PlayerLoop.MakeBlankComponent(this, type);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			Type t = m_placeholder ? PlayerLoop.FindType(type) : null;
			return t != null ? GetComponent(t) : null;
		}
		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_components)
				if (c is T && !c.m_destroyed) result.Add((T)(object)c);
			return result.ToArray();
		}
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Transform t in m_transform.SelfAndDescendants())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponentStrict(type);
				if (c != null) return c;
			}
			return m_placeholder ? PlayerLoop.MakeBlankComponent(this, type) : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			foreach (Transform t in m_transform.SelfAndDescendants())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				result.AddRange(t.gameObject.GetComponents<T>());
			}
			return result.ToArray();
		}

		public Component GetComponentInParent(Type type)
		{
			// Inactive objects on the way up are searched too, unlike Unity, whose
			// GetComponentInParent(type) skips components on inactive objects.
			for (Transform t = m_transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponentStrict(type);
				if (c != null) return c;
			}
			// Unity returns null when no parent has the type, and it has no placeholder fallback
			// like this.
			return m_placeholder ? PlayerLoop.MakeBlankComponent(this, type) : null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.m_destroyed && PlayerLoop.SendMessageTo(mb, methodName, value))
					received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>Finds an active object by name, or by path ("A/B/C", a leading "/" for a root). If no
		/// object matches but the first part names a placeholder, the rest is made blank below it.</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rootOnly = name.StartsWith("/");
			string[] parts = name.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			List<GameObject> firsts = new List<GameObject>();
			foreach (GameObject go in PlayerLoop.AllSceneObjects(true))
				if (go.name == parts[0] && (!rootOnly || go.transform.parent == null)) firsts.Add(go);
			// Strict pass first: an existing match anywhere wins over a made-up one.
			foreach (GameObject first in firsts)
			{
				Transform t = first.transform.FindStrict(parts, 1);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			foreach (GameObject first in firsts)
			{
				Transform t = first.transform.Find(parts, 1);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in PlayerLoop.AllSceneObjects(true))
				if (go.m_tag == tag) result.Add(go);
			return result.ToArray();
		}

		/// <summary>A named object with a blank mesh, renderer and collider (nothing is drawn).</summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			// The mesh here is a new empty Mesh, while Unity gives each primitive its shared
			// built-in mesh with vertices and bounds.
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			go.AddComponent<MeshRenderer>();
			switch (type)
			{
				case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
				case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
				case PrimitiveType.Quad:
				case PrimitiveType.Plane: go.AddComponent<MeshCollider>(); break;
				default: go.AddComponent<BoxCollider>(); break;
			}
			return go;
		}
	}
}
