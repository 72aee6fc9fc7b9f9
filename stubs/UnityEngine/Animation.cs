// Stands in for the Unity engine: the legacy Animation component, AnimationState and AnimationClip.
// Data holders: no clips are shipped, so a state is made on demand for any name; it "plays" for
// its length (zero unless set) and moves nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Any name gets a new empty state here, while Unity returns null for a clip it does not have.
	/// </summary>
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class AnimationState : Object
	{
		internal bool m_playing; internal float m_start;
		public AnimationClip clip { get; set; }
		public float speed { get; set; } = 1f;
		public int layer { get; set; }
		public float weight { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float time { get { return m_playing ? (Time.time - m_start) * speed : 0f; } set { m_start = Time.time - (speed != 0 ? value / speed : 0); } }
		internal bool Playing
		{
			get
			{
				if (m_playing && wrapMode != WrapMode.Loop && wrapMode != WrapMode.PingPong && wrapMode != WrapMode.ClampForever && Mathf.Abs(time) >= length)
					m_playing = enabled = false;
				return m_playing;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		public AnimationClip clip { get; set; }
		internal override void AfterClone() { m_states = new Dictionary<string, AnimationState>(m_states); }
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!m_states.TryGetValue(name, out s)) m_states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		public bool isPlaying { get { foreach (AnimationState s in m_states.Values) if (s.Playing) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s; return m_states.TryGetValue(name, out s) && s.Playing; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation)
		{
			AnimationState st = this[animation];
			foreach (AnimationState s in m_states.Values) if (s != st && s.layer == st.layer) s.m_playing = s.enabled = false;
			st.m_playing = st.enabled = true; st.m_start = Time.time;
			// Always true here, even with no clip; Unity returns false when the animation cannot
			// be played.
			return true;
		}
		public void Stop() { foreach (AnimationState s in m_states.Values) s.m_playing = s.enabled = false; }
		public void Stop(string name) { AnimationState s; if (m_states.TryGetValue(name, out s)) s.m_playing = s.enabled = false; }
		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_states.Values).GetEnumerator(); }
	}
}
