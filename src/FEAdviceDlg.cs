using UnityEngine;

public class FEAdviceDlg : UtilsMonoSingleton<FEAdviceDlg> 
{
	public override void Init ()
	{
	}

	public class RequiredHelp
	{
		public DlgType dlgType = DlgType.OverRun;
		public TFConfigureAdvice.AdviceConfiguration config = null;
		public bool subsequent = false;
	}

	/// <summary>
	/// The DlgType enumerates which dialoge is to be shown in
	/// the ShowDlg function below.
	/// If we want to add more dialoges, add the name to the end of this enum
	/// and add the appropriate view data in whatever language.
	/// </summary>
	public enum DlgType
	{
		OverRun,			// this must match the order of TFConfigureAdvice.AdviceConfigurations
		ShortFall,			// in TFConfigureAdvice.cs
		CrashLanding,
		MaxStatUpgrades,

		LevelUpgradeSuspension,
		LevelUpgradePower,
		LevelUpgradeWeight,
		LevelUpgradeGrip,
		Max
	}
	/// <summary>
	/// Determines whether [the player needs help dlg] [the specified level].
	/// The passed in level is the one just completed by the player - so check for
	/// stuff that may have happened during that level.
	/// </summary>
	/// <returns>
	/// 		<c>true</c> if [the player needs help dlg] [the specified level]; some kind of help needed; 
	/// 		<c>false</c> otherwise. no help is needed; 
	/// </returns>
	/// <param name='level'>
	/// If we return true this is the level to pass into ShowHelpDlg
	/// </param>
	public FEAdviceDlg.RequiredHelp DoesPlayerNeedHelpDlg(TFLevelDefinition level)
	{
		// Order must match the first three DlgType values, since the index i is cast to DlgType
		// below.
		int[] counters = new int[3] 
		{
			level.GetConsecutiveOverRuns(),
			level.GetConsecutiveShortFalls(),
			level.GetConsecutiveCrashLandings()
		}; 

		TFConfigureAdvice configAdvice = level.GetComponent<TFConfigureAdvice>();
		
		for(int i = 0 ; i < 3 ; i++)
		{
			// Defaults: first advice after 3 consecutive failures, then every 16 more.
			int firstLimit = 3;
			int subsequentLimit = 15;
			TFConfigureAdvice.AdviceConfiguration bestConfig = null;
			
			if(configAdvice != null)
			{
				// The first config of this type whose bike check passes wins; a value of zero
				// keeps the default limit.
				foreach(TFConfigureAdvice.AdviceConfiguration config in configAdvice.adviceConfigs)
				{
					if((int)config.type == i && config.BikeOk() == true)
					{
						bestConfig = config;
						if(config.firstComment != 0)
						{
							firstLimit = config.firstComment;
							if(firstLimit < 0)
							{
								// -1 means never
								// it can't hit zero because of the incrememt in each condition below
								firstLimit = 0;
							}
						}
						if(config.subsequentComments != 0)
						{
							subsequentLimit = config.subsequentComments;
						}
						break;
					}
				}
			}
			
			// With firstLimit 3 and subsequentLimit 15 this fires at 3, 19, 35 and so on. Only the
			// first failure type to match is returned.
			if
				( 
					(firstLimit > 0 && counters[i] == firstLimit)
				||	(subsequentLimit > 0 && counters[i] > firstLimit && (counters[i]-firstLimit) % (subsequentLimit+1) == 0) 
				)
			{
				return new FEAdviceDlg.RequiredHelp() { dlgType = (FEAdviceDlg.DlgType)i, config = bestConfig, subsequent = (firstLimit > 0 && counters[i] == firstLimit) ? false : true};
			}
		}
		return null;
	}
	
	public void ShowHelpDlg(RequiredHelp help, FEQuestion.QuestionCallBack callback, object userData)
	{
		string message = null;
		TFLevelDefinition level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;
		
		switch(help.dlgType)
		{
		case DlgType.OverRun:
			if(UtilsMonoSceneSingleton<TFBikeManager>.Instance.CanStatBeIncreased(TFBikeDefinition.BikeStats.Stats.Power))
			{
				message = Language.Get("Mechanic_OverRun_Upgrade");
			}
			else if(UtilsMonoSceneSingleton<TFBikeManager>.Instance.IsCurrentBikeBestBikeAvailable() == false)
			{
				message = Language.Get("Mechanic_OverRun_NewBike");
			}
			// Each case also increments its failure counter, so the same count does not match the
			// advice rule again.
			level.IncConsecutiveOverruns();
			break;
			
		case DlgType.ShortFall:
			if(UtilsMonoSceneSingleton<TFBikeManager>.Instance.CanStatBeIncreased(TFBikeDefinition.BikeStats.Stats.Power))
			{
				message = Language.Get("Mechanic_ShortFall_Upgrade");
			}
			else if(UtilsMonoSceneSingleton<TFBikeManager>.Instance.IsCurrentBikeBestBikeAvailable() == false)
			{
				message = Language.Get("Mechanic_ShortFall_NewBike");
			}
			level.IncConsecutiveShortFalls();
			break;
			
		case DlgType.CrashLanding:
			if(UtilsMonoSceneSingleton<TFBikeManager>.Instance.CanStatBeIncreased(TFBikeDefinition.BikeStats.Stats.Power))
			{
				message = Language.Get("Mechanic_CrashLanding_Upgrade");
			}
			else if(UtilsMonoSceneSingleton<TFBikeManager>.Instance.IsCurrentBikeBestBikeAvailable() == false)
			{
				message = Language.Get("Mechanic_CrashLanding_NewBike");
			}
			level.IncConsecutiveCrashLandings();
			break;

		default:
			break;
		}
		
		FEQuestion.Characters character = FEQuestion.Characters.Mechanic;
		
		if(help.config != null)
		{
			// A non-empty replacement comment overrides the standard text and the speaking
			// character.
			string comment = help.subsequent ? help.config.replacement2ndComment : help.config.replacement1stComment;
			if(comment != null && comment.Length > 0)
			{
				message = Language.Get(comment);
				character = help.config.character;
			}
		}

		if(character == FEQuestion.Characters.Mechanic)
		{
			// The very first mechanic dialog is always used up here, but the intro text only
			// replaces the message for a shortfall.
			if(TDPlayerPrefs.GetInt("MechanicFirstTime", 1) == 1)
			{
				if(help.dlgType == DlgType.ShortFall)
				{
					message = Language.Get("Mechanic_Intro");
				}
				TDPlayerPrefs.SetInt("MechanicFirstTime", 0);
			}
		}

		// Without a config, or with goToShop set, the second button offers the shop; otherwise a
		// single Ok is shown.
		if(help.config == null || help.config.goToShop)
		{
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(message, Language.Get("Mechanic_Ignore"), Language.Get("Mechanic_Go_To_Shop"), callback, userData, true, character);
		}
		else
		{
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(message, Language.Get("Ok"), string.Empty, callback, userData, true, character);
		}
	}
	
	private bool CanStatBeIncreased(TFBikeDefinition.BikeStats.Stats stat)
	{
		if(!UtilsMonoSceneSingleton<TFBikeManager>.Instance.CanStatBeIncreased(TFBikeDefinition.BikeStats.Stats.Grip))
		{
			if(UtilsMonoSceneSingleton<TFBikeManager>.Instance.IsCurrentBikeBestBikeAvailable())
			{
				// it's not worth increasing grip if there's a better bike
				return false;
			}
		}
		return true;
	}
	
}
