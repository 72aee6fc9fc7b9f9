using UnityEngine;

public class FEHUDPauseBtn : MonoBehaviour
{
	
	public FEPauseHUD pauseHUD;
	private bool allowPause;
	// Use this for initialization
	void Start ()
	{		
		// Pausing is allowed until AllowPause changes it. FEHUDButtons turns it off when the HUD
		// buttons are hidden.
		allowPause = true;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	void LateUpdate()
	{
	}

	public void AllowPause(bool allow)
	{
		allowPause = allow;
	}
	
	void OnRelease (UIUser user)
	{
		// Does nothing until a pause HUD has been assigned.
		if (allowPause && pauseHUD)
		{
			pauseHUD.Toggle ();
		}
	}
	
	public void SetPauseHUD(FEPauseHUD currentPauseHUD)
	{
		pauseHUD = currentPauseHUD;
	}
}
