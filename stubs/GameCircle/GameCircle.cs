// Stands in for the Amazon GameCircle plug-in (AGSClient, AGSProfilesClient, AGSLeaderboardsClient,
// AGSAchievementsClient, AGSProfile, GameCircleManager). There is no Amazon account here: Init
// reports the service not ready unless a test has called AGSClient.SetAccountForTest; then the
// service is ready, the profile request answers with that alias, and scores and achievement
// progress are kept. Answers come through the clients' events on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AGSProfile
{
	public string alias;
	public string playerId;
}

public class GameCircleManager : MonoBehaviour
{
}

public static class AGSClient
{
	internal static AGSProfile account;
	static bool ready;

	public static event Action ServiceReadyEvent;
	public static event Action<string> ServiceNotReadyEvent;

	/// <summary>Test only: the player signed in on the device, whom the service reports once
	/// initialised.</summary>
	public static void SetAccountForTest(string alias)
	{
		account = new AGSProfile { alias = alias, playerId = alias };
	}

	internal static void Reset()
	{
		account = null;
		ready = false;
		AGSLeaderboardsClient.SubmittedScores.Clear();
		AGSAchievementsClient.Progress.Clear();
		AGSAchievementsClient.OverlaysShown = 0;
	}

	public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
	{
		if (account == null)
		{
			SdkCallbacks.Later(() => { if (ServiceNotReadyEvent != null) ServiceNotReadyEvent("No Amazon account on this device"); });
			return;
		}
		ready = true;
		SdkCallbacks.Later(() => { if (ServiceReadyEvent != null) ServiceReadyEvent(); });
	}

	public static bool IsServiceReady()
	{
		return ready;
	}
}

public static class AGSProfilesClient
{
	public static event Action<AGSProfile> PlayerAliasReceivedEvent;
	public static event Action<string> PlayerAliasFailedEvent;

	public static void Initialize()
	{
	}

	public static void RequestLocalPlayerProfile()
	{
		if (!AGSClient.IsServiceReady())
		{
			SdkCallbacks.Later(() => { if (PlayerAliasFailedEvent != null) PlayerAliasFailedEvent("Service not ready"); });
			return;
		}
		AGSProfile p = new AGSProfile { alias = AGSClient.account.alias, playerId = AGSClient.account.playerId };
		SdkCallbacks.Later(() => { if (PlayerAliasReceivedEvent != null) PlayerAliasReceivedEvent(p); });
	}
}

public static class AGSLeaderboardsClient
{
	/// <summary>Scores submitted while the service was ready (leaderboard id, score).</summary>
	public static readonly List<KeyValuePair<string, long>> SubmittedScores = new List<KeyValuePair<string, long>>();

	public static event Action<string> SubmitScoreSucceededEvent;
	public static event Action<string, string> SubmitScoreFailedEvent;

	public static void Initialize()
	{
	}

	public static void SubmitScore(string leaderboardId, long score)
	{
		if (!AGSClient.IsServiceReady())
		{
			SdkCallbacks.Later(() => { if (SubmitScoreFailedEvent != null) SubmitScoreFailedEvent(leaderboardId, "Service not ready"); });
			return;
		}
		SubmittedScores.Add(new KeyValuePair<string, long>(leaderboardId, score));
		SdkCallbacks.Later(() => { if (SubmitScoreSucceededEvent != null) SubmitScoreSucceededEvent(leaderboardId); });
	}
}

public static class AGSAchievementsClient
{
	/// <summary>Highest progress (percent) reported per achievement id while the service was ready.</summary>
	public static readonly Dictionary<string, float> Progress = new Dictionary<string, float>();
	public static int OverlaysShown;

	public static event Action<string> UpdateAchievementSucceededEvent;
	public static event Action<string, string> UpdateAchievementFailedEvent;

	public static void Initialize()
	{
	}

	public static void UpdateAchievementProgress(string achievementId, float progress)
	{
		if (!AGSClient.IsServiceReady())
		{
			SdkCallbacks.Later(() => { if (UpdateAchievementFailedEvent != null) UpdateAchievementFailedEvent(achievementId, "Service not ready"); });
			return;
		}
		float old;
		if (!Progress.TryGetValue(achievementId, out old) || progress > old)
			Progress[achievementId] = progress;
		SdkCallbacks.Later(() => { if (UpdateAchievementSucceededEvent != null) UpdateAchievementSucceededEvent(achievementId); });
	}

	public static void ShowAchievementsOverlay()
	{
		if (AGSClient.IsServiceReady())
			OverlaysShown++;
	}
}
