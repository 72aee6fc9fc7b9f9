// Stands in for the Unity engine: audio clips, sources, the listener and filters. Data holders:
// a source "plays" for its clip's length (or until stopped when looping) and makes no sound.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool m_playing; float m_start;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public float spread { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public float time { get { return m_playing ? (Time.time - m_start) * Mathf.Abs(pitch) : 0f; } set { m_start = Time.time - value / Mathf.Max(0.0001f, Mathf.Abs(pitch)); } }
		public bool isPlaying
		{
			get
			{
				if (!m_playing || clip == null) return false;
				if (!loop && time >= clip.length) m_playing = false;
				return m_playing;
			}
		}
		public void Play() { if (clip == null) return; m_playing = true; m_start = Time.time; }
		public void Stop() { m_playing = false; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
		public float lowpassResonaceQ { get; set; } = 1f;
	}

	public class AudioHighPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
		public float highpassResonaceQ { get; set; } = 1f;
	}

	public class AudioDistortionFilter : Behaviour
	{
		public float distortionLevel { get; set; } = 0.5f;
	}
}
