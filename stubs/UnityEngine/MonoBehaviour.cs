// Stands in for the Unity engine: MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_onEnableSent;


		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator e = EngineLoop.CallForEnumerator(this, methodName, value);
			if (e == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return EngineLoop.StartCoroutine(this, e, methodName);
		}
		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.m_methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.m_stack.Count > 0 && ReferenceEquals(c.m_routine, routine)); }
		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => ReferenceEquals(c, routine)); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A running coroutine: a stack of nested enumerators and what the top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_waitUntil;
		internal int m_waitFrame;
		internal bool m_done;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		public bool isDone { get { return m_done; } }
		/// <summary>
		/// Progress jumps from 0 straight to 1 when the operation finishes, unlike Unity, which
		/// reports values in between while the operation runs.
		/// </summary>
		public float progress { get { return m_done ? 1f : 0f; } }
		public int priority { get; set; }
	}
}
