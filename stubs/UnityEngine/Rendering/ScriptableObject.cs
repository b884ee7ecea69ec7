// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data asset.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
