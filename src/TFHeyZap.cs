/*
 * Keeps a comma-separated list of unlocked achievement IDs in player prefs and, when enabled,
 * sends that list to Heyzap on every unlock.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFHeyZap : UtilsMonoSingleton<TFHeyZap>
{
	bool heyZapEnabled;

	string currentAchievements = string.Empty;
	Dictionary<string, string> leaderboardIDs = new Dictionary<string, string>();


	public override void Init()
	{
		currentAchievements = TDPlayerPrefs.GetString("HZAchievements", string.Empty);
		Debug.Log("HeyZap enabled = " + heyZapEnabled);
	}

	public void EnsureInitialized()
	{
	}

	/// <summary>
	/// Unlocks the achievement.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void UnlockAchievement(string id)
	{
		if (!heyZapEnabled)
		{
			return;
		}

		// This is a substring test, so an ID that already appears inside a stored ID counts as
		// present and is not appended.
		if (!currentAchievements.Contains(id) )
		{
			if ( currentAchievements.Length > 0 )
			{
				currentAchievements = currentAchievements + ","+ id;
			}
			else
			{
				currentAchievements = id;
			}

			TDPlayerPrefs.SetString("HZAchievements", currentAchievements);
		}
		
		// The full accumulated list is sent each time, not just the new ID.
		Heyzap.unlockAchievements(currentAchievements.Split(new char[]{','}));
	}

	/// <summary>
	/// Submits the score.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="score">Score.</param>
	/// <param name="scoreHumanReadable">Score human readable.</param>
	public void SubmitScore( string id, int score, string scoreHumanReadable)
	{
	}
}
