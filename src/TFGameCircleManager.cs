/*
 * Manages sign-in to the AGS game service and gates achievement and leaderboard calls on that
 * sign-in. Init creates a persistent GameCircleManager object, subscribes to profile, achievement
 * and leaderboard events, and calls Login if the saved preference allows it. Login either proceeds
 * at once when the service is ready or calls AGSClient.Init and waits for a ready or not-ready
 * event. A not-ready event schedules a retry after 60 seconds. A ready event initializes the
 * clients and requests the local profile. The profile reply sets the static login flags and fires
 * loginStateChangeEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TFGameCircleManager : UtilsMonoSingleton<TFGameCircleManager>
{
	/// <summary>
	/// Static flags shared by the static entry points and the instance callbacks; loggingIn marks
	/// an attempt in progress.
	/// </summary>
	private static bool loggedIn = false;
	private static bool loggingIn = false;
	

	/// <summary>
	/// Persisted as 1 or 0; when nothing is saved, defaultShouldLogin decides.
	/// </summary>
	public static bool ShouldLogin
	{
		get
		{
			return TDPlayerPrefs.GetInt("LoginToGameCircle", defaultShouldLogin ? 1 : 0) != 0;
		}

		set
		{
			TDPlayerPrefs.SetInt("LoginToGameCircle", value ? 1 : 0);
		}
	}

	public void EnsureInitialized()
	{

	}

	public override void Init()
	{
		Debug.Log("TFGameCircleManager Init");

		GameObject go = new GameObject("GameCircleManager");
		GameCircleManager manager = go.AddComponent(typeof(GameCircleManager)) as GameCircleManager;
		GameObject.DontDestroyOnLoad(go);

		if (ShouldLogin)
		{
			Login();
		}

		AGSProfilesClient.PlayerAliasFailedEvent += PlayerAliasFailed;
		AGSProfilesClient.PlayerAliasReceivedEvent += PlayerAliasReceived;

		AGSAchievementsClient.UpdateAchievementSucceededEvent += UpdateAchievementSucceeded;
		AGSAchievementsClient.UpdateAchievementFailedEvent += UpdateAchievementFailed;

		AGSLeaderboardsClient.SubmitScoreSucceededEvent += SubmitScoreSucceeded;
		AGSLeaderboardsClient.SubmitScoreFailedEvent += SubmitScoreFailed;
	}

	public static void Login()
	{
		// Blocks a second attempt while one is pending or done, so handlers are not subscribed
		// twice and Init is not repeated.
		if (!loggingIn && !loggedIn)
		{
			if (ShouldLogin)
			{
				loggingIn = true;
				// Fired with loggingIn already true, so listeners can show an in-progress state.
				LoginStateChangeEvent();

				if (AGSClient.IsServiceReady())
				{
					serviceReadyHandler();
				}
				else
				{
					// Subscribed before Init so the reply is not missed; both handlers unsubscribe
					// when either one fires.
					AGSClient.ServiceReadyEvent += serviceReadyHandler;
					AGSClient.ServiceNotReadyEvent += serviceNotReadyHandler;

					bool enableServicePopUps = false;
					bool enableLogging = true;
					bool enableSandboxMode = false;
					Debug.Log("GameCircle: AGSClient.Init");
					AGSClient.Init(enableServicePopUps, enableLogging, enableSandboxMode);
				}
			}
		}
	}

	static void serviceNotReadyHandler( string error )
	{
		//remove the event handlers
		AGSClient.ServiceReadyEvent -= serviceReadyHandler;
		AGSClient.ServiceNotReadyEvent -= serviceNotReadyHandler;


		Debug.Log("GameCircle: serviceNotReadyHandler");
		// The handler is static, so it goes through the singleton to start the coroutine.
		UtilsMonoSingleton<TFGameCircleManager>.Instance.RetryLogin();

		
		Debug.Log("GameCircle is not ready - retry login in 60s");
	}


	private void RetryLogin()
	{
		StartCoroutine(RetryLogin(60.0f));
	}


	public IEnumerator RetryLogin(float delay)
	{
		yield return new WaitForSeconds(delay);
		// Cleared so Login's guard lets the retry through; Login still rechecks ShouldLogin.
		loggingIn = false;
		Login();
	}

	static void serviceReadyHandler()
	{
		//remove the event handlers
		AGSClient.ServiceReadyEvent -= serviceReadyHandler;
		AGSClient.ServiceNotReadyEvent -= serviceNotReadyHandler;

		// The clients are initialized before the profile request that completes login.
		AGSProfilesClient.Initialize();
		AGSLeaderboardsClient.Initialize();
		AGSAchievementsClient.Initialize();

		Debug.Log("GameCircle: serviceReadyHandler");
		UtilsMonoSingleton<TFGameCircleManager>.Instance.RequestPlayer();
	}


	private void RequestPlayer()
	{
		StartCoroutine(RequestPlayer(0.1f));
	}


	public IEnumerator RequestPlayer(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		Debug.Log("GameCircle: AGSProfilesClient.RequestLocalPlayerProfile");
		AGSProfilesClient.RequestLocalPlayerProfile();
	}

	public static bool LoggedIn()
	{
		// Turning ShouldLogin off reports logged out without clearing loggedIn.
		return loggedIn && ShouldLogin;
	}

	public static bool CanUseGameCircle()
	{
		return LoggedIn() && AGSClient.IsServiceReady();
	}

	public static string UserName
	{
		get
		{
			if (profile != null)
			{
				return profile.alias;
			}
			return string.Empty;
		}
	}

	public static bool IsLoggingIn()
	{
		return loggingIn;
	}

	/// <summary>
	/// Instance callbacks subscribed in Init; success or failure both end the attempt and notify
	/// listeners.
	/// </summary>
	void PlayerAliasReceived(AGSProfile agsProfile)
	{
		Debug.Log("GameCircle: PlayerAliasReceived " + agsProfile.alias);
		profile = agsProfile;
		loggingIn = false;
		loggedIn = true;
		LoginStateChangeEvent();
	}

	void PlayerAliasFailed( string error )
	{
		Debug.Log("GameCircle: PlayerAliasFailedEvent " + error);
		profile = null;
		loggingIn = false;
		loggedIn = false;
		LoginStateChangeEvent();
	}

	private static void LoginStateChangeEvent()
	{
		if (loginStateChangeEvent != null)
		{
			loginStateChangeEvent();
		}
	}

	public static System.Action loginStateChangeEvent;

	static  AGSProfile profile = null;
	static bool defaultShouldLogin;

	public static void AwardAchievement(string achievementId, float percentComplete)
	{
		if (CanUseGameCircle())
		{
			AGSAchievementsClient.UpdateAchievementProgress(achievementId, percentComplete);
		}
	}

	static void UpdateAchievementSucceeded(string achievementId)
	{
		Debug.Log("GC UpdateAchievementSucceeded " + achievementId);
	}

	static void UpdateAchievementFailed(string achievementId, string error)
	{
		Debug.Log("GC UpdateAchievementFailed " + achievementId + " " + error);
	}

	static void SubmitScoreSucceeded(string leaderboard)
	{
		Debug.Log("GC SubmitScoreSucceeded " + leaderboard);
	}
	
	static void SubmitScoreFailed(string leaderboard, string error)
	{
		Debug.Log("GC SubmitScoreFailed " + leaderboard + " " + error);
	}

	public static void SubmitScore(string leaderboardID, int score)
	{
		if (CanUseGameCircle())
		{
			// Ids get a fixed prefix, e.g. "Best" becomes "SDBest".
			leaderboardID = "SD" + leaderboardID;
			AGSLeaderboardsClient.SubmitScore(leaderboardID, score);
		}
	}

	/// <summary>
	/// Returns false when the overlay could not be shown, so the caller knows nothing opened.
	/// </summary>
	public static bool ShowAchievements()
	{
		if (CanUseGameCircle())
		{
			AGSAchievementsClient.ShowAchievementsOverlay();
			return true;
		}
		return false;
	}
}
