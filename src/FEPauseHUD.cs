/*
 * Runs the in-game pause popup, which can show the pause menu, a buy-back-in offer with a
 * countdown, or any other content passed in. Display freezes the game by setting Time.timeScale to
 * zero and shows the content through FEPopUp. Hide animates the popup out, and HiddenSoUnpause
 * then restores the saved time scale. A small state machine (idle, paused, animatingOut) makes
 * Toggle ignore requests while the popup is hiding. A separate boast flow takes a screenshot,
 * posts it to Facebook with a 45 second real-time timeout, and ends in PostImageCompleted
 * whichever way the post finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Prime31;

public class FEPauseHUD : UtilsMonoSceneSingleton<FEPauseHUD> 
{
	public UtilsScene scene;
	public GameObject noMessageButtons;
	public GameObject withMessageButtons;
	public GameObject buyBackInButtons;
	public GameObject missions;
	public GameObject message;
	public CCText[] missionText;
	public FESliderBar[] missionsProgress;
	public Transform[] activeMissionStars;
	public Transform[] completedMissionStars;
	public CCText messageChallengeTitle;
	public CCText messageChallengeNumber;
	public TDQStretch messageChallengePic;
	public CCText messageJumpDistanceTitle;
	public CCText messageJumpDistanceNumber;
	public CCText messagePBTitle;
	public CCText messagePBNumber;
	public CCText screenTitle;
	public CCText levelTitle;
	public CCText buyInText;
	public CCText buyInAmount;
	public TDQStretch buyInCurrency;
	public GameObject distanceSummary;
	public CCText currentDistance;
	public CCText bestDistance;

	public float popUpHeight = 1000.0f;
	/// <summary>
	/// Length in seconds of the buy-back-in window that DisplayBuyBackIn starts.
	/// </summary>
	private const float timeToBuyBackIn = 10.0f;
	/// <summary>
	/// Time scale saved by Display and put back by HiddenSoUnpause once the popup has hidden.
	/// </summary>
	private float prevTimeScale;
	private PauseState pauseState;
	/// <summary>
	/// Seconds left to buy back in; zero means no countdown is running, and Hide sets it to zero to
	/// stop the countdown.
	/// </summary>
	private float buyBackInTimer;
	/// <summary>
	/// Object last passed to Display; comparing it with this HUD's own object decides whether the
	/// pause menu itself is the content.
	/// </summary>
	private GameObject contents;
	public CCText countdownText;
	/// <summary>
	/// Real-clock time of the last Update; DisplayBuyBackIn sets it so that the first tick only
	/// counts time since the offer opened.
	/// </summary>
	private float lastRealTime;
	
	/// <summary>
	/// animatingOut counts as paused in IsPaused, yet Toggle neither shows nor hides in that state,
	/// so the game stays frozen until the hide animation finishes.
	/// </summary>
	enum PauseState
	{
		idle,
		paused,
		animatingOut
	}

	public override void Init()
	{
		buyBackInTimer = 0.0f;
		pauseState = PauseState.idle;
	}
	
	void Update () 
	{
		// Uses the real clock because timeScale is zero while paused. Time only counts down while
		// the popup on screen is this content, yet lastRealTime advances every frame, so time
		// spent under another popup is never subtracted later.
		if(buyBackInTimer > 0.0f)
		{
			if(FEPopUp.GetCurrentPopupDetails() != null && FEPopUp.GetCurrentPopupDetails().showHide == contents)
			{
				// Just update from the real clock if the time to buy back in is running
				buyBackInTimer -= Time.realtimeSinceStartup - lastRealTime;
			}
			lastRealTime = Time.realtimeSinceStartup;
			if(buyBackInTimer <= 0.0f)
			{
				// Bike must be forfeited
				buyBackInTimer = 0.0f;
				// Toggle hides the popup because the state is paused; the game manager is then
				// told the bike was not bought back.
				Toggle();
				TFGameMgr.Instance.BuyBackInAnswer(false);
			}
			if(countdownText)
			{
				// "F0" rounds to whole seconds, so 9.6 seconds left shows as "10".
				countdownText.Text = buyBackInTimer.ToString("F0");
			}
		}
	}

	/// <summary>
	/// Hides every pause-menu panel and message title, for when other content borrows the popup.
	/// </summary>
	void HidePauseMenu()
	{
		withMessageButtons.SetActive(false);
		noMessageButtons.SetActive(false);
		buyBackInButtons.SetActive(false);
		missions.SetActive(false);
		messageChallengeTitle.gameObject.SetActive(false);
		messageJumpDistanceTitle.gameObject.SetActive(false);
		messagePBTitle.gameObject.SetActive(false);
		distanceSummary.SetActive(false);
	}

	public void Display(GameObject contents, float popUpHeight, bool buyBackIn=false, System.Action<object,bool> onShowHide=null)
	{
		this.contents = contents;
		pauseState = PauseState.paused;
		TFSoundMgr.Instance.GoToPause(true);
		distanceSummary.SetActive(false);
		// Only the pause menu picks a button set: the buy-back set, the set with a message when
		// active challenges exist, or the plain set otherwise.
		if(contents == this.gameObject)
		{
			scene.RenableRecursivelyDisabledGameObjects();
			FEInfoBar.Instance.Visible = true;
			bool hasActiveChallenges = SetMissions();
			if(buyBackIn)
			{
				withMessageButtons.SetActive(false);
				noMessageButtons.SetActive(false);
				buyBackInButtons.SetActive(true);
				SetMessageText(buyBackIn);
			}
			else if(hasActiveChallenges)
			{
				withMessageButtons.SetActive(true);
				noMessageButtons.SetActive(false);
				buyBackInButtons.SetActive(false);
				SetMessageText(buyBackIn);
				if(countdownText)
				{
					countdownText.gameObject.SetActive(false);
				}
			}
			else
			{
				withMessageButtons.SetActive(false);
				noMessageButtons.SetActive(true);
				buyBackInButtons.SetActive(false);
				if(countdownText)
				{
					countdownText.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			HidePauseMenu();
		}
		// The current scale is saved before it is set to zero, so HiddenSoUnpause can restore
		// whatever speed the game ran at.
		prevTimeScale = Time.timeScale;
		Time.timeScale = 0.0f;
		FEPopUp.Instance.Show(popUpHeight, contents, onShowHide, null);
	}
	
	public void Hide()
	{
		buyBackInTimer = 0.0f;
		pauseState = PauseState.animatingOut;
		bool showInfoBar = true;
		FEPopUp.Instance.Hide(HiddenSoUnpause, showInfoBar);
	}
	
	/// <summary>
	/// userData decides whether the info bar is hidden; null counts as true. The scene is only
	/// disabled again when the pause menu itself was shown, mirroring the re-enable in Display.
	/// </summary>
	public void HiddenSoUnpause(object userData)
	{
		bool showInfoBar = true;
		if(userData != null)
			showInfoBar = (bool) userData;
		if(contents == this.gameObject)
		{
			if (showInfoBar)
			FEInfoBar.Instance.Visible = false;
			scene.RecursivelyDisable();
		}
		TFSoundMgr.Instance.GoToPause(false);
		pauseState = PauseState.idle;
		Time.timeScale = prevTimeScale;
	}

	public void Toggle()
	{
		Toggle(this.gameObject, popUpHeight, null);
	}

	public void Toggle(GameObject contents, float popUpHeight, System.Action<object,bool> onShowHide)
	{
		if(pauseState == PauseState.paused)
		{
			Hide();
		}
		else if(pauseState == PauseState.idle)
		{
			Display(contents, popUpHeight, false, onShowHide);
		}
	}

	/// <summary>
	/// Shows the pause menu again without touching pause state or time scale.
	/// </summary>
	public void ReShowWhilePaused()
	{
		FEPopUp.Instance.Show(popUpHeight, gameObject, null, null);
	}

	public bool IsPaused()
	{
		return pauseState == PauseState.paused || pauseState == PauseState.animatingOut;
	}

	/// <summary>
	/// Fills one mission row for each active challenge and returns whether any exist. The arrays
	/// must hold at least as many entries as there are active challenges, and completedMissionStars
	/// must hold at least five.
	/// </summary>
	bool SetMissions()
	{
		int numActiveChallenges = TFChallengeMgr.Instance.GetNumActiveChallenges();
		if(numActiveChallenges > 0)
		{
			missions.SetActive(true);
			for(int i = 0; i < numActiveChallenges; ++i)
			{
				missionText[i].Text = TFChallengeMgr.Instance.GetChallengeString(i);
				if(activeMissionStars[i])
				{
					if(TFChallengeMgr.Instance.IsActiveChallengeCompleted(i))
					{
						// Stars are shown or hidden through their scale: one shows the star and
						// zero hides it.
						activeMissionStars[i].localScale = new Vector3(1.0f, 1.0f, 1.0f);
					}
					else
					{
						activeMissionStars[i].localScale = new Vector3(0.0f, 0.0f, 0.0f);
					}
				}
				float currentValue = 0;
				float maxValue = 0;
				if(TFChallengeMgr.Instance.GetChallengeProgress(i, out currentValue, out maxValue))
				{
					missionsProgress[i].gameObject.SetActive(true);
					missionsProgress[i].Max = maxValue;
					missionsProgress[i].CurrentValue = currentValue;
				}
				else
				{
					missionsProgress[i].gameObject.SetActive(true);
					missionsProgress[i].Max = maxValue;
					missionsProgress[i].CurrentValue = currentValue;
				}
			}
			// Only the remainder after dividing by five is shown, so 7 completed challenges light
			// 2 of the 5 stars.
			int numCompleted = TFChallengeMgr.Instance.GetNumCompletedChallenges(false, TFBikeManager.Instance.CurrentBike.id) % 5;
			for(int i = 0; i < 5; ++i)
			{
				if(i < numCompleted)
				{
					completedMissionStars[i].localScale = new Vector3(1.0f, 1.0f, 1.0f);
				}
				else
				{
					completedMissionStars[i].localScale = new Vector3(0.0f, 0.0f, 0.0f);
				}
			}

			return true;
		}
		else
		{
			missions.SetActive(false);
		}
		return false;
	}

	void SetMessageText(bool buyBackIn = false)
	{
		if(!buyBackIn)
		{
			// Begins at int.MaxValue so that the first matching challenge always wins; the strict
			// comparison then keeps the lowest score, and on a tie the first one found stays.
			// Scores 500, 300 and 300 pick the first 300.
			int highestScore = int.MaxValue; // Choose the lowest score first
			DChallengeBase bestChallenge = null;
			
			var challenges = TFLevelManager.Instance.CurrentLevel.challenges;
			DLeaderboard leaderboard = DLeaderboard.GetLeaderboard("leaderboard1");

			challenges = leaderboard.challenges;
					
			foreach(var challenge in challenges)
			{
				// A challenge counts only when it is pending, the main user is the one challenged,
				// and a challenger exists.
				if(challenge.GetState() == DChallengeBase.States.Pending && challenge.GetScore() < highestScore)
				{
					User challenged = challenge.GetChallenged();
					if(challenged != null && challenged.IsMainUser())
					{
						User challenger = challenge.GetChallenger();
						if(challenger != null)
						{
							highestScore = challenge.GetScore();
							bestChallenge = challenge;
						}
					}
				}
			}
			if(bestChallenge != null)
			{
				messageChallengeTitle.gameObject.SetActive(true);
				messageJumpDistanceTitle.gameObject.SetActive(false);
				messagePBTitle.gameObject.SetActive(false);
				messageChallengeTitle.Text = string.Format(Language.Get("LoadingChallenge"), bestChallenge.GetChallenger().name);
				messageChallengeNumber.Text = highestScore.ToString();
				messageChallengePic.Bitmap = bestChallenge.GetChallenger().GetPicture();
				SetEndlessDistanceAndScores(buyBackIn);
			}
			else
			{
				// With no challenge to show, the level's personal best is shown if one is set;
				// otherwise the distance summary is shown.
				if(TFLevelManager.Instance.CurrentLevel.HasPBBeenSet())
				{
					int score = TFLevelManager.Instance.CurrentLevel.GetScore();
					messageChallengeTitle.gameObject.SetActive(false);
					messageJumpDistanceTitle.gameObject.SetActive(false);
					messagePBTitle.gameObject.SetActive(true);
					messagePBTitle.Text = Language.Get("PersonalBestTitle");
					messagePBNumber.Text =  score.ToString();
				}
				else
				{
					messageChallengeTitle.gameObject.SetActive(false);
					messagePBTitle.gameObject.SetActive(false);
					SetEndlessDistanceAndScores(buyBackIn);
				}
			}
		}
		else
		{			
			SetEndlessDistanceAndScores(buyBackIn);
			messageChallengeTitle.gameObject.SetActive(false);
			messageJumpDistanceTitle.gameObject.SetActive(false);
			messagePBTitle.gameObject.SetActive(false);
			
			// The buy-in cost is shown in yellow after the coin symbol.
			buyInAmount.Text = SpecialChars.CoinSoup() + SpecialChars.MakeYellow(TFBuyBackIn.GetCost().ToString());
		}
		
		if(levelTitle != null)
		{
			levelTitle.gameObject.SetActive(false);
		}
		if(screenTitle != null)
		{
			if(buyBackIn)
			{
				screenTitle.Text = Language.Get("BuyBackInTitle");
			}
			else
			{
				screenTitle.Text = Language.Get("GamePaused");
			}
		}
	}

	/// <summary>
	/// The casts drop fractions, so a distance of 123.9 shows as "123M".
	/// </summary>
	void SetEndlessDistanceAndScores(bool buyBackIn)
	{
		int currentDistance = (int)TFJumpStats.Instance.GetCurrentDistance();
		int bestDistance = (int)TFPlayerStats.GetStat(TFPlayerStats.StatType.bestDistance,-1);

		int currentScore = TFJumpStats.Instance.GetCurrentScore();
		int bestScore = TFLevelManager.Instance.CurrentLevel.GetScore();

		distanceSummary.SetActive(true);
		this.currentDistance.Text = currentDistance.ToString() + "M";
		this.bestDistance.Text = bestDistance.ToString() + "M";
	}
	
	/// <summary>
	/// The timer is armed before Display, and Display then sees buyBackIn as true and picks the
	/// buy-back buttons.
	/// </summary>
	public void DisplayBuyBackIn()
	{
		lastRealTime = Time.realtimeSinceStartup;
		buyBackInTimer = timeToBuyBackIn;
		Display(this.gameObject, popUpHeight, true);
		if(countdownText)
		{
			countdownText.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The failure events are hooked before the post starts, and each of them ends the flow through
	/// DialogFailed. PostImageCompleted unhooks them so they do not pile up across boasts.
	/// </summary>
	void DoPostImage(byte[] image)
	{
		int distance = (int)TFJumpStats.Instance.GetCurrentDistance();
		
		Debug.Log("DoPostImage");
		string text = string.Format(Language.Get("FBBoast"), distance);
		string filePath = Application.persistentDataPath + "/Screenshot.png";
	 	FacebookManager.dialogFailedEvent += DialogFailed;
		FacebookManager.graphRequestFailedEvent += DialogFailed;
		FacebookManager.shareDialogFailedEvent += DialogFailed;
		FacebookManager.loginFailedEvent += DialogFailed;
		Facebook.instance.postImage(image, text, PostImageCompleted);
	}
	
	/// <summary>
	/// Wraps a failure as a dictionary with an "error" key, so PostImageCompleted treats it as a
	/// failed post.
	/// </summary>
	void DialogFailed(P31Error error)
	{
		Dictionary<string,object> data = new Dictionary<string, object>();
		data.Add("error",error.message);
		PostImageCompleted(string.Empty, data);
	}

	/// <summary>
	/// Counts on the real clock because the game may be frozen by a zero time scale. When the time
	/// runs out it passes an empty string as the result object, which PostImageCompleted reads as a
	/// timeout.
	/// </summary>
	IEnumerator TimeOut(float timeOutLength)
	{ 
		Debug.Log("Start time out timer");
		Debug.Log("length" + timeOutLength);
		float t = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - t < timeOutLength)
		{
			yield return new WaitForEndOfFrame();
		}
		Debug.Log("Timed out");
		PostImageCompleted(string.Empty, string.Empty);
    }
	
	void PostImageCompleted(string s, object o)
	{
		FacebookManager.dialogFailedEvent -= DialogFailed;
		FacebookManager.graphRequestFailedEvent -= DialogFailed;
		FacebookManager.shareDialogFailedEvent -= DialogFailed;
		FacebookManager.loginFailedEvent -= DialogFailed;
		Debug.Log("Post completed " + s + ", " + o);
		Dictionary<string,object> dict = o as Dictionary<string,object>;
		if(dict != null)
		{
			foreach(var kp in dict)
			{
				Debug.Log(kp.Key + "=" + kp.Value);
			}
		}
		// An "id" in the result marks a successful post; the timeout coroutine is stopped by name,
		// which works because OnBoast started it by name.
		if(dict != null && dict.ContainsKey("id"))
		{
			StopCoroutine("TimeOut");
			Debug.Log("id =" + dict["id"]);
			// Coins are only awarded when the server value is positive and the "GivenBonusCoins"
			// preference is still zero.
			int dewsToAward = ServerStats.GetInt("FBPostAward",250);
			if(dewsToAward > 0 && PlayerPrefs.GetInt("GivenBonusCoins",0) == 0)
			{
				FEQuestion.Instance.Close(Closed,string.Format(Language.Get("PostedBoastBonus"),dewsToAward));
				FEInfoBar.AwardCoins(dewsToAward);
				// Only award bonus once ever...
				PlayerPrefs.SetInt("GivenBonusCoins",dewsToAward);
			}
			else
			{
				FEQuestion.Instance.Close(Closed,Language.Get("PostedBoast"));
			}
			RenrivanTF.PassCheckpoint("BoastSuccess");
		}
		else
		{
			// A string result comes from the timeout itself, so only other results need the
			// coroutine stopped.
			if(!(o is string))
				StopCoroutine("TimeOut");
			
			if(dict != null && dict.ContainsKey("error"))
			{
				RenrivanTF.PassCheckpoint("BoastFail");
				FEQuestion.Instance.Close(Closed,Language.Get("PostedBoastFailed"));
			}
			else
			{
				RenrivanTF.PassCheckpoint("BoastSilent");
				// Passing null makes Closed skip the follow-up dialog, so a post with neither an
				// id nor an error ends silently.
				FEQuestion.Instance.Close(Closed, null);
			}
		}
	}
	
	/// <summary>
	/// Shows a follow-up dialog with an Ok button when the object is a non-empty string.
	/// </summary>
	void Closed(int answer, object o)
	{
		string message = o as string;
		if (message != null && message.Length > 0)
		{
			FEQuestion.Instance.Ask(message, Language.Get("Ok"));
		}
	}

	/// <summary>
	/// Without a Facebook login the handler only starts a connection and returns, so the player
	/// must press boast again. Otherwise it shows a waiting dialog, starts the 45 second timeout,
	/// and passes DoPostImage to the screenshot as its callback.
	/// </summary>
	void OnBoast(UIUser user)
	{
		if(!SocialSystemManager.Instance.IsFBLoggedIn())
		{
			SocialSystemManager.Instance.ConnectToFaceBook(true,"Boast");
			return;
		}
		
		RenrivanTF.PassCheckpoint("Boast");
		int distance = (int)TFJumpStats.Instance.GetCurrentDistance();
		FEQuestion.Instance.Ask(string.Format(Language.Get("PostingBoast"),distance));
		StartCoroutine("TimeOut",45);
		TFGameMgr.Instance.takeScreenShot.Process(distance.ToString()+"m", null, DoPostImage);
	}

}
