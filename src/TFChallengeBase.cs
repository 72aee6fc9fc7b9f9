/*
 * Abstract base component for a single challenge, achievement goal or level goal. Each subclass
 * subscribes to game events in OnEnable, counts its own progress and calls ChallengeCompleted once
 * its target is reached. The base works out which kind of goal it is from sibling components,
 * builds the storage key for saved progress, and records completion through the challenge manager,
 * player stats and metrics. GetChallengeInfo must run before GetKey, because the key depends on
 * which component it found. UpdateCompletedState reloads the completed flag for the current bike,
 * drops the cached key and lets the subclass reload its progress.
 */
using UnityEngine;
using System;

public abstract class TFChallengeBase : MonoBehaviour, IComparable {
	//==========================================================================================================
	// DATA
	//==========================================================================================================
	#region Data

	public delegate void ChallengeCompletedDelegate(TFChallengeBase challenge);
	/** 
	 * Challenge is data-driven, so not Awake or Start related
	 */

	protected TFChallengeInfo challengeInfo;
	protected TFLevelDefinition levelDefinition;
	/// <summary>
	/// Set by ChallengeCompleted and by UpdateCompletedState, which reads it from the challenge
	/// manager; SetIncomplete clears it.
	/// </summary>
	protected bool challengeCompleted;
	public bool isLevelChallenge = false;
	protected TFAchievement achievement;

	private string challengeKey;
	/// <summary>
	/// While true, GetKey returns challengeKey without rebuilding it; UpdateCompletedState clears
	/// it so the next key picks up the current bike id.
	/// </summary>
	private bool keySet = false;				// For optimisation
	public int displayOrder;
    public string helpID;

	/// <summary>
	/// Invoked with this challenge each time ChallengeCompleted runs, after challengeCompleted has
	/// been set to true.
	/// </summary>
	public ChallengeCompletedDelegate challengeCompletedCallback;

	#endregion

	//==========================================================================================================
	// METHODS
	//==========================================================================================================
	#region Methods

	public abstract string GetString();
	public abstract bool GetProgress(out float amount, out float total);

    public virtual FEHUDPopUps.PopUpDef GetPopUpDef() {
        return new FEHUDPopUps.PopUpDef{id=helpID, text=Language.Get(helpID)};
    }
    /// <summary>
    /// Builds a bare centred quad, 0.45 by 0.45, holding DGetBitmap's bitmap; the base DGetBitmap
    /// returns null, so subclasses override one or both.
    /// </summary>
    public virtual GameObject CreateHelpIcon() {
        GameObject go = new GameObject ("Help+" + name, new Type[]{ typeof (TDQStretch) });
		TDQStretch q = go.GetComponent<TDQStretch> ();

		q.Anchor = TDQuad.Anchors.Center;
        q.Bitmap = DGetBitmap();
        q.Size = new Vector2(0.45f, 0.45f);
        return go;
    }

    public virtual TDBitmap DGetBitmap () {
        return null;
    }

	/// <summary>
	/// Holding a TFChallengeInfo makes this a challenge. Otherwise it may pick up a TFAchievement,
	/// and holding a TFLevelDefinition marks it as a level challenge.
	/// </summary>
	protected void GetChallengeInfo()
	{
		// See if I'm a challenge
		challengeInfo = gameObject.GetComponent<TFChallengeInfo>();

		// If not, I must be a goal
		if(!challengeInfo)
		{		
			achievement = gameObject.GetComponent<TFAchievement>();
			levelDefinition = gameObject.GetComponent<TFLevelDefinition>();

			if(levelDefinition)
			{
				isLevelChallenge = true;
			}
		}
	}

	/**
	 * Not in start because may not be ready
	 */
	public void UpdateCompletedState()
	{
		// Optimisation
		challengeCompleted = UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetChallengeCompleted(challengeInfo,UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id);

		keySet = false;
		// Runs after the key cache is cleared, so overrides that call GetKey read the stored
		// values for the current bike.
		UpdateProgress();
	}

	protected string GetKey(string challengeType)
	{
		// For optimisation
		if(keySet)
		{
			return challengeKey;
		}

		if(challengeInfo != null)
		{
			// Example: challengeIdx 3, type "PB" and bike id 2 give "Challenge3PB2", so each bike
			// keeps its own saved progress.
			challengeKey = "Challenge"+challengeInfo.challengeIdx+challengeType;

			// Level only one per bike
			challengeKey += UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id;
		}
		else if(achievement != null)
		{
			challengeKey = "Achievement" + achievement.id + challengeType;
		}
		else
		{
			Debug.LogError("This should not occur");
			// Used when neither a challenge info nor an achievement was found, as with a level
			// goal or when GetKey runs before GetChallengeInfo; the key is still cached.
			challengeKey = "LevelGoal"+ challengeType;
		}

		keySet = true;

		return challengeKey;
	}

	public void BoughtChallenge()
	{
		ChallengeCompleted();
	}

	/// <summary>
	/// Order: update stats, set the flag, fire the callback, push the achievement to 100 percent,
	/// then persist. It can run more than once, and the non-level persistence and metrics steps
	/// repeat on every call.
	/// </summary>
	protected virtual void ChallengeCompleted()
	{
		// Update player stats
		if(isLevelChallenge)
		{
			TFPlayerStats.IncreaseStat (TFPlayerStats.StatType.levelGoals, 1);
		}
		else if(achievement == null && !challengeCompleted)
		{
			TFPlayerStats.IncreaseStat (TFPlayerStats.StatType.missions, 1);
		}
		
		challengeCompleted = true;

		// Callback
		if(challengeCompletedCallback != null)
		{
			challengeCompletedCallback(this);
		}

		// Achievements!
		if(achievement != null)
		{
			achievement.UpdatePercent(100);
		}

		// Save challenge state is not level challenge
		// Save even if already completed
		if(isLevelChallenge)
		{
			// Nada
		}
		else if(challengeInfo != null)
		{
			UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.SetChallengeCompleted (challengeInfo, UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id);

			// Update metrics unless it's an achievement
			if(!isLevelChallenge && achievement == null)
			{
				TFMetrics.MissionsCompleted(challengeInfo.challengeIdx);
			}
		}
	}
	
	protected virtual void UpdateChallangePercentage(float percent)
	{
		achievement.UpdatePercent(percent);
	}

	public void SetIncomplete()
	{
		challengeCompleted = false;
	}

	protected void ResetLevelChallenge()
	{
		if(isLevelChallenge)
		{
			SetIncomplete();
		}
	}

	public bool HasBeenCompleted()
	{
		return challengeCompleted;
	}
	/// <summary>
	/// Level challenges return -1; any other caller needs challengeInfo to be set, or this
	/// dereferences null.
	/// </summary>
	public int GetIdx()
	{
		if(isLevelChallenge)
		{
			//	No id for level challenges
			return -1;
		}
		else
		{
			return challengeInfo.challengeIdx;
		}
	}

	/**
	 * Called when challenge menu called
	 */
	public virtual void UpdateProgress()
	{}

	public virtual void ResetEndlessChallenge()
	{}

	#endregion

	//==========================================================================================================
	// PARENT OVERRIDES - IComparable
	//==========================================================================================================
	#region Parent overrides - IComparable

	public int CompareTo(System.Object obj)
	{
		// Sorts by displayOrder ascending; ties put the higher y position first. Example: y 2.0
		// against 1.5 gives round(0.5 × -100000) = -50000, so this one sorts first. Gaps under
		// 0.000005 round to 0 and count as equal.
		if(obj is TFChallengeBase)
		{
			TFChallengeBase other = obj as TFChallengeBase;

			int orderDiff = displayOrder - other.displayOrder;
			if(orderDiff == 0)
			{
				// Order in heirarchy is by position
				return Mathf.RoundToInt((transform.position.y - other.transform.position.y)*-100000);
			}

			return (displayOrder - other.displayOrder);
		}
		else
		{
			throw new ArgumentException("Object is not an TFChallengeBase.");
		}
	}
	#endregion

    public virtual TFStunts.StuntDef RequiredStunt() {
        return null;
    }
}
