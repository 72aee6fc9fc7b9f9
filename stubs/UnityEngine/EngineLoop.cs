// Stands in for the Unity engine: the player loop. It keeps the scene (the live GameObjects), runs
// the script life cycle in Unity's order, coroutines, Invoke, delayed Destroy and level loads, and
// advances Time by a fixed step each frame. The host and the tests drive it with Step and Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_time, s_delta, s_fixedTime, s_real;
		internal static int s_frame;
		internal static bool s_inFixed;
		static float s_timeScale = 1f;
		public static float time { get { return s_inFixed ? s_fixedTime : s_time; } }
		public static float deltaTime { get { return s_inFixed ? fixedDeltaTime : s_delta; } }
		/// <summary>
		/// unscaledDeltaTime here is the fixed frame length from the first frame on (zero before
		/// it). Unlike Unity, which measures the real time each frame took, it never varies.
		/// </summary>
		public static float unscaledDeltaTime { get { return s_frame > 0 ? EngineLoop.FrameTime : 0f; } }
		public static float fixedTime { get { return s_fixedTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// realtimeSinceStartup grows only by the fixed frame length each time Frame runs, so it
		/// stands still between frames; Unity reads the real clock instead.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_real; } }
		public static int frameCount { get { return s_frame; } }
		public static float timeScale
		{
			get { return s_timeScale; }
			// This stub rejects only negative values. Unity also refuses values above 100 with
			// this same message.
			set { if (value < 0f) Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); else s_timeScale = value; }
		}
		internal static void ResetState() { s_time = s_delta = s_fixedTime = s_real = 0; s_frame = 0; s_inFixed = false; s_timeScale = 1f; fixedDeltaTime = 0.02f; }
	}

	public static class EngineLoop
	{
		/// <summary>Real time a frame takes (unscaled): 30 frames a second.</summary>
		public const float FrameTime = 1f / 30f;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<PendingLoad> s_loads = new List<PendingLoad>();
		static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		static bool s_inFrame;

		class InvokeEntry { public MonoBehaviour mb; public string name; public float time, rate; }
		class PendingLoad { public string name; public bool additive; public AsyncOperation op; public int frame; }

		/// <summary>Runs the given number of frames.</summary>
		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Destroys every object and clears all static engine state (for tests).</summary>
		public static void Reset()
		{
			for (int pass = 0; pass < 3 && s_objects.Count > 0; pass++)
				foreach (GameObject go in s_objects.ToArray())
					if (!go.m_destroyed && go.m_transform.m_parent is null) DestroyNow(go);
			foreach (GameObject go in s_objects) go.m_destroyed = true;
			s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear();
			s_pendingDestroy.Clear(); s_loads.Clear();
			s_inFrame = false;
			Time.ResetState(); Input.ResetState(); Screen.ResetState(); Application.ResetState(); SystemInfo.ResetState();
			PlayerPrefs.ResetState(); Resources.ResetState(); Physics.ResetState(); WWW.ResetState(); RenderSettings.ResetState();
			AudioListener.volume = 1f; AudioListener.pause = false;
		}

		static void Frame()
		{
			s_inFrame = true;
			WWW.WaitForPending();
			Time.s_frame++;
			Time.s_real += FrameTime;
			Time.s_delta = FrameTime * Time.timeScale;
			Time.s_time += Time.s_delta;
			Input.BeginFrame();
			RunStarts();
			Time.s_inFixed = true;
			try
			{
				while (Time.fixedDeltaTime > 0 && Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-5f)
				{
					Time.s_fixedTime += Time.fixedDeltaTime;
					RunMessage("FixedUpdate");
				}
			}
			finally { Time.s_inFixed = false; }
			RunStarts();
			RunMessage("Update");
			RunInvokes();
			RunCoroutines(false);
			RunMessage("LateUpdate");
			RunCoroutines(true);
			RunDestroys();
			RunLoads();
			s_inFrame = false;
		}

		// ---- scene registry ----
		internal static void Register(GameObject go) { s_objects.Add(go); }
		internal static GameObject[] SceneObjects() { return s_objects.Where(g => g.m_inScene && !g.m_destroyed).ToArray(); }

		internal static Object[] FindObjects(Type type, bool all)
		{
			List<Object> r = new List<Object>();
			foreach (GameObject g in s_objects.ToArray())
			{
				if (g.m_destroyed || (!all && (!g.m_inScene || !g.activeInHierarchy))) continue;
				if (type.IsInstanceOfType(g)) r.Add(g);
				foreach (Component c in g.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) r.Add(c);
			}
			if (all) r.AddRange(Resources.Loaded().Where(o => !(o is GameObject) && type.IsInstanceOfType(o) && !r.Contains(o)));
			return r.ToArray();
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (s_types.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				t = types.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
				if (t != null) break;
			}
			return s_types[name] = t;
		}

		// ---- components and activation ----
		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + type); return null;
			}
			if (type == typeof(Transform)) return go.transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			c.m_gameObject = go;
			go.m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && go.m_inScene)
			{
				s_behaviours.Add(mb);
				if (go.activeInHierarchy) Awaken(mb);
			}
			return c;
		}

		static void Awaken(MonoBehaviour mb)
		{
			if (!mb.m_awoken) { mb.m_awoken = true; CallMessage(mb, "Awake", null, false); }
			if (!mb.m_destroyed && mb.enabled && !mb.m_onEnableSent && mb.gameObject.activeInHierarchy)
			{
				mb.m_onEnableSent = true; CallMessage(mb, "OnEnable", null, false);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_onEnableSent) return;
			mb.m_onEnableSent = false;
			CallMessage(mb, "OnDisable", null, false);
		}

		/// <summary>Runs a change to the hierarchy under go (activation, parenting) and sends the
		/// Awake/OnEnable/OnDisable messages for the objects whose activeInHierarchy changed.</summary>
		internal static void ChangeHierarchy(GameObject go, Action change)
		{
			List<KeyValuePair<GameObject, bool>> before = go.m_transform.SelfAndDescendants()
				.Select(t => new KeyValuePair<GameObject, bool>(t.gameObject, t.gameObject.m_inScene && t.gameObject.activeInHierarchy)).ToList();
			change();
			foreach (KeyValuePair<GameObject, bool> kv in before)
			{
				GameObject g = kv.Key;
				bool now = g.m_inScene && !g.m_destroyed && g.activeInHierarchy;
				if (now == kv.Value) continue;
				foreach (Component c in g.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_destroyed) continue;
					if (now) { if (g.activeInHierarchy) Awaken(mb); }
					else { Disable(mb); StopCoroutines(mb, x => true); }
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_destroyed || mb.m_gameObject == null || !mb.m_gameObject.m_inScene || !mb.m_awoken || !mb.m_gameObject.activeInHierarchy) return;
			if (mb.enabled) Awaken(mb); else Disable(mb);
		}

		// ---- messages ----
		static MethodInfo[] Methods(Type t, string name)
		{
			MethodInfo[] r;
			if (s_methods.TryGetValue((t, name), out r)) return r;
			List<MethodInfo> l = new List<MethodInfo>();
			for (Type x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(object); x = x.BaseType)
				foreach (MethodInfo m in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !l.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition() && o.GetParameters().Length == m.GetParameters().Length))
						l.Add(m);
			return s_methods[(t, name)] = l.ToArray();
		}

		static MethodInfo Pick(Type t, string name, object arg, bool hasArg, out object[] args)
		{
			MethodInfo[] ms = Methods(t, name);
			args = null;
			MethodInfo zero = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
			MethodInfo one = ms.FirstOrDefault(m => m.GetParameters().Length == 1 && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
			if (hasArg && arg != null && one == null && zero == null) one = ms.FirstOrDefault(m => m.GetParameters().Length == 1);
			MethodInfo pick = hasArg ? (one ?? zero) : (zero ?? one);
			if (pick == null) return null;
			if (pick.GetParameters().Length == 1)
			{
				Type pt = pick.GetParameters()[0].ParameterType;
				object a = arg;
				if (a == null && pt.IsValueType) a = Activator.CreateInstance(pt);
				else if (a != null && !pt.IsInstanceOfType(a))
				{
					try { a = Convert.ChangeType(a, pt); } catch (Exception) { Debug.LogError("Failed to call function " + name + " of class " + t.Name + ": the argument does not match"); return null; }
				}
				args = new[] { a };
			}
			return pick;
		}

		/// <summary>Calls a message method by name (private too); an IEnumerator result runs as a
		/// coroutine; an exception is logged. Answers whether the script has such a method.</summary>
		internal static bool CallMessage(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			object[] args;
			MethodInfo m = Pick(mb.GetType(), name, arg, hasArg, out args);
			if (m == null) return false;
			object r = Invoke(mb, m, args);
			IEnumerator e = r as IEnumerator;
			if (e != null && !mb.m_destroyed) StartCoroutine(mb, e, name);
			return true;
		}

		static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
			catch (ArgumentException e) { Debug.LogException(e, mb); }
			return null;
		}

		internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object arg)
		{
			object[] args;
			MethodInfo m = Pick(mb.GetType(), name, arg, arg != null, out args);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
			return Invoke(mb, m, args) as IEnumerator;
		}

		internal static void Send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (GameObject g in targets.ToArray())
			{
				if (g.m_destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_destroyed && CallMessage(mb, name, value, value != null)) found = true;
				}
			}
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static bool Runs(MonoBehaviour mb) { return !mb.m_destroyed && mb.m_gameObject.m_inScene && mb.enabled && mb.m_gameObject.activeInHierarchy; }

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_started && mb.m_awoken && Runs(mb)) { mb.m_started = true; CallMessage(mb, "Start", null, false); }
		}

		static void RunMessage(string name)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_started || !Runs(mb)) continue;
				MethodInfo m = Methods(mb.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
				if (m != null) Invoke(mb, m, null);
			}
		}

		/// <summary>Sends a message to every script on active objects (Unity's OnLevelWasLoaded, OnApplicationQuit...).</summary>
		internal static void SendToAll(string name, object arg)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy) CallMessage(mb, name, arg, arg != null);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (mb.m_destroyed || mb.m_gameObject == null || !mb.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = mb, m_routine = routine, m_methodName = name };
			c.m_stack.Push(routine);
			s_coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_done)
			{
				if (c.m_stack.Count == 0) { c.m_done = true; return; }
				IEnumerator top = c.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, c.m_owner); c.m_done = true; return; }
				if (c.m_done) return;
				if (!moved) { c.m_stack.Pop(); continue; }
				object cur = top.Current;
				IEnumerator nested = cur as IEnumerator;
				if (nested != null) { c.m_stack.Push(nested); continue; }
				c.m_wait = cur;
				c.m_waitFrame = Time.frameCount;
				WaitForSeconds w = cur as WaitForSeconds;
				if (w != null) c.m_waitUntil = Time.time + w.m_seconds;
				return;
			}
		}

		static bool Ready(Coroutine c)
		{
			if (Time.frameCount <= c.m_waitFrame) return false;
			object w = c.m_wait;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= c.m_waitUntil;
			if (w is WaitForEndOfFrame) return false;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).m_done;
			// Any other yielded object resumes the coroutine on the next frame, after Update. In
			// Unity, a WaitForFixedUpdate resumes only after the next physics step.
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done) continue;
				MonoBehaviour o = c.m_owner;
				if (o.m_destroyed || !o.m_gameObject.activeInHierarchy) { c.m_done = true; continue; }
				if (endOfFrame ? c.m_wait is WaitForEndOfFrame : Ready(c)) Advance(c);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in s_coroutines.ToArray()) if (ReferenceEquals(c.m_owner, mb) && which(c)) c.m_done = true;
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
		{
			s_invokes.Add(new InvokeEntry { mb = mb, name = name, time = Time.time + Math.Max(0f, time), rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string name) { s_invokes.RemoveAll(i => ReferenceEquals(i.mb, mb) && (name == null || i.name == name)); }
		internal static bool IsInvoking(MonoBehaviour mb, string name) { return s_invokes.Any(i => ReferenceEquals(i.mb, mb) && (name == null || i.name == name)); }

		static void RunInvokes()
		{
			foreach (InvokeEntry i in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(i)) continue;
				if (i.mb.m_destroyed) { s_invokes.Remove(i); continue; }
				if (i.time > Time.time) continue;
				if (i.rate > 0) i.time += i.rate; else s_invokes.Remove(i);
				if (!CallMessage(i.mb, i.name, null, false))
				{
					Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
					s_invokes.Remove(i);
				}
			}
		}

		// ---- Destroy ----
		internal static void QueueDestroy(Object obj, float t) { s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> kv in s_pendingDestroy.ToArray())
				if (kv.Value <= Time.time + 1e-5f)
				{
					s_pendingDestroy.Remove(kv);
					if (!kv.Key.m_destroyed) DestroyNow(kv.Key);
				}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				Transform[] all = go.m_transform.SelfAndDescendants().ToArray();
				foreach (Transform t in all) foreach (Component c in t.gameObject.m_components.ToArray()) DestroyComponentCallbacks(c);
				if (go.m_transform.m_parent is not null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
				foreach (Transform t in all)
				{
					GameObject g = t.gameObject;
					foreach (Component c in g.m_components) Forget(c);
					g.m_destroyed = true;
					s_objects.Remove(g);
				}
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
				DestroyComponentCallbacks(comp);
				comp.m_gameObject.m_components.Remove(comp);
				Forget(comp);
				return;
			}
			obj.m_destroyed = true;
		}

		static void DestroyComponentCallbacks(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.m_destroyed) return;
			Disable(mb);
			if (mb.m_awoken) CallMessage(mb, "OnDestroy", null, false);
		}

		static void Forget(Component c)
		{
			c.m_destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			s_behaviours.Remove(mb);
			StopCoroutines(mb, x => true);
			s_invokes.RemoveAll(i => ReferenceEquals(i.mb, mb));
		}

		// ---- Instantiate ----
		static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object o = (Object)s_memberwiseClone.Invoke(original, null);
				o.m_id = Object.NewId(); o.m_destroyed = false;
				o.name = original.name + "(Clone)";
				o.AfterClone();
				return o;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject root = CopyTree(srcGo, null, map, made);
			root.name = srcGo.name + "(Clone)";
			if (position.HasValue) root.m_transform.position = position.Value;
			if (rotation.HasValue) root.m_transform.rotation = rotation.Value;
			foreach (KeyValuePair<Object, Object> kv in map.ToArray())
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields((Component)kv.Key, (Component)kv.Value, map);
			foreach (GameObject g in made)
			{
				g.m_inScene = true;
				foreach (Component c in g.m_components) if (c is MonoBehaviour) s_behaviours.Add((MonoBehaviour)c);
			}
			foreach (GameObject g in made)
				if (!g.m_destroyed && g.activeInHierarchy)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour && !c.m_destroyed && g.activeInHierarchy) Awaken((MonoBehaviour)c);
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
		{
			GameObject g = new GameObject(s.name, false);
			made.Add(g);
			g.tag = s.tag; g.layer = s.layer; g.m_activeSelf = s.m_activeSelf; g.hideFlags = s.hideFlags;
			map[s] = g; map[s.m_transform] = g.m_transform;
			g.m_transform.localPosition = s.m_transform.localPosition;
			g.m_transform.localRotation = s.m_transform.localRotation;
			g.m_transform.localScale = s.m_transform.localScale;
			if (parent is not null) { g.m_transform.m_parent = parent; parent.m_children.Add(g.m_transform); }
			foreach (Component c in s.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component k;
				try { k = (Component)Activator.CreateInstance(c.GetType(), true); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); continue; }
				k.m_gameObject = g;
				g.m_components.Add(k);
				map[c] = k;
			}
			foreach (Transform child in s.m_transform.m_children.ToArray()) CopyTree(child.gameObject, g.m_transform, map, made);
			return g;
		}

		// As Unity's serialization copies a component: the engine's own state whole; of a script's
		// fields the public ones (not [NonSerialized]) and the [SerializeField] ones, deep-copying
		// arrays, lists and [Serializable] classes, with references into the copied hierarchy
		// pointing at the copies. Other fields keep what the constructor gave them.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t == typeof(MonoBehaviour)) continue;
					if (f.DeclaringType.Assembly == typeof(Object).Assembly)
					{
						if (!f.IsInitOnly) f.SetValue(to, f.GetValue(from));
					}
					else if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
				}
			to.AfterClone();
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Copyable(f.FieldType);
		}

		static bool Copyable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// A jagged array such as int[][] counts as copyable here because only the outer rank
			// is checked, and nested lists pass the same way. Unity's serializer skips fields of
			// such nested container types.
			if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
			// A struct from the game's own code counts as copyable here even without
			// [Serializable], and CopyValue then copies it whole, private fields included. Unity
			// serializes only [Serializable] structs, and only their serialized fields.
			return t.IsValueType || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			// A null array, list or [Serializable] class field stays null in the copy. Unity's
			// serializer fills such a field with an empty array or list or a new instance.
			if (v == null) return null;
			Object o = v as Object;
			if (o is not null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string || vt.IsValueType || v is Delegate) return v;
			if (depth > 7) return null;
			Array arr = v as Array;
			if (arr != null)
			{
				Array copy = (Array)arr.Clone();
				if (arr.Rank == 1) for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v, copy = (IList)Activator.CreateInstance(vt);
				foreach (object e in src) copy.Add(CopyValue(e, map, depth + 1));
				return copy;
			}
			// The copy takes the runtime type of the value. Unity serializes a plain class field
			// by its declared type, so a subclass instance would come back as the base type.
			if (Copyable(vt))
			{
				object copy = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
					? Activator.CreateInstance(vt, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}

		// ---- levels ----
		internal static AsyncOperation LoadLevel(string name, bool additive, bool async)
		{
			AsyncOperation op = new AsyncOperation();
			s_loads.Add(new PendingLoad { name = name, additive = additive, op = op, frame = (async || !s_inFrame) ? Time.frameCount + 1 : Time.frameCount });
			return op;
		}
		internal static bool IsLoading { get { return s_loads.Count > 0; } }

		static void RunLoads()
		{
			foreach (PendingLoad p in s_loads.ToArray())
			{
				if (p.frame > Time.frameCount) continue;
				s_loads.Remove(p);
				if (!p.additive)
					foreach (GameObject g in SceneObjects())
						if (!g.m_destroyed && g.m_transform.m_parent is null && !g.m_dontDestroy) DestroyNow(g);
				int index = Application.RecordLoaded(p.name, p.additive);
				p.op.m_done = true;
				SendToAll("OnLevelWasLoaded", index);
			}
		}
	}
}
