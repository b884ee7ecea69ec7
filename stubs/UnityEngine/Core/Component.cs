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
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

		internal override string GetName() { return (object)m_gameObject != null ? m_gameObject.name : base.GetName(); }
		internal override void SetName(string value) { if ((object)m_gameObject != null) m_gameObject.name = value; else base.SetName(value); }

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_gameObject.GetComponents<T>(results); }
		public Component GetComponentInChildren(Type t) { return m_gameObject.GetComponentInChildren(t); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t) { return m_gameObject.GetComponentsInChildren(t); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_gameObject.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_gameObject.GetComponentsInChildren<T>(includeInactive, results); }
		public Component GetComponentInParent(Type t) { return m_gameObject.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return m_gameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return m_gameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { m_gameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, parameter, options); }
	}
}
