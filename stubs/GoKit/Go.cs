// Stands in for the GoKit tween library (Go, AbstractGoTween, GoTween, GoTweenConfig, the Go* enums,
// the Transform extension scaleTo). A tween moves the named properties of its target from their value
// when it starts (after its delay) to the end value over its duration, frame by frame, driven by a
// hidden Go behaviour created on first use; at the end it calls onComplete. Named float/int/Vector3/
// Color properties are reached by reflection (property or field, public or not).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Go.to queues a GoTween that the hidden Go runner advances each frame; after the delay it reads
/// each configured property's start value, then writes start plus (end minus start) times the eased
/// fraction. A negative iteration count runs forever. With PingPong, odd iterations play backwards:
/// with duration 2, after 3 seconds t is 1.5, so the iteration is 1 and t runs back to 0.5.
/// complete() snaps to the end value, or to the start after an even number of ping-pong iterations,
/// and then calls the onComplete handler.
/// </summary>
public enum GoEaseType
{
	Linear, SineIn, SineOut, SineInOut, QuadIn, QuadOut, QuadInOut, CubicIn, CubicOut, CubicInOut,
	QuartIn, QuartOut, QuartInOut, BackIn, BackOut, BackInOut, BounceIn, BounceOut,
	LinearPingPong, PingPong, Punch, easeOutCubic, pow2
}

public enum GoLoopType { RestartFromBeginning, PingPong }
public enum GoShakeType { Position, Vector3Add }
public enum GoUpdateType { Update, TimeScaleIndependentUpdate }

/// <summary>The hidden runner: one GameObject, kept across loads, whose Update advances every tween.</summary>
public class Go : MonoBehaviour
{
	static Go instance;
	readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

	static Go Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("GoKit");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<Go>();
			}
			return instance;
		}
	}

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		Instance.tweens.Add(tween);
		return tween;
	}

	internal static void remove(AbstractGoTween tween)
	{
		if (instance != null) instance.tweens.Remove(tween);
	}

	void Update()
	{
		foreach (AbstractGoTween t in tweens.ToArray())
		{
			if (tweens.Contains(t)) t.advance(t.updateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
		}
	}

	/// <summary>Eased progress for t in [0,1]; the ping-pong and punch eases come back to the start.</summary>
	public static float ease(GoEaseType type, float t)
	{
		const float s = 1.70158f;
		switch (type)
		{
			case GoEaseType.SineIn: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case GoEaseType.SineOut: return Mathf.Sin(t * Mathf.PI / 2f);
			case GoEaseType.SineInOut: return 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
			case GoEaseType.QuadIn: case GoEaseType.pow2: return t * t;
			case GoEaseType.QuadOut: return 1f - (1f - t) * (1f - t);
			case GoEaseType.QuadInOut: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case GoEaseType.CubicIn: return t * t * t;
			case GoEaseType.CubicOut: case GoEaseType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
			case GoEaseType.CubicInOut: return t < 0.5f ? 4f * t * t * t : 1f - 4f * Mathf.Pow(1f - t, 3f);
			case GoEaseType.QuartIn: return t * t * t * t;
			case GoEaseType.QuartOut: return 1f - Mathf.Pow(1f - t, 4f);
			case GoEaseType.QuartInOut: return t < 0.5f ? 8f * Mathf.Pow(t, 4f) : 1f - 8f * Mathf.Pow(1f - t, 4f);
			case GoEaseType.BackIn: return t * t * ((s + 1f) * t - s);
			case GoEaseType.BackOut: return 1f - ease(GoEaseType.BackIn, 1f - t);
			case GoEaseType.BackInOut: return t < 0.5f ? ease(GoEaseType.BackIn, 2f * t) / 2f : 0.5f + ease(GoEaseType.BackOut, 2f * t - 1f) / 2f;
			case GoEaseType.BounceOut:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			case GoEaseType.BounceIn: return 1f - ease(GoEaseType.BounceOut, 1f - t);
			case GoEaseType.LinearPingPong: case GoEaseType.PingPong: return t < 0.5f ? 2f * t : 2f - 2f * t;
			case GoEaseType.Punch: return t >= 1f ? 0f : Mathf.Sin(t * Mathf.PI * 3f) * (1f - t);
			default: return t;
		}
	}
}

public class AbstractGoTween
{
	public GoUpdateType updateType;
	internal virtual void advance(float dt) { }

	/// <summary>Stops the tween where it is; onComplete is not called.</summary>
	public void destroy() { Go.remove(this); }
}

public class GoTween : AbstractGoTween
{
	public object target;
	public float duration;
	readonly GoTweenConfig config;
	float elapsed;
	bool started;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		this.config = config;
		updateType = config.updateType;
	}

	float Total { get { return config.iterations < 0 ? float.MaxValue : duration * Math.Max(1, config.iterations); } }

	internal override void advance(float dt)
	{
		// A tween whose target was destroyed ends silently.
		UnityEngine.Object uo = target as UnityEngine.Object;
		if (target == null || (!ReferenceEquals(uo, null) && uo == null)) { destroy(); return; }
		elapsed += dt;
		if (elapsed < config.delay) return;
		if (!started)
		{
			started = true;
			foreach (GoTweenConfig.Prop p in config.props) p.begin(target);
		}
		float run = elapsed - config.delay;
		if (run >= Total) { complete(); return; }
		apply(run);
	}

	void apply(float run)
	{
		float t = duration <= 0f ? 1f : run / duration;
		int iteration = (int)Mathf.Floor(t);
		t -= iteration;
		if (config.loopType == GoLoopType.PingPong && iteration % 2 == 1) t = 1f - t;
		float e = Go.ease(config.easeType, t);
		foreach (GoTweenConfig.Prop p in config.props) p.apply(target, e, t);
	}

	/// <summary>Moves to the end values, calls onComplete and ends the tween.</summary>
	public void complete()
	{
		Go.remove(this);
		if (!started)
		{
			started = true;
			foreach (GoTweenConfig.Prop p in config.props) p.begin(target);
		}
		bool back = config.loopType == GoLoopType.PingPong && config.iterations > 0 && config.iterations % 2 == 0;
		float e = Go.ease(config.easeType, back ? 0f : 1f);
		foreach (GoTweenConfig.Prop p in config.props) p.apply(target, e, 1f);
		if (config.onCompleteHandler != null) config.onCompleteHandler(this);
	}
}

public class GoTweenConfig
{
	internal readonly List<Prop> props = new List<Prop>();
	internal float delay;
	internal int iterations = 1;
	internal GoLoopType loopType;
	internal GoEaseType easeType = GoEaseType.Linear;
	internal GoUpdateType updateType = GoUpdateType.Update;
	internal Action<AbstractGoTween> onCompleteHandler;

	/// <summary>One tweened value, held as floats (1 for float/int, 3 for Vector3, 4 for Color).</summary>
	internal class Prop
	{
		public Func<object, float[]> get;
		public Action<object, float[]> set;
		public float[] end;
		public bool relative;
		public float[] start;
		public Func<float, float, float[], float[]> shake; // (eased, t, start) -> value
		public void begin(object target)
		{
			start = get(target);
			if (relative) { float[] e = new float[end.Length]; for (int i = 0; i < e.Length; i++) e[i] = start[i] + end[i]; end = e; relative = false; }
		}
		public void apply(object target, float eased, float t)
		{
			if (shake != null) { set(target, shake(eased, t, start)); return; }
			float[] v = new float[start.Length];
			for (int i = 0; i < v.Length; i++) v[i] = start[i] + (end[i] - start[i]) * eased;
			set(target, v);
		}
	}

	static float[] F(Vector3 v) { return new[] { v.x, v.y, v.z }; }
	static Vector3 V(float[] f) { return new Vector3(f[0], f[1], f[2]); }

	static Transform T(object o)
	{
		if (o is Transform) return (Transform)o;
		if (o is Component) return ((Component)o).transform;
		if (o is GameObject) return ((GameObject)o).transform;
		throw new ArgumentException("GoKit: target has no transform: " + o);
	}

	GoTweenConfig add(Func<object, float[]> get, Action<object, float[]> set, float[] end, bool relative)
	{
		props.Add(new Prop { get = get, set = set, end = end, relative = relative });
		return this;
	}

	public GoTweenConfig position(Vector3 end, bool isRelative = false)
	{ return add(o => F(T(o).position), (o, f) => T(o).position = V(f), F(end), isRelative); }

	public GoTweenConfig localPosition(Vector3 end, bool isRelative = false)
	{ return add(o => F(T(o).localPosition), (o, f) => T(o).localPosition = V(f), F(end), isRelative); }

	public GoTweenConfig scale(Vector3 end, bool isRelative = false)
	{ return add(o => F(T(o).localScale), (o, f) => T(o).localScale = V(f), F(end), isRelative); }

	public GoTweenConfig scale(float end, bool isRelative = false) { return scale(new Vector3(end, end, end), isRelative); }

	public GoTweenConfig localEulerAngles(Vector3 end, bool isRelative = false)
	{ return add(o => F(T(o).localEulerAngles), (o, f) => T(o).localEulerAngles = V(f), F(end), isRelative); }

	/// <summary>Tweens the local rotation through Euler angles.</summary>
	public GoTweenConfig localRotation(Vector3 endEulers, bool isRelative = false)
	{ return add(o => F(T(o).localRotation.eulerAngles), (o, f) => T(o).localRotation = Quaternion.Euler(V(f)), F(endEulers), isRelative); }

	static Func<object, object> Getter(string name, out Action<object, object> setter)
	{
		Func<object, object> get = null;
		Action<object, object> set = null;
		const BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
		get = o =>
		{
			PropertyInfo p = o.GetType().GetProperty(name, bf);
			if (p != null) return p.GetValue(o, null);
			FieldInfo fi = o.GetType().GetField(name, bf);
			if (fi != null) return fi.GetValue(o);
			throw new MissingMemberException(o.GetType().Name, name);
		};
		set = (o, v) =>
		{
			PropertyInfo p = o.GetType().GetProperty(name, bf);
			if (p != null) { p.SetValue(o, v, null); return; }
			FieldInfo fi = o.GetType().GetField(name, bf);
			if (fi != null) { fi.SetValue(o, v); return; }
			throw new MissingMemberException(o.GetType().Name, name);
		};
		setter = set;
		return get;
	}

	public GoTweenConfig floatProp(string propertyName, float end, bool isRelative = false)
	{
		Action<object, object> set; Func<object, object> get = Getter(propertyName, out set);
		return add(o => new[] { (float)get(o) }, (o, f) => set(o, f[0]), new[] { end }, isRelative);
	}

	public GoTweenConfig intProp(string propertyName, int end, bool isRelative = false)
	{
		Action<object, object> set; Func<object, object> get = Getter(propertyName, out set);
		return add(o => new[] { (float)(int)get(o) }, (o, f) => set(o, Mathf.RoundToInt(f[0])), new[] { (float)end }, isRelative);
	}

	public GoTweenConfig vector3Prop(string propertyName, Vector3 end, bool isRelative = false)
	{
		Action<object, object> set; Func<object, object> get = Getter(propertyName, out set);
		return add(o => F((Vector3)get(o)), (o, f) => set(o, V(f)), F(end), isRelative);
	}

	public GoTweenConfig colorProp(string propertyName, Color end, bool isRelative = false)
	{
		Action<object, object> set; Func<object, object> get = Getter(propertyName, out set);
		return add(o => { Color c = (Color)get(o); return new[] { c.r, c.g, c.b, c.a }; },
			(o, f) => set(o, new Color(f[0], f[1], f[2], f[3])), new[] { end.r, end.g, end.b, end.a }, isRelative);
	}

	/// <summary>Shakes the (local) position by up to the magnitude, fading over the duration, changing
	/// every frameMod frames; it ends back at the start position.</summary>
	public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1, bool useLocalProperties = false)
	{
		Prop p = useLocalProperties
			? new Prop { get = o => F(T(o).localPosition), set = (o, f) => T(o).localPosition = V(f) }
			: new Prop { get = o => F(T(o).position), set = (o, f) => T(o).position = V(f) };
		float[] offset = { 0f, 0f, 0f };
		int frames = 0;
		p.shake = (eased, t, start) =>
		{
			if (t >= 1f) return start;
			if (frames++ % Math.Max(1, frameMod) == 0)
			{
				float fade = 1f - t;
				offset = new[] { UnityEngine.Random.Range(-1f, 1f) * shakeMagnitude.x * fade, UnityEngine.Random.Range(-1f, 1f) * shakeMagnitude.y * fade, UnityEngine.Random.Range(-1f, 1f) * shakeMagnitude.z * fade };
			}
			return new[] { start[0] + offset[0], start[1] + offset[1], start[2] + offset[2] };
		};
		props.Add(p);
		return this;
	}

	public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
	public GoTweenConfig setEaseType(GoEaseType type) { easeType = type; return this; }
	public GoTweenConfig setIterations(int count, GoLoopType type = GoLoopType.RestartFromBeginning) { iterations = count; loopType = type; return this; }
	public GoTweenConfig setUpdateType(GoUpdateType type) { updateType = type; return this; }
	public GoTweenConfig onComplete(Action<AbstractGoTween> handler) { onCompleteHandler = handler; return this; }
}

public static class GoKitTweenExtensions
{
	public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
	}
}
