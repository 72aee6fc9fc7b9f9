/*
 * Wraps the Google Play Games plugin as a scene singleton. Start fills a static table that maps
 * game leaderboard keys to Google IDs, and it subscribes to the plugin's sign-in, sign-out, score
 * and achievement events. SignInOut either starts authentication or signs out, and it stores a
 * destination and a metric label in static fields. The success or failure handler reads those
 * fields, logs the result and then resets them. Every sign-in outcome and every sign-out raises
 * loginStateChangeEvent. SetAchievement turns a 0..1 progress into plugin steps using metadata
 * that GetAchievement caches on demand, and the unlock and increment success handlers write their
 * results back into that cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFGooglePlayServices : UtilsMonoSceneSingleton<TFGooglePlayServices> {
	public enum SignInDestinations {
		None,
		Achievements,
	}
	
	
	/// <summary>
	/// Maps the game's own leaderboard keys to Google Play IDs. It is static, so every instance
	/// shares it, and Start clears and refills it.
	/// </summary>
	static Dictionary<string, string> leaderboardIDToGoogleId = new Dictionary<string, string>();

	const string metricSystem = "System";

	/// <summary>
	/// Where to go once authentication succeeds. SignInOut sets it, and either authentication
	/// outcome resets it to None.
	/// </summary>
	static SignInDestinations signinDestination = SignInDestinations.None;
	public static event System.Action loginStateChangeEvent = null;

	/// <summary>
	/// True from the moment SignInOut requests authentication until a success or failure callback
	/// arrives. Signing out does not change it.
	/// </summary>
	static bool isSigningIn = false;

	/// <summary>
	/// Per-instance cache of achievement metadata keyed by achievement ID. It is emptied on each
	/// successful sign-in and refilled by GetAchievement when needed.
	/// </summary>
	Dictionary<string, GPGAchievementMetadata> achievementData = new Dictionary<string, GPGAchievementMetadata>();

	static GPGPlayerInfo playerInfo = new GPGPlayerInfo();
	/// <summary>
	/// Label spliced into metric event names, e.g. "GooglePlay" + "System" + "SignInFail". A
	/// caller-supplied label lasts for one sign-in attempt only.
	/// </summary>
	static string metric = metricSystem;

	override public void Init () {
	}

	static public string UserName { get { return playerInfo.name; } }

	public void SubmitScore (string leaderboardID, long score) {
		// A score for an unmapped key, or one sent while signed out, is dropped silently.
		if ( IsSignedIn() && leaderboardIDToGoogleId.ContainsKey(leaderboardID) ) {
			PlayGameServices.submitScore(leaderboardIDToGoogleId[leaderboardID], score);
		}
	}

	public void Start () {
		// Clearing first matters because the dictionary is static: adding "leaderboard1" again to
		// a table that still holds it would throw on a second Start.
		leaderboardIDToGoogleId.Clear();
		leaderboardIDToGoogleId.Add("leaderboard1", "YOUR_LEADERBOARD_ID");

		GPGManager.authenticationSucceededEvent += OnAuthenticationSucceded;
		GPGManager.authenticationFailedEvent += OnAuthenticationFailed;

		GPGManager.submitScoreFailedEvent += OnSubmitScoreFailedEvent;
		GPGManager.submitScoreSucceededEvent += OnSubmitScoreSucceededEvent;

		GPGManager.userSignedOutEvent += OnSignedOut;

		PlayGameServices.setWelcomeBackToastSettings(GPGToastPlacement.top, 0);
		PlayGameServices.setAchievementToastSettings(GPGToastPlacement.top, 0);

		GPGManager.unlockAchievementFailedEvent += OnUnlockAchievementFailed;
		GPGManager.unlockAchievementSucceededEvent += OnUnlockAchievementSucceeded;
		GPGManager.incrementAchievementFailedEvent += OnIncrementAchievementFailed;
		GPGManager.incrementAchievementSucceededEvent += OnIncrementAchievementSucceeded;
	}
	
	void OnAuthenticationFailed ( string error ) {
		isSigningIn = false;
		signinDestination = SignInDestinations.None;
		TFMetrics.LogEvent("GooglePlay"+ metric +"SignInFail", false);
		metric = metricSystem;

		if ( null != loginStateChangeEvent ) {
			loginStateChangeEvent();
		}
	}
	
	void OnAuthenticationSucceded ( string user_id ) {
		isSigningIn = false;
		achievementData.Clear();

		// Refreshes the static player info that UserName reads.
		playerInfo = PlayGameServices.getLocalPlayerInfo();
		TFMetrics.LogEvent("GooglePlay"+ metric +"SignInSuccess", false);
		metric = metricSystem;
		if ( null != loginStateChangeEvent ) {
			loginStateChangeEvent();
		}

		// Only Achievements has a follow-up action. Any other destination does nothing here and is
		// simply cleared below.
		switch ( signinDestination ) {
			case SignInDestinations.Achievements:
				PlayGameServices.showAchievements();
				break;
		}

		signinDestination = SignInDestinations.None;
	}

	void OnSubmitScoreFailedEvent( string id, string error ) {
		Debug.Log("Score submit fail " + error);
	}
	
	void OnSubmitScoreSucceededEvent( string id, Dictionary<string,object> data  ) {
	}
	
	
	/// <summary>
	/// Returns cached metadata if present. On a miss it fetches all achievement metadata from the
	/// plugin, adds only IDs not already cached, and checks once more. It returns null if the ID is
	/// still unknown.
	/// </summary>
	GPGAchievementMetadata GetAchievement ( string id ) {
		if ( achievementData.ContainsKey( id ) ) {
			return achievementData[id];
		}

		// populate achievements now when needed
		List<GPGAchievementMetadata> metadata = PlayGameServices.getAllAchievementMetadata();
		foreach( GPGAchievementMetadata ach in metadata ) {
			if ( !achievementData.ContainsKey( ach.achievementId ) ) {
				achievementData.Add( ach.achievementId, ach );
			}
		}

		if ( achievementData.ContainsKey( id ) ) {
			return achievementData[id];
		}

		Debug.Log("GPGP31 No Google Play Achivement "+ id +" curently logged");

		return null;
	}
	
	void OnSignedOut() {
		Debug.Log("GPGP31 OnSignedOut");
		if ( null != loginStateChangeEvent ) {
			loginStateChangeEvent();
		}
	}
	
	static public bool IsSignedIn () {
		return PlayGameServices.isSignedIn();
	}

	static public bool IsSigningIn () {
		return isSigningIn;
	}

	/// <summary>
	/// The metric parameter hides the static field, so the field is set through the class name. On
	/// sign-out the passed label is logged first, and then the field reverts to System.
	/// </summary>
	static public void SignInOut( bool signIn, SignInDestinations destination = SignInDestinations.None, string metric = "None") {
		Debug.Log("GPGP31 SignInOut "+ signIn);
		if ( signIn ) {
			isSigningIn = true;
			signinDestination = destination;
			TFGooglePlayServices.metric = metric;
			PlayGameServices.authenticate();
		}
		else {
			TFMetrics.LogEvent("GooglePlay"+ metric +"SignOut", false);
			PlayGameServices.signOut();
			if ( null != loginStateChangeEvent ) {
				loginStateChangeEvent();
			}
			TFGooglePlayServices.metric = metricSystem;
		}
	}

	public void SetAchievement( string id, float progress ) {
		bool forceShowNotification = true;
		if ( !IsSignedIn() ) {
			return;
		}

		GPGAchievementMetadata achievement = GetAchievement( id );
		if ( null != achievement ) {
			// An achievement with zero steps is treated as having one step, so progress 1 gives
			// newSteps 1 and anything below 0.5 rounds to 0. With 10 steps, progress 0.37 gives
			// newSteps 4.
			float amount = Mathf.Max(1f, achievement.numberOfSteps);
			float newSteps = Mathf.Round(progress * amount);
			Debug.Log("GPGP31 Achievement "+ id +"state = "+ achievement.state +"completedSteps="+ achievement.completedSteps +" numberOfSteps ="+ amount);
			// Progress only moves forward. With 4 steps already complete, the call above does
			// nothing; with 2 complete, it increments by 2.
			if ( newSteps > achievement.completedSteps ) {
				// The requested progress is stored now so that the increment success handler can
				// derive completedSteps from it.
				achievement.progress = progress;
				Debug.Log("GPGP31 a.numberOfSteps "+ achievement.numberOfSteps);
				if ( 0 == achievement.numberOfSteps ) {
					
					Debug.Log("GPGP31 unlockAchievement "+ id +", "+ forceShowNotification);
					PlayGameServices.unlockAchievement( id, forceShowNotification);
				}
				else {
					Debug.Log("GPGP31 incrementAchievement "+ id +", "+ Mathf.RoundToInt(newSteps - achievement.completedSteps));
					PlayGameServices.incrementAchievement( id, Mathf.RoundToInt(newSteps - achievement.completedSteps) );
				}
			}
		}
		else {
			Debug.Log("GPGP31 No Google Play Achivement "+ id +" curently logged");
		}
	}
	
	void OnUnlockAchievementFailed( string id, string error ) {
		Debug.Log("GPGP31  OnUnlockAchievementFailed "+ id +", "+ error);
	}
	
	void OnUnlockAchievementSucceeded( string id, bool newlyUnlocked ) {
		Debug.Log("GPGP31  OnUnlockAchievementSucceeded "+ id);
		GPGAchievementMetadata achievement = GetAchievement( id );
		if ( null != achievement ) {
			// Marks the cached entry as fully complete, so later SetAchievement calls for it find
			// nothing left to add.
			achievement.progress = 1.0f;
			achievement.completedSteps = achievement.numberOfSteps;
		}
	}
	
	void OnIncrementAchievementFailed( string id, string error ) {
		Debug.Log("GPGP31  OnIncrementAchievementFailed "+ id +", "+ error);
	}
	
	void OnIncrementAchievementSucceeded( string id, bool newlyUnlocked ) {
		Debug.Log("GPGP31  OnIncrementAchievementSucceeded "+ id);
		GPGAchievementMetadata achievement = GetAchievement( id );
		if ( null != achievement ) {
			// Recomputes the completed steps from the progress stored by SetAchievement; for
			// example, 10 steps × 0.37 rounds to 4.
			achievement.completedSteps = Mathf.Round(achievement.numberOfSteps * achievement.progress);
		}
	}
}
