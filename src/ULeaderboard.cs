/*
 * Builds leaderboard request messages and hands them to a hidden ULeaderboard component, which
 * inherits queuing, signing and posting from UServerConnectionBase. LDSubmitScore and
 * LDGetFriendScore are plain data objects turned into the JSON request body, each carrying a fixed
 * messageType string. The SubmitScore overloads all end in the one taking an explicit user ID. The
 * overload without a user ID passes no callback. The one reading DFaceBook.mainUser does nothing
 * when there is no main user.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using EveryplayMiniJSON;
using UnityEngine;

public class LDSubmitScore
{
	public string userID;
	public string userData;
	public int score;
	public string messageType = "setScore";
	public string leaderboard = string.Empty;
}

// Web service class to send to LDGetFriendScore
public class LDGetFriendScore
{
	public string[] userIDs;
	public string messageType = "getFriendScore";
	public string leaderboard = string.Empty;
}

public class ULeaderboard : UServerConnectionBase
{
	
	static GameObject owner;
	static ULeaderboard instance;
	
	/// <summary>
	/// Tests owner rather than instance, so a destroyed GameObject is rebuilt with a new component
	/// on the next call.
	/// </summary>
	public static void EnsureInitialized()
	{
		if (owner == null)
		{
			owner = new GameObject();
			instance = owner.AddComponent<ULeaderboard>();
		}
	}
	
	public static void SubmitScore(string leaderboardID, int score, ulong userData)
	{
		SubmitScore( leaderboardID, score, userData, null);
	}

	public static void SubmitScore(string leaderboardID, int score, ulong userData, LeaderboardCallBack function)
	{
		if( DFaceBook.mainUser !=  null)
		{
		 	DFaceBook.mainUser.UpdateScore(score); // can not do in FB submission as it may get out of sync. Do that directly now.
			// Save scores to FB if player is registered with it.
			SubmitScore(leaderboardID, score, DFaceBook.mainUser.ID, userData, function);
		}
	}
	
	public static void SubmitScore(string leaderboardID, int score, string userID, ulong userDataInt, LeaderboardCallBack function)
	{
		
		EnsureInitialized();
		
		// Uppercase hex with no padding, for example 255 becomes "FF" and 0 becomes "0".
		string userData = userDataInt.ToString("X");
		
		LDSubmitScore submit = new LDSubmitScore();
		submit.userID = userID;
		submit.score = score;
		submit.userData = userData;
		submit.leaderboard = leaderboardID;
		
		// An empty requiredResponse makes any successful reply be parsed and passed on with
		// success true.
		instance.Send(submit, function, string.Empty);
	}
	
	public static void GetFriendScore(string leaderboardID, LeaderboardCallBack function)
	{
		
		EnsureInitialized();
		
		LDGetFriendScore getScore = new LDGetFriendScore();
		
		// With no known users it returns without calling the callback, so the caller never hears
		// back.
		if (User.allUsers == null || User.allUsers.Count <= 0)
		{
			return;
		}
		
		getScore.userIDs = new string[User.allUsers.Count];
		
		getScore.leaderboard = leaderboardID;
		
		// The request lists every key of User.allUsers, in the dictionary's enumeration order.
		User.allUsers.Keys.CopyTo(getScore.userIDs, 0);
		
		// The reply text must contain "messageType", or the callback gets false and null.
		instance.Send(getScore, function, "messageType");
	}
}
