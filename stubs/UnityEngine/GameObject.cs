// Stands in for the Unity engine: GameObject (name, tag, layer, active state, components, searches,
// messages). The scene is the list of live GameObjects that EngineLoop keeps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_inScene;
		internal bool m_dontDestroy;
		internal Transform m_transform;
		int m_layer;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true) { foreach (Type t in components) AddComponent(t); }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			m_inScene = inScene;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			EngineLoop.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here. Unity throws a UnityException when the tag is not
		/// defined in the tag manager.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
		public int layer
		{
			get { return m_layer; }
			set { if (value < 0 || value > 31) Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); else m_layer = value; }
		}
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { return m_activeSelf && (m_transform.m_parent is null || m_transform.m_parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed) return;
			EngineLoop.ChangeHierarchy(this, () => m_activeSelf = value);
		}
		public void SetActiveRecursively(bool state)
		{
			EngineLoop.ChangeHierarchy(this, () => { foreach (Transform t in m_transform.SelfAndDescendants()) t.gameObject.m_activeSelf = state; });
		}

		public Component AddComponent(Type componentType) { return EngineLoop.AddComponent(this, componentType); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type t = EngineLoop.FindType(className);
			if (t == null) { Debug.LogError("AddComponent asking for invalid class name '" + className + "'"); return null; }
			return AddComponent(t);
		}

		public Component GetComponent(Type type) { foreach (Component c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c; return null; }
		public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(string type) { foreach (Component c in m_components) if (!c.m_destroyed && c.GetType().Name == type) return c; return null; }
		public Component[] GetComponents(Type type) { return m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() where T : Component { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type type)
		{
			foreach (Transform t in m_transform.SelfAndDescendants())
				if (t.gameObject.activeInHierarchy) { Component c = t.gameObject.GetComponent(type); if (c != null) return c; }
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component { return GetComponentInChildren(typeof(T)) as T; }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> r = new List<Component>();
			foreach (Transform t in m_transform.SelfAndDescendants())
				if (includeInactive || t.gameObject.activeInHierarchy) r.AddRange(t.gameObject.GetComponents(type));
			return r.ToArray();
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t is not null; t = t.m_parent)
				if (t.gameObject.activeInHierarchy) { Component c = t.gameObject.GetComponent(type); if (c != null) return c; }
			return null;
		}
		public T GetComponentInParent<T>() where T : Component { return GetComponentInParent(typeof(T)) as T; }

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			EngineLoop.Send(new[] { this }, methodName, value, options);
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			List<GameObject> l = new List<GameObject>();
			for (Transform t = m_transform; t is not null; t = t.m_parent) l.Add(t.gameObject);
			EngineLoop.Send(l, methodName, value, options);
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			EngineLoop.Send(m_transform.SelfAndDescendants().Select(t => t.gameObject).ToList(), methodName, parameter, options);
		}

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string first = path.Split('/')[0];
				string rest = path.Length > first.Length ? path.Substring(first.Length + 1) : "";
				foreach (GameObject go in EngineLoop.SceneObjects())
					if (go.m_transform.m_parent is null && go.name == first && go.activeInHierarchy)
					{
						Transform t = rest.Length == 0 ? go.transform : go.transform.Find(rest);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in EngineLoop.SceneObjects()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { GameObject[] a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array here, and FindWithTag gives null. Unity throws
			// a UnityException for a tag that is not defined.
			return EngineLoop.SceneObjects().Where(go => go.m_tag == tag && go.activeInHierarchy).ToArray();
		}
	}
}
