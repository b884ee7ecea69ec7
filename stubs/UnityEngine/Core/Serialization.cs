// Part of the Unity engine stand-in: what Unity's serializer leaves in a script that comes from a scene or
// a prefab (and in a clone): its serialized fields (public or [SerializeField], not [NonSerialized]) are
// never null. A null string becomes "", a null array or List an empty one, a null [Serializable] class a
// new instance whose own fields are filled the same way (to 7 levels, as Unity).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		internal static void FillDefaults(object target) { Fill(target, 0); }

		static void Fill(object target, int depth)
		{
			if (depth > 7) return;
			for (Type t = target.GetType(); t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (f.GetValue(target) != null) continue;
					object value = DefaultFor(f.FieldType, depth);
					if (value != null) f.SetValue(target, value);
				}
			}
		}

		static object DefaultFor(Type type, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
				&& type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType
				&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object value = Activator.CreateInstance(type, true);
				Fill(value, depth + 1);
				return value;
			}
			return null;
		}
	}
}
