/*
 * Static front end for challenge server requests. Each method makes sure the connection component
 * exists, fills a CH message with the main Facebook user's ID and the given values, and sends it
 * through the inherited Send with the caller's callback. DFaceBook.mainUser must be set before any
 * call.
 */
using System;
using UnityEngine;

public class UChallenges : UServerConnectionBase
{
	private static GameObject	owner;
	protected static UChallenges	instance;
	
	public static void EnsureInitialized()
	{
		// Unity's null comparison also treats a destroyed owner as null, so a destroyed owner is
		// replaced with a new GameObject and component.
		if (owner == null)
		{
			owner = new GameObject();
			
			instance = owner.AddComponent<UChallenges>();
		}
	}
	
	public static void CreateBeatScoreChallenge( String friendID, int userScore, String challengeData,
			String userData, LeaderboardCallBack function, System.Object callbackData)
	{
		EnsureInitialized();
		
		CHCreateBeatScoreChallenge challenge = new CHCreateBeatScoreChallenge();
        challenge.userID = DFaceBook.mainUser.ID;
        challenge.friendID = friendID;
        challenge.score = userScore;
        challenge.challengeData = challengeData;
        challenge.userData = userData;
		instance.Send(null, challenge, function, callbackData, string.Empty);
	}
	
	public static void GetUserChallenges(LeaderboardCallBack function)
	{
		EnsureInitialized();
		
		CHGetUserChallenges challenge = new CHGetUserChallenges();
        challenge.userID = DFaceBook.mainUser.ID;
		instance.Send(typeof(CHGetUserChallenges), challenge, function, string.Empty);
	}
	
	public static void CancelChallenge( int challengeID,
			LeaderboardCallBack function)
	{
		EnsureInitialized();
		
		// Only the user and challenge IDs are sent; the message's type field names the operation.
		CHCancelChallenge challenge = new CHCancelChallenge();
        challenge.userID = DFaceBook.mainUser.ID;
		challenge.challengeID = challengeID;
		instance.Send(challenge, function, string.Empty);
	}
	
	public static void SetChallengeScore( int challengeID, int score, String userData,
			LeaderboardCallBack function)
	{
		EnsureInitialized();
		
		CHSetChallengeScore challenge = new CHSetChallengeScore();
        challenge.userID = DFaceBook.mainUser.ID;
        challenge.challengeID = challengeID;
        challenge.score = score;
        challenge.userData = userData;
		instance.Send(challenge, function, string.Empty);
	}
}
