using UnityEngine;

/// <summary>
/// A teaching point in a level. Once a goal's help has flagged it (FlagAsSetupRequired), time slows
/// as the bike closes in, from normal at maxDist to howSlow at minDist; there the player is asked
/// for the stunt or rotation swipe, and time stays slow until it is done (or, with tapToExit, the
/// screen is tapped). Each flag teaches once.
/// </summary>
public class TutorialSlowMo : MonoBehaviour
{
	public TFStunts.Stunts stunt = TFStunts.Stunts.max;
	public int stage;
	public TFBikeRotation.RotationType rotationType = TFBikeRotation.RotationType.none;
	public float minDist = 2;
	public float maxDist = 15;
	public float howSlow = 0.1f;
	public bool tapToExit;

	private static bool setupRequired = false;

	private GameObject steve;
	private bool waitingForSwipe = false;

	public static void FlagAsSetupRequired()
	{
		setupRequired = true;
	}

	public void GameMgrWakeScenes()
	{
		steve = GameObject.Find("ScooterSteve");
	}

	void Update()
	{
		if (steve == null || !UtilsMonoSceneSingleton<TFGameMgr>.Exists())
			return;
		TFGameMgr gameMgr = UtilsMonoSceneSingleton<TFGameMgr>.Instance;

		if (waitingForSwipe)
		{
			bool tapped = tapToExit && (Input.GetMouseButtonUp(0) || Input.touchCount > 0);
			if (!gameMgr.StuntInput.DisplayingStuntHelp() || tapped || gameMgr.Rider.HasRiderCrashed())
			{
				waitingForSwipe = false;
				Time.timeScale = 1.0f;
			}
			return;
		}

		if (!setupRequired || gameMgr.GetState() != TFGameMgr.GameState.performingStunt || gameMgr.IsPaused())
			return;

		// Only while the bike is still before this point
		float distance = transform.position.x - steve.transform.position.x;
		if (distance < 0.0f || distance > maxDist)
			return;

		if (distance > minDist)
		{
			Time.timeScale = Mathf.Lerp(howSlow, 1.0f, (distance - minDist) / (maxDist - minDist));
			return;
		}

		Time.timeScale = howSlow;
		setupRequired = false;
		waitingForSwipe = true;
		if (stunt != TFStunts.Stunts.max)
		{
			gameMgr.SetWaitingForStuntSwipe(stunt, stage == 2);
		}
		else if (rotationType != TFBikeRotation.RotationType.none)
		{
			gameMgr.SetWaitingForRotationSwipe(rotationType);
		}
		else
		{
			waitingForSwipe = false;
			Time.timeScale = 1.0f;
		}
	}
}
