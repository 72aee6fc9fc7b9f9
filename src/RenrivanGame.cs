using UnityEngine;

public class RenrivanGame : MonoBehaviour {

	public RenrivanGame()
	{		
	}
	
	/**
	 * Title: Init
	 * Purpose: Initializes the renrivan game.
	 */
	private static bool initialized = false;
	void Awake() {Init();}
	/// <summary>
	/// The static flag makes this run only once, however many RenrivanGame objects wake.
	/// </summary>
	public static void Init()
	{
		if (!initialized)
		{
			initialized	=	true;
			// Calling Init runs the link class's static constructor, which hooks up the event.
			RenrivanLinkLoadSceneToPlayMaker.Init();
			RenrivanLinkUtilsSceneToPlayMaker.Init();
		}
	}
}
