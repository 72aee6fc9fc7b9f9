// Stands in for the Prime31 Google Play Game Services plug-in (PlayGameServices, GPGManager,
// GPGAchievementMetadata, GPGPlayerInfo, GPGToastPlacement). There is no Google account here:
// authenticate() fails unless a test has called SetAccountForTest; then it signs in that player,
// whose achievements are the ones the test gave. Answers come through GPGManager's events on the
// next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The achievement list is only reached through Find, which returns null while signed out, so
/// unlock and increment then fail with "Not signed in". getAllAchievementMetadata hands out copies,
/// so changes made by callers don't touch the stored state. Increments are capped at numberOfSteps:
/// with 10 steps and 8 completed, adding 5 gives 10, progress 1 and a newly unlocked achievement.
/// </summary>
public enum GPGToastPlacement
{
	top
}

public class GPGPlayerInfo
{
	public string playerId;
	public string name;
}

public class GPGAchievementMetadata
{
	public string achievementId;
	/// <summary>0 unlocked, 1 revealed, 2 hidden.</summary>
	public int state = 1;
	public int type;
	public float completedSteps;
	/// <summary>0 for an achievement that is unlocked in one go.</summary>
	public int numberOfSteps;
	public float progress;

	internal GPGAchievementMetadata Copy()
	{
		return (GPGAchievementMetadata)MemberwiseClone();
	}
}

public static class PlayGameServices
{
	static GPGPlayerInfo account;
	static List<GPGAchievementMetadata> achievements = new List<GPGAchievementMetadata>();
	static bool signedIn;

	/// <summary>Scores submitted while signed in (leaderboard id, score), for tests to read.</summary>
	public static readonly List<KeyValuePair<string, long>> SubmittedScores = new List<KeyValuePair<string, long>>();
	/// <summary>How often the achievements screen was asked for while signed in.</summary>
	public static int AchievementsShown;

	/// <summary>Test only: the player the next authenticate() signs in, with the achievements
	/// defined for the game on the service (their state, steps and completed steps).</summary>
	public static void SetAccountForTest(string playerId, string name, params GPGAchievementMetadata[] gameAchievements)
	{
		account = new GPGPlayerInfo { playerId = playerId, name = name };
		achievements = new List<GPGAchievementMetadata>(gameAchievements);
	}

	internal static void Reset()
	{
		account = null;
		achievements = new List<GPGAchievementMetadata>();
		signedIn = false;
		SubmittedScores.Clear();
		AchievementsShown = 0;
	}

	public static void setWelcomeBackToastSettings(GPGToastPlacement placement, int offset)
	{
	}

	public static void setAchievementToastSettings(GPGToastPlacement placement, int offset)
	{
	}

	public static void authenticate()
	{
		if (account == null)
		{
			SdkCallbacks.Later(() => GPGManager.Raise(GPGManager.authenticationFailedEvent, "No Google account on this device"));
			return;
		}
		signedIn = true;
		string id = account.playerId;
		SdkCallbacks.Later(() => GPGManager.Raise(GPGManager.authenticationSucceededEvent, id));
	}

	public static bool isSignedIn()
	{
		return signedIn;
	}

	public static void signOut()
	{
		if (!signedIn)
			return;
		signedIn = false;
		SdkCallbacks.Later(() => { if (GPGManager.userSignedOutEvent != null) GPGManager.userSignedOutEvent(); });
	}

	public static GPGPlayerInfo getLocalPlayerInfo()
	{
		return signedIn ? new GPGPlayerInfo { playerId = account.playerId, name = account.name } : new GPGPlayerInfo();
	}

	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		List<GPGAchievementMetadata> list = new List<GPGAchievementMetadata>();
		if (signedIn)
			foreach (GPGAchievementMetadata a in achievements)
				list.Add(a.Copy());
		return list;
	}

	public static void showAchievements()
	{
		if (signedIn)
			AchievementsShown++;
	}

	public static void submitScore(string leaderboardId, long score)
	{
		if (!signedIn)
		{
			SdkCallbacks.Later(() => GPGManager.Raise(GPGManager.submitScoreFailedEvent, leaderboardId, "Not signed in"));
			return;
		}
		SubmittedScores.Add(new KeyValuePair<string, long>(leaderboardId, score));
		Dictionary<string, object> data = new Dictionary<string, object> { { "leaderboardId", leaderboardId }, { "score", score } };
		SdkCallbacks.Later(() => { if (GPGManager.submitScoreSucceededEvent != null) GPGManager.submitScoreSucceededEvent(leaderboardId, data); });
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		GPGAchievementMetadata a = Find(achievementId);
		if (a == null)
		{
			SdkCallbacks.Later(() => GPGManager.Raise(GPGManager.unlockAchievementFailedEvent, achievementId, signedIn ? "Unknown achievement" : "Not signed in"));
			return;
		}
		bool newlyUnlocked = a.state != 0;
		a.state = 0;
		a.completedSteps = a.numberOfSteps;
		a.progress = 1f;
		SdkCallbacks.Later(() => GPGManager.Raise(GPGManager.unlockAchievementSucceededEvent, achievementId, newlyUnlocked));
	}

	public static void incrementAchievement(string achievementId, int numSteps)
	{
		GPGAchievementMetadata a = Find(achievementId);
		if (a == null || a.numberOfSteps == 0)
		{
			string error = a == null ? (signedIn ? "Unknown achievement" : "Not signed in") : "Not an incremental achievement";
			SdkCallbacks.Later(() => GPGManager.Raise(GPGManager.incrementAchievementFailedEvent, achievementId, error));
			return;
		}
		a.completedSteps = Math.Min(a.numberOfSteps, a.completedSteps + numSteps);
		a.progress = a.completedSteps / a.numberOfSteps;
		bool newlyUnlocked = a.state != 0 && a.completedSteps >= a.numberOfSteps;
		if (newlyUnlocked)
			a.state = 0;
		SdkCallbacks.Later(() => GPGManager.Raise(GPGManager.incrementAchievementSucceededEvent, achievementId, newlyUnlocked));
	}

	static GPGAchievementMetadata Find(string id)
	{
		if (!signedIn)
			return null;
		return achievements.Find(a => a.achievementId == id);
	}
}

public class GPGManager : MonoBehaviour
{
	public static Action<string> authenticationSucceededEvent;
	public static Action<string> authenticationFailedEvent;
	public static Action userSignedOutEvent;
	public static Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static Action<string, string> submitScoreFailedEvent;
	public static Action<string, bool> unlockAchievementSucceededEvent;
	public static Action<string, string> unlockAchievementFailedEvent;
	public static Action<string, bool> incrementAchievementSucceededEvent;
	public static Action<string, string> incrementAchievementFailedEvent;

	internal static void Raise<T>(Action<T> e, T a) { if (e != null) e(a); }
	internal static void Raise<T1, T2>(Action<T1, T2> e, T1 a, T2 b) { if (e != null) e(a, b); }
}
