/*
 * Sends Facebook challenges. SendChallenges stores the score and level in singleton fields, shows
 * a sending dialog and opens the app request dialog. When that dialog completes, one beat-score
 * challenge is created for each chosen friend. Each creation reply removes its friend from the
 * pending list; when the list empties, or a 20 second timeout fires, Finish closes the dialog with
 * a result message, and the caller's finish callback runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Prime31;

public class FESendFBChallenge : UtilsMonoSingleton<FESendFBChallenge>
{
	public delegate void	SendChallengesFinish(string message);

	private int							ourScore;
	private ulong						metaData;
	private TFLevelDefinition			level;
	private DLeaderboard				leaderboard;
	private bool						creatingChallengesError;
	private SendChallengesFinish		finish;
	private int							numChallnges;
	private List<string>				creatingChallenges = new List<string>();
	private string						challengedFriendName = string.Empty;
	
	public override void Init()
	{
	}
	
	public static void SendChallenges(SendChallengesFinish finish, string users, TFLevelDefinition level, int ourScore, ulong metaData)
	{
		Debug.Log("SendChallenges " + users);

		FESendFBChallenge		sendChallenge = Instance;

		sendChallenge.creatingChallengesError = false;
		sendChallenge.numChallnges = 0;
		sendChallenge.ourScore = ourScore;
		sendChallenge.metaData = metaData;
		sendChallenge.level = level;
		sendChallenge.finish = finish;

		// Endless, main and freestyle levels challenge on the series leaderboard; other areas
		// leave leaderboard null and challenge on the level itself.
		if (level.LevelArea == TFLevelManager.AreaType.endless || level.LevelArea == TFLevelManager.AreaType.main || level.LevelArea == TFLevelManager.AreaType.freestyle)
		{
			string	s = TFLevelManager.Instance.GetLeaderboardID(level.LevelSeries, level.LevelArea, -1);
			Debug.Log("Challenge on leaderboard " + s);
			sendChallenge.leaderboard = DLeaderboard.GetLeaderboard(s);
		}
		else
		{
			sendChallenge.leaderboard = null;
		}

		FEQuestion.Instance.Ask(Language.Get("Sending"), string.Empty, string.Empty, null, null, true, FEQuestion.Characters.None);
		
		Dictionary<string, string>	parameters = new Dictionary<string, string>();
		
		string						levelName = DChallengeBase.GetLevelName(level);
		
		string						text = string.Format(Language.Get("FBChallengeTextNoLevelName"), FBUser.MainUser.name, ourScore, levelName);
		parameters.Add("message", text);
		parameters.Add("title", Language.Get("TitleFBSendChallenge"));
		parameters.Add("to", users);

		UFacebook.ShowDialog("apprequests", parameters, sendChallenge.FBDialogCompleteDelegate);
	}
	
	private void FBDialogCompleteDelegate(bool success, string requestID, List<string> users, object UserData)
	{
		Debug.Log("FBDialogCompleteDelegate " + success + "," + requestID);

		// Creation replies are matched against this list; Finish sets it to null so late replies
		// are ignored.
		creatingChallenges = users;
		
		// Start time out timer in case we don't get any call backs from facebook.
		{
			Debug.Log("About to start FESendFBChallengeTimeOut");

			float		timeOutLength = 20.0f;
			// Started before the success check, so the failure branch's Finish stops it again.
			// With an empty user list no reply arrives, and only the timeout closes the dialog.
			StartCoroutine("FESendFBChallengeTimeOut", timeOutLength);

			Debug.Log("FESendFBChallengeTimeOut started");
		}
		
		if (success)
		{
			Debug.Log("users " + users.ToString());
			Debug.Log("users count" + users.Count);

			foreach (string userID in users)
			{
				Debug.Log("Process " + userID);
				
				if (leaderboard != null)
				{
					Debug.Log("leaderboard " + leaderboard.ToString());
					Debug.Log("leaderboard ID " + leaderboard.ID);
					
					// The user ID is passed as callback data so ScoreChallengeCreated knows which
					// friend replied. Leaderboard endless1, request 123, friend 456 and score 900
					// give the data LBendless1,123_FB456,900.
					DChallengeFB.CreateBeatScoreChallenge("FB" + userID, ourScore,
							"LB" + leaderboard.ID + "," + requestID + "_FB" + userID + "," + ourScore,
							metaData, ScoreChallengeCreated, userID);
				}
				else
				{
					string			challengeData = DChallengeFB.CreateChallengeData(level, requestID, "FB" + userID, ourScore);
					
					DChallengeFB.CreateBeatScoreChallenge("FB" + userID, ourScore,
							challengeData, metaData, ScoreChallengeCreated, userID);
				}
			}
		}
		else
		{
			creatingChallengesError = true;
			
			Finish();
		}
	}

	private IEnumerator FESendFBChallengeTimeOut(float timeOutLength)
	{
		Debug.Log("Start time out timer");
		Debug.Log("length" + timeOutLength);

		//Pause for the specified seconds
		yield return new WaitForSeconds (timeOutLength);

		Debug.Log("Timed out");
		Finish(true);
	}

	private void ScoreChallengeCreated(bool success, Dictionary<string,object> data, object userData)
	{
		Debug.Log("ScoreChallengeCreated challenge success = " + success);

		string		id = userData as string;
		
		// Removed even on failure so the pending count still reaches zero.
		if (creatingChallenges != null && creatingChallenges.Contains(id))
		{
			creatingChallenges.Remove(id);
		}
		
		User		friend = null;
		
		if (success)
		{
			friend = FBUserBasic.GetSafeUser("FB" + id);
		}
		
		if (friend != null)
		{
			string		key;
			
			if (leaderboard != null)
			{
				string		leaderboardKey = DChallengeBase.GetLeaderboardKey(leaderboard, friend);
				
				key = DChallengeBase.MakeChallengedKey(leaderboardKey);
			}
			else
			{
				string		levelKey = DChallengeBase.GetLevelKey(level, friend);
				
				key = DChallengeBase.MakeChallengedKey(levelKey);
			}
			
			// Keeps the highest score this player has challenged the friend with: a stored 1200
			// against ourScore 900 stays 1200, and a stored 0 becomes 900.
			int			prevScore = TDPlayerPrefs.GetInt(key, 0);
			
			Debug.Log("Created challenge for user " + id + ", key=" + key + ", challenge score=" + ourScore + " prevScore = " + prevScore);

			if (prevScore < ourScore)
			{
				TDPlayerPrefs.SetInt(key, ourScore);
			}

			// The first successful friend's name is kept for the single-friend message.
			if (numChallnges == 0)
			{
				challengedFriendName = friend.name;
			}
			
			numChallnges++;
		}
		else
		{
			// One failed or unknown friend makes the whole send report an error, even if others
			// succeeded.
			creatingChallengesError = true;
			Debug.LogError("Created challenge for user " + id + " but can't find user!");
		}

		// A null list means Finish already ran, so later replies do nothing more.
		if (creatingChallenges != null && creatingChallenges.Count == 0)
		{
			Finish();
		}
	}
	
	private void Finish(bool timedOut = false)
	{
		if (timedOut == false)
		{
			// Stopped by name, which matches the string the coroutine was started with.
			base.StopCoroutine("FESendFBChallengeTimeOut");
		
			if (creatingChallengesError || numChallnges <= 0)
			{
				Debug.Log("Challenges Error");

				creatingChallenges = null;
				FEQuestion.Instance.Close(ChallengeSendingClosed, Language.Get("CreateChallengeError"));
				RenrivanTF.PassCheckpoint("CreateChallengeError");
			}
			else if (creatingChallenges != null && creatingChallenges.Count == 0)
			{
				Debug.Log("Challenges created");
				
				string		s = string.Empty;
				
				// One friend gives a message with their name; more friends give the count.
				if (numChallnges == 1)
				{
					s = string.Format(Language.Get("FriendChallenged"), challengedFriendName);
				}
				else
				{
					s = string.Format(Language.Get("FriendsChallenged"), numChallnges);
				}
				
				FEQuestion.Instance.Close(ChallengeSendingClosed, s);
				
				DChallengeFB.DownloadChallenges();
			}
		}
		else
		{
			Debug.Log("Challenges timeout");
			
			// Clearing the list keeps replies that arrive after the timeout from calling Finish
			// again.
			creatingChallenges = null;
			FEQuestion.Instance.Close(ChallengeSendingClosed, Language.Get("CreateChallengeTimeOut"));
		}
	}
	
	private void ChallengeSendingClosed(int answer, object userData)
	{
		Debug.Log("ChallengeSendingClosed");

		// finish is the callback stored by SendChallenges; it gets the dialog's closing user data
		// as a string.
		finish(userData as string);

		Debug.Log("ChallengeSendingClosed end");
	}
}
