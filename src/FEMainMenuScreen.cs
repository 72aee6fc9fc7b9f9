/*
 * Controls the main menu. Once loading finishes, after the splash closes or through the loading
 * screen when an advert is showing, it routes to stunt school, a shop section or the plain menu.
 * The route comes from one-shot destinations that static setters store in player prefs. It also
 * lays out the two offer panels to match how many are visible and shows a badge counting received
 * challenges plus the daily challenge.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;

public class FEMainMenuScreen : MonoBehaviour {
	private void CheckNumOffers(bool force = false)
	{
		// Without a second offer panel there is nothing to lay out.
		if(Offer2 == null)
			return;
		
		int currOffers = 0;
		// An offer counts as shown when its first child is active in the hierarchy.
		if(Offer1.transform.GetChild(0).gameObject.activeInHierarchy)
			currOffers += 1;
		if(Offer2.transform.GetChild(0).gameObject.activeInHierarchy)
			currOffers += 1;
		
		// Layout changes only when the count changes or force is set. Example: if the second offer
		// hides, 2 drops to 1 and both panels move to the single-offer state. Zero offers also
		// uses the single-offer state.
		if(currOffers != numOffers || force)
		{
			string newState = currOffers == 2 ? "TwoMainMenuOffers" : "OneMainMenuOffer";
			Offer1.MoveTo(newState);
			Offer2.MoveTo(newState);
			numOffers = currOffers;
		}
	}
	
		
	/// <summary>
	/// The stunt is stored for FinishOnLoaded to consume on the next load.
	/// </summary>
	public static void SetGoToStuntSchool(TFStunts.StuntDef def) {
		TDPlayerPrefs.SetInt("LearnStunt", (int) def.stunt);
		TDPlayerPrefs.SetInt("LearnStage", def.stage);
		TDPlayerPrefs.SetInt("LearnRotate", (int) def.rotation);
	}
	
	public int testNum = 1;
	
	void Update() {
		CheckNumOffers(false);
	}
	
	void OnLoaded() {
		
		if(!FirstScene.IsSplashClosed())
		{
			// The splash is closed first, and the rest of the load runs after the delay.
			StartCoroutine(WaitForSplashTransition(0.6f));
		}
		else if(!UtilsMonoSceneSingleton<FELoadingScreen>.Instance.ShowingAdvert())
		{
			FinishOnLoaded();
		}
		else
		{
			UtilsMonoSceneSingleton<FELoadingScreen>.Instance.MainMenuLoaded(true);
		}
	}
	
	private IEnumerator WaitForSplashTransition(float delay)
	{
		FirstScene.CloseSplashScreen();		
		yield return new WaitForSeconds(delay);	
		FinishOnLoaded();
	}
	
	public void FinishOnLoaded()
	{		
		Debug.Log("FinishOnLoaded");
		FirstScene.CloseSplashScreen();		
		StartCoroutine(EnableGameCenter());
		
		TFLoad.ReleaseAllFinished();	
		
		// Reading clears the stored destination, so it applies only once.
		FEShop.ShopAreas shopArea = GetAndResetGoToShop();		
		
		// Clearing this lets the stadium screen fall back to the daily challenge or free setup.
		FELevelStadium.PlayUserChallenge = null;
		int desiredStunt = TDPlayerPrefs.GetInt("LearnStunt", -1);
		bool showingStunt = false;
		// −1 means no stunt requested. Each key is reset to −1 right after reading.
		if (desiredStunt >=0) {
			TFStunts.Stunts stuntType = (TFStunts.Stunts) desiredStunt;
			TDPlayerPrefs.SetInt("LearnStunt", -1);
		
			int stage = TDPlayerPrefs.GetInt("LearnStage", -1);
			TDPlayerPrefs.SetInt("LearnStage", -1);
		
			int rotate = TDPlayerPrefs.GetInt("LearnRotate", -1);
			TDPlayerPrefs.SetInt("LearnRotate", -1);
		
			// Returns whether stunt school was opened, in which case it has already set the
			// history.
			showingStunt = FEShopStunt.GoToStuntSchool(new TFStunts.StuntDef(stuntType, stage, (TFBikeRotation.RotationType) rotate));
		}

		if(showingStunt)
		{
			//History is set in the above method
		}
		else if (shopArea == FEShop.ShopAreas.Bikes) 
		{
			FEShop.SetShopRoot(FEShop.ShopAreas.Bikes);
			UtilsMonoSingleton<UtilsHistory>.Instance.ResetAndTransitionTo("MainMenu/Shop");
		}
		else if (shopArea == FEShop.ShopAreas.Home)
		{
			FEShop.SetShopRoot(FEShop.ShopAreas.Home);
			UtilsMonoSingleton<UtilsHistory>.Instance.ResetAndTransitionTo("MainMenu/Shop");
		}
		else if (shopArea == FEShop.ShopAreas.Stunts)
		{
			FEShop.SetShopRoot(FEShop.ShopAreas.Stunts);
			UtilsMonoSingleton<UtilsHistory>.Instance.ResetAndTransitionTo("MainMenu/Shop");
		}
		else
		{
			UtilsMonoSingleton<UtilsHistory>.Instance.ResetAndTransitionTo("MainMenu");
		}
		
		GameObject.Find("GUI_Camera").GetComponent<Camera>().enabled = true;
		
		PlayMakerFSM fsm = GetComponent<PlayMakerFSM> ();
		// Sets the global PlayMaker bool EndlessMode to true on every load.
		endlessMode = FsmVariables.GlobalVariables.GetFsmBool("EndlessMode");
		endlessMode.Value = true;
	}	
	
	private IEnumerator EnableGameCenter() {
		// Game Center sign-in runs 2 seconds after loading finishes.
		yield return new WaitForSeconds(2.0f);
		DGameCenter.SignIn();
	}
	
	void OnEnable() {
		// Paired with the removal in OnDisable, so the handler is attached only while enabled.
		DChallengeBase.challengesChanged += UpdateNumChallenges;
	}
	
	void OnEnter() {
		RenrivanTF.PassCheckpoint("MainMenuEnter");
		CheckNumOffers(false);
		
		UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible = false;
		
		FESendChallengeScreen sendChallenge = GameObject.Find("SendChallenge").GetComponent<FESendChallengeScreen>();
		sendChallenge.mode = FESendChallengeScreen.Modes.ReceivedChallengeDesc;
		sendChallenge.supportedModes = 16;
		
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("HoHoHo");		
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.SetCamera( UtilsPrefabSingleton.instances["GUI_Camera"].gameObject.GetComponent<Camera>());
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayMusic("MainTheme", false);		
		
		UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible = false;
				
		UtilsMonoSceneSingleton<FECommonBackground>.Instance.StripesOffset = 0.0f;	
		UpdateNumChallenges();
		UtilsMonoSingleton<Advertising>.Instance.CheckForCurrency();
		UtilsMonoSceneSingleton<FEInfoBar>.Instance.ConsiderIAPAdvert(false, "In");
	}
	
	public void UpdateNumChallenges() {
		// Example: 2 received challenges with the daily challenge available show 3.
		challengesBadge.Number = DChallengeBase.weWereChallenged.Count + (UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.IsDailyChallangeAvaiable() ? 1 : 0);
	}
	
	void OnBeginLeave() {
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("MenuSlideForward");
	}
	
	void OnDisable() {
		DChallengeBase.challengesChanged -= UpdateNumChallenges;
	}
	
	public static void SetGoToBikeShop() {
		// Codes 1, 2 and 3 are decoded in GetAndResetGoToShop.
		TDPlayerPrefs.SetInt(GetGoToKey(), 1);
	}
	public static void SetGoToShopHome() {
		TDPlayerPrefs.SetInt(GetGoToKey(), 2);
	}
	public static void SetGoToStuntShop() {
		TDPlayerPrefs.SetInt(GetGoToKey(), 3);
	}
	
	FEShop.ShopAreas GetAndResetGoToShop() {		
		int shopArea = TDPlayerPrefs.GetInt(GetGoToKey(), 0);
		TDPlayerPrefs.SetInt(GetGoToKey(), 0);
		
		if (shopArea == 1) {
			return FEShop.ShopAreas.Bikes;
		} else if (shopArea == 2) {
			return FEShop.ShopAreas.Home;
		} else if (shopArea == 3) {
			return FEShop.ShopAreas.Stunts;
		}
		// Any other stored value, including the default 0, means no shop and gives the plain main
		// menu.
		return FEShop.ShopAreas.Max;
	}
	
	static string GetGoToKey() {
		return "MainMenuDest";
	}
	
	void OnShowAchievements(UIUser user)
	{
		// Shows achievements when signed in to Google Play. Otherwise it asks the user to sign in
		// first.
		if (TFGooglePlayServices.IsSignedIn()) {
			PlayGameServices.showAchievements();
		}
		else {
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("NeedGoogleSignIn"), Language.Get("Cancel"), Language.Get("SignIn"), new FEQuestion.QuestionCallBack(GoogleSignIn), null);
		}
	}
	
	void GoogleSignIn(int answer, System.Object userData) {
		// Answer 2 starts sign-in with achievements as the destination.
		if (answer == 2)
		{
			TFGooglePlayServices.SignInOut(true, TFGooglePlayServices.SignInDestinations.Achievements, "Achievements");
		}
	}	
	
	void OnShowLeaderboards(UIUser user)
	{

	}
	
	void OnPlayGame(UIUser user) {
		UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("StartGameRev", 0, 0.5f);
	}

	// Public member data
	public FEBadge challengesBadge;
	public UtilsMultiTransform Offer1;
	public UtilsMultiTransform Offer2;
	private int numOffers = 0;
	
	FsmBool endlessMode;
}
