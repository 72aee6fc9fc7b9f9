using UnityEngine;

public class FEHUDBuyBackInCancel : MonoBehaviour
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
	
	void OnRelease (UIUser user)
	{
		// Closes the pause screen and declines the buy back.
		pauseHUD.Toggle ();
		UtilsMonoSceneSingleton<TFGameMgr>.Instance.BuyBackInAnswer (false);
	}
	
	void OnPauseClosed (object userData)
	{
		// Restores normal time when the pause screen is closed, then declines the buy back.
		Time.timeScale = 1.0f;
		UtilsMonoSceneSingleton<TFGameMgr>.Instance.BuyBackInAnswer (false);
	}
}
