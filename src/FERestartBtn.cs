/*
 * Handles a level-end button: as a restart button it restarts the endless level, unless the advice
 * dialog says the player needs help, in which case the player's answer decides. Otherwise it
 * leaves the level and loads the main menu. Answer 2 in the help dialog goes through the loading
 * screen to the bike shop, and any other answer restarts.
 */
using UnityEngine;

public class FERestartBtn : MonoBehaviour 
{
	public bool restartButton = false;
	
	void OnRelease( UIUser user )
	{
		if(restartButton)
		{
			FEAdviceDlg.RequiredHelp helpDlgType = UtilsMonoSingleton<FEAdviceDlg>.Instance.DoesPlayerNeedHelpDlg( UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel );
			if(helpDlgType != null)
			{
				UtilsMonoSingleton<FEAdviceDlg>.Instance.ShowHelpDlg( helpDlgType, OnAnswerMechanic, user );
			}
			else
			{
				DoRestart();
			}
		}
		else
		{
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.LeaveLevel();
			
			UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader = FELoadingScreen.Loaders.MainMenu;
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Loading", 0.4f, 0.5f);
		}
	}

	void DoRestart()
	{
		UtilsMonoSceneSingleton<TFGameMgr>.Instance.RestartLevelEndless();
	}
	
	void OnAnswerMechanic(int answer, object userdata)
	{
		if( answer == 2 )
		{
			// Leave the level and go to the bike shop
			if( UtilsMonoSceneSingleton<TFGameMgr>.Exists() && UtilsMonoSceneSingleton<TFGameMgr>.Instance.LevelLoaded() == true )
			{
				UtilsMonoSceneSingleton<TFGameMgr>.Instance.LeaveLevel();
			}
			FEMainMenuScreen.SetGoToBikeShop();
			UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader = FELoadingScreen.Loaders.MainMenu;
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Loading", 0.0f, 0.5f);
		}
		else
		{
			DoRestart();
		}
	}
}
