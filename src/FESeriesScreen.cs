using UnityEngine;

/// <summary>
/// The series (tour) screen: a run of consecutive levels.
/// </summary>
public class FESeriesScreen : UtilsMonoSceneSingleton<FESeriesScreen>
{
	public FETourCompleted tourCompleted;

	/// <summary>
	/// A run on a level with a leaderboard has ended: its score is shown, submitted and set
	/// against the friends' challenges.
	/// </summary>
	public void RunEnded(int score)
	{
		TFLevelDefinition def = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;
		if (UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLeaderboardID(def.LevelSeries, def.LevelArea, -1).Length > 0)
		{
			tourCompleted.Show(score, this);
		}
	}

	/// <summary>
	/// A retry in a series costs fuel; without it the fuel shop opens and the retry is refused.
	/// </summary>
	public static void ChargeToRetry(System.Action<bool> answered, bool retrying)
	{
		FEInfoBar infoBar = UtilsMonoSceneSingleton<FEInfoBar>.Instance;
		bool charged = infoBar.UsePetrol(1, retrying);
		if (!charged)
		{
			infoBar.OutOfFuelResponse(0, null);
		}
		answered(charged);
	}

	/// <summary>
	/// Challenges friends to beat the series score.
	/// </summary>
	public void OnChalleneg()
	{
		TFLevelDefinition def = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;
		string leaderboardKey = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLeaderboardID(def.LevelSeries, def.LevelArea, -1);
		UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.Open(DLeaderboard.GetLeaderboard(leaderboardKey), FESendChallengeScreen.Modes.SendChallenge);
	}
}
