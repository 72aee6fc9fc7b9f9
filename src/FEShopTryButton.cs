using UnityEngine;
using System;

public class FEShopTryButton : MonoBehaviour
{
	const int trialHour = 0; // is a time that subscription trial ends, for example 0 equal 00:00 time (12 midnight) every day,  2 4:00, 4 6:00, 12 noon etc

	public FEShop shop;
		
	public bool IsTrialAvaiable()
	{
		// The coming of splash (3.7.0) and significant IAP promotion triggered the removal of timed trials
		return false;
	}

	public void TryBike(UIUser user)
	{
		TrialUsed();
		// TrialUsed runs before the level switch so the trial start is saved even if the level
		// change does not return here.
		ShopItemBike bike = shop.currentItem as ShopItemBike;		
        TFStuntTutorial.didEnterStuntSchoolFromClickingOnLevel = false;

		TFLevelManager lm = TFLevelManager.Instance;
		lm.GoToEndlessLevelTryBike(bike, 0.4f, 0.7f);	// modify camera position to incline slightly down
	}

	void TrialUsed()
	{
		string currentTrialString = GetCurrentTrialString();
		// Stored as DateTime.ToString, so reading it back depends on the device culture at write
		// and read time.
		TDPlayerPrefs.SetString(GetLastTrialKey(), currentTrialString);
	}

	string GetCurrentTrialString()
	{
		DateTime startTime;
		GetCurrentTrialStartTime(out startTime);
		return startTime.ToString();
	}

	/// <summary>
	/// Start of the current trial window: today at trialHour, or yesterday at trialHour if that
	/// hour has not yet come. With trialHour 0 the first branch always runs, giving local midnight
	/// today.
	/// </summary>
	public void GetCurrentTrialStartTime(out DateTime startTime)
	{
		DateTime now = DateTime.Now;
		TimeSpan oneDay = new TimeSpan(1, 0, 0, 0);
		startTime = now;
		if (DateTime.Now.Hour >= trialHour)				// trialHour is fixed when we change settings for all trials it should be changed for all trials at once
			startTime = startTime.Date.AddHours(trialHour);
		else
		{
			startTime = startTime.Date.Subtract(oneDay);
			startTime = startTime.Date.AddHours(trialHour); 
		}
	}

	string GetLastTrialKey()
	{
		return("lastBikeTrial");
	}
}
