/*
 * Quits from the pause menu. Release hides the pause popup, and once it is hidden the level is
 * left at once, unless a consecutive series has progressed past 1, in which case the player is
 * asked first. Both exits unpause without reshowing the menu, reset timeScale, award consolation
 * coins if due, and load the main menu through "Loading".
 */
using UnityEngine;

public class FEHUDQuitBtn : MonoBehaviour 
{
	public FEPauseHUD pauseHUD;
	
	void OnRelease(UIUser user)
	{
		FEPopUp.Instance.Hide(OnPauseClosed, null);
	}
	
	void OnQuit(int answer, System.Object userData)
	{
		// Only answer 2 quits; any other answer shows the pause menu again.
		if (answer == 2)
		{
			bool show = false;
			
			pauseHUD.HiddenSoUnpause(show);
			
			// Only the series path leaves consecutive mode, and only the direct path stops
			// Everyplay recording.
			TFLevelManager.Instance.QuitConsecutiveMode();
			Time.timeScale = 1;
			
			if (TFJumpStats.Instance.IsPlayerDueAward())
			{
				FEInfoBar.AwardConsolationCoins();
			}
			TFGameMgr.Instance.LeaveLevel();
			FELoadingScreen.Instance.loader = FELoadingScreen.Loaders.MainMenu;
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Loading", 0, 0.5f);
		}
		else
		{
			//no quit, show pause menu again.
			pauseHUD.ReShowWhilePaused();	
		}
	}
	
	void OnPauseClosed(System.Object userData)
	{
		if (TFLevelManager.GetConsecutiveModeProgress() > 1)
		{
			FEQuestion.Instance.Ask(Language.Get("QuitSeriesSure"), Language.Get("No"), Language.Get("Yes"), 
				new FEQuestion.QuestionCallBack(OnQuit), null);
		}
		else
		{
			bool show = false;
			
			pauseHUD.HiddenSoUnpause(show);
			
			Time.timeScale = 1;
			
			if (TFJumpStats.Instance.IsPlayerDueAward())
			{
				FEInfoBar.AwardConsolationCoins();
			}
			TFGameMgr.Instance.LeaveLevel();
			FELoadingScreen.Instance.loader = FELoadingScreen.Loaders.MainMenu;
			
			if (Everyplay.SharedInstance != null)
			{
				Everyplay.SharedInstance.StopRecording();
			}
			
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Loading", 0, 0.5f);
		}	
	}
}
