// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data asset.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(string className) { return CreateInstance(PlayerLoop.FindType(className)); }
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
