// Stands in for the Unity engine: Component and Behaviour (a component's enabled state, which
// drives OnEnable/OnDisable of scripts).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject?.m_transform; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
		public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return m_gameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return m_gameObject.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_gameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return m_gameObject.GetComponentInParent(type); }
		public T GetComponentInParent<T>() where T : Component { return m_gameObject.GetComponentInParent<T>(); }

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { m_gameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { m_gameObject.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, parameter, options); }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set { if (m_enabled == value) return; m_enabled = value; EngineLoop.EnabledChanged(this); }
		}
	}
}
