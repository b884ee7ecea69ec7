// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine's Java bridge): there is
// no Java runtime; calls do nothing and return the type's default value (null for strings and objects).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
