/*
 * Decides when to ask the player for a store rating, paced by their total jump count. It asks once
 * every askEvery jumps since the last ask, where askEvery comes from a player pref with a server
 * default of 15. The answer handler records when it asked and stops, lowers or backs off later
 * asks.
 */
using UnityEngine;

public class FEAskRate
{
	private static bool asking = false;
	private static string versionID = "0";
	private static string appID = "YOUR_APP_ID";
	private static string bundleID = "YOUR_BUNDLE_ID";

	public static bool AskForRatings()
	{
		// While a question is already on screen, it reports true without asking again.
		if(asking)
		{
			return true;
		}

		if(FirstScene.IsSplashClosed())
		{
			if(TDPlayerPrefs.GetInt("NeverAskToRateAgain", 0) == 1)
			{
				return false;
			}

			string ratedVersion = TDPlayerPrefs.GetString("RatedVersion", string.Empty);
			
			// A player who has rated the current versionID is not asked again for that version.
			if(ratedVersion.CompareTo(versionID) == 0)
			{
				return false;
			}

			int numJumps = (int)TFPlayerStats.GetStat(TFPlayerStats.StatType.numJumps, -1);
			int lastAsked = TDPlayerPrefs.GetInt("LastAskedToRate", 0);
			int askEvery = TDPlayerPrefs.GetInt("AskEvery", ServerStats.GetInt("AskEvery", 15));
			
			// Example: with lastAsked 0 and askEvery 15, the first ask comes at 15 jumps. After a
			// "not now" at 15, with AskEvery unset, the next comes at 15 + 100 = 115.
			if(numJumps - lastAsked >= askEvery)
			{
				string question;

				if(lastAsked == 0)
				{
					question = Language.Get("AskForReview");
				}
				else
				{
					question = Language.Get("AskForAnotherReview");
				}
				
				asking = true;
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(question, Language.Get("ButtonNever"), Language.Get("ButtonRate"), Language.Get("ButtonNotNow"), RateThisAppAnswer, null, 
				                                                 true, FEQuestion.Characters.Sponser, false, null);
			}
		}

		// True only if a question is open, either now or from an earlier call.
		return asking;
	}

	private static void RateThisAppAnswer(int answer, System.Object userData)
	{
		asking = false;

		int numJumps = (int)TFPlayerStats.GetStat(TFPlayerStats.StatType.numJumps, -1);

		// Jumps are recorded for every answer, so the spacing restarts from this point.
		TDPlayerPrefs.SetInt("LastAskedToRate", numJumps);

		switch(answer) 
		{
			case 1:
			{
				// Answer 1 stops every future ask.
				TDPlayerPrefs.SetInt("NeverAskToRateAgain", 1);
				break;
			}
			case 2:
			{
				DoRate();
				TDPlayerPrefs.SetString("RatedVersion", versionID);
				TDPlayerPrefs.SetInt("AskEvery", 50);
				break;
			}
			default:
			{
				// Any other answer doubles the interval, starting from 50 if none is stored. Each
				// repeat of this answer pushes the next ask further off.
				TDPlayerPrefs.SetInt("AskEvery", TDPlayerPrefs.GetInt("AskEvery", 50) * 2);
				break;
			}
		}
	}

	private static void DoRate()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=" + bundleID);
	}
}
