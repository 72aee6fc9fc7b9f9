/*
 * Presents the in-game special offer as a full-screen advert for loading-screen locations.
 * Availability, display and showing state all come from FESpecialOffer. Showing hides the info bar
 * and remembers its prior visibility, which OnExit restores.
 */
using UnityEngine;

public class LocalProvider : AdvertProvider
{
	private bool restoreInfoBarVisibility;
	
	public override int idBit()
	{
		return 256;
	}

	public override string Name()
	{
		return "Local";
	}	
	
	public static LocalProvider StartUp()
	{
		GameObject go = new GameObject("LocalProvider");
		LocalProvider ret = go.AddComponent(typeof(LocalProvider)) as LocalProvider;
		Object.DontDestroyOnLoad(go);
		return ret;
	}
	
	public override bool IsAvailiableFullScreen(string location)
	{
		if(!FESpecialOffer.Exists())
			return false;
		// This is a case-sensitive substring test, so "LoadingFE_Start" passes and "Map" returns
		// false.
		if(!location.Contains("LoadingFE"))
			return false;
		return FESpecialOffer.Instance.IsAvailiable(location);
	}

	public override void ShowFullScreen(string location)
	{
		// The bar is captured and hidden before the availability check, so it stays hidden after a
		// failed check until OnExit.
		restoreInfoBarVisibility = FEInfoBar.Instance.Visible;
		FEInfoBar.Instance.Visible = false;
		if(!IsAvailiableFullScreen(location))
		{
			Debug.LogError("Local Show should not have been called without first checking isAvailiable");
			return;
		}
	
		FESpecialOffer.Instance.Show(location);
	}
		
	public override Advertising.States IsShowing()
	{
		return FESpecialOffer.Instance.IsShowing();
	}	
	
	public void OnExit()
	{
		FEInfoBar.Instance.Visible = restoreInfoBarVisibility;
	}
	
	public override bool IsASync()
	{
		return true;
	}
	
	/// <summary>
	/// A pause transition is requested only while the offer reports Showing.
	/// </summary>
	public override bool GetPauseTransition()
	{
		return IsShowing() == Advertising.States.Showing;
	}
}
