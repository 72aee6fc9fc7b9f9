/*
 * Shows a daily reward button that unlocks once per day from rewardHour and otherwise displays a
 * countdown. Availability compares the start of the current reward period, formatted as text, with
 * the last claimed period stored under a single key. A press plays a rewarded ad when one is
 * available, then shows the award pop-up. The period is stored only in ShowAwardComplete, the
 * pop-up's completion callback.
 */
using UnityEngine;
using System;

public class FEDailyRewardBtn : MonoBehaviour
{
	/// <summary>
	/// Hour of day at which each reward period begins; 0 means midnight.
	/// </summary>
	private const int rewardHour = 0;

	public GameObject lockedSprite;
	public CCText availableText;

	private bool rewardAvailable;
	

	void Start()
	{
		rewardAvailable = false;
	}
	
	void OnEnable()
	{
		
		// cache the ad as it always takes ages to load
		UtilsMonoSingleton<Advertising>.Instance.IsV4VCAvailiable("DailyAward");
		ResetButton();
	}
	
	void OnAwake()
	{
		ResetButton();
	}

	void Update()
	{
		if(!rewardAvailable)
		{
			UpdateRemaingTime();
		}
	}
	
	void OnRelease(UIUser user)
	{
		if(IsDailyRewardAvaiable())
		{
			
			if (UtilsMonoSingleton<Advertising>.Instance.IsV4VCAvailiable("DailyAward") > 0)
			{
                UtilsMonoSingleton<Advertising>.Instance.ShowV4VC("DailyAward", false, 0, RewardDone);
			}
			else
			{
                // With no ad available, the reward is granted directly.
                RewardDone(null, true);
			}
		}
	}
	
	private void RewardDone(object userData, bool success)
	{
		FEMissionAward awardPopup = UtilsMonoSceneSingleton<FEResultsScreen>.Instance.GetAwardPopUp();
		// The success flag is not checked, so the pop-up shows whether or not the ad completed.
		awardPopup.Show(ShowAwardComplete, 1, 1, Language.Get("DailyAwardMessage"),"",1,false);	
	}
	
	public void ResetButton()
	{
		if(IsDailyRewardAvaiable())
		{
			rewardAvailable = true;
			lockedSprite.SetActive(false);
		}
		else
		{
			rewardAvailable = false;
			lockedSprite.SetActive(true);
			UpdateRemaingTime();
		}
	}
	
	private void UpdateRemaingTime()
	{
		TimeSpan remainingTime = GetTimeToNextReward();
		string tempString;


		// Dropping Days keeps the display to hours, minutes and seconds, e.g. 08:30:00 at 15:30
		// with rewardHour 0.
		TimeSpan sinceNewDay = new TimeSpan(remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
		tempString = Language.Get("AvailableText") + "\n"	+ sinceNewDay.ToString();
		
		availableText.Text = tempString;

	}

	void ShowAwardComplete()
	{
		string currentRewardString = GetCurrentRewardString();
		// Saving the current period makes IsDailyRewardAvaiable return false until the next period
		// starts.
		TDPlayerPrefs.SetString(GetLastDailyRewardKey(),currentRewardString); 
		ResetButton();
	}
	// calculates the amount of time until we can go for today's reward
	private TimeSpan GetTimeToNextReward()
	{
		DateTime currentTime = DateTime.Now;
		DateTime nextRewardStartTime = currentTime;
		// With rewardHour 0 this is always true, so the next reward is at tomorrow's midnight.
		if(DateTime.Now.Hour >= rewardHour)
		{
			nextRewardStartTime = nextRewardStartTime.Date.AddDays(1);
			nextRewardStartTime = nextRewardStartTime.Date.AddHours(rewardHour);
		}
		else {
			nextRewardStartTime = nextRewardStartTime.Date.AddHours(rewardHour);
		}
			
		return nextRewardStartTime - currentTime;
		
	}
	private bool IsDailyRewardAvaiable()
	{
		
		string currentRewardString = GetCurrentRewardString();
		string lastReward = TDPlayerPrefs.GetString(GetLastDailyRewardKey(),"none");
		
		if(currentRewardString.Equals(lastReward ))
		{
			return false;
		}
		
		return true;
	}
	
	private string GetCurrentRewardString()
	{
		DateTime currentRewardStartTime;
		GetCurrentRewardStartTime(out currentRewardStartTime);
		
		return currentRewardStartTime.ToString();
	}
	public void GetCurrentRewardStartTime(out DateTime startTime)
	{
		DateTime currentTime = DateTime.Now;
		TimeSpan supporterOneDayFromStart = new TimeSpan(1,0,0, 0);
		startTime = currentTime;
		// At 15:30 with rewardHour 0 the start is today at 00:00; before rewardHour it would be
		// yesterday at rewardHour.
		if(DateTime.Now.Hour >= rewardHour)
		{
			startTime = startTime.Date.AddHours(rewardHour);
		}
		else
		{
			startTime = startTime.Date.Subtract(supporterOneDayFromStart);
			startTime = startTime.Date.AddHours(rewardHour);
		}
	}
	
	private string GetLastDailyRewardKey()
	{
		return "lastDailyReward";	
	}
}
