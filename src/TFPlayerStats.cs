using UnityEngine;

/// <summary>
/// The player's lifetime statistics, kept in TDPlayerPrefs. A stat may also be counted per object
/// type (a stunt, pickup or power-up); such an increase counts in the overall stat too. The best
/// and top stats keep the highest value given; the others add up.
/// </summary>
public class TFPlayerStats
{
	public enum StatType
	{
		distance,
		bestDistance,
		topHeight,
		goodJumps,
		numJumps = goodJumps,	// every jump is scored as landed (TFJumpStats.SetScores): one count
		rotation,
		stuntsStage1,
		stuntsStage2,
		pickups,
		nearMisses,
		powerupsUsed,
		moneyEarned,
		coins2Earned,
		levelGoals,
		missions,
		dailyChallenges,
	}

	public delegate void StatChanged(StatType changedStat, float newAmount, int objectType);
	public static event StatChanged StatChangedEvent;

	static string GetKey(StatType stat, int objectType)
	{
		return "Stat" + stat + (objectType >= 0 ? "_" + objectType : string.Empty);
	}

	public static float GetStat(StatType stat, int objectType = -1)
	{
		return TDPlayerPrefs.GetFloat(GetKey(stat, objectType), 0);
	}

	public static void IncreaseStat(StatType stat, float amount, int objectType = -1)
	{
		if (objectType >= 0)
		{
			Change(stat, amount, objectType);
		}
		Change(stat, amount, -1);
	}

	static void Change(StatType stat, float amount, int objectType)
	{
		float value = GetStat(stat, objectType);
		if (stat == StatType.bestDistance || stat == StatType.topHeight)
		{
			value = Mathf.Max(value, amount);
		}
		else
		{
			value += amount;
		}
		TDPlayerPrefs.SetFloat(GetKey(stat, objectType), value);
		if (StatChangedEvent != null)
		{
			StatChangedEvent(stat, value, objectType);
		}
	}
}
