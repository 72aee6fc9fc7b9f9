/*
 * Handles the restart button on the pause HUD. On release it first offers a help dialog, but only
 * when there is no consecutive-mode progress, the game is not in the tutorial and help is needed.
 * Otherwise it hides the pause popup and restarts from OnPauseClosed. In consecutive mode a
 * charge-to-retry question comes first, and a yes hides the pause HUD, restores the time scale,
 * awards any due consolation coins and restarts the level.
 */
using UnityEngine;

public class FEHUDRestartBtn : MonoBehaviour {
	public FEPauseHUD pauseHUD;

	void Start () {
	
	}
	
	void Update () {
	
	}
	
	void LateUpdate() {
	}
	
	
	void OnRelease( UIUser user ) {
		FEAdviceDlg.RequiredHelp requiredHelp = UtilsMonoSingleton<FEAdviceDlg>.Instance.DoesPlayerNeedHelpDlg( UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel );
		// All three conditions must hold for the help dialog; any failure goes straight to the
		// restart path.
		if( TFLevelManager.GetConsecutiveModeProgress() == 0 && !UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsInTutorial() && requiredHelp != null ) {
			UtilsMonoSingleton<FEAdviceDlg>.Instance.ShowHelpDlg( requiredHelp, OnAnswerMechanic, user );
		}
		else {	
			UtilsMonoSceneSingleton<FEPopUp>.Instance.Hide(OnPauseClosed, null);
		}	
	}
	
	public void SetPauseHUD( FEPauseHUD currentPauseHUD ) {
		pauseHUD = currentPauseHUD;
	}
	
	/// <summary>
	/// Callback from ChargeToRetry: true restarts the level, and false brings the pause window
	/// back.
	/// </summary>
	void AnsweredRetryQuestion( bool DoRetry ) {
		if(DoRetry){
			bool visible = false;
			pauseHUD.HiddenSoUnpause(visible);
			// Restores the normal time scale before the restart, so the level does not resume
			// frozen.
			Time.timeScale = 1;
			
			if( UtilsMonoSceneSingleton<TFJumpStats>.Instance.IsPlayerDueAward() ) {
				FEInfoBar.AwardConsolationCoins();
			}
			
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.RestartLevel(true);
		}else{
			// re show the pause window
			pauseHUD.ReShowWhilePaused();
		}
	}
	
	void OnPauseClosed( System.Object userData ) {
		// Consecutive mode needs the paid retry question; otherwise the endless restart runs
		// directly.
		if( TFLevelManager.GetConsecutiveModeProgress() > 0 ) {
			FESeriesScreen.ChargeToRetry( AnsweredRetryQuestion, true );
		}
		else {
			bool visible = false;
			pauseHUD.HiddenSoUnpause(visible);
			Time.timeScale = 1;
			if( UtilsMonoSceneSingleton<TFJumpStats>.Instance.IsPlayerDueAward() ) {
				FEInfoBar.AwardConsolationCoins();
			}
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.RestartLevelEndless();
		}
	}
	/// <summary>
	/// The shop path unpauses and also clears TDPlayerPrefsTimer.Paused but does not restart,
	/// because OnAnswerMechanic leaves the level and loads the main menu.
	/// </summary>
	void OnPauseClosedGoToShop( System.Object userData ) {
		bool visible = false;
		pauseHUD.HiddenSoUnpause(visible);
		Time.timeScale = 1;
		
		if( UtilsMonoSceneSingleton<TFJumpStats>.Instance.IsPlayerDueAward() ) {
			FEInfoBar.AwardConsolationCoins();
		}
		
		TDPlayerPrefsTimer.Paused = false;
	}
	
	void OnAnswerMechanic( int answer, object userdata ) {
		// An answer of 2 leaves for the shop; any other answer continues to the normal restart.
		if( answer == 2 ) {
			//shop
			UtilsMonoSceneSingleton<FEPopUp>.Instance.Hide(OnPauseClosedGoToShop, null);
			// LeaveLevel runs only when the game manager exists and a level is loaded.
			if( UtilsMonoSceneSingleton<TFGameMgr>.Exists() && UtilsMonoSceneSingleton<TFGameMgr>.Instance.LevelLoaded() ) {
				UtilsMonoSceneSingleton<TFGameMgr>.Instance.LeaveLevel();
			}
			FEMainMenuScreen.SetGoToBikeShop();
			UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader = FELoadingScreen.Loaders.MainMenu;
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Loading", 0f, 0.5f);
		}
		else {
			//continue
			UtilsMonoSceneSingleton<FEPopUp>.Instance.Hide(OnPauseClosed, null);
		}
	}
}
