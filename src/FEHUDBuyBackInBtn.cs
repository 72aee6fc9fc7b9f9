using UnityEngine;

public class FEHUDBuyBackInBtn : MonoBehaviour
{

	public FEPauseHUD pauseHUD;

	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// Checks affordability before spending. The buy back only proceeds if the spend also succeeds.
	/// </summary>
	void OnRelease (UIUser user)
	{
		// check if they have enough money to buy back in and if they do, we are good to go...
		if(UtilsMonoSceneSingleton<FEInfoBar>.Instance.CanWeAfford (TFBuyBackIn.GetCost (), string.Empty) &&
			UtilsMonoSceneSingleton<FEInfoBar>.Instance.SpendCoins (TFBuyBackIn.GetCost ()))
		{
			// The checkpoint name includes the cost.
			RenrivanTF.PassCheckpoint ("BuyBackIn" + TFBuyBackIn.GetCost ());
			pauseHUD.Toggle ();
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.BuyBackInAnswer (true);
		}
	}
	
	void OnPauseClosed (object userData)
	{
		// Restores normal time when the pause screen is closed, then accepts the buy back.
		Time.timeScale = 1.0f;
		UtilsMonoSceneSingleton<TFGameMgr>.Instance.BuyBackInAnswer (true);
	}
	

}
