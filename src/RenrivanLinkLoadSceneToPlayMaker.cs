using UnityEngine;

public class RenrivanLinkLoadSceneToPlayMaker
{
    /**
     * Inits a new instance of RenrivanLinkLoadSceneToPlayMaker.
     */
	public RenrivanLinkLoadSceneToPlayMaker()
	{		
	}
    
    /**
     * Inits a new instance of RenrivanLinkLoadSceneToPlayMaker.
     */
    
    static RenrivanLinkLoadSceneToPlayMaker() 
	{
		// The subscription is made once, when the class is first used.
		UtilsLoadScene.allUtilsLoadSceneLoadedEvent += AllUtilsLoadSceneLoaded;
    }

	/**
	 * Title: Init
	 * Purpose: Initializes the renrivan link load scene to play maker.
	 */
	public static void Init()
	{
	}

	/// <summary>
	/// Tells every PlayMaker FSM that all scenes have loaded.
	/// </summary>
	private static void AllUtilsLoadSceneLoaded()
	{
		// Send an event to begin the game!
		PlayMakerFSM.BroadcastEvent("AllUtilsLoadSceneDone");
	}
}
