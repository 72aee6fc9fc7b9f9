// Stands in for the HeyZap plug-ins (HeyzapAds, HZInterstitialAd, and the older Heyzap social
// class). There is no ad network here: a fetch answers "fetch_failed" and a show "failed" through
// the display listener on the next frame. Achievements unlocked are kept for tests to read.
using System.Collections.Generic;

public static class HeyzapAds
{
	public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1;

	public delegate void AdDisplayListener(string state, string tag);

	static AdDisplayListener listener;

	public static void start(int flags)
	{
	}

	public static void setDisplayListener(AdDisplayListener displayListener)
	{
		listener = displayListener;
	}

	internal static void Tell(string state, string tag)
	{
		SdkCallbacks.Later(() => { if (listener != null) listener(state, tag); });
	}
}

public static class HZInterstitialAd
{
	public static void fetch(string tag)
	{
		HeyzapAds.Tell("fetch_failed", tag);
	}

	public static void show(string tag)
	{
		HeyzapAds.Tell("failed", tag);
	}
}

public static class Heyzap
{
	/// <summary>Achievement ids unlocked, in order, for tests to read.</summary>
	public static readonly List<string> UnlockedAchievements = new List<string>();

	internal static void Reset()
	{
		UnlockedAchievements.Clear();
	}

	public static void unlockAchievements(string[] achievementIds)
	{
		foreach (string id in achievementIds)
			if (id.Length > 0 && !UnlockedAchievements.Contains(id))
				UnlockedAchievements.Add(id);
	}
}
