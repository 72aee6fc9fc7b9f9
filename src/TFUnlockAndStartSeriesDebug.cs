/*
 * Once the LevelDefinitions scene has loaded, it unlocks freestyle levels 1 to 5 and consecutive
 * mode for pact 1. It then seeds saved scores and starts consecutive mode at progress 5.
 */
using UnityEngine;

/// <summary>
/// For Debugging Purposes
/// </summary>
public class TFUnlockAndStartSeriesDebug : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// load the level definitions
		UtilsScene.CallWhenLoaded("LevelDefinitions", new UtilsScene.SceneLoaded(LevelDefsLoaded));			
	}
	
	
	void LevelDefsLoaded(object userData)
	{
		// unlock all environments
		int pactNum = 1;
		for(int i=1; i < 6;i++){
			UtilsMonoSceneSingleton<TFLevelManager>.Instance.UnlockLevel(pactNum, TFLevelManager.AreaType.freestyle, i);
		}	
		
		UtilsMonoSceneSingleton<TFLevelManager>.Instance.UnlockConsecutiveMode(pactNum, TFLevelManager.AreaType.freestyle);

		// Each of the first four consecutive score keys gets 4000 before the series starts.
		TDPlayerPrefs.SetInt(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetConsecutiveScoreKey(1), 4000);
		TDPlayerPrefs.SetInt(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetConsecutiveScoreKey(2), 4000);
		TDPlayerPrefs.SetInt(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetConsecutiveScoreKey(3), 4000);
		TDPlayerPrefs.SetInt(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetConsecutiveScoreKey(4), 4000);
		
		UtilsMonoSceneSingleton<TFLevelManager>.Instance.StartConsecutiveMode(pactNum, 
		    TFLevelManager.AreaType.freestyle);
		
		// set consecutive progress
		TFLevelManager.SetConsecutiveModeProgress(5);
		// Progress is set after StartConsecutiveMode. The total score key for 1 and freestyle is
		// cleared to 0.
		TDPlayerPrefs.SetInt(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetConsecutiveScoreTotalKey(1, TFLevelManager.AreaType.freestyle), 0);
	}
}
