using UnityEngine;

/// <summary>
/// Keeps each achievement's best progress (0 to 100) in TDPlayerPrefs and passes each rise on to
/// the networks: Google Play, GameCircle, Facebook (when complete) and HeyZap (when unlocked).
/// The network ids of achievement n are entry n of the arrays the scene sets; an achievement
/// without an id on a network is not sent there.
/// </summary>
public class TFAchievementManager : MonoBehaviour
{
	public string[] googlePlayIDs;
	public string[] gameCircleIDs;
	public string[] facebookIDs;
	public string[] heyZapIDs;

	static string GetKey(int achievement)
	{
		return "AchievementPercent" + achievement;
	}

	static string GetID(string[] ids, int achievement)
	{
		if (ids == null || achievement < 0 || achievement >= ids.Length || ids[achievement] == null || ids[achievement].Length == 0)
		{
			return null;
		}
		return ids[achievement];
	}

	/// <summary>
	/// Progress only rises; a lower percent than the saved one is ignored.
	/// </summary>
	public static void SetProgress(int achievement, float percent)
	{
		percent = Mathf.Clamp(percent, 0f, 100f);
		if (percent <= TDPlayerPrefs.GetFloat(GetKey(achievement), 0f))
		{
			return;
		}
		TDPlayerPrefs.SetFloat(GetKey(achievement), percent);

		TFAchievementManager mgr = FindObjectOfType(typeof(TFAchievementManager)) as TFAchievementManager;
		if (mgr == null)
		{
			return;
		}
		string id = GetID(mgr.googlePlayIDs, achievement);
		if (id != null && TFGooglePlayServices.Exists())
		{
			TFGooglePlayServices.Instance.SetAchievement(id, percent / 100f);
		}
		id = GetID(mgr.gameCircleIDs, achievement);
		if (id != null)
		{
			TFGameCircleManager.AwardAchievement(id, percent);
		}
		id = GetID(mgr.facebookIDs, achievement);
		if (id != null)
		{
			FBAchievement.SetProgress(id, percent / 100f);
		}
		id = GetID(mgr.heyZapIDs, achievement);
		if (id != null && percent >= 100f)
		{
			UtilsMonoSingleton<TFHeyZap>.Instance.UnlockAchievement(id);
		}
	}

	public static void Unlock(int achievement)
	{
		SetProgress(achievement, 100f);
	}
}
