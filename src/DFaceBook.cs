using System;
using System.Collections.Generic;

/// <summary>
/// This modules contains all the standard facebook functions needed by all projects
/// </summary>

//========================================================
// Descrip:	Data Object for Facebook stuff
//========================================================
public class DFaceBook
{
    /// <summary>
    /// Order: the player is loaded first, then friends, then the leaderboard and challenges, so
    /// that challenge users can resolve.
    /// </summary>
    public static bool friendsDownloaded;

    public static FBUser mainUser = null;

    public static void DownloadUserAndFriends()
    {
        UFacebook.GetPlayerDetails(MainUserReceived);
    }

    static private void MainUserReceived(FBUser main)
    {
        mainUser = main;

        UFacebook.GetAppFriends(FriendsReceived);
        SocialSystemManager.LoginStateChanged();

        FBAchievement.GetAchievements(null);
    }

    static private void FriendsReceived()
    {
        User.SendUserListChangedEvent();
        friendsDownloaded = true;

        // Creating a leaderboard subscribes it to friend-list changes and asks for scores.
        DLeaderboard.GetLeaderboard("leaderboard1"); // get leaderboard early to start challenge download..
        DChallengeFB.DownloadChallenges();
    }

    static public void UnloadUserAndFriends()
    {
        // Copied first because Remove() presumably changes allFBUsers while the loop runs.
        List<FBUserBasic> ids = new List<FBUserBasic>(FBUserBasic.allFBUsers.Values);
        foreach (FBUserBasic u in ids)
        {
            u.Remove();
        }
        mainUser = null;
        User.SendUserListChangedEvent();
        DChallengeFB.ClearExistingChallenges();

        DChallengeBase.FireChallengesChanged();
    }

}
