/*
 * Holds Game Center hooks: Init only sets a one-time flag, SignIn just calls Init, MainUser always
 * returns null and CanChallenge always returns true. Challenge opens the send-challenge screen for
 * the given leaderboard in SendChallenge mode.
 */
using System;
using UnityEngine;

/// <summary>
/// This modules contains the Game Center functions
/// </summary>

//========================================================
// Descrip:	Data Object for Game Center stuff
//========================================================
public class DGameCenter
{
    private static bool initialized = false;

    private static string authenticatedPlayer = string.Empty;
    public static User MainUser
    {
        get
        {
            return null;
        }
    }
	
    
	
	
	public static void Init()
    {
        if (initialized)
        {
            // Repeated calls return here, so only the first Init sets the flag.
            return;
        }
        initialized = true;
    }

    private static void PlayerFailedToAuthenticate(string error)
    {
        Debug.Log("Failed to authenticate gamecenter - " + error);
    }

    private static void PlayerAuthenticated()
    {
    }

    public static void SignIn()
    {
        Init();
    }

    public static void Challenge (DLeaderboard leaderboard)
    {
        UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.Open(leaderboard, FESendChallengeScreen.Modes.SendChallenge);
    }

    public static bool CanChallenge()
    {
        return true;
    }
}
