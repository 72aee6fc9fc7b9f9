/*
 * Holds challenge records exchanged through UChallenges and keeps every known one in the static
 * allFBChallenges list. DownloadChallenges asks the server for the user's challenges.
 * ChallengesReceived then clears the list, parses each returned dictionary into a DChallengeFB,
 * and files pending ones addressed to the main user under their leaderboard or level.
 * CreateBeatScoreChallenge adds a local record before sending the challenge to the server. The
 * challengeData string carries the target: an "LB" prefix names a leaderboard, and an "Le" prefix
 * names a level as series:area:number, while GetState follows only from the two scores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;


//========================================================
// Descrip:	Data object for a single challenge
//========================================================
public class DChallengeFB : DChallengeBase
{
    public Int32 challengeID; //I won't use Int64 as it's harder to manage for newbies who'll handel it
    public string challengeData;
    public string challengerID;
    public int challengerScore;
    /// <summary>
    /// challengerUserData is unsigned while challengedUserData is signed, and both arrive as hex
    /// text, so "FFFFFFFFFFFFFFFF" becomes UInt64.MaxValue here but -1 in challengedUserData.
    /// </summary>
    public UInt64 challengerUserData;
    public string challengedID;
    public int challengedScore;
    public Int64 challengedUserData;
    /// <summary>
    /// Shared by all instances: ChallengesReceived rebuilds it from the server reply,
    /// CreateBeatScoreChallenge appends unconfirmed local records, and Remove takes entries out.
    /// </summary>
    private static List<DChallengeFB> allFBChallenges = new List<DChallengeFB>();

    public enum State
    {
        optToCancel = -1,
        waitingToAccept = 0,
        accepted = 1,
    }

    public static int Count
    {
        get { return allChallenges.Count; }
    }

    public override string GetID()
    {
        // The raw challengeData string serves as the identifier, so two records with the same data
        // share an ID even when their challengeID differs.
        return challengeData;
    }

    public virtual void Remove() //called by removechallenge via fb, once accepted via fb also
    {
        // The base removal runs first, then the record leaves allFBChallenges;
        // ClearExistingChallenges depends on this second step to shrink the list.
        base.Remove();
        allFBChallenges.Remove(this);
    }

    //-----------------------------------------------------
    public static void ClearExistingChallenges()
    {
        // The loop ends only because each Remove call takes element 0 out of allFBChallenges; it
        // always removes from the front because the list changes under it.
        while (allFBChallenges.Count > 0)
        {
            allFBChallenges[0].Remove();
        }
    }

    //-----------------------------------------------------
    public static List<DChallengeFB> GetAllChallengeData()
    {
        // Returns the live list itself, so callers see later additions and removals.
        return allFBChallenges;
    }

    //-----------------------------------------------------
    public static void DownloadChallenges()
    {
        // The reply arrives later through ChallengesReceived, and nothing in the list changes
        // until then.
        UChallenges.GetUserChallenges(ChallengesReceived);
    }

    //-----------------------------------------------------
    public static void ChallengesReceived(bool success, Dictionary<string, object> data, object userData)
    {
        // On a failed or null reply the existing list is kept and no change event fires.
        if (data != null && success)
        {
            try
            {
                string messageType = data["messageType"] as string;
                // Replies of any other type skip parsing but still reach FireChallengesChanged
                // below.
                if (messageType.CompareTo("getUserChallenges") == 0)
                {
                    //User's challenges
                    ClearExistingChallenges();
                    // The list is already cleared at this point, so a reply without a challenges
                    // list leaves the user with none.
                    if (data["challenges"] is List<object>)
                    {
                        List<object> challenges = data["challenges"] as List<object>;
                        int count = challenges.Count;
                        for (int i = 0; i < count; i++)
                        {
                            // A missing key makes the dictionary indexer throw
                            // KeyNotFoundException, which the outer catch takes, so the remaining
                            // challenges are not parsed; only the two userData fields are checked
                            // with ContainsKey first.
                            Dictionary<string, object> challenge = challenges[i] as Dictionary<string,object>;
                            DChallengeFB c = new DChallengeFB();
                            //entry["challengeID"] comes through as type Int64 despite what http://developers.facebook.com/docs/api/ says?
                            //assign and convert to int later
                            if (challenge["challengeID"] is Int64)
                            {
                                // The cast keeps only the low 32 bits, so an ID above
                                // Int32.MaxValue comes out wrapped; for example, 4294967297
                                // becomes 1.
                                c.challengeID = (int)((Int64)challenge["challengeID"]); // could be short
                            }
                            else
                            {
                                object obj = challenge["challengeID"];
                                Debug.LogError("Mistake on parsing type of challengeID = " + obj);
                            }

                            if (challenge["challengeData"] is string)
                            {
                                c.challengeData = (string)challenge["challengeData"];
                            }
                            else
                            {
                                Debug.LogError("Mistake on parsing");
                            }

                            if (challenge["challengerUserID"] is string)
                            {
                                c.challengerID = (string)challenge["challengerUserID"];
                            }
                            else
                            {
                                Debug.LogError("Mistake on parsing challengerUserID");
                            }

                            if (challenge["challengerScore"] is Int64)
                            {
                                c.challengerScore = (int)((Int64)challenge["challengerScore"]); // could maybe be short - all Parse does (int)(long)
                            }
                            else
                            {
                                Debug.LogError("Mistake on parsing");
                            }

                            if (challenge.ContainsKey("challengerUserData") && challenge["challengerUserData"] is string)
                            {
                                string str = challenge["challengerUserData"] as string;
                                UInt64 num = 0;
                                // TryParse reads hex without a prefix, so "1A" gives 26; on bad
                                // text it sets num to 0, so the field ends up 0.
                                UInt64.TryParse(str, System.Globalization.NumberStyles.HexNumber, null, out num);
                                c.challengerUserData = num;
                            }
                            else
                            {
                                Debug.LogError("Mistake on parsing - challengerUserData does not exist");
                            }


                            if (challenge["challengedUserID"] is string)
                            {
                                c.challengedID = (string)challenge["challengedUserID"];
                            }
                            else
                            {
                                Debug.LogError("Mistake on parsing challengedUserID");
                            }

                            if (challenge["challengedScore"] is Int64)
                            {
                                c.challengedScore = (int)((Int64)challenge["challengedScore"]);
                            }
                            else
                            {
                                Debug.LogError("Mistake on parsing");
                            }

                            if (challenge.ContainsKey("challengedUserData") && challenge["challengedUserData"] is string)
                            {
                                string str = challenge["challengedUserData"] as string;
                                Int64 num = 0;
                                Int64.TryParse(str, System.Globalization.NumberStyles.HexNumber, null, out num);
                                c.challengedUserData = num;
                            }
                            else
                            {
                                Debug.LogError("Mistake on parsing - challengedUserData does not exist");
                            }


                            // Update state
                            allFBChallenges.Add(c);
                            // The record has just been added to the list, and its base state is
                            // refreshed before the routing below reads GetState.
                            c.UpdateChallengeState();

                            // LOGIC
                            User u = c.GetChallenged();
                            if (u != null)
                            {
                                if (u.IsMainUser())
                                {
                                    // GetState stays Pending until challengedScore exceeds
                                    // challengerScore, so 500 against 0 and 500 against 500 both
                                    // remain pending; only pending ones are offered to the main
                                    // user to answer.
                                    if (c.GetState() == DChallengeBase.States.Pending)
                                    {
                                        // Challenges received for leaderboard challenges..
                                        string lbKey = c.GetLeaderboardID();
                                        Debug.Log("We were challnged on " + lbKey);
                                        // An "LB" prefix yields a non-empty key and routes to the
                                        // leaderboard; anything else, including the "Le" level
                                        // format, falls through to GetLevel.
                                        if (lbKey != null && lbKey.Length > 0)
                                        {
                                            DLeaderboard l = DLeaderboard.GetLeaderboard(lbKey);
                                            if (l != null)
                                            {
                                                l.AddChallenge(c);
                                            }
                                        }
                                        else
                                        {
                                            // Level duel
                                            TFLevelDefinition level = c.GetLevel();
                                            if (level != null)
                                            {
                                                level.AddChallenge(c);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A friend on either side of a challenge is flagged as seen,
                                    // whatever the challenge state.
                                    u.SetHasChallengedBefore();
                                }
                            }

                            u = c.GetChallenger();
                            if (u != null)
                            {
                                if (u.IsMainUser())
                                {
                                    // A completed challenge sent by the main user means the friend
                                    // has posted a strictly higher score.
                                    if (c.GetState() == States.Completed)
                                    {
                                        // We challenged
                                        c.NotifyCompleted();
                                    }
                                }
                                else
                                {
                                    u.SetHasChallengedBefore();
                                }
                            }
                        }
                    }
                    else
                    {
                        // No challenges
                    }
                }
            }
            catch (Exception e)
            {
                // A parse exception ends the loop, so challenges read before it stay in the list
                // and the change event below still fires with a partial set.
                Debug.LogError("Exception in ScoreReceived = " + e.Message + " " + e.StackTrace);
            }
            FireChallengesChanged();
        }
    }

    //-----------------------------------------------------
    public static void GenericReturnFunction(bool success, Dictionary<string, object> data, object userData)
    {
		Debug.Log("Generic challenge success=" + success + " data returned:" + (data != null ? data.ToString() : "null"));
    }

    //-----------------------------------------------------
    public static void CreateBeatScoreChallenge(string friendID,
                                                int userScore,
                                                string challengeData,
                                                UInt64 metaData,
                                                LeaderboardCallBack function,
                                                object callbackData)
    {
        // Until a download replaces it, this record has challengeID 0 and challengedScore 0, so
        // GetState reports Pending and Cancel would send ID 0.
        DChallengeFB c = new DChallengeFB();
        //Local representation before confirmation/response returns - doesn't include id
        c.challengeID = 0;
        c.challengeData = challengeData;
        c.challengerID = FBUser.MainUser.ID;
        c.challengerScore = userScore;
        c.challengerUserData = metaData;
        c.challengedID = friendID;
        c.challengedScore = 0;
        c.challengedUserData = 0;
        allFBChallenges.Add(c);
        c.UpdateChallengeState();

        // Immediately add challenge to leaderboard
        string lbKey = c.GetLeaderboardID();
        if (lbKey != null && lbKey.Length > 0)
        {
            DLeaderboard l = DLeaderboard.GetLeaderboard(lbKey);
            // GetLeaderboard creates a new board when the key is unknown, so the lookup returns an
            // object here.
            l.AddChallenge(c);
        }
        else
        {
            TFLevelDefinition level = c.GetLevel();
            level.AddChallenge(c);
        }

        //Create challenge on FB Servers followed by lbResponse
        UChallenges.CreateBeatScoreChallenge(friendID, userScore, challengeData, metaData.ToString("X"),function, callbackData);
    }

    public void Cancel()
    {
        // Sends the stored challengeID, which stays 0 for a record made locally by
        // CreateBeatScoreChallenge.
        CancelChallenge(challengeID);

    }
    public static void CancelChallenge(int challengeID)
    {
        // The server reply is only logged by GenericReturnFunction; this call does not remove the
        // local record.
        UChallenges.CancelChallenge(challengeID, GenericReturnFunction);
    }
    
    //-----------------------------------------------------    
    public static void SetChallengeScore(int challengeID, int score, UInt64 metaData)
    {
        // The score goes only to the server; ConsiderNewScore updates the local fields after this
        // call.
        UChallenges.SetChallengeScore(challengeID, score, "[TODO_SERVER]: up to 64 chars of score-bound userData", GenericReturnFunction);
    }

    public override User GetChallenger()
    {
        return FBUserBasic.GetSafeUser(challengerID);
    }

    public override User GetChallenged()
    {
        return FBUserBasic.GetSafeUser(challengedID);
    }

    public override int GetScore()
    {
        // The score to beat is the challenger's, not the challenged player's.
        return challengerScore;
    }

    public override UInt64 GetMetaData()
    {
        return challengerUserData;
    }

    public override string GetLeaderboardID()
    {
        // For example, "LB7,req_42,100" drops the prefix to "7,req_42,100" and returns "7", the
        // text before the first comma; strings without the "LB" prefix give null.
        if (challengeData.StartsWith("LB"))
        {
            string data = challengeData.Substring(2);
            string[] parts = data.Split(new char[] { ',' });
            return parts[0];
        }
        return null;
    }

    public static string CreateChallengeData(TFLevelDefinition l, string requestID, string user, int score)
    {
        // For example, series 1, area 2, level 3, request "r", user "u" and score 50 give
        // "Le1:2:3,r_u,50", the layout GetLevel splits apart.
        return "Le" + l.LevelSeries + ":" + (int)l.LevelArea + ":" + l.LevelNumber
            + "," + requestID + "_" + user + "," + score;
    }

    public override TFLevelDefinition GetLevel()
    {
        // Is this a leaderboards challenge?
        string leaderboardID = GetLeaderboardID();
        // Leaderboard challenges resolve through the level manager's leaderboard mapping before
        // any "Le" parsing.
        if(leaderboardID != null && leaderboardID.Length > 0)
        {
            // Yes!
            return UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevelFromLeaderboardID(leaderboardID);
        }

        if (challengeData.StartsWith("Le"))
        {
            string data = challengeData.Substring(2);
            string[] parts = data.Split(new char[] { ',' });
            string levelKey = parts[0];
            string[] levelParts = levelKey.Split(new char[] { ':' });
            int series = 0;
            int area = 0;
            int levelNumber = 0;
            // All three parts must parse as integers, or the method returns null; a key with fewer
            // than three colon-separated parts throws IndexOutOfRangeException instead.
            if (int.TryParse(levelParts[0], out series)
                && int.TryParse(levelParts[1], out area)
                && int.TryParse(levelParts[2], out levelNumber))
            {
                return UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevel(series, (TFLevelManager.AreaType)area, levelNumber);
            }
        }
        return null;
    }

    public string GetFBRequestID(bool full = false)
    {
        if (challengeData.StartsWith("LB"))
        {
            string data = challengeData.Substring(2);
            char[] delimiters = new char[] { ',', '_' };
            // Splitting on both comma and underscore turns "LB7,req_42,100" into "7", "req", "42"
            // and "100", so parts[1] is "req" and full=true rejoins it as "req_42"; only "LB"
            // strings are read, so level challenges give an empty string.
            string[] parts = data.Split(delimiters);
            if (full)
            {
                return parts[1] + "_" + parts[2];
            }
            return parts[1];
        }
        return string.Empty;
    }

    public override bool CanDecline()
    {
        // Declining is refused here, but Decline below still cancels and removes the record when
        // called.
        return false;   // No use declining as FB just remembers..
    }

    public override DChallengeBase.States GetState()
    {
        // Only a strictly higher reply completes a challenge, so a tie stays Pending.
        if (challengedScore > challengerScore)
        {
            return DChallengeBase.States.Completed;
        }
        return DChallengeBase.States.Pending;
    }

    public override void Decline()
    {
        // The server cancel is sent first, and the local removal does not wait for its reply.
        CancelChallenge(challengeID);
        Remove();
    }

    public override bool ConsiderNewScore(int score, UInt64 metaData)
    {
        Debug.Log("DChallengeFB.ConsiderNewScore(" + score + "," + metaData);
        // Against a challenger score of 500, a new score of 500 returns false here, while 600 goes
        // on.
        if (score <= GetScore())
        {
            return false;
        }

        User u = GetChallenged();
        Debug.Log("challengedUser =" + challengeID);
        if (u != null && u.IsMainUser())
        {
            // A challengedScore of 0 marks an unanswered challenge, so only the first beating
            // score is sent; once it is set, later calls return false.
            if (challengedScore == 0)
            {
                SetChallengeScore(challengeID, score, metaData);

                // Update state
                challengedScore = score;
                // challengedScore now exceeds challengerScore, so GetState turns Completed; the
                // metadata is cast to signed, so values above Int64.MaxValue become negative.
                challengedUserData = (Int64)metaData;
                UpdateChallengeState();
                return true;
            }
        }
        return false;
    }
}
