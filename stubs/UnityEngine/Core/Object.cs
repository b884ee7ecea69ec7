// Stand-in for UnityEngine.Object (Unity engine): base of every engine object, with Unity's "destroyed
// equals null" comparison, Instantiate (clones hierarchy and fields), Destroy (end of frame) and lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextInstanceId = 1;
		int m_instanceId;
		string m_name = "";
		internal bool m_destroyed;

		public Object() { m_instanceId = s_nextInstanceId++; }

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}
		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string value) { m_name = value ?? ""; }

		public HideFlags hideFlags { get; set; }

		/// <summary>A copy for Instantiate of an object that is not a GameObject or Component; assets
		/// with data of their own copy it.</summary>
		internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

		public int GetInstanceID() { return m_instanceId; }
		internal void NewInstanceId() { m_instanceId = s_nextInstanceId++; }

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object)) return false;
			return this == o;
		}
		public override int GetHashCode() { return m_instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		/// <summary>Destroys at the end of the current frame (or after t seconds of game time).</summary>
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			PlayerLoop.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			PlayerLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if ((object)go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		/// <summary>Active scene objects and their enabled and disabled components of that type, in an array
		/// of that type as Unity's, so callers may cast it.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in PlayerLoop.AllSceneObjects(false))
			{
				if (type.IsInstanceOfType(go)) result.Add(go);
				foreach (Component c in go.m_components)
					if (type.IsInstanceOfType(c)) result.Add(c);
			}
			Array typed = Array.CreateInstance(type, result.Count);
			for (int i = 0; i < result.Count; i++) typed.SetValue(result[i], i);
			return (Object[])typed;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}
	}
}
