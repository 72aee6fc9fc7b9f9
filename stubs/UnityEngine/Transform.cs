// Stands in for the Unity engine: Transform, the hierarchy and the local/world position, rotation
// and scale computed from the parent chain.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = Vector3.zero, m_localScale = Vector3.one;
		Quaternion m_localRotation = Quaternion.identity;

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_parent is null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent is null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// This stub multiplies scales down the parent chain one axis at a time and ignores
		/// rotation. Unity takes lossyScale from the world matrix, so the two differ when a parent
		/// is rotated and the child's scale is not uniform.
		/// </summary>
		public Vector3 lossyScale { get { return m_parent is null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
			return m_parent is null ? local : m_parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = m_parent is null ? p : m_parent.InverseTransformPoint(p);
			q = Quaternion.Inverse(m_localRotation) * (q - m_localPosition);
			return new Vector3(Div(q.x, m_localScale.x), Div(q.y, m_localScale.y), Div(q.z, m_localScale.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(Vector3 t) { position += TransformDirection(t); }
		public void Rotate(float x, float y, float z) { m_localRotation = m_localRotation * Quaternion.Euler(x, y, z); }
		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_parent)) return;
			for (Transform t = p; t is not null; t = t.m_parent)
				if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make a transform a child of itself"); return; }
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			EngineLoop.ChangeHierarchy(gameObject, () =>
			{
				if (m_parent is not null) m_parent.m_children.Remove(this);
				m_parent = p;
				if (p is not null) p.m_children.Add(this);
			});
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p is null ? Vector3.one : p.lossyScale;
				// World scale is kept by the same axis-by-axis division, so the result also
				// ignores the new parent's rotation.
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}
		public Transform root { get { Transform t = this; while (t.m_parent is not null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }
		public int GetChildCount() { return m_children.Count; }
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
			return m_children[index];
		}
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_children) if (c.gameObject.name == part) { next = c; break; }
				if (next is null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform c in m_children.ToArray())
				foreach (Transform d in c.SelfAndDescendants()) yield return d;
		}
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
