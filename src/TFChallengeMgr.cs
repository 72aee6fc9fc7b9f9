using System.Text;
using System;
using System.Collections.Generic;
using UnityEngine;
using TDLib.Bitmaps;

/// <summary>
/// Owns the goal list for the scene, the per-bike completed/awarded bit flags in player prefs, and
/// the (at most three) goals currently shown.
/// </summary>
public class TFChallengeMgr : UtilsMonoSceneSingleton<TFChallengeMgr>
{
	private const int numActiveChallenges = 3;	
	public TDBitmap bitmapRotateBack;
	public TDBitmap bitmapRotateForward;
	
	/// <summary>
	/// Lookup tables filled in the inspector; a stunt entry matches only when both the stunt and
	/// its stage agree.
	/// </summary>
	public StuntBitmap[] stunts = new StuntBitmap[1];
	public ObstacleBitmap[] obstacles = new ObstacleBitmap[1];
	
	[Serializable]
	public class StuntBitmap
	{
		public TDBitmap bitmap;
		
		public TFStunts.Stunts stunt;
		public int stage = 1;
	}
	
	[Serializable]
	public class ObstacleBitmap
	{
		public TDBitmap bitmap;
		
		public TFObstacleTriggerBase.ObstacleType obstacle;
	}

	
	public TDBitmap GetRotationBitmap(TFBikeRotation.RotationType rotation)
	{
		switch (rotation)
		{
		case TFBikeRotation.RotationType.backward:
			return (bitmapRotateBack);
		case TFBikeRotation.RotationType.forward:
			return (bitmapRotateForward);		
		}
		// Any rotation type other than backward or forward has no icon.
		return (null);
	}

	public TDBitmap GetObstacleBitmap(TFObstacleTriggerBase.ObstacleType obstacle)
	{
		foreach (ObstacleBitmap obstacleBitmap in obstacles)
		{
			if (obstacleBitmap.obstacle == obstacle)
			{
				return (obstacleBitmap.bitmap);	
			}
		}
		
		// First match wins, so a duplicate obstacle entry further down is never used.
		return (null);
	}
		
	public TDBitmap GetStuntBitmap(TFStunts.Stunts stunt, int stage)
	{
		foreach (StuntBitmap stuntBitmap in stunts)
		{
			if (stuntBitmap.stunt == stunt && stuntBitmap.stage == stage)
			{
				return (stuntBitmap.bitmap);
			}
		}
		
		return (null);		
	}

	List<TFChallengeBase> activeChallenges = new List<TFChallengeBase>();
	
	public List<TFChallengeInfo> allChallenges;
	
	int numberChallenges;
	
	// Use this for initialization
	public override void Init ()
	{
		// Find all Challenges that are attached to this
		allChallenges = new List<TFChallengeInfo>(gameObject.GetComponentsInChildren<TFChallengeInfo>());
		
		// Sort based on type then text id
		allChallenges.Sort();
		
		// Cached once here; GetNumCompletedChallenges and FindAndEnableActiveChallenges loop to
		// this count rather than the live list size.
		numberChallenges = allChallenges.Count;
	}
	
	public void UpdateChallengeCompletedStates()
	{
		// Loop through and find if there is objects that need updating
		for (int challengeNum = 0; challengeNum < (allChallenges.Count); ++challengeNum)
		{
			TFChallengeBase challenge = allChallenges[challengeNum].GetComponent<TFChallengeBase>();
			
			// Update the challenge completed Level
			challenge.UpdateCompletedState();
		}
	}
	
	public int GetNumChallenges()
	{
		return (numberChallenges);
	}
	
	/// <summary>
	/// Counts goals whose completed and awarded bits are both set for the given bike. Flags are
	/// packed 32 per int, so goal 37 is bit 5 of int 1.
	/// </summary>
	public int GetNumCompletedChallenges(bool includeActiveChallenges, int bikeID)
	{
		int numCompleted = 0;
		int intNum = 0;
		int playerChallengesCompleted = 0;
		int playerChallengesAwarded = 0;
		// Walks challenge indices 0..numberChallenges-1; this assumes each goal's challengeIdx
		// equals its position in that range.
		for (int challengeNum = 0; challengeNum < numberChallenges; ++challengeNum)
		{
			// Only check the full ints
			if ((challengeNum % 32) == 0)
			{
				// Find the current player challenges Completed
				string keyCompleted = GetChallengeKey(intNum, bikeID);
				playerChallengesCompleted = TDPlayerPrefs.GetInt(keyCompleted, 0);
				// Find the current player challenges Awarded
				string keyAwarded = GetChallengeAwardedKey(intNum, bikeID);
				playerChallengesAwarded = TDPlayerPrefs.GetInt(keyAwarded, 0);
				++intNum;
			}
			
			// Active goals are skipped unless asked for, so the count can leave out goals now on
			// show.
			if (!IsAnActiveChallege(challengeNum) || includeActiveChallenges)
			{
				// Check if this challengeNum is a challenge that the player has actually completed
				int completedIndexInInt = (challengeNum - ((intNum - 1) * 32));
				if ((playerChallengesCompleted & (1 << completedIndexInInt)) != 0 && (playerChallengesAwarded & (1 << completedIndexInInt)) != 0)
				{
					++numCompleted;
				}
			}
		}
		return (numCompleted);
	}
	
	/// <summary>
	/// Compares against each active goal's index, so it relies on GetIdx matching the challenge
	/// number used by the caller.
	/// </summary>
	bool IsAnActiveChallege(int challengeID)
	{
		for (int actChallenge = 0; actChallenge < activeChallenges.Count; ++actChallenge)
		{
			if (activeChallenges[actChallenge].GetIdx() == challengeID)
			{
				return (true);
			}
		}
		return (false);
	}
	
	/// <summary>
	/// Picks the first three goals, in sorted order, that are either not completed or completed but
	/// not yet awarded for the current bike. Fewer than three are chosen once the rest are done.
	/// </summary>
	public void FindAndEnableActiveChallenges()
	{
		int[] challengeIdxChosen = new int[numActiveChallenges];
		int currentChallenge = 0;
		
		// The list is rebuilt from scratch each time; stale entries would otherwise shift the
		// active indices the GUI uses.
		if (activeChallenges.Count > 0)
		{
			activeChallenges.Clear();
		}
		
		// Disables the first numberChallenges direct children by position, which assumes the
		// children line up with the found goals.
		for (int i = 0; i < numberChallenges; ++i)
		{
			EnableChallenge( transform.GetChild(i).gameObject, false);
		}
		
		for (int i = 0; i < numberChallenges; ++i) 
		{
			// If the challenge is not achieved or has been achieved but not awarded then it is active and we should use it
			if (!GetChallengeCompleted(allChallenges[i], UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id) || (GetChallengeCompleted(allChallenges[i], UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id) && !GetChallengeAwarded(allChallenges[i], UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id)))
			{
				// The break below keeps currentChallenge from reaching past the three-slot array.
				challengeIdxChosen[currentChallenge] = i;
				currentChallenge++;
			}
			
			if (currentChallenge == numActiveChallenges)
			{
				break;
			}
		}
		
		// Now enable these challenges - this is done so that each challenge can be SetActive upon, and the NGUIManager can then CreateChallenges.
		for (int enableChallenge = 0; enableChallenge < currentChallenge; ++enableChallenge)
		{
			// Enabling in chosen order makes activeChallenges index 0..2 follow the sorted goal
			// order.
			EnableChallenge(allChallenges[challengeIdxChosen[enableChallenge]], true);
		}
	}
	
	// Player specific challenge 
	public bool GetChallengeAwarded(TFChallengeInfo challenge, int bikeID)
	{
		int intNum;
		// Work out what Int should store the Achieved challenge data
		int indexInChallengeAwardInt = challenge.challengeIdx % 32;		
		// Integer division to find out which intNum data is in
		intNum = (challenge.challengeIdx - indexInChallengeAwardInt) / 32;	
		string key = GetChallengeAwardedKey(intNum, bikeID);
		int playerChallengesAwarded = TDPlayerPrefs.GetInt(key, 0);
		
		return ((playerChallengesAwarded & (1 << indexInChallengeAwardInt)) != 0);
	}
	
	/// <summary>
	/// Only ever sets the bit; nothing here clears an awarded flag.
	/// </summary>
	public void SetChallengeAwarded(TFChallengeInfo challenge, int bikeID)
	{
		int intNum;
		int indexInChallengeAwardInt = challenge.challengeIdx % 32;
		int challengeAward;
		
		// Integer division to find out which intNum data is in
		intNum = (challenge.challengeIdx - indexInChallengeAwardInt) / 32;
		string key = GetChallengeAwardedKey(intNum, bikeID);
		
		// Get the current data	
		challengeAward = TDPlayerPrefs.GetInt(key, 0);
		
		// Set the bit specific for this challenge
		challengeAward |= 1 << indexInChallengeAwardInt;
		
		// Save it
		TDPlayerPrefs.SetInt(key, challengeAward);
	}
	
	// Player specific challenge
	public bool GetChallengeCompleted(TFChallengeInfo challenge, int bikeID)
	{
		int intNum;
		// Work out what Int should store the completed challenge data
		int indexInChallengeAchievedInt = challenge.challengeIdx % 32;		
		// Integer division to find out which intNum data is in
		intNum = (challenge.challengeIdx - indexInChallengeAchievedInt) / 32;	
		
		string key = GetChallengeKey(intNum, bikeID);
		int playerChallengesAchieved = TDPlayerPrefs.GetInt(key, 0);
		
		return ((playerChallengesAchieved & (1 << indexInChallengeAchievedInt)) != 0);
	}

	/// <summary>
	/// Same packing as the awarded flags but under the "ChallengesCompleted" key, so the two sets
	/// of bits are independent.
	/// </summary>
	public void SetChallengeCompleted(TFChallengeInfo challenge, int bikeID)
	{
		int intNum;
		int indexInChallengeAchievedInt = challenge.challengeIdx % 32;
		int challengesAchieved;
		
		// Integer division to find out which intNum data is in
		intNum = (challenge.challengeIdx - indexInChallengeAchievedInt) / 32;

		string key = GetChallengeKey(intNum, bikeID);
		
		// Get the current data	
		challengesAchieved = TDPlayerPrefs.GetInt(key, 0);
		
		// Set the bit specific for this challenge
		challengesAchieved |= 1 << indexInChallengeAchievedInt;

		// Save it
		TDPlayerPrefs.SetInt(key, challengesAchieved);
	}
	
	void EnableChallenge(TFChallengeInfo challengeInfo, bool enable)
	{
		EnableChallenge(challengeInfo.gameObject, enable);
		
		// Add to list
		TFChallengeBase challenge = challengeInfo.GetComponent<TFChallengeBase>();
		
		if (enable)
		{
			activeChallenges.Add(challenge);
			// Level goals start each activation incomplete; other goals keep their stored state.
			if (challenge.isLevelChallenge)
			{
				challenge.SetIncomplete();
			}
		}
		else
		{
			// Remove is a no-op when the goal was not in the list, which is the normal case during
			// the initial disable pass.
			activeChallenges.Remove(challenge);
		}
	}
	
	
	TFChallengeBase GetChallenge(TFChallengeInfo info)
	{
		// Add to list
		TFChallengeBase challenge = info.GetComponent<TFChallengeBase>();
		return (challenge);
	}
	
	// Helper for EnableChallenge
	void EnableChallenge(GameObject challengeObj, bool enable)
	{
		// Do not call setActive if it is not required
		if (challengeObj.active != enable)
		{
			challengeObj.SetActive(enable);
		}
	}

	/// <summary>
	/// Keys are per bike, so progress on one bike never marks a goal done on another.
	/// </summary>
	string GetChallengeAwardedKey(int intNum, int bikeID)
	{
		string key = "ChallengesAwarded" + intNum.ToString() + "Bike" + bikeID;
		return (key);
	}
	
	string GetChallengeKey(int intNum, int bikeID)
	{
		string key = "ChallengesCompleted" + intNum.ToString() + "Bike" + bikeID;
		return (key);
	}
	
	// Active challenge details
	
	public string GetChallengeString(int activeChallengeIdx)
	{
		// Just in case there is a mismatch bewteen desired active challenge and number active.
		if (activeChallengeIdx >= activeChallenges.Count)
		{
			return (null);
		}
		return (activeChallenges[activeChallengeIdx].GetString());
	}
	
	public bool GetChallengeProgress(int activeChallengeIdx, out float progress, out float total)
	{
		// Just in case there is a mismatch bewteen desired active challenge and number active.
		if (activeChallengeIdx >= activeChallenges.Count)
		{
			progress = 0;
			total = 0;
			
			return (false);
		}
		return (activeChallenges[activeChallengeIdx].GetProgress(out progress, out total));
	}
	
	public bool IsActiveChallengeCompleted(int activeChallengeIdx)
	{
		// Just in case there is a mismatch bewteen desired active challenge and number active.
		if (activeChallengeIdx >= activeChallenges.Count)
		{
			return (false);
		}
		
		return (activeChallenges[activeChallengeIdx].HasBeenCompleted());
	}

	public int GetNumActiveChallenges()
	{
		return (activeChallenges.Count);
	}
	
	/// <summary>
	/// Returns the text of the Nth goal that is still open but currently inactive, i.e. what would
	/// fill a freed slot. Returns null when there are fewer than N+1 such goals.
	/// </summary>
	public string GetActiveChallengeReplacementString(int freeChallangeNum)
	{
		int countFreeNum = 0;
		for (int challengeNum = 0; challengeNum < allChallenges.Count; ++challengeNum)
		{
			// If the challenge is not achieved or has been achieved but not awarded then it is active and we should use it
			if (!GetChallengeCompleted(allChallenges[challengeNum], UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id) || (GetChallengeCompleted(allChallenges[challengeNum], UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id) && !GetChallengeAwarded(allChallenges[challengeNum], UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id)))
			{
				TFChallengeBase challenge = GetChallenge(allChallenges[challengeNum]);
				
				if (challenge != null && challenge.gameObject.active == false)
				{
					if (freeChallangeNum == countFreeNum)
					{
						return (challenge.GetString());
					}
					++countFreeNum;
				}
			}
		}	
		return (null);
	}
		
	/// <summary>
	/// No range check here, unlike the other active-index accessors; the index must be below
	/// GetNumActiveChallenges.
	/// </summary>
	public void SetActiveChallengeAwarded(int activeChallengeIdx)
	{
		TFChallengeInfo info = activeChallenges[activeChallengeIdx].GetComponent<TFChallengeInfo>();
		SetChallengeAwarded(info, UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id);
	}
	
	/// <summary>
	/// True on an empty list. A goal counts as done only when both bits are set.
	/// </summary>
	public bool HaveAllChallengesBeenCompletedAndAwarded()
	{
		for (int challengeNum = 0; challengeNum < allChallenges.Count; ++challengeNum)
		{
			// Also if we have an Achieved challenge that has not been Awarded
			// Also if we have a Completed challenge that has not been Awarded			
			if (!GetChallengeCompleted(allChallenges[challengeNum], UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id) ||
				(GetChallengeCompleted(allChallenges[challengeNum], UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id) && !GetChallengeAwarded(allChallenges[challengeNum], UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id)))
			{			
				return (false);
			}
		}
		return (true);
	}
		
	// Use for debug only
	void SetAllChallengesToCompleteAndAwarded()
	{
		for (int challengeNum = 0; challengeNum < allChallenges.Count; challengeNum++)
		{
			SetChallengeCompleted(allChallenges[challengeNum], UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id);
			SetChallengeAwarded(allChallenges[challengeNum], UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id);
		}
	}
}
