using UnityEngine;

/// <summary>
/// The stunts page of the shop; sends the player to the stunt school level that teaches a stunt.
/// </summary>
public class FEShopStunt : MonoBehaviour
{
	// Stunt school levels are the challenge levels of series 1 that hold a TFStuntSchool.
	const int stuntSchoolSeries = 1;

	/// <summary>
	/// Finds the stunt school level teaching the stunt (or rotation), makes it current and loads it.
	/// False when no level teaches it.
	/// </summary>
	public static bool GoToStuntSchool(TFStunts.StuntDef def)
	{
		TFLevelManager levelManager = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
		int numLevels = levelManager.GetNumLevels(stuntSchoolSeries, TFLevelManager.AreaType.challenges);
		for (int level = 1; level <= numLevels; ++level)
		{
			TFLevelDefinition levelDef = levelManager.GetLevel(stuntSchoolSeries, TFLevelManager.AreaType.challenges, level);
			TFStuntSchool school = levelDef != null ? levelDef.GetComponent<TFStuntSchool>() : null;
			if (school == null)
			{
				continue;
			}
			bool teaches = def.rotation != TFBikeRotation.RotationType.none
				? school.showRotation && school.rotationType == def.rotation
				: !school.showRotation && school.stunt == def.stunt && school.showStage2 == def.Stage2;
			if (teaches)
			{
				// The tutorial offers this stunt's shop item when it ends.
				TFStuntTutorial.SetStuntInfo(FEShop.GetStunt(def));
				levelManager.SetCurrentLevel(stuntSchoolSeries, TFLevelManager.AreaType.challenges, level);
				UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader = FELoadingScreen.Loaders.StuntSchool;
				UtilsMonoSingleton<UtilsHistory>.Instance.ResetAndTransitionTo("MainMenu/Loading");
				return true;
			}
		}
		return false;
	}
}
