// Stand-in for UnityEngine.Component (Unity engine): a part of a GameObject; forwards lookups to it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return (object)m_gameObject != null ? m_gameObject.m_transform : null; } }
		public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

		internal override string GetName() { return (object)m_gameObject != null ? m_gameObject.name : base.GetName(); }
		internal override void SetName(string value) { if ((object)m_gameObject != null) m_gameObject.name = value; else base.SetName(value); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
	}
}
