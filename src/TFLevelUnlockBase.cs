/*
 * Base for unlock conditions. Subclasses answer CanBeUnlocked, and CheckLock polls that answer and
 * reports achievement progress. Unlock marks the TFLevelDefinition unlocked, or records a Shown
 * flag in player prefs when the object has none. It then grants sponsorship coins and shows a
 * reward pop-up. Closing the pop-up chains through UnlockPopUpClosed and the level-select screen
 * to the caller's callback. Instances sort by displayPriority.
 */
using UnityEngine;
using System;

public abstract class TFLevelUnlockBase : MonoBehaviour, System.IComparable
{
	public int coinReward;
	public bool isSubRequirement;
	public int displayPriority;
	public string rewardID;
	public FEQuestion.Characters character = FEQuestion.Characters.Sponser;
	public int achievementID = -1;
	
	public delegate void UnlockFinished( bool unlockNext, object userData );
	
	private UnlockFinished callback;
	
	/// <summary>
	/// Highest progress already sent, so SetProgress runs only when progress rises; it starts at 0
	/// for each instance.
	/// </summary>
	private float lastPercent;

	protected abstract bool CanBeUnlocked();
	
	protected TFLevelDefinition levelDef;
	
	private bool shown;
	
	// Use this for initialization
	protected void Awake()
	{
		levelDef = GetComponent<TFLevelDefinition>();
		// The flag key is the level name key, or the object name when there is no definition, plus
		// "Shown".
		shown = (TDPlayerPrefs.GetInt( GetPlayerPrefsKey() + "Shown", 0 ) != 0);
	}
	
	protected virtual float PercentComplete()
	{
		// Default progress is all or nothing: 100 when the condition holds, else 0.
		return CanBeUnlocked() ? 100 : 0;
	}
	
	private static bool enableRewardHint = false;
	public static bool CanShowRewardHint()
	{
		return enableRewardHint;	
	}
	
	public virtual string RewardText()
	{
		// A null or empty rewardID is returned as is, which Unlock and ShowUnlock treat as no
		// pop-up.
		if ( rewardID == null || rewardID.Length == 0 )
		{
			return rewardID;
		}
		
		string rewardMessage = rewardID;
		if ( rewardMessage.CompareTo( "Sponsor_FinishS2G1" ) == 0 )
		{
			// An alternate message key is used while TimeLeftOnOffer reports more than 30.
			if ( UtilsMonoSceneSingleton<FEInfoBar>.Instance.TimeLeftOnOffer( "Id" ) > 30 )
			{
				rewardMessage = "Sponsor_FinishS2G1_In";
			}
		}
		
		string coinString = string.Empty;
		if ( coinReward > 0 )
		{
			coinString = SpecialChars.MakeYellow( SpecialChars.CoinDyslexic( false ) + coinReward );
		}
		
		// The localized text is a format string whose placeholder 0 gets the yellow coin text,
		// empty when coinReward is 0 or less.
		return string.Format( Language.Get( rewardMessage ), coinString );
	}
	
	public virtual void Unlock( UnlockFinished callback, object userData )
	{
		if ( levelDef == null )
		{
			levelDef = GetComponent<TFLevelDefinition>();
		}
		this.callback = callback;
		if ( levelDef != null )
		{
			levelDef.SetUnlocked( true );
		}
		else
		{
			TDPlayerPrefs.SetInt( GetPlayerPrefsKey() + "Shown", 1 );
			shown = true;
		}
		
		if ( coinReward > 0 )
		{
			bool requireOffer = false;
			// Either the global stat or the per-reward "SRO_" stat being non-zero marks the coins
			// as needing an offer.
			if ( ServerStats.GetInt( "AllSponsorRequireOffer", 0 ) != 0 )
			{
				requireOffer = true;
			}
			else if ( ServerStats.GetInt( "SRO_" + rewardID, 0 ) != 0 )
			{
				requireOffer = true;
			}
			
			UtilsMonoSceneSingleton<FEInfoBar>.Instance.AddSponsorshipCoins( coinReward, requireOffer );
		}
		
		string rewardMessage = RewardText();
		if ( rewardMessage != null && rewardMessage.Length > 0 )
		{
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask( rewardMessage, Language.Get( "Ok" ), string.Empty, UnlockPopUpClosed, userData, true, character );
			// The hint flag stays set until UnlockPopUpClosed clears it.
			enableRewardHint = (coinReward > 0);
			if ( enableRewardHint )
			{
				UtilsMonoSceneSingleton<FEInfoBar>.Instance.ShowRewardHint();
			}
		}
		else
		{
			// With no message, the close handler runs at once with answer 1, so the callback chain
			// still completes.
			UnlockPopUpClosed( 1, userData );
		}
		
		if ( this.achievementID >= 0 )
		{
            TFAchievementManager.Unlock(this.achievementID);
		}
	}
	
	public bool ShowUnlock()
	{
		if ( GetComponent<TFLevelDefinition>() != null )
		{
			return true;
		}
		
		string rewardMessage = RewardText();
		if ( rewardMessage != null && rewardMessage.Length > 0 )
		{
			return true;
		}
		return false;
	}
	
	private void UnlockPopUpClosed( int answer, object userData )
	{
		enableRewardHint = false;
		if ( levelDef == null )
		{
			levelDef = GetComponent<TFLevelDefinition>();
		}
	  	if ( levelDef != null )
		{
			UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.ShowLevelGroupUnlocking( levelDef, CallCallback, userData );
		}
		else
		{
			CallCallback( userData );
		}
	}
	
	private void CallCallback( object userData )
	{
		if ( callback != null )
		{
			UnlockFinished tempCallbackAddress = callback;
			// Clearing the field before invoking means each Unlock fires its callback at most
			// once.
			callback = null;
			tempCallbackAddress( true, userData );
		}
	}
	
	private string GetPlayerPrefsKey()
	{
		if ( levelDef == null )
		{
			levelDef = GetComponent<TFLevelDefinition>();
		}
		if ( levelDef != null )
		{
			return levelDef.GetLevelNameKey();
		}
		return name;
	}
	
	public virtual bool CheckLock()
	{
		// An already shown unlock reports false before any progress update or condition check.
		if ( shown )
		{
			return false;
		}
		
		if ( levelDef == null )
		{
			levelDef = GetComponent<TFLevelDefinition>();
		}
		// A level unlocked earlier and no longer newly unlocked needs no further check.
		if ( levelDef != null && levelDef.GetUnlocked() && !levelDef.GetNewlyUnlocked() )
		{
			return false;	
		}
		
        if (achievementID >= 0)
		{
			float percent = PercentComplete();
			if ( percent > lastPercent )
			{
                TFAchievementManager.SetProgress(achievementID, percent);
				lastPercent = percent;
			}
		}
		
		bool canUnlock = CanBeUnlocked();
		return canUnlock;
	}
	
	public virtual void Reset()
	{
		TDPlayerPrefs.SetInt( GetPlayerPrefsKey() + "Shown", 0 );
		shown = false;
	}
	
	#region IComparable implementation
	public int CompareTo(object obj)
	{
		if (obj is TFLevelUnlockBase) {
			TFLevelUnlockBase ul = obj as TFLevelUnlockBase;
			// Sorts ascending by displayPriority, e.g. 2 against 5 gives -3.
			return (displayPriority - ul.displayPriority);
		}
		throw new System.ArgumentException("Object is not an TFLevelUnlockBase.");
	}
	#endregion
}
