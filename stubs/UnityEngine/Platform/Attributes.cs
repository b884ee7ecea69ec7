// Stand-in for the Unity engine's script attributes: SerializeField, HideInInspector, RequireComponent and
// HeaderAttribute (with its base, PropertyAttribute).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;
		/// <summary>
		/// Unity also has two- and three-type constructors; this stub has one.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}
}
