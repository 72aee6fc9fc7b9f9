// Stands in for PlayMaker's state machine core (HutongGames.PlayMaker: Fsm, FsmEvent, FsmStateAction)
// and the PlayMakerFSM component. The graphs live in scenes and are not written: an FSM holds named
// variables, records each event it gets (ReceivedEvents), and moves between the states and runs the
// actions that the host or a test gives it (States, AddTransition, StartState).
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class FsmEvent
	{
		static readonly Dictionary<string, FsmEvent> known = new Dictionary<string, FsmEvent>();

		public string Name { get; private set; }

		/// <summary>Declares an event by name (as an FSM's graph would).</summary>
		public FsmEvent(string name) { Name = name; known[name] = this; }

		/// <summary>The declared event of this name, or null.</summary>
		public static FsmEvent GetFsmEvent(string name)
		{
			FsmEvent e;
			return name != null && known.TryGetValue(name, out e) ? e : null;
		}
	}

	public class Fsm
	{
		public string Name = "FSM";
		public MonoBehaviour Owner;
		public GameObject GameObject { get { return Owner != null ? Owner.gameObject : null; } }
		public FsmVariables Variables = new FsmVariables();
		public string ActiveStateName;
		public string StartState;

		/// <summary>Every event this FSM got, in order.</summary>
		public List<string> ReceivedEvents = new List<string>();

		/// <summary>The actions of each state.</summary>
		public Dictionary<string, List<FsmStateAction>> States = new Dictionary<string, List<FsmStateAction>>();

		// (state, event) -> next state; a null state is a global transition.
		readonly Dictionary<(string, string), string> transitions = new Dictionary<(string, string), string>();
		bool finishedSent;

		public void AddTransition(string fromState, string eventName, string toState)
		{
			transitions[(fromState, eventName)] = toState;
			if (FsmEvent.GetFsmEvent(eventName) == null) new FsmEvent(eventName);
		}

		public void Event(FsmEvent fsmEvent)
		{
			if (fsmEvent != null) Event(fsmEvent.Name);
		}

		public void Event(string eventName)
		{
			if (string.IsNullOrEmpty(eventName)) return;
			ReceivedEvents.Add(eventName);
			string next;
			if ((ActiveStateName != null && transitions.TryGetValue((ActiveStateName, eventName), out next))
				|| transitions.TryGetValue((null, eventName), out next))
			{
				SetState(next);
			}
		}

		List<FsmStateAction> Actions(string state)
		{
			List<FsmStateAction> list;
			return state != null && States.TryGetValue(state, out list) ? list : new List<FsmStateAction>();
		}

		/// <summary>Leaves the active state (OnExit of its actions) and enters the given one
		/// (OnEnter of each action, with this FSM and its owner).</summary>
		public void SetState(string state)
		{
			string old = ActiveStateName;
			foreach (FsmStateAction a in Actions(old).ToArray()) a.OnExit();
			ActiveStateName = state;
			finishedSent = false;
			foreach (FsmStateAction a in Actions(state).ToArray())
			{
				if (ActiveStateName != state) return;
				a.Fsm = this;
				a.Finished = false;
				a.OnEnter();
			}
			CheckFinished(state);
		}

		/// <summary>Runs OnUpdate of the active state's unfinished actions (once a frame).</summary>
		public void Update()
		{
			string state = ActiveStateName;
			foreach (FsmStateAction a in Actions(state).ToArray())
			{
				if (ActiveStateName != state) return;
				if (!a.Finished) a.OnUpdate();
			}
			CheckFinished(state);
		}

		// When every action of the state has finished, the state sends FINISHED once.
		void CheckFinished(string state)
		{
			if (state == null || ActiveStateName != state || finishedSent || !States.ContainsKey(state)) return;
			foreach (FsmStateAction a in States[state]) if (!a.Finished) return;
			finishedSent = true;
			Event("FINISHED");
		}

		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
		{
			if (ownerDefault == null) return null;
			return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
		}
	}

	/// <summary>Base of the actions in src/HutongGames/PlayMaker/Actions. A test or host gives an action
	/// its Fsm (and Owner, which defaults to the FSM's GameObject) and calls OnEnter/OnUpdate.</summary>
	public class FsmStateAction
	{
		GameObject owner;

		public Fsm Fsm { get; set; }
		public GameObject Owner
		{
			get { return owner != null ? owner : (Fsm != null ? Fsm.GameObject : null); }
			set { owner = value; }
		}
		public bool Finished { get; set; }

		public void Finish() { Finished = true; }
		public void LogError(string text) { Debug.LogError(GetType().Name + ": " + text); }
		public void LogWarning(string text) { Debug.LogWarning(GetType().Name + ": " + text); }

		public virtual void Reset() { }
		public virtual void OnEnter() { }
		public virtual void OnUpdate() { }
		public virtual void OnExit() { }
	}
}

/// <summary>The PlayMaker FSM component: an Fsm owned by this behaviour. Start enters Fsm.StartState
/// when one is set; each frame runs the active state's actions.</summary>
public class PlayMakerFSM : MonoBehaviour
{
	readonly HutongGames.PlayMaker.Fsm fsm = new HutongGames.PlayMaker.Fsm();

	public HutongGames.PlayMaker.Fsm Fsm { get { if (fsm.Owner == null) fsm.Owner = this; return fsm; } }
	public string FsmName { get { return fsm.Name; } set { fsm.Name = value; } }
	public string ActiveStateName { get { return fsm.ActiveStateName; } }
	public HutongGames.PlayMaker.FsmVariables FsmVariables { get { return fsm.Variables; } }

	void Start()
	{
		if (!string.IsNullOrEmpty(Fsm.StartState) && string.IsNullOrEmpty(fsm.ActiveStateName)) fsm.SetState(fsm.StartState);
	}

	void Update() { Fsm.Update(); }

	public void SendEvent(string eventName) { Fsm.Event(eventName); }

	/// <summary>Sends the event to every PlayMakerFSM that exists.</summary>
	public static void BroadcastEvent(string eventName)
	{
		foreach (Object o in FindObjectsOfType(typeof(PlayMakerFSM)))
		{
			((PlayMakerFSM)o).SendEvent(eventName);
		}
	}
}
