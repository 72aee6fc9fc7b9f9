/*
 * On start, selects the retry loader on the loading screen and makes sure the screen is visible.
 */
using UnityEngine;


public class FERetryLoader : MonoBehaviour 
{
	void Start () 
	{
		FELoadingScreen.Instance.loader = FELoadingScreen.Loaders.RetryDoLoad;
		FELoadingScreen.Instance.EnsureVisible(0.0f, 0.5f);
	}
	
}
