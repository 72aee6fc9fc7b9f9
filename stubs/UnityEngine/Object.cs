// Stands in for the Unity engine: UnityEngine.Object, the base of every engine object, with Unity's
// null semantics (a destroyed object compares equal to null and converts to false), Destroy,
// Instantiate and the object searches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextId;
		internal int m_id = NewId();
		internal static int NewId() { return System.Threading.Interlocked.Increment(ref nextId); }
		internal bool m_destroyed;
		string m_name = "";
		public HideFlags hideFlags;

		public string name
		{
			get { Component c = this as Component; return c != null && c.m_gameObject is not null ? c.m_gameObject.name : m_name; }
			set { Component c = this as Component; if (c != null && c.m_gameObject is not null) c.m_gameObject.name = value; else m_name = value ?? ""; }
		}
		public int GetInstanceID() { return m_id; }
		/// <summary>Called on a copy made by Instantiate so it owns its own data.</summary>
		internal virtual void AfterClone() { }
		internal static bool Alive(Object o) { return o is not null && !o.m_destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = !Alive(a), bn = !Alive(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { Object other = o as Object; if (o != null && other is null) return false; return this == other; }
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (Alive(obj)) EngineLoop.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (Alive(obj)) EngineLoop.DestroyNow(obj); }
		/// <summary>
		/// The allowDestroyingAssets flag is ignored here, so any live object is destroyed; Unity
		/// refuses to destroy an asset unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (Alive(go)) go.transform.root.gameObject.m_dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static Object[] FindObjectsOfType(Type type) { return EngineLoop.FindObjects(type, false); }
		public static Object[] FindSceneObjectsOfType(Type type) { return EngineLoop.FindObjects(type, false); }

		public static Object Instantiate(Object original) { return EngineLoop.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineLoop.Clone(original, position, rotation); }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) { ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true); o.name = ""; return o; }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
