// Stand-in for UnityEngine.Transform (Unity engine): position, rotation and scale in a real parent/child
// hierarchy; Find/FindChild by name and path (on a placeholder a missing child is made blank).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		internal Transform() { }

		public bool hasChanged { get; set; }

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; hasChanged = true; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return m_parent == null ? local : m_parent.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint3x4(position); }
		public Vector3 InverseTransformPoint(Vector3 position) { return worldToLocalMatrix.MultiplyPoint3x4(position); }
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// Hierarchy

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if ((object)parent != null && parent.m_destroyed) parent = null;
			if (m_parent == parent) return;
			for (Transform p = parent; p != null; p = p.m_parent)
				if (p == this) { Debug.LogError("Cannot make a transform a child of itself"); return; }
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			if (m_parent != null) m_parent.m_children.Remove(this);
			else PlayerLoop.RemoveRoot(m_gameObject);
			m_parent = parent;
			if (parent != null)
			{
				parent.m_children.Add(this);
				m_gameObject.m_isAsset = parent.m_gameObject.m_isAsset;
			}
			else if (!m_gameObject.m_isAsset) PlayerLoop.AddRoot(m_gameObject);
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
				localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			hasChanged = true;
			PlayerLoop.RefreshActivation(m_gameObject);
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null) t = t.m_parent;
				return t;
			}
		}
		public int childCount { get { return m_children.Count; } }
		/// <summary>
		/// An index outside 0 to childCount - 1 throws ArgumentOutOfRangeException from the list
		/// here, where Unity throws a UnityException saying the transform child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return m_children[index]; }

		/// <summary>Finds a child by name or by path of child names ("a/b"). On a placeholder, a missing
		/// child is made blank.</summary>
		public Transform Find(string name)
		{
			if (name == null) return null;
			return Find(name.Split('/'), 0);
		}
		[Obsolete("FindChild has been deprecated. Use Find instead (UnityUpgradable) -> Find([mscorlib] System.String)", false)]
		public Transform FindChild(string name) { return Find(name); }

		internal Transform Find(string[] parts, int start)
		{
			Transform t = this;
			for (int i = start; i < parts.Length && t != null; i++)
			{
				if (parts[i].Length == 0) continue;
				Transform next = t.DirectChild(parts[i]);
				if (next == null && t.m_gameObject.m_placeholder) next = PlayerLoop.MakeBlankChild(t, parts[i]);
				t = next;
			}
			return t;
		}
		internal Transform FindStrict(string[] parts, int start)
		{
			Transform t = this;
			for (int i = start; i < parts.Length && t != null; i++)
				if (parts[i].Length != 0) t = t.DirectChild(parts[i]);
			return t;
		}
		Transform DirectChild(string name)
		{
			foreach (Transform child in m_children)
				if (child.name == name) return child;
			return null;
		}

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform child in m_children.ToArray())
				foreach (Transform t in child.SelfAndDescendants())
					yield return t;
		}

		/// <summary>
		/// Walks a copy of the child list taken when the enumerator is made, so children added,
		/// removed or reparented inside a foreach don't change the loop; Unity's enumerator instead
		/// reads childCount and GetChild live at each step.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
	}
}
