/*
 * Holds one level's setup values (jump distance, ramp offsets, score targets, ambience) and saves
 * that level's progress in TDPlayerPrefs under keys that all start with a prefix built from
 * series, area and level number. Awake runs Init, which reads the area from the parent and the
 * series from the grandparent, builds the prefix, loads score and unlock state and subscribes to
 * challenge removal. Awake then fills the reward and the score targets and collects goals. Many
 * queries look up other components on the same GameObject, such as unlock requirements,
 * endless-challenge logic and power-up bans, and return a default when they are absent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TFLevelDefinition : MonoBehaviour 
{
	/// <summary>
	/// GetAmbience, GetReduceAmbienceInAir, GetAmbientStartSound, GetAmbientLandingSound and
	/// ScaleAmbienceWithHeight switch on these values; any other value falls through to null or
	/// false.
	/// </summary>
	public enum LevelAmbienece
	{
		Country,
		City,
		Stadium,
		Beech,
		Snow,
	}
	
	public string[] 			popUps;
	/// <summary>
	/// Kept in step by AddChallenge, and by ChallengeBeingRemoved once Init has subscribed it to
	/// DChallengeBase.aboutToBeRemoved.
	/// </summary>
	public List<DChallengeBase> challenges = new List<DChallengeBase>();

	public bool					alterRampAngle = true;
	
	/// <summary>
	/// Zero acts as a flag: GetActualJumpDistance then uses the scene default, extendJump returns
	/// false, and CalcDefaultScores falls back to actualJumpDistance.
	/// </summary>
	public float 				jumpDistance = 75.0f;
	/// <summary>
	/// Only x is used here, and it is added to the jump distance in GetActualJumpDistance.
	/// </summary>
	public Vector2				endRampOffset = Vector2.zero;
	public float				startingPositionOffset = 0.0f;
	public float				middleRampOffset = 0.0f;
	public string				levelScene;	
	/// <summary>
	/// extendLandingRamp tests only the sum of X and Y, so values such as 5 and -5 count as no
	/// extension.
	/// </summary>
	public float				landingRampExtensionX = 28.15f;
	public float				landingRampExtensionY = 6.42f;
	public int					multiStoryStartingRampLevel = 7;
	public int					multiStoryEndingRampLevel = 5;		

	/// <summary>
	/// A zero in any of the three targets is filled in by CalcDefaultScores.
	/// </summary>
	public int					targetScore = 10000;
	public int					targetScore2Stars = 0;
	public int					targetScore3Stars= 0;
	public float				difficulty = 1f;
	/// <summary>
	/// -1 means Awake computes it from the level number, e.g. level 4 gives 3000 + 4*250 = 4000.
	/// </summary>
	public int					reward = -1;
	public float 				launchRampAngle = 35.0f;
	public LevelAmbienece		ambience;
	public bool					alterAmbienceWithHeight;
	public float 				cameraPercentage = 0.65f;
	public TFBikeDefinition.BikeStats	normalisedBikeStats;	
	public int					unlockedAtPlayerLevel = 1;

	public bool					extendRunUpWithShortJumps;

	/// <summary>
	/// Stays -1 until Init reads it from the grandparent's TFLevelSeries.
	/// </summary>
	private int					levelSeries = -1;

	/// <summary>
	/// Serialized but hidden in the inspector; it is edited through the LevelNumber property, which
	/// carries ExposeProperty.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private int					levelNumber = -1;

	private TFLevelManager.AreaType		levelArea;

	/// <summary>
	/// Written by SetLandingRampBounds and read by GetLandingRampXPercentage.
	/// </summary>
	private float landingRampMinX;
	private float landingRampMaxX;
	
	/// <summary>
	/// Set only by SetJumpDistance; used by CalcDefaultScores when jumpDistance is zero.
	/// </summary>
	private float				actualJumpDistance;
	private bool				initialized;
	private bool				unlocked;
	private bool				unlockedNew;
	private int					score;

	/// <summary>
	/// Holds only the TFChallengeBase components that were enabled when UpdateLevelGoals last ran.
	/// </summary>
	private List<TFChallengeBase>	levelGoals = new List<TFChallengeBase>();

	/// <summary>
	/// Prefix of every per-level save key; it is set only in Init, so key getters need Init to have
	/// run first.
	/// </summary>
	private string preKey = string.Empty;

	public void AddChallenge(DChallengeBase c)
	{
		challenges.Add(c);
	}
	
	/// <summary>
	/// Returns false if any TFLevelPowerUpNotAllowed component on this object lists the power-up;
	/// with no such component every power-up is allowed.
	/// </summary>
	public bool DoesLevelAllowPowerup(TFPowerUpBase.powerUpType powerUp)
	{
		TFLevelPowerUpNotAllowed[] comps = GetComponents<TFLevelPowerUpNotAllowed>();
		foreach (TFLevelPowerUpNotAllowed comp in comps)
		{
			if (comp.notAllowed != null)
			{
				foreach (TFPowerUpBase.powerUpType pType in comp.notAllowed)
				{
					if (powerUp == pType)
					{
						return false;
					}	
				}
			}
		}
		return true;
	}

	
	/// <summary>
	/// Returns a new array, so callers cannot change levelGoals through it.
	/// </summary>
	public TFChallengeBase[]	GetGoals()
	{
		return levelGoals.ToArray();
	}

	[ExposeProperty]
	public int LevelNumber
	{
		get
		{
			return levelNumber;
		}
		set
		{
			levelNumber = value;
		}
	}

	[ExposeProperty]
	public TFLevelManager.AreaType LevelArea
	{
		get
		{
			return levelArea;
		}
	}

	[ExposeProperty]
	public int LevelSeries
	{
		get
		{	
			return levelSeries;
		}
	}
	
	/// <summary>
	/// The initialized flag makes repeat calls do nothing, so other code may call Init before Awake
	/// does. It needs a TFLevelArea on the parent and a TFLevelSeries on the grandparent. For
	/// example, series 1, area group1 and level 3 give the prefix "S1group1L3".
	/// </summary>
	public void Init()
	{
		if (initialized) return;

		initialized = true;

		// figure out our area
		levelArea = transform.parent.GetComponent<TFLevelArea>().areaType;
		levelSeries = transform.parent.parent.GetComponent<TFLevelSeries>().seriesNum;
		
		string areaName = levelArea.ToString();
		string seriesName = transform.parent.parent.name;

		preKey = "S"+levelSeries.ToString()+areaName.ToString()+"L"+levelNumber.ToString();

		// A score of -1 means no score has been saved for this level.
		score = TDPlayerPrefs.GetInt(GetScoreKey(), -1);
		unlocked = TDPlayerPrefs.GetInt(GetUnlockKey(), 0) == 1;
		unlockedNew = TDPlayerPrefs.GetInt(GetUnlockKey()+"New", 0) == 1;


		DChallengeBase.aboutToBeRemoved += ChallengeBeingRemoved;

		// Adds a TFLevelUnlockNewLevel to every level after the first that has no unlock
		// component, except in series 5 and in the challenges and freestyle areas.
		TFLevelUnlockBase levelUnlock = GetComponent<TFLevelUnlockBase>();
		if (levelUnlock == null && LevelSeries != 5 && LevelArea != TFLevelManager.AreaType.challenges
			&& LevelArea != TFLevelManager.AreaType.freestyle && levelNumber > 1)
		{
			gameObject.AddComponent<TFLevelUnlockNewLevel>();
		}

	}

	public string GetLevelNameKey()
	{
		return preKey;
	}

	void ChallengeBeingRemoved(DChallengeBase c)
	{
		if (challenges.Contains(c))
		{
			challenges.Remove(c);
		}
	}

	/// <summary>
	/// Init must come first, because the reward formula reads LevelNumber and the scores and goals
	/// depend on it.
	/// </summary>
	void Awake()
	{
		Init();
		if (reward == -1)
		{
			reward = 3000+LevelNumber*250;	
		}
		
		CalcDefaultScores();
		
		UpdateLevelGoals();
	}


	public void UpdateLevelGoals()
	{
		levelGoals.Clear();
		
		TFChallengeBase[] allGoals = gameObject.GetComponents<TFChallengeBase>();
		for (int i = 0; i < allGoals.Length; ++i)
		{
			if (allGoals[i].enabled)
			{
				levelGoals.Add(allGoals[i]);
			}
		}
	}

	/// <summary>
	/// Fills only targets that are still zero. With targetScore 0, jumpDistance 75 and difficulty
	/// 1, the targets become 75, 150 and 225. If both distances are zero, all three stay 0, so a
	/// later SetJumpDistance call can fill them all.
	/// </summary>
	public void CalcDefaultScores()
	{
		if (targetScore == 0)
		{
			float distance = jumpDistance;
			if (distance == 0)
			{
				distance = actualJumpDistance;
			}
			
			targetScore = (int)(distance*difficulty);
		}


		if (targetScore2Stars == 0)
		{
			targetScore2Stars = targetScore*2;
		}

		if (targetScore3Stars == 0)
		{
			// Puts the 3-star target as far above the 2-star target as the 2-star target is above
			// the 1-star one; with the default 10000 this gives 20000 and 30000.
			targetScore3Stars = targetScore + 2*(targetScore2Stars-targetScore);
		}
	}
	
	public bool IsLevelLoaded()
	{
		if (UtilsScene.IsSceneLoaded(levelScene))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Loads the scene additively, so the scenes already open stay loaded; callers can await the
	/// returned operation.
	/// </summary>
	public AsyncOperation LoadLevel()
	{
		Debug.Log("Load "+levelScene);
		return Application.LoadLevelAdditiveAsync(levelScene);
	}

	int  GetLevelNumber() 
	{ 
		return levelNumber; 
	}
	
	public float GetJumpDistance() 
	{ 
		return jumpDistance; 
	}
	
	public void SetJumpDistance(float distance)
	{
		actualJumpDistance = distance;
		CalcDefaultScores();
	}
	
	/// <summary>
	/// A scene with no default distance returns 0 even when endRampOffset.x is set; in every other
	/// case endRampOffset.x is added to the base distance.
	/// </summary>
	public float GetActualJumpDistance()
	{
		if (jumpDistance == 0)
		{
			float defaultDistance = GetDefaultJumpDistanceForMap();
			if (defaultDistance == 0)
			{
				return 0;
			}
			else
			{
				return defaultDistance+endRampOffset.x;
			}
		}
		else
		{
			return jumpDistance+endRampOffset.x;
		}
	}
	
	/// <summary>
	/// Looks up a fixed distance by scene name; scenes not listed get 0.
	/// </summary>
	float GetDefaultJumpDistanceForMap()
	{
		switch (levelScene)
		{
		case "Foreground":
			return 74.92307f;
			
		case "Foreground2":
			return 66.48805f;
			
		case "ForegroundArena":
			return 151.4565f;
			
		case "ForegroundBeach":
			return 73.3183f;
			
		case "ForegroundBeachSeaJump":
			return 80.93559f;
			
		case "ForegroundCanyon":
			return 93.02756f;
			
		case "ForegroundSnow":
			return 75.21958f;
			
		case "ForegroundUrban":
			return 91.07536f;
			
		case "ForegroundUrbanDouble":
			return 258.5486f;
			
		case "ForegroundUrbanGround":
			return 90.39949f;
		
		case "ForegroundUrbanMultistorey":
			return 78.01498f;
		}
		
		return 0;
	}
	
	public Vector2 GetLandingRampExt()
	{
		Vector2 extension;
		extension.x = landingRampExtensionX;
		extension.y = landingRampExtensionY;
		return extension;
	}
	
	public bool extendLandingRamp()
	{
		if ((landingRampExtensionX+landingRampExtensionY) == 0)
		{
			return false;
		}
		return true;
	}
	
	public bool extendJump()
	{
		if (jumpDistance == 0)
		{
			return false;
		}
		return true;
	}
	
	public int GetScore() 
	{ 
		return score; 
	}

	/// <summary>
	/// Both stored values read as -1 until SetScore first writes them, so a level with no saved run
	/// returns false.
	/// </summary>
	public bool HasPBBeenSet()
	{
		if (GetPBRevs() > 0 && GetPBRamp() > 0)
		{
			return true;
		}
		return false;
	}
	
	public float GetPBRevs()
	{
		return TDPlayerPrefs.GetFloat(GetStartingRevsKey(), -1.0f);
	}

	public float GetPBRamp()
	{
		return TDPlayerPrefs.GetFloat(GetRampHeightKey(), -1.0f);
	}
	
	/// <summary>
	/// Always overwrites the saved score, even with a lower one, but adds stars to the manager only
	/// for the gain. For example, with targets 10000/20000/30000 and an old score of 12000 (1
	/// star), a new score of 25000 (2 stars) adds 1. A saved -1 counts as 0 when the old stars are
	/// worked out.
	/// </summary>
	public void SetScore(int score, float startingRevs, float rampHeight, int bikeID, int[] bikeParts)
	{
		int currentScore = this.score;
		if (currentScore < 0)
		{
			currentScore = 0;
		}
		int currentStars = GetNumStars(currentScore);
		int stars = GetNumStars(score);

		if (stars > currentStars)
		{
			TFLevelManager.Instance.AddLevelStars(stars-currentStars);
		}
		
		this.score = score;
		TDPlayerPrefs.SetInt(GetScoreKey(), score);
		TDPlayerPrefs.SetFloat(GetStartingRevsKey(), startingRevs);
		TDPlayerPrefs.SetFloat(GetRampHeightKey(), rampHeight);				
		// The bike ID and the four part levels are saved only when a current bike exists; the part
		// levels come from that bike.
		if (TFBikeManager.Instance.CurrentBike != null)
		{
			TDPlayerPrefs.SetInt(GetPBBikeKey(), bikeID);
			for (int i = 0; i < 4; i++)
			{
				TDPlayerPrefs.SetInt(GetPBBikePartKey(i), TFBikeManager.Instance.CurrentBike.parts[i].FittedLevel(TFBikeManager.Instance.CurrentBike));
			}
		}
	}

	/// <summary>
	/// Marks the level as unscored again; it does not take back stars already added to the manager.
	/// </summary>
	public void ResetScore()
	{
		TDPlayerPrefs.SetInt(GetScoreKey(), -1);
		score = -1;
	}
	
	public int GetPBBikeID()
	{
		return TDPlayerPrefs.GetInt(GetPBBikeKey(), -1);
	}
	
	public int[] GetPBBikeParts()
	{
		int[] parts = new int[4];
		for (int i = 0; i < 4; i++)
		{
			parts[i] = TDPlayerPrefs.GetInt(GetPBBikePartKey(i), -1);
		}
		return parts;						
	}
	
	public int GetTargetScore() 
	{ 
		return GetTarget(1); 
	}
	
	public bool GetUnlocked() 
	{ 
		return unlocked; 
	}

	/// <summary>
	/// Returns true only while the level is unlocked and the New flag, set on the
	/// locked-to-unlocked change, has not been cleared.
	/// </summary>
	public bool GetNewlyUnlocked()
	{
		if (GetUnlocked())
		{
			// we were going to do something with the
			// playcheck, but this is a way of communicating that we
			// know this is newly unlocked and on first play time update
			// the server
			return unlockedNew;
		}

		return false;
	}

	public void ClearNewlyUnlocked()
	{
		TDPlayerPrefs.SetInt(GetUnlockKey()+"New", 0);
		unlockedNew = false;
	}
	
	public DLeaderboard GetLeaderboard()
	{
		string boardID = TFLevelManager.Instance.GetLeaderboardID(LevelSeries, LevelArea, LevelNumber);
		if (boardID != null && boardID.Length > 0)
		{
			return DLeaderboard.GetLeaderboard(boardID);
		}
		return null;
	}
	
	/// <summary>
	/// Only a change from locked to unlocked sets the New flag, records this level as the last one
	/// unlocked, increases NumUnlockedLevels and reports the new count to FuseAPI when connected.
	/// Passing false locks the level but leaves the New flag and the counter as they are; SetLocked
	/// clears the flag.
	/// </summary>
	public void SetUnlocked(bool unlocked) 
	{
		if (!GetUnlocked() && unlocked)
		{
			// can't unlock again!
			TDPlayerPrefs.SetInt(GetUnlockKey()+"New", 1);
			unlockedNew = true;
			
			TDPlayerPrefs.SetString(GetLastLevelUnlockedKey(), preKey);

			// increment the num levels unlocked counter
			int num = TDPlayerPrefs.GetInt("NumUnlockedLevels", 0);
			num += 1;
			TDPlayerPrefs.SetInt("NumUnlockedLevels", num);

			if (FuseProvider.connected == true)
			{
				FuseAPI.RegisterLevel( num );
			}
		}
		
		TDPlayerPrefs.SetInt(GetUnlockKey(), unlocked ? 1 : 0);
		this.unlocked = unlocked;
	}

	public void SetLocked()
	{
		TDPlayerPrefs.SetInt(GetUnlockKey()+"New", 0);
		unlockedNew = false;
		
		TDPlayerPrefs.SetInt(GetUnlockKey(), 0);
		unlocked = false;
	}

	public int GetNumAttempts()
	{
		return TDPlayerPrefs.GetInt(GetAttemptsKey(), 0);
	}

	public void IncNumAttempts()
	{
		int num = GetNumAttempts()+1;
		TDPlayerPrefs.SetInt(GetAttemptsKey(), num);
	}

	
	/// <summary>
	/// Each save key is the prefix plus a fixed suffix; changing a suffix leaves data saved under
	/// the old key unread.
	/// </summary>
	string GetScoreKey()
	{
		string key = preKey+"Sco";
		return key;
	}
	
	string GetStartingRevsKey()
	{
		string key = preKey+"Revs";
		return key;
	}
	
	string GetRampHeightKey()
	{
		return preKey+"Ramp";
	}
	
	string GetPBBikeKey()
	{
		return preKey+"Bike";
	}
	string GetPBBikePartKey(int bikePart)
	{
		return preKey+"Part"+bikePart.ToString();
	}

	string GetUnlockKey()
	{
		return preKey+"Unl";
	}

	string GetAttemptsKey()
	{
		return preKey+"Ate";
	}

	string GetPlayedKey()
	{
		return preKey+"Plyd";
	}

	/// <summary>
	/// Reads the single character after the leading "S" as a digit, so "S1group1L3" gives 1.
	/// </summary>
	static public int GetSeriesFromLevelNameKey(string key)
	{
		return key[1]-'0';
	}

	/// <summary>
	/// Drops the "S" and series digit at the front and the "L" and level digit at the end:
	/// "S1group1L3" has length 10, so Substring(2, 6) gives "group1". It then compares that text
	/// with the names of the first 13 AreaType values; no match returns 0.
	/// </summary>
	static public int GetAreaFromLevelNameKey(string key)
	{
		string substr = key.Substring(2, key.Length-4);
		for (int i = 0; i < 13; ++i) // '13' is the number of TFLevelManager.AreaTypes
		{
			if (substr.CompareTo(((TFLevelManager.AreaType)i).ToString()) == 0)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Reads the last character as a digit, so the level number must be a single digit.
	/// </summary>
	static public int GetLevelNoFromLevelNameKey(string key)
	{
		return key[key.Length-1]-'0';
	}
	
	public string GetCrashLandingsKey()
	{
		return preKey+"CrashLandings";
	}
	
	public string GetShortFallsKey()
	{
		return preKey+"ConsectShortFalls";
	}
	
	public string GetOverRunsKey()
	{
		return preKey+"ConsecOverruns";
	}
	

	public int GetNumStars()
	{
		return GetNumStars(GetScore());
	}

	/// <summary>
	/// Checks the 3-star target first and needs a score strictly above the target. With targets
	/// 10000/20000/30000, a score of 20000 gives 1 star and 20001 gives 2.
	/// </summary>
	public int GetNumStars(int score)
	{
		// 3 --> 1
		for (int i = 3; i > 0; --i)
		{
			if (score > GetTarget(i))
			{
				return i;
			}
		}

		return 0;
	}

	/// <summary>
	/// For 1 star, a level with TFChallengeHideMinimumScore and no TFChallengeScore uses a target
	/// of 1, so any score above 1 earns it. Any value outside 1 to 3 logs an error and returns
	/// targetScore.
	/// </summary>
	public int GetTarget(int stars)
	{
		switch (stars)
		{
		case 1:
			// special case for endless? the first star is not
			// displayed on the results page all that well?
			if (GetComponent<TFChallengeHideMinimumScore>() != null && GetComponent<TFChallengeScore>() == null)
			{
				return 1;
			}
			return targetScore;
		case 2:
			return targetScore2Stars;
		case 3:
			return targetScore3Stars;
		default:
			Debug.LogError("stars is 1 based");
			break;
		}
		return targetScore;
	}

	/// <summary>
	/// Checks only whether the list exists, not whether it has any entries.
	/// </summary>
	public bool HasLevelGoal()
	{
		return (levelGoals != null);
	}

	/// <summary>
	/// Every goal that is not yet complete makes this false, unless eventualScore is given and the
	/// goal is a score or daily-challenge goal whose targetScore is at most eventualScore.
	/// Destroyed goals fail the goal check and are skipped, and an empty list gives true.
	/// </summary>
	public bool LevelGoalCompleted(float eventualScore = -1)
	{
		if (levelGoals != null)
		{
			foreach (TFChallengeBase goal in levelGoals)  
			{
				if (goal && !goal.HasBeenCompleted())
				{
					// check if the goal is a score goal and, if so, relax the closest condition so that other
					// scoring-vs-goal checks match with this
					if (eventualScore >= 0 && goal is TFChallengeScore)
					{
						TFChallengeScore scoreGoal = goal as TFChallengeScore;
						if (eventualScore < scoreGoal.targetScore)
						{
							return false;
						}
					}
					// check if the goal is a daily challenge
					else if (eventualScore >= 0 && goal is TFDailyChallange)
					{
						TFDailyChallange dcGoal = goal as TFDailyChallange;
						if (eventualScore < dcGoal.targetScore)
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			}
			
			return true;
		}
		
		return true;
	}

	public string GetAmbience()
	{
		switch (ambience)
		{
		case LevelAmbienece.Country:
			return "CountryAmb";
		case LevelAmbienece.City:
			return "CityAmb_V2";
		case LevelAmbienece.Stadium:
			return "StadiumAmb";
		case LevelAmbienece.Beech:
			return "BeachAmb";
		case LevelAmbienece.Snow:
			return "SnowAmbience";
		}
		return null;
	}
	
	public bool GetReduceAmbienceInAir()
	{
		switch (ambience)
		{
		case LevelAmbienece.Country:
			return false;
		case LevelAmbienece.City:
			return false;
		case LevelAmbienece.Stadium:
			return true;
		case LevelAmbienece.Beech:
			return false;
		case LevelAmbienece.Snow:
			return false;
		}
		return false;
	}
	
	public string GetAmbientStartSound()
	{
		switch (ambience)
		{
		case LevelAmbienece.Country:
			return null;
		case LevelAmbienece.City:
			return null;
		case LevelAmbienece.Stadium:
			return "StadiumAmb_CheerAccent";
		case LevelAmbienece.Beech:
			return null;
		case LevelAmbienece.Snow:
			return null;
		}
		return null;
	}
	
	public string GetAmbientLandingSound()
	{
		switch (ambience)
		{
		case LevelAmbienece.Country:
			return null;
		case LevelAmbienece.City:
			return null;
		case LevelAmbienece.Stadium:
			return "StadiumAmb_CheerAccent";
		case LevelAmbienece.Beech:
			return null;
		case LevelAmbienece.Snow:
			return null;
		}
		return null;
	}
	
	public bool ScaleAmbienceWithHeight()
	{
		switch (ambience)
		{
		case LevelAmbienece.Country:
			return false;
		case LevelAmbienece.City:
			return true;
		case LevelAmbienece.Stadium:
			return false;
		case LevelAmbienece.Beech:
			return false;
		case LevelAmbienece.Snow:
			return false;
		}
		return false;
	}
		
	/// <summary>
	/// Returns the first stunt-challenge component whose stunt is not unlocked at the needed stage
	/// (2 if performStage2, else 1), or null if all are unlocked.
	/// </summary>
	public TFStunts.StuntDef CheckStuntsUnlocked()
	{
		TFChallengePerformStunt[] stuntChecks = GetComponents<TFChallengePerformStunt>();
		foreach (TFChallengePerformStunt stuntCheck in stuntChecks)
		{
			TFStunts.Stunts stunt = stuntCheck.stuntToPerform;
			Boolean stage2 = stuntCheck.performStage2;
			
			if (!TFStunts.IsStuntUnlocked(stunt, stage2 ? 2 : 1))
			{
				return new TFStunts.StuntDef(stunt, stage2, TFBikeRotation.RotationType.none);
			}
		}

		return null;
	}
	
	public void IncConsecutiveOverruns()
	{
		int overruns = TDPlayerPrefs.GetInt(GetOverRunsKey(), 0);
		overruns++;
		TDPlayerPrefs.SetInt(GetOverRunsKey(), overruns);
	}
	
	public void ResetConsecutiveOverRuns()
	{
		TDPlayerPrefs.SetInt(GetOverRunsKey(), 0);
	}
	
	public int	GetConsecutiveOverRuns()
	{
		return TDPlayerPrefs.GetInt(GetOverRunsKey(), 0);
	}
	
	public void IncConsecutiveShortFalls()
	{
		int shortFalls = TDPlayerPrefs.GetInt(GetShortFallsKey(), 0);
		shortFalls++;
		TDPlayerPrefs.SetInt(GetShortFallsKey(), shortFalls);
	}
	
	public void ResetConsecutiveShortFalls()
	{
		TDPlayerPrefs.SetInt(GetShortFallsKey(), 0);
	}
	
	public int	GetConsecutiveShortFalls()
	{
		return TDPlayerPrefs.GetInt(GetShortFallsKey(), 0);
	}
	
	public void IncConsecutiveCrashLandings()
	{
		int crashLandings = TDPlayerPrefs.GetInt(GetCrashLandingsKey(), 0);
		crashLandings++;
		TDPlayerPrefs.SetInt(GetCrashLandingsKey(), crashLandings);
	}
	
	public void ResetConsecutiveCrashLandings()
	{
		TDPlayerPrefs.SetInt(GetCrashLandingsKey(), 0);
	}
	
	public int	GetConsecutiveCrashLandings()
	{
		return TDPlayerPrefs.GetInt(GetCrashLandingsKey(), 0);
	}
	
	/// <summary>
	/// The ramp starts at rampSplineStart and has the same width as the spline bounds.
	/// </summary>
	public void SetLandingRampBounds(Rect splineBounds, float rampSplineStart)
	{
		this.landingRampMinX = rampSplineStart;
		this.landingRampMaxX = rampSplineStart + (splineBounds.xMax - splineBounds.xMin);
	}
	
	/// <summary>
	/// Gives 100 at the ramp's min edge, falling to 0 at its max edge; a landing outside the ramp
	/// gives 0. With min 100, max 140 and x 110, it gives (1 - 10/40) * 100 = 75.
	/// </summary>
	public float GetLandingRampXPercentage(Vector3 landingPos)
	{
		if (landingPos.x < landingRampMinX || landingPos.x > landingRampMaxX)
		{
			return 0.0f;
		}
		
		float rightEdgeDist = landingPos.x - landingRampMinX;
		float landingRampLength = landingRampMaxX - landingRampMinX;
		float percent = 1 - (rightEdgeDist / landingRampLength);
		return percent*100.0f;
	}

	public bool IsDailyChallenge()
	{
		TFDailyChallange dc = GetComponent<TFDailyChallange>();
		if (dc == null)
		{
			return false;
		}
		return true;
	}

	static public string GetLastLevelUnlockedKey()
	{
		return "LastLevelUnlocked";
	}

	/// <summary>
	/// True when the stored awarded or challenged amount for this user and level is at least the
	/// score, or when a pending challenge exists in either direction. Both stored amounts read as 0
	/// when unset, so a score of 0 or less always returns true.
	/// </summary>
	public bool HaveWeChallenged(User user, int score)
	{
		// if they've awarded a score >= this
		string key = DChallengeBase.GetLevelKey(this, user);
		string awardedKey = DChallengeBase.MakeAwardedKey(key);
		if (TDPlayerPrefs.GetInt(awardedKey, 0) >= score)
		{
			return true;
		}

		// or if we have already challenged for an amount and it's the right level
		string challengedKey = DChallengeBase.MakeChallengedKey(key);
		int challenged = TDPlayerPrefs.GetInt(challengedKey, 0);
		if (challenged >= score)
		{
			return true;
		}

		// or if we're waiting to challenge this user for ths level
		foreach (DChallengeBase challenge in DChallengeBase.weChallenged)
		{
			if (challenge.GetState() == DChallengeBase.States.Pending && challenge.GetLevel() == this
			    && challenge.GetChallenged() == user)
			{
				return true;
			}
		}

		// or if we've just been challenged by this user for this level
		foreach (DChallengeBase challenge in DChallengeBase.weWereChallenged)
		{
			if (challenge.GetState() == DChallengeBase.States.Pending && challenge.GetLevel() == this
			    && challenge.GetChallenger() == user)
			{
				return true;
			}
		}
		
		return false;
	}

	public bool ScrollToStadiumAfterUnlockDlg()
	{
		// EXTREME SPECIFIC CHECK: we want the stadium to show
		// off right after the 3rd set of daily challenge dlgs
		// to make it more accessible earlier
		TFLevelUnlockNumDailyChallenges dcUnlock = GetComponent<TFLevelUnlockNumDailyChallenges>();
		if (dcUnlock != null)
		{
			// Uses >=, so this branch applies while the number of completed daily challenges is at
			// most the number needed.
			if (dcUnlock.numDailyChallengesCompleteNeeded >= TFPlayerChallengeMgr.GetNumChallengesCompleted())
			{
				// AND the stadium is unlocked
				TFLevelDefinition level = TFLevelManager.Instance.GetLevel(5, TFLevelManager.AreaType.arena, 1);
				if (level.GetUnlocked())
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns false when an area requirement points at the none area type, when any level in a
	/// referenced area is still locked, or while the completed daily challenges have not gone past
	/// the number needed. Without any of these components the result is true.
	/// </summary>
	public bool AreAllAreasInUnlockRequirementUnlocked()
	{
		// if there's a level unlock requirement and
		// the entire level is locked
		TFLevelUnlockNumLevelsInArea lvlUnlocAll = GetComponent<TFLevelUnlockNumLevelsInArea>();
		if (lvlUnlocAll != null && (lvlUnlocAll.area != null))
		{
			if (lvlUnlocAll.area.areaType == TFLevelManager.AreaType.none) return false;

			for (int j = 1; j <= lvlUnlocAll.area.GetNumLevels() ; ++j)
			{
				if ( ! TFLevelManager.Instance.IsLevelUnLocked( lvlUnlocAll.area.SeriesNum , lvlUnlocAll.area.areaType , j ) )
				{
					return false;
				}
			}
			// allow it to fall through
		}
			
		// if there's a level unlock requirement and
		// the entire level is locked
		TFLevelUnlockNumLevelsStars lvlUnlocStars = GetComponent<TFLevelUnlockNumLevelsStars>();
		if (lvlUnlocStars != null && (lvlUnlocStars.restrictToArea != null))
		{
			for (int j = 1; j <= lvlUnlocStars.restrictToArea.GetNumLevels() ; ++j)
			{
				if ( ! TFLevelManager.Instance.IsLevelUnLocked( lvlUnlocStars.restrictToArea.SeriesNum , lvlUnlocStars.restrictToArea.areaType , j ) )
				{
					return false;
				}
			}
			// allow it to fall through
		}
		
		// if there's a level unlock requirement and
		// the entire level is locked
		TFLevelUnlockNumDailyChallenges dcUnlock = GetComponent<TFLevelUnlockNumDailyChallenges>();
		if (dcUnlock != null)
		{
			if (dcUnlock.numDailyChallengesCompleteNeeded >= TFPlayerChallengeMgr.GetNumChallengesCompleted())
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Checks the requirements in a fixed order: levels in area, stars, previous level, then daily
	/// challenges. A stars requirement with restrictToSeries set returns null at once, before the
	/// later requirements are checked.
	/// </summary>
	public string GetLockedText()
	{
		string ret = null;
		
		TFLevelUnlockNumLevelsInArea nla = GetComponent<TFLevelUnlockNumLevelsInArea>();
		if (nla != null && nla.area != null)
		{
			if (nla.numLevelsNeeded > 1)
			{
				ret = string.Format(Language.Get("UnlockFromLevels"), nla.numLevelsNeeded, TFLevelManager.Instance.GetGroupName(nla.area.SeriesNum , nla.area.areaType));
			}
			else
			{
				ret = string.Format(Language.Get("UnlockFromOneLevel"), TFLevelManager.Instance.GetGroupName(nla.area.SeriesNum , nla.area.areaType));
			}
			return ret;
		}

		TFLevelUnlockNumLevelsStars sla = GetComponent<TFLevelUnlockNumLevelsStars>();
		if (sla != null)
		{
			if (sla.restrictToSeries != null)
			{
				return null; // let it go through
			}
			else if (sla.restrictToArea != null)
			{
				ret = string.Format(Language.Get("UnlockFromStars"), sla.numLevelStarsNeeded, TFLevelManager.Instance.GetGroupName(sla.restrictToArea.SeriesNum , sla.restrictToArea.areaType));
				return ret;
			}
		}

		TFLevelUnlockNewLevel newLevel = GetComponent<TFLevelUnlockNewLevel>();
		if (newLevel != null)
		{
			TFLevelDefinition ld = newLevel.GetUnlockLevel();
			if (ld != null)
			{
				ret = string.Format(Language.Get("UnlockFromLevel"), ld.LevelNumber, TFLevelManager.Instance.GetGroupName(ld.LevelSeries, ld.LevelArea));
				return ret;
			}
		}

		TFLevelUnlockNumDailyChallenges dcl = GetComponent<TFLevelUnlockNumDailyChallenges>();
		if (dcl != null && dcl.numDailyChallengesCompleteNeeded > 0)
		{
			if (dcl.numDailyChallengesCompleteNeeded == 1)
			{
				ret = Language.Get("UnlockFromChallengesOne");
			}
			else
			{
				ret = string.Format(Language.Get("UnlockFromChallengesMany"), dcl.numDailyChallengesCompleteNeeded);
			}
			return ret;
		}
		return ret;
	}

	/// <summary>
	/// With the fallback values, series 2 level 3 costs 2*200 + 2*50 = 500, and series 2 level 1
	/// costs 400 + 0 + 500 = 900, since level 1 also pays the area cost. Values from the server
	/// replace the fallbacks.
	/// </summary>
	public int	GetUnlockCost()
	{
		// value per series from server
		int costSeries = ServerStats.GetInt("UnlockCostPerSeries", 200);
		int costLevel = ServerStats.GetInt("UnlockCostPerLevel", 50);
		
		int cost = levelSeries*costSeries + (levelNumber-1)*costLevel;

		// if it's the first TFLevelDefinition in the level then it's an area
		if (levelNumber == 1) 
		{
			cost += ServerStats.GetInt("UnlockCostPerArea", 500);
		}
		
		return cost;
	}
	
	public bool DisplayStuntHelpDlg()
	{
		// True only for series 1, area group1, level 2, and only until that level is completed;
		// the rotation help below does the same for level 1.
		if (LevelArea == TFLevelManager.AreaType.group1 && LevelNumber == 2 && LevelSeries == 1 && 
			!TFLevelManager.Instance.IsLevelCompleted(LevelSeries, LevelArea, LevelNumber))
		{
			return true;
		}
		
		return false;
	}
	
	public bool DisplayRotationHelpDlg()
	{
		if (LevelArea == TFLevelManager.AreaType.group1 && LevelNumber == 1 && LevelSeries == 1 && 
		    !TFLevelManager.Instance.IsLevelCompleted(LevelSeries, LevelArea, LevelNumber))
		{
			return true;
		}
		
		return false;
	}
	

	/// <summary>
	/// This and the following four methods pass the call to TFEndlessChallenges when the object has
	/// one; otherwise they do nothing or return 0 or false.
	/// </summary>
	public void StartRun(bool reRun)
	{
		TFEndlessChallenges comp = GetComponent<TFEndlessChallenges>();
		if (comp)
		{
			comp.StartRun(reRun);
		}
	}

	public void EndRun()
	{
		TFEndlessChallenges comp = GetComponent<TFEndlessChallenges>();
		if (comp)
		{
			comp.EndRun();
		}
	}

	public int GetTotalChallengesCompleted()
	{
		TFEndlessChallenges comp = GetComponent<TFEndlessChallenges>();
		if (comp)
		{
			return comp.TotalChallengesCompleted();
		}
		
		return 0;
	}

	public bool TimeExpired()
	{
		TFEndlessChallenges comp = GetComponent<TFEndlessChallenges>();
		if (comp)
		{
			return comp.TimeExpired();
		}

		return false;
	}

	public void DoRestart()
	{
		TFEndlessChallenges comp = GetComponent<TFEndlessChallenges>();
		if (comp)
		{
			comp.Restart();
		}
	}

	/// <summary>
	/// Unlike GetUnlocked, this ignores the saved unlock state and returns true.
	/// </summary>
	public bool IsUnlocked()
	{
		// play access is always granted
		return true;
	}

	/// <summary>
	/// Saves 1 under the played key; HasLevelBeenPlayed treats a missing key as not played.
	/// </summary>
	public void LevelPlayed()
	{
		TDPlayerPrefs.SetInt(GetPlayedKey(), 1);
	}

	public bool HasLevelBeenPlayed()
	{
		return TDPlayerPrefs.GetInt(GetPlayedKey(),0) == 1;
	}
}
