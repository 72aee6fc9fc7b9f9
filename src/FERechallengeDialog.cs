/*
 * Shows a post-run popup that pays out completed challenges, then submits the score to
 * leaderboards. Show walks the completed challenges and rewards and removes each one the new score
 * satisfies. For Facebook challengers it also gathers their IDs and avatars. It picks a message by
 * how many challenges were Facebook or other. Closing the popup awards the coins. Once the hide
 * finishes, the gathered Facebook users are sent new challenges unless the first answer cleared
 * the list, and the caller's callback runs at the end of that chain.
 */
using System.Collections.Generic;
using UnityEngine;

public class FERechallengeDialog : MonoBehaviour
{
	public TDQStretch [] avatars;
	public CCText message;

	public GameObject fbButtons;
	public GameObject gcButtons;

	public delegate void AwardCompleteCallback();
	private AwardCompleteCallback callback;

	private int totalCoins;

	private TFLevelDefinition level;
	private int ourScore;
	private ulong metaData;

	private string fbUserList = string.Empty;

	public float popUpHeight = 1200f;

	/// <summary>
	/// Returns true only when at least one challenge paid coins and the popup was shown; the
	/// leaderboard submission below runs either way.
	/// </summary>
	public bool Show(AwardCompleteCallback callback, DChallengeBase[] completed, int ourScore, ulong metaData, TFLevelDefinition level)
	{
		bool visible = false;
		this.callback = callback;
		this.level = level;
		this.ourScore = ourScore;
		this.metaData = metaData;

		gameObject.SetActive(true);

		TFSoundMgr.Instance.PlayMusic("HitRamp", true);
		
		int numFB = 0;
		int numGC = 0;
		DChallengeBase firstFb = null;
		DChallengeBase firstGC = null;
		int numAvatarsUsed = 0;

		totalCoins = 0;
		fbUserList = string.Empty;
		int firstChallengeersScore = 0;
		foreach(DChallengeBase challenge in completed)
		{
			int userAwardCoins = 0;
			int challengeScore = challenge.GetScore();

			// Each challenge the new score satisfies is removed afterwards even when it pays no
			// coins, but only paying ones count toward the message and avatars.
			if (challenge.ConsiderNewScore(ourScore, metaData))
			{				
				userAwardCoins = challenge.GetRewardCoins();
				if (userAwardCoins > 0)
				{					
					challenge.MarkAsRewarded(challengeScore);

					totalCoins += userAwardCoins;
					if (challenge is DChallengeFB)
					{
						FBUserBasic fB = challenge.GetChallenger() as FBUserBasic;
						// The comma-separated ID list is checked with a substring test to avoid
						// adding the same user twice.
						if (fB != null && !fbUserList.Contains(fB.FaceBookID))
						{
							if (fbUserList.Length > 0)
							{
								fbUserList += ",";
							}
							fbUserList += fB.FaceBookID;
						}

						if (numAvatarsUsed < avatars.Length)
						{
							avatars[numAvatarsUsed].gameObject.SetActive(true);
							avatars[numAvatarsUsed++].Bitmap = challenge.GetChallenger().GetPicture();
						}

						if (firstFb == null)
						{
							firstFb = challenge;
							firstChallengeersScore = challengeScore;
						}

						numFB++;
					}
					else
					{
						if (firstGC == null)
						{
							firstGC = challenge;
							// A non-Facebook score fills the difference only when nothing has set
							// it yet, and a later first Facebook challenger still overwrites it.
							if (firstChallengeersScore == 0)
							{
								firstChallengeersScore = challengeScore;
							}
						}
						numGC++;
					}
				} 
				challenge.Remove();
			}
		}

		if (numGC + numFB > 0)
		{
			// one more 
			if ((numAvatarsUsed & 0x01) == 0x01)
			{
				// With an odd number of avatars shown, one more slot is used for the player's own
				// picture so they pair up, e.g. 3 used turns on slot 3. Without a non-default main
				// user picture the counter is not advanced, and the loop below switches that slot
				// off again.
				avatars[numAvatarsUsed].gameObject.SetActive(true);
				if(FBUser.MainUser != null && !FBUser.MainUser.IsDefaultPicture())
					avatars[numAvatarsUsed++].Bitmap = FBUser.MainUser.GetPicture();
			}

			/* Switch off any remaining images */
			while (numAvatarsUsed < avatars.Length)
			{
				avatars[numAvatarsUsed++].gameObject.SetActive(false);
			}

			string msg;

			string coins = SpecialChars.MakeYellow(SpecialChars.CoinDyslexic(false)+ totalCoins.ToString());
			// Example: our score 1500 against a first challenger score of 1200 gives 300 for the
			// single-challenge message.
			int scoreDiff = ourScore - firstChallengeersScore; 

			if (numFB > 0)
			{
				fbButtons.SetActive(true);
				gcButtons.SetActive(false);
				// The singular text applies only when that Facebook challenge is the sole one;
				// mixed cases use the plural text with the combined count.
				if (numFB + numGC == 1)
				{
					Debug.Log("ourScore = " + ourScore + " challenge score =" + firstFb.GetScore() + ", diff=" + scoreDiff);
					msg = string.Format(Language.Get("CompleteChallengeFB1"), coins, firstFb.GetChallenger().name, scoreDiff);
				}
				else
				{
					msg = string.Format(Language.Get("CompleteChallengeFBm"), coins, numFB+numGC);
				}
			}
			else
			{
				fbButtons.SetActive(false);
				gcButtons.SetActive(true);
				if (numGC == 1)
				{
					msg = string.Format(Language.Get("CompleteChallengeGC1"), coins, firstGC.GetChallenger().name, scoreDiff);
				}
				else
				{
					msg = string.Format(Language.Get("CompleteChallengeGCm"), coins, numGC);
				}
			}

			message.Text = msg;
			FEPopUp.Instance.Show(popUpHeight, gameObject);
			visible = true;
		}
		
		// Submit it to the leaderboard
		if (level.LevelArea == TFLevelManager.AreaType.area1 &&
		    level.LevelSeries == 5)
		{
			// Submit it to the leaderboard
			DLeaderboard.GetLeaderboard("leaderboard0").SubmitScore(ourScore, metaData);
		}
		else if (level.LevelArea == TFLevelManager.AreaType.endless)
		{
			// Endless levels look up a per-level leaderboard ID; a null or empty ID skips every
			// service submission.
			string id = TFLevelManager.Instance.GetLeaderboardID(level.LevelSeries, level.LevelArea, level.LevelNumber);
			
			if (id != null && id.Length > 0)
			{
				if (TFGooglePlayServices.Exists())
				{
					TFGooglePlayServices.Instance.SubmitScore(id, ourScore);
				}
		
				// The formatted distance string is passed only to the HeyZap submission.
				string score_meters = ourScore.ToString();
				score_meters = string.Format(Language.Get("DistanceMeters"), score_meters);
				
				TFHeyZap.Instance.SubmitScore(id, ourScore, score_meters);

				TFGameCircleManager.SubmitScore(id, ourScore);

				DLeaderboard leaderboard = DLeaderboard.GetLeaderboard(id);
				leaderboard.SubmitScore(ourScore, metaData);
				
				// Listeners are raised here, right after the local leaderboard takes the score.
				if (leaderboard.scoresUpdatedEvent != null)
				{
					leaderboard.scoresUpdatedEvent(leaderboard);
				}
			}
		}
				
		return visible;
	}

	/// <summary>
	/// Clearing the list makes HideComplete skip sending challenges and go straight to the
	/// callback.
	/// </summary>
	void OnAnswer1() // If this only this dialog gets closed
	{
		fbUserList = string.Empty;
		Hide();
	}

	void OnAnswer2() // If we should try to challenger the others
	{
		Hide();
	}

	private void Hide()
	{
		// Coins are awarded as soon as the hide starts, before the popup finishes closing.
		FEInfoBar.AwardCoins(totalCoins);

		FEPopUp.Instance.Hide(HideComplete);
	}

	private void HideComplete(object userData)
	{
		gameObject.SetActive(false);

		if (fbUserList.Length > 0)
		{
			FESendFBChallenge.SendChallenges(SendFinished, fbUserList, level, ourScore, metaData);
		} 
		else 
		{
			Finished();
		}
	}

	private void SendFinished(string message)
	{
		if (message != null && message.Length > 0)
		{
			// A non-empty message from sending is shown as a notice, and the callback waits until
			// it is dismissed.
			FEQuestion.Instance.Ask(message, Language.Get("ButtonOk"), string.Empty, ErrorFinished, null, true, FEQuestion.Characters.None);
		}
		else
		{
			Finished();
		}
	}

	private void ErrorFinished(int answer, object userData)
	{
		Finished();
	}

	private void Finished()
	{
		if (callback != null)
		{
			callback();
		}
	}
}
