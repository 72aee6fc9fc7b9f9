/*
 * Tracks the user's Facebook achievements in a static map keyed by achievement ID. GetAchievements
 * requests the user's achievements and empties the map, then AchievementsProcess fills it from the
 * response with every entry marked awarded. SetProgress posts an award once progress reaches 1 and
 * records it, so the same ID is not posted twice. Only one fetch may be in flight; the pending
 * callback marks that state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Prime31;

public class FBAchievement
{
	private bool awarded;
	private int achievementNo;
	private string id;

	private FBAchievement(int no, string id, bool awarded)
	{
		achievementNo = no;
		this.id = id;
		this.awarded = awarded;
	}

	private static Dictionary<string, FBAchievement> achievements = new Dictionary<string, FBAchievement>();
	
	/// <summary>
	/// Reads the achievement number from the a= field of the entry's url query; a url ending in
	/// ?x=1&amp;a=7 yields 7. Entries with no a= field or no id are skipped, as are IDs already
	/// mapped.
	/// </summary>
	private static void Add(Dictionary<string, object> h)
	{
		int	no = -1;
		
		if (h.ContainsKey("url"))
		{
			string	s = h["url"].ToString();
			string[]	urlParts = s.Split('?');
			
			if (urlParts.Length > 1)
			{
				string[]	urlFields = urlParts[1].Split('&');
			
				foreach (string urlField in urlFields)
				{
					string[]	urlFieldSplit = urlField.Split('=');
					
					if (urlFieldSplit.Length > 1)
					{
						if (urlFieldSplit[0].CompareTo("a") == 0 && int.TryParse(urlFieldSplit[1], out no))
						{
							break;
						}
					}
				}
			}
		}
		
		string	id = string.Empty;
		
		if (h.ContainsKey("id"))
		{
			id = h["id"].ToString();
		}
		
		if (no != -1 && id.Length > 0 && !achievements.ContainsKey(id))
		{
			achievements.Add(id, new FBAchievement(no, id, true));
		}
	}

	public static void SetProgress(string achievementID, float progress)
	{
		// Only a completed achievement is posted, and only while the RewardFBA option is on and a
		// Facebook session is valid.
		if (progress >= 1.0f && FEToggleOption.GetOption("RewardFBA", 1) && SocialSystemManager.Instance.IsFBLoggedIn())
		{
			FBAchievement	fbAchievement;
			
			if (achievements.ContainsKey(achievementID))
			{
				fbAchievement = achievements[achievementID];
			
				if (fbAchievement.awarded)
				{
					return;
				}
			}
			else
			{
				// An ID missing from the last fetch is added unawarded so Award can mark it, and
				// later calls for it then return early.
				fbAchievement = new FBAchievement(-1, achievementID, false);
				achievements.Add(achievementID, fbAchievement);
			}
			
			fbAchievement.Award();
		}	
	}

	private void Award()
	{
		Facebook.instance.post("me/achievements?achievement=" + id, AwardResult);
		// Marked awarded right after posting, without waiting for AwardResult, so a repeat call
		// before the reply still does not post again.
		awarded = true;
	}
	
	private void AwardResult(string s, object o)
	{
	}
	
	private static Action	fbGetAchievementsDelegate = null;

	//	mark - GetAchievements
	public static void GetAchievements(Action del)
	{
		// A second call while one is pending is rejected, and its callback never runs.
		if (fbGetAchievementsDelegate != null)
		{
			Debug.LogError("GetAchievements called when one already in progress");
			return;
		}
	
		fbGetAchievementsDelegate = del;
		Dictionary<string, object>	achievementParam = new Dictionary<string, object>();
		achievementParam.Add("app_id_filter", UFacebook.APP_ID);
		Facebook.instance.get("me/achievements", achievementParam, AchievementsProcess);
		achievements.Clear();
	}
	
	private static void AchievementsProcess(string name, object data)
	{
		if (data != null)
		{
			Dictionary<string, object> h = data as Dictionary<string, object>;
			
			if (h != null && h.ContainsKey("data"))
			{
				List<object> l = h["data"] as List<object>;
				
				foreach (object o in l)
				{
					if (o != null)
					{
						Dictionary<string, object>	listItem = o as Dictionary<string, object>;
						
						if (listItem != null && listItem.ContainsKey("achievement"))
						{
							Add(listItem["achievement"] as Dictionary<string, object>);
						}
					}
				}
			}
		}
		else
		{
			Debug.Log("AchievementsProcess Error - " + name);
		}

		// The pending callback is cleared before it runs, so the callback itself may start a new
		// GetAchievements.
		Action	del = fbGetAchievementsDelegate;
		fbGetAchievementsDelegate = null;

		if (del != null)
		{
			del();
		}
	}
}
