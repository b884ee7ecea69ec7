// Part of the Unity engine stand-in: Object.Instantiate. A GameObject is cloned with its hierarchy and
// components; each component is made anew (its initialisers run) and gets the serialized fields of the
// original (public or [SerializeField], not [NonSerialized]; every field of the engine's own components),
// with references into the cloned hierarchy pointed at the clones, arrays, lists and [Serializable]
// classes copied deeply. Other objects (materials, meshes, textures...) are copied with their data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null || original.m_destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if ((object)go == null && (object)comp != null) go = comp.gameObject;
			if ((object)go == null)
			{
				Object copy = original.CloneAsset();
				copy.NewInstanceId();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone;
			PlayerLoop.Suspend();
			try
			{
				clone = CloneHierarchy(go, map);
				clone.name = go.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform))
					{
						CopyFields(pair.Key, pair.Value, map);
						Serialization.FillDefaults(pair.Value);
					}
				if (parent != null) clone.transform.SetParent(parent, false);
				else PlayerLoop.AddRoot(clone);
				if (placed)
				{
					clone.transform.position = position;
					clone.transform.rotation = rotation;
				}
			}
			finally { PlayerLoop.Resume(); }
			PlayerLoop.RefreshActivation(clone);
			return (object)comp != null ? map[comp] : clone;
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject clone = GameObject.CreateDetached(source.name, false);
			map[source] = clone;
			clone.m_activeSelf = source.m_activeSelf;
			clone.m_placeholder = source.m_placeholder;
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.isStatic = source.isStatic;
			Transform st = source.transform, ct = clone.transform;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			map[st] = ct;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = clone;
				clone.m_components.Add(copy);
				Behaviour b = copy as Behaviour;
				if ((object)b != null) b.m_enabled = ((Behaviour)c).m_enabled;
				map[c] = copy;
				PlayerLoop.ComponentAdded(copy);
			}
			foreach (Transform child in st.m_children.ToArray())
			{
				GameObject childClone = CloneHierarchy(child.gameObject, map);
				childClone.transform.m_parent = ct;
				ct.m_children.Add(childClone.transform);
			}
			return clone;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engineType && !IsSerialized(f)) continue;
					if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			Object uo = value as Object;
			if ((object)uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || depth > 10) return value;
			if (type.IsArray)
			{
				Array source = (Array)value;
				// Multi-dimensional arrays are shallow-cloned here; Unity does not serialize them,
				// so its clones do not get their values.
				if (source.Rank != 1) return source.Clone();
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in source) copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object copy = Activator.CreateInstance(type, true);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsDefined(typeof(NonSerializedAttribute), false))
							f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
				return copy;
			}
			// Other objects, such as dictionaries, are shared with the original here; Unity does
			// not serialize them, so its clone keeps the value its initialiser gave.
			return value;
		}
	}
}
