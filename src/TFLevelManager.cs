using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The level registry and the player's progress through it. The series, areas and levels are the
/// TFLevelSeries/TFLevelArea/TFLevelDefinition objects of the loaded LevelDefinitions scene; the
/// saved values live in TDPlayerPrefs under the keys that TFLevelDefinition and TFLevelUnlock* use.
/// </summary>
public class TFLevelManager : UtilsMonoSceneSingleton<TFLevelManager>
{
	/// <summary>
	/// The areas keyed into level names ("S1group1L3") come first: TFLevelDefinition parses the
	/// first 13 values only. MapArea defaults to 5, the first group.
	/// </summary>
	public enum AreaType
	{
		none,
		main,
		endless,
		freestyle,
		challenges,
		group1,
		group2,
		group3,
		group4,
		group5,
		group6,
		group7,
		arena,
		custom,
		Championship,
		Skater,
		area1,
		dragster2012,
	}

	/// <summary>
	/// The stadium, where the daily challenge is played, is the hub of the map.
	/// </summary>
	public static class LevelArea
	{
		public const AreaType Hub = AreaType.arena;
	}

	public enum LevelInProgressStates
	{
		None,
		InProgress,
		Scored,
	}

	public delegate void NewHighScoreDelegate(int prevPBBikeID, int[] prevPBBikeParts, int newPBBikeID, int[] newPBBikeParts);
	public static event NewHighScoreDelegate NewHighScoreEvent;

	// Bitmaps of the areas, indexed by AreaType, as the scene sets them
	public TDBitmap[] areaBitmaps;

	Dictionary<int, TFLevelSeries> series = new Dictionary<int, TFLevelSeries>();
	List<TFLevelUnlockBase> pendingUnlocks = new List<TFLevelUnlockBase>();
	List<TFChallengeBase> disabledGoals = new List<TFChallengeBase>();
	bool unlockingFinished;

	TFLevelDefinition currentLevel;
	string loadedScene;

	static int consecutiveProgress;
	static int consecutiveSeries;
	static AreaType consecutiveArea;

	const int bikeIDBits = 8;

	public override void Init()
	{
		FindSeries();
	}

	void FindSeries()
	{
		series.Clear();
		foreach (TFLevelSeries s in FindObjectsOfType(typeof(TFLevelSeries)))
		{
			if (s.areas.Count == 0)
			{
				s.Init();
			}
			series[s.seriesNum] = s;
		}
	}

	public TFLevelSeries GetSeries(int seriesNum)
	{
		TFLevelSeries s;
		if (!series.TryGetValue(seriesNum, out s) || s == null)
		{
			FindSeries();
			series.TryGetValue(seriesNum, out s);
		}
		return s;
	}

	public TFLevelArea GetArea(int seriesNum, AreaType area)
	{
		TFLevelSeries s = GetSeries(seriesNum);
		if (s == null || !s.areas.ContainsKey(area))
		{
			return null;
		}
		return s.areas[area];
	}

	public TFLevelDefinition GetLevel(int seriesNum, AreaType area, int level)
	{
		TFLevelArea a = GetArea(seriesNum, area);
		if (a == null || level < 1 || level > a.GetNumLevels())
		{
			return null;
		}
		return a.GetLevel(level);
	}

	IEnumerable<TFLevelDefinition> AllLevels()
	{
		FindSeries();
		foreach (TFLevelSeries s in series.Values)
		{
			foreach (TFLevelArea a in s.areas.Values)
			{
				foreach (TFLevelDefinition ld in a.Levels)
				{
					if (ld != null)
					{
						yield return ld;
					}
				}
			}
		}
	}

	/// <summary>
	/// Until a level is set, the one last set as current is picked again once its scene is loaded.
	/// </summary>
	public TFLevelDefinition CurrentLevel
	{
		get
		{
			if (currentLevel == null)
			{
				string key = TDPlayerPrefs.GetString("CurrentLevel", string.Empty);
				if (key.Length > 3)
				{
					currentLevel = GetLevel(TFLevelDefinition.GetSeriesFromLevelNameKey(key), (AreaType)TFLevelDefinition.GetAreaFromLevelNameKey(key), TFLevelDefinition.GetLevelNoFromLevelNameKey(key));
				}
			}
			return currentLevel;
		}
	}

	public AreaType CurrentArea
	{
		get { return CurrentLevel != null ? currentLevel.LevelArea : AreaType.none; }
	}

	public int CurrentSeriesNum
	{
		get { return CurrentLevel != null ? currentLevel.LevelSeries : 0; }
	}

	public int CurrentLevelNum
	{
		get { return CurrentLevel != null ? currentLevel.LevelNumber : 0; }
	}

	public void SetCurrentLevel(int seriesNum, AreaType area, int level)
	{
		TFLevelDefinition ld = GetLevel(seriesNum, area, level);
		if (ld == null)
		{
			Debug.LogError("No level S" + seriesNum + area + "L" + level);
			return;
		}
		currentLevel = ld;
		TDPlayerPrefs.SetString("CurrentLevel", ld.GetLevelNameKey());
	}

	/// <summary>
	/// Picks the daily challenge track of the area, the level that carries a TFDailyChallange.
	/// </summary>
	public void SetCurrentLevel(int seriesNum, AreaType area, TFTrackTypes track)
	{
		TFLevelArea a = GetArea(seriesNum, area);
		if (a != null && track == TFTrackTypes.DAILY_CHALLANGE)
		{
			foreach (TFLevelDefinition ld in a.Levels)
			{
				if (ld != null && ld.IsDailyChallenge())
				{
					SetCurrentLevel(seriesNum, area, ld.LevelNumber);
					return;
				}
			}
		}
		Debug.LogError("No " + track + " track in S" + seriesNum + area);
	}

	/// <summary>
	/// The first unlocked level of the area not yet completed, else the last unlocked one, else
	/// level 1.
	/// </summary>
	public void SetLevelToNextInArea(int seriesNum, AreaType area)
	{
		int num = GetNumLevels(seriesNum, area);
		int next = 1;
		for (int i = 1; i <= num; ++i)
		{
			if (!IsLevelUnLocked(seriesNum, area, i))
			{
				break;
			}
			next = i;
			if (!IsLevelCompleted(seriesNum, area, i))
			{
				break;
			}
		}
		SetCurrentLevel(seriesNum, area, next);
	}

	public void SetRetryLevel()
	{
		if (CurrentLevel != null)
		{
			SetCurrentLevel(CurrentSeriesNum, CurrentArea, CurrentLevelNum);
			SetLevelInProgress(CurrentSeriesNum, CurrentArea, CurrentLevelNum);
		}
	}

	public int GetNumLevels(int seriesNum, AreaType area)
	{
		TFLevelArea a = GetArea(seriesNum, area);
		return a != null ? a.GetNumLevels() : 0;
	}

	public float GetNumLevelsCompleted(int seriesNum, AreaType area)
	{
		TFLevelArea a = GetArea(seriesNum, area);
		return a != null ? a.GetNumLevelsCompleted() : 0;
	}

	public bool IsLevelUnLocked(int seriesNum, AreaType area, int level)
	{
		TFLevelDefinition ld = GetLevel(seriesNum, area, level);
		return ld != null && ld.GetUnlocked();
	}

	public bool IsLevelNewlyUnLocked(int seriesNum, AreaType area, int level)
	{
		TFLevelDefinition ld = GetLevel(seriesNum, area, level);
		return ld != null && ld.GetNewlyUnlocked();
	}

	/// <summary>
	/// Completed as TFLevelArea counts it: the score reaches the one-star target.
	/// </summary>
	public bool IsLevelCompleted(int seriesNum, AreaType area, int level)
	{
		TFLevelDefinition ld = GetLevel(seriesNum, area, level);
		return ld != null && ld.GetScore() >= ld.GetTargetScore();
	}

	public void UnlockLevel(int seriesNum, AreaType area, int level)
	{
		TFLevelDefinition ld = GetLevel(seriesNum, area, level);
		if (ld != null)
		{
			ld.SetUnlocked(true);
		}
	}

	public void AddLevelStars(int stars)
	{
		TDPlayerPrefs.SetInt("NumLevelStars", TDPlayerPrefs.GetInt("NumLevelStars", 0) + stars);
	}

	public float GetNumLevelStars()
	{
		return TDPlayerPrefs.GetInt("NumLevelStars", 0);
	}

	#region Unlocks

	/// <summary>
	/// Queues every unlock rule of the loaded scenes that can now fire, in display priority order.
	/// </summary>
	public void CheckUnlocks()
	{
		List<TFLevelUnlockBase> found = new List<TFLevelUnlockBase>();
		foreach (TFLevelUnlockBase unlock in FindObjectsOfType(typeof(TFLevelUnlockBase)))
		{
			if (!pendingUnlocks.Contains(unlock) && unlock.CheckLock())
			{
				found.Add(unlock);
			}
		}
		found.Sort();
		pendingUnlocks.AddRange(found);
	}

	public bool AreUnlocksPending()
	{
		return pendingUnlocks.Count > 0;
	}

	public int GetNumPendingUnlocks()
	{
		return pendingUnlocks.Count;
	}

	/// <summary>
	/// Plays the first pending unlock; each one that finishes plays the next.
	/// </summary>
	public void ShowUnlock()
	{
		if (pendingUnlocks.Count == 0)
		{
			return;
		}
		TFLevelUnlockBase unlock = pendingUnlocks[0];
		pendingUnlocks.RemoveAt(0);
		unlock.Unlock(UnlockFinished, null);
	}

	void UnlockFinished(bool unlockNext, object userData)
	{
		if (unlockNext && pendingUnlocks.Count > 0)
		{
			ShowUnlock();
		}
		else
		{
			unlockingFinished = true;
		}
	}

	/// <summary>
	/// True once after a run of unlocks has finished playing.
	/// </summary>
	public bool UnlockingFinished()
	{
		bool finished = unlockingFinished;
		unlockingFinished = false;
		return finished;
	}

	/// <summary>
	/// Before any unlock this is the first level of the map.
	/// </summary>
	public static string GetLastLevelUnlocked()
	{
		return TDPlayerPrefs.GetString(TFLevelDefinition.GetLastLevelUnlockedKey(), "S1group1L1");
	}

	#endregion

	#region Scores

	/// <summary>
	/// A landed run that did the level's task is kept when it beats the saved score; beating an
	/// earlier score raises NewHighScoreEvent.
	/// </summary>
	public void SaveScore(bool jumpLanded, bool levelTaskCompleted, int score, float startRevs, float rampHeight)
	{
		TFLevelDefinition ld = CurrentLevel;
		if (ld == null || !jumpLanded || !levelTaskCompleted)
		{
			return;
		}
		SetLevelInProgressState(LevelInProgressStates.Scored);

		if (ld.GetComponent<TFLevelConfigurable>() != null)
		{
			int[] obstacles = new int[(int)FEStadiumParam.Stats.Max];
			foreach (FEStadiumParam param in FindObjectsOfType(typeof(FEStadiumParam)))
			{
				obstacles[(int)param.stat] = param.NumItems;
			}
			string arenaKey = GetArenaScoreKey(obstacles);
			TDPlayerPrefs.SetInt(arenaKey, Mathf.Max(score, TDPlayerPrefs.GetInt(arenaKey, 0)));
		}

		if (consecutiveProgress > 0)
		{
			SaveConsecutiveScore(score);
		}

		int prevScore = ld.GetScore();
		if (score <= prevScore)
		{
			return;
		}
		int prevBikeID = ld.GetPBBikeID();
		int[] prevParts = ld.GetPBBikeParts();
		TFBikeDefinition bike = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike;
		ld.SetScore(score, startRevs, rampHeight, bike != null ? bike.id : -1, null);
		if (prevScore >= 0 && NewHighScoreEvent != null)
		{
			NewHighScoreEvent(prevBikeID, prevParts, ld.GetPBBikeID(), ld.GetPBBikeParts());
		}
	}

	/// <summary>
	/// The bike id in the low bits, above it the stadium settings of a configurable level.
	/// </summary>
	public ulong CreateScoreMetaData()
	{
		TFBikeDefinition bike = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike;
		ulong meta = bike != null ? (ulong)bike.id : 0;
		if (CurrentLevel != null && currentLevel.GetComponent<TFLevelConfigurable>() != null)
		{
			meta |= FELevelStadium.PackedSettings << bikeIDBits;
		}
		return meta;
	}

	public int GetBikeIDFromMetaData(ulong metaData)
	{
		return (int)(metaData & ((1UL << bikeIDBits) - 1));
	}

	public ulong GetConfigurableMetaData(ulong metaData)
	{
		return metaData >> bikeIDBits;
	}

	string GetArenaScoreKey(int[] obstacles)
	{
		return "ArenaScore" + string.Join("_", Array.ConvertAll(obstacles, o => o.ToString()));
	}

	/// <summary>
	/// The best score the player has made in the stadium with these obstacle counts, 0 if none.
	/// </summary>
	public int GetArenaScore(int[] obstacles)
	{
		return TDPlayerPrefs.GetInt(GetArenaScoreKey(obstacles), 0);
	}

	/// <summary>
	/// The stadium has "leaderboard0" and the endless level "leaderboard1"; other areas have none.
	/// </summary>
	public string GetLeaderboardID(int seriesNum, AreaType area, int level)
	{
		switch (area)
		{
		case AreaType.arena:
			return "leaderboard0";
		case AreaType.endless:
			return "leaderboard1";
		}
		return string.Empty;
	}

	public TFLevelDefinition GetLevelFromLeaderboardID(string id)
	{
		foreach (TFLevelDefinition ld in AllLevels())
		{
			if (!string.IsNullOrEmpty(id) && GetLeaderboardID(ld.LevelSeries, ld.LevelArea, ld.LevelNumber) == id)
			{
				return ld;
			}
		}
		return null;
	}

	TFLevelArea GetLeaderboardArea(DLeaderboard leaderboard)
	{
		TFLevelDefinition ld = leaderboard != null ? GetLevelFromLeaderboardID(leaderboard.ID) : null;
		return ld != null ? GetArea(ld.LevelSeries, ld.LevelArea) : null;
	}

	/// <summary>
	/// The medal targets of the leaderboard's area, bronze to gold.
	/// </summary>
	public int[] GetMedalScores(DLeaderboard leaderboard)
	{
		TFLevelArea area = GetLeaderboardArea(leaderboard);
		return area != null && area.seriesTargets != null ? area.seriesTargets : new int[0];
	}

	public int[] GetMedalRewards(DLeaderboard leaderboard)
	{
		TFLevelArea area = GetLeaderboardArea(leaderboard);
		return area != null && area.seriesRewards != null ? area.seriesRewards : new int[0];
	}

	#endregion

	#region Names

	public string GetGroupName(int seriesNum, AreaType area)
	{
		return Language.Get("S" + seriesNum + area);
	}

	public static string GetLevelName(TFLevelDefinition level)
	{
		return Instance.GetGroupName(level.LevelSeries, level.LevelArea) + " " + level.LevelNumber;
	}

	public string GetUserReadableAreaName(AreaType area)
	{
		return Language.Get("Area_" + area);
	}

	public string GetUserReadableAreaDescription(int seriesNum, AreaType area)
	{
		return Language.Get("S" + seriesNum + area + "Desc");
	}

	public TDBitmap GetAreaBitmap(AreaType area)
	{
		if (areaBitmaps == null || (int)area >= areaBitmaps.Length)
		{
			return null;
		}
		return areaBitmaps[(int)area];
	}

	#endregion

	#region Level in progress

	public static void SetLevelInProgress(int seriesNum, AreaType area, int level)
	{
		TDPlayerPrefs.SetString("LevelInProgress", "S" + seriesNum + area + "L" + level);
		SetLevelInProgressState(LevelInProgressStates.InProgress);
	}

	public static void SetLevelInProgressState(LevelInProgressStates state)
	{
		TDPlayerPrefs.SetInt("LevelInProgressState", (int)state);
	}

	#endregion

	#region Consecutive mode

	/// <summary>
	/// Plays the whole area level after level; progress is the number of the level being played,
	/// 0 outside the mode.
	/// </summary>
	public void StartConsecutiveMode(int seriesNum, AreaType area)
	{
		consecutiveSeries = seriesNum;
		consecutiveArea = area;
		consecutiveProgress = 1;
		SetCurrentLevel(seriesNum, area, 1);
	}

	public void QuitConsecutiveMode()
	{
		consecutiveProgress = 0;
	}

	public static int GetConsecutiveModeProgress()
	{
		return consecutiveProgress;
	}

	public static void SetConsecutiveModeProgress(int progress)
	{
		consecutiveProgress = progress;
	}

	public void UnlockConsecutiveMode(int seriesNum, AreaType area)
	{
		TDPlayerPrefs.SetInt("S" + seriesNum + area + "ConUnl", 1);
	}

	/// <summary>
	/// The score of the run's level number n; one run is played at a time.
	/// </summary>
	public string GetConsecutiveScoreKey(int level)
	{
		return "ConsecutiveScore" + level;
	}

	public string GetConsecutiveScoreTotalKey(int seriesNum, AreaType area)
	{
		return "S" + seriesNum + area + "ConTotal";
	}

	/// <summary>
	/// Records the level's score and moves on to the next level, which the next load plays; after
	/// the last level the total is kept when it beats the best total and the mode ends.
	/// </summary>
	void SaveConsecutiveScore(int score)
	{
		TDPlayerPrefs.SetInt(GetConsecutiveScoreKey(consecutiveProgress), score);
		int num = GetNumLevels(consecutiveSeries, consecutiveArea);
		if (consecutiveProgress < num)
		{
			consecutiveProgress++;
			return;
		}
		int total = 0;
		for (int i = 1; i <= num; ++i)
		{
			total += TDPlayerPrefs.GetInt(GetConsecutiveScoreKey(i), 0);
		}
		string totalKey = GetConsecutiveScoreTotalKey(consecutiveSeries, consecutiveArea);
		if (total > TDPlayerPrefs.GetInt(totalKey, 0))
		{
			TDPlayerPrefs.SetInt(totalKey, total);
		}
		consecutiveProgress = 0;
	}

	#endregion

	#region Loading

	/// <summary>
	/// Adds the current level's scene to the loaded ones; in consecutive mode the level is the one
	/// the progress has reached.
	/// </summary>
	public AsyncOperation LoadLevel()
	{
		if (consecutiveProgress > 0)
		{
			SetCurrentLevel(consecutiveSeries, consecutiveArea, consecutiveProgress);
		}
		loadedScene = CurrentLevel.levelScene;
		return currentLevel.LoadLevel();
	}

	public void LevelLoaded()
	{
		DisableAllLevelChallengesExceptCurrent();
		CurrentLevel.UpdateLevelGoals();
	}

	/// <summary>
	/// A level scene's objects sit under one root named after the scene.
	/// </summary>
	public void UnloadLevel()
	{
		if (loadedScene != null)
		{
			GameObject root = GameObject.Find(loadedScene);
			if (root != null)
			{
				Destroy(root);
			}
			loadedScene = null;
		}
	}

	/// <summary>
	/// Goals of the other levels stop listening to game events; those of the current level that
	/// were stopped so before listen again.
	/// </summary>
	public void DisableAllLevelChallengesExceptCurrent()
	{
		foreach (TFLevelDefinition ld in AllLevels())
		{
			foreach (TFChallengeBase goal in ld.GetComponents<TFChallengeBase>())
			{
				if (ld == CurrentLevel && disabledGoals.Remove(goal))
				{
					goal.enabled = true;
				}
				else if (ld != currentLevel && goal.enabled)
				{
					goal.enabled = false;
					disabledGoals.Add(goal);
				}
			}
		}
	}

	public void GoToEndlessLevel(float delayInEntering, float delayInHiding)
	{
		foreach (TFLevelDefinition ld in AllLevels())
		{
			if (ld.LevelArea == AreaType.endless)
			{
				QuitConsecutiveMode();
				SetCurrentLevel(ld.LevelSeries, ld.LevelArea, ld.LevelNumber);
				SetLevelInProgress(ld.LevelSeries, ld.LevelArea, ld.LevelNumber);
				UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader = FELoadingScreen.Loaders.Game;
				UtilsMonoSceneSingleton<FELoadingScreen>.Instance.EnsureVisible(delayInEntering, delayInHiding);
				return;
			}
		}
	}

	public void GoToEndlessLevelTryBike(ShopItemBike bike, float delayInEntering, float delayInHiding)
	{
		UtilsMonoSceneSingleton<TFGameMgr>.Instance.SetTrialBike(bike);
		GoToEndlessLevel(delayInEntering, delayInHiding);
	}

	#endregion
}
