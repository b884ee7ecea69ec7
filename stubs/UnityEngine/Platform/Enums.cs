// Stand-in for small enums of the Unity engine: HideFlags, Space, PrimitiveType, SendMessageOptions.
using System;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideAndDontSave = 61
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}

	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Plane = 4,
		Quad = 5
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
