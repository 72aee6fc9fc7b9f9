using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves between screens (scene roots found by name) and keeps the history of screens for GoBack.
/// A move changes the history at once; then the screen left gets OnBeginLeave, the screen shown is
/// re-enabled and gets OnEnter after delayInEnteringToScene, and the screen left gets OnLeave and
/// is disabled after delayInHidingFromScene. Moves asked for while one runs are queued.
/// LastMoveDirection is 1 going forward, -1 going back.
/// </summary>
public class UtilsHistory : UtilsMonoSingleton<UtilsHistory>
{
	public delegate void GoToStart(string sceneName);

	public static event GoToStart doGoToStartEvent;

	class Move
	{
		public GameObject to;
		public GameObject from;
		public bool fromGiven;
		public List<GameObject> newHistory;
		public float direction;
		public float delayIn;
		public float delayHide;
	}

	List<GameObject> history = new List<GameObject>();
	Queue<Move> queue = new Queue<Move>();
	bool busy;

	public float LastMoveDirection { get; private set; }
	public GameObject ShowingScene { get; private set; }
	public GameObject HidingScene { get; private set; }

	public static string GetSceneName(string screen)
	{
		return screen.Substring(screen.LastIndexOf('/') + 1);
	}

	public static bool HistoryHasQueuedOperations()
	{
		return instance != null && (instance.busy || instance.queue.Count > 0);
	}

	public GameObject CurrentHistory()
	{
		history.RemoveAll(h => h == null);
		return history.Count > 0 ? history[history.Count - 1] : null;
	}

	static GameObject FindScreen(string screen)
	{
		UtilsScene scene = UtilsScene.Find(screen);
		GameObject go = scene != null ? scene.gameObject : GameObject.Find(screen);
		if (go == null)
		{
			Debug.LogError("UtilsHistory: no screen " + screen);
		}
		return go;
	}

	public void GoTo(string screen, float delayInEnteringToScene = 0f, float delayInHidingFromScene = 0.5f)
	{
		GoTo(FindScreen(screen), delayInEnteringToScene, delayInHidingFromScene);
	}

	public void GoTo(string screen, GameObject fromScene, float delayInEnteringToScene, float delayInHidingFromScene)
	{
		GameObject to = FindScreen(screen);
		if (to != null)
		{
			AddMove(to, fromScene, true, null, delayInEnteringToScene, delayInHidingFromScene);
		}
	}

	public void GoTo(GameObject screen, float delayInEnteringToScene, float delayInHidingFromScene)
	{
		if (screen != null)
		{
			AddMove(screen, null, false, null, delayInEnteringToScene, delayInHidingFromScene);
		}
	}

	public void GoBack(float delayInEnteringToScene = 0f, float delayInHidingFromScene = 0.5f)
	{
		CurrentHistory();
		if (history.Count < 2 && queue.Count == 0)
		{
			return;
		}
		AddMove(null, null, false, null, delayInEnteringToScene, delayInHidingFromScene);
	}

	/// <summary>
	/// Replaces the history with the screens of a path such as "MainMenu/LevelSelectMap" and moves
	/// to the last of them.
	/// </summary>
	public void ResetAndTransitionTo(string path)
	{
		List<GameObject> newHistory = new List<GameObject>();
		foreach (string screen in path.Split('/'))
		{
			GameObject go = FindScreen(screen);
			if (go != null)
			{
				newHistory.Add(go);
			}
		}
		if (newHistory.Count > 0)
		{
			AddMove(newHistory[newHistory.Count - 1], null, false, newHistory, 0f, 0.5f);
		}
	}

	void AddMove(GameObject to, GameObject from, bool fromGiven, List<GameObject> newHistory, float delayIn, float delayHide)
	{
		Move move = new Move();
		move.to = to;
		move.from = from;
		move.fromGiven = fromGiven && from != null;
		move.newHistory = newHistory;
		move.delayIn = delayIn;
		move.delayHide = delayHide;
		queue.Enqueue(move);
		if (!busy)
		{
			StartNext();
		}
	}

	void StartNext()
	{
		busy = queue.Count > 0;
		if (!busy)
		{
			return;
		}
		Move move = queue.Dequeue();
		GameObject current = CurrentHistory();
		if (move.to != null && move.to == current && move.newHistory == null)
		{
			// Already there: nothing moves.
			StartNext();
			return;
		}
		if (move.newHistory != null)
		{
			history = move.newHistory;
			move.direction = 1f;
		}
		else if (move.to == null)
		{
			// Back: the current screen is dropped and the one before it shown.
			if (history.Count < 2)
			{
				StartNext();
				return;
			}
			history.RemoveAt(history.Count - 1);
			move.to = history[history.Count - 1];
			move.direction = -1f;
		}
		else if (history.Contains(move.to))
		{
			// Going to a screen already in the history goes back to it.
			history.RemoveRange(history.IndexOf(move.to) + 1, history.Count - history.IndexOf(move.to) - 1);
			move.direction = -1f;
		}
		else
		{
			history.Add(move.to);
			move.direction = 1f;
		}
		if (!move.fromGiven)
		{
			move.from = current;
		}
		if (move.from == move.to)
		{
			move.from = null;
		}
		LastMoveDirection = move.direction;
		HidingScene = move.from;
		ShowingScene = move.to;
		if (doGoToStartEvent != null)
		{
			doGoToStartEvent(move.to.name);
		}
		if (move.from != null)
		{
			UtilsScene scene = move.from.GetComponent<UtilsScene>();
			if (scene != null && UtilsScene.onBeginLeave != null)
			{
				UtilsScene.onBeginLeave(scene);
			}
			move.from.SendMessage("OnBeginLeave", SendMessageOptions.DontRequireReceiver);
		}
		StartCoroutine(Finish(move));
	}

	IEnumerator Finish(Move move)
	{
		bool enterFirst = move.delayIn <= move.delayHide;
		float first = enterFirst ? move.delayIn : move.delayHide;
		if (first > 0f)
		{
			yield return new WaitForSeconds(first);
		}
		if (enterFirst)
		{
			Enter(move.to);
		}
		else
		{
			Leave(move.from);
		}
		float second = Mathf.Abs(move.delayHide - move.delayIn);
		if (second > 0f)
		{
			yield return new WaitForSeconds(second);
		}
		if (enterFirst)
		{
			Leave(move.from);
		}
		else
		{
			Enter(move.to);
		}
		StartNext();
	}

	void Enter(GameObject screen)
	{
		if (screen == null)
		{
			return;
		}
		UtilsScene scene = screen.GetComponent<UtilsScene>();
		if (scene != null)
		{
			scene.RenableRecursivelyDisabledGameObjects();
			if (UtilsScene.onPreEnter != null)
			{
				UtilsScene.onPreEnter(scene);
			}
		}
		screen.SendMessage("OnEnter", SendMessageOptions.DontRequireReceiver);
	}

	void Leave(GameObject screen)
	{
		// A screen that is shown again before its hiding time stays shown.
		if (screen == null || screen == CurrentHistory())
		{
			return;
		}
		UtilsScene scene = screen.GetComponent<UtilsScene>();
		screen.SendMessage("OnLeave", SendMessageOptions.DontRequireReceiver);
		if (scene != null)
		{
			if (UtilsScene.onLeave != null)
			{
				UtilsScene.onLeave(scene);
			}
			scene.RecursivelyDisable();
		}
	}
}
