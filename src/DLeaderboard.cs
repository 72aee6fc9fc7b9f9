/*
 * Keeps one DLeaderboard per id in a static registry, with scores held as Entry objects in a
 * SortedList ordered by score. Creating a board subscribes it to friend-list changes and requests
 * friend scores. ScoreReceived turns the reply into entries, adds the main user from stored scores
 * when the reply omits them, and CheckForDuplicateScores hides tied rows before firing
 * scoresUpdatedEvent. The main user may own several entries; UpdateOurEntry shows the best as
 * ourEntry and hides the rest. SubmitScore raises the local entry, stores best scores in
 * TDPlayerPrefs, and sends to the server only while a submit is pending.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// This module contains all the standard Leaderboard functions need by all projects
/// </summary>
//========================================================
// Descrip:	Facebook Leaderboard Data Object
//========================================================
public class DLeaderboard
{
    public const bool DEBUG_FRIENDS_SKIPPING_DB = false;

    private bool disableGameCenterOnThisLeaderboard = false;
    public static string GCPrefix = "SD";

    /// <summary>
    /// Filled only by the constructor; GetLeaderboard is the lookup that reuses an existing board.
    /// </summary>
    private static Dictionary<string, DLeaderboard> allLeaderboards = new Dictionary<string, DLeaderboard>();
    private static bool initialized = false;
    private bool scoreSubmitRequired;
    private string id;
    public List<DChallengeBase> challenges = new List<DChallengeBase>();
    /// <summary>
    /// Each Entry is both key and value, and Entry.CompareTo sets the order, so the lowest score
    /// sits at index 0 and the highest at the end.
    /// </summary>
    public SortedList<Entry, Entry> entries = new SortedList<Entry, Entry>();
    /// <summary>
    /// The main user's currently visible entry, picked from ourEntries by UpdateOurEntry; it is
    /// null when the main user has none.
    /// </summary>
    private Entry ourEntry;
    public int ourFBScore;
    public int ourGCScore;
    public ScoresUpdated scoresUpdatedEvent;
    /// <summary>
    /// All entries belonging to the main user, which are also stored in entries; only the best one
    /// stays visible.
    /// </summary>
    private List<Entry> ourEntries = new List<Entry>();

    //---------------------------------------------------
    private DLeaderboard()
    {
    }

    //---------------------------------------------------
    public DLeaderboard(string id)
    {
        if (id.CompareTo("leaderboard4") == 0)
        {
            disableGameCenterOnThisLeaderboard = true;
        }
        this.id = id;
        // Dictionary.Add throws ArgumentException on a repeated id, so constructing a board
        // directly with an existing id fails; GetLeaderboard checks the registry first.
        allLeaderboards.Add(id, this);
        User.UserListChangedEvent +=FriendListChanged;
        // Runs at once to prune entries and request this board's friend scores from the server.
        FriendListChanged();
        Init();
    }

    public delegate void ScoresUpdated(DLeaderboard leaderboard);

    //---------------------------------------------------
    public static DLeaderboard GetLeaderboard(string id)
    {
        if (allLeaderboards.ContainsKey(id))
        {
            return allLeaderboards[id];
        }
        return new DLeaderboard(id);
    }

    //---------------------------------------------------
    // For efficiency we need to know if we have already challenged them with the same or higher
    public bool HaveWeChallenged(User user, int score)
    {
        // Have they won?
        string challengeKey = DChallengeBase.GetLeaderboardKey(this, user);
        string k = DChallengeBase.MakeAwardedKey(challengeKey);
        // For example, a stored awarded value of 300 and a new score of 250 return true without
        // checking live challenges; missing prefs read as 0, so any positive score gets past these
        // two checks.
        if (TDPlayerPrefs.GetInt(k, 0) >= score)
        {
            // They didn't win in a previous challenge..
            return true;
        }

        k = DChallengeBase.MakeChallengedKey(challengeKey);
        int oldProfferedScore = TDPlayerPrefs.GetInt(k, 0);
        if (oldProfferedScore >= score)
        {
            return true;
        }

        // A pending challenge with this user on this board, in either direction, also counts,
        // whatever its score.
        foreach (DChallengeBase c in DChallengeBase.weChallenged)
        {
            if (c.GetState() == DChallengeBase.States.Pending)
            {
                string l = c.GetLeaderboardID();
                if (l != null && l.Length > 0 && l.CompareTo(id) == 0)
                {
                    if (c.GetChallenged() == user)
                    {
                        return true;
                    }
                }
            }
        }

        foreach (DChallengeBase c in DChallengeBase.weWereChallenged)
        {
            if (c.GetState() == DChallengeBase.States.Pending)
            {
                string l = c.GetLeaderboardID();
                if (l != null && l.Length > 0 && l.CompareTo(id) == 0)
                {
                    if (c.GetChallenger() == user)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    //---------------------------------------------------
    public void AddChallenge(DChallengeBase c)
    {
        challenges.Add(c);
    }

    //---------------------------------------------------
    public int GetBadgeValue()
    {
        return challenges.Count;
    }

    public string ID
    {
        get { return id; }
    }

    //---------------------------------------------------
    public Entry GetNthPlayer(int n)
    {
        // n counts from 1 at the top: with five entries, n=1 reads index 4, the highest score, and
        // n=5 reads index 0; an n above Count returns null.
        if (entries.Count >= n)
        {
            return entries.Keys[entries.Count - n];
        }
        return null;
    }

    public int GetOurPosition()
    {
        if (ourEntry == null)
        {
            return -1;
        }
        lock (ourEntry)
        {
            // The returned index counts from the lowest score, so 0 means last place and Count-1
            // means first.
            return entries.Keys.IndexOf(ourEntry);
        }
    }

    public int GetOurScore()
    {
        int r = GetOurPosition();
        // The stored per-user score wins when it is higher than the entry's; for example, stored
        // 400 and entry 350 give 400.
        int localScore = GetLocalFBScore();
        if (r >= 0)
        {
            int s = entries.Keys[r].Score;
            if (s > localScore)
            {
                localScore = s;
            }
        }
        return localScore;
    }

    //---------------------------------------------------
    static private void Init()
    {
        if (!initialized)
        {
            initialized = true;
            // The static flag attaches this handler only once, since every board shares it.
            DChallengeBase.aboutToBeRemoved += ChallengeBeingRemoved;
        }
    }

    //---------------------------------------------------
    private static void ChallengeBeingRemoved(DChallengeBase c)
    {
        string l = c.GetLeaderboardID();
        if (l != null && l.Length > 0)
        {
            DLeaderboard leaderboard = GetLeaderboard(l);
            // The lookup goes through GetLeaderboard, so a removed challenge naming an unknown
            // board creates that board.
            leaderboard.challenges.Remove(c);
        }
    }

    //---------------------------------------------------
    public void SubmitScore(int score, UInt64 userData)
    {
        UpdateScore(score, userData);
        SetLocalBestScore(score);
        // UpdateScore or UpdateEntryScore sets the flag when a new or higher entry appears, and
        // only a successful reply clears it, so after a failed submit the next SubmitScore sends
        // again even if its score did not rise.
        if (scoreSubmitRequired)
        {
            ULeaderboard.SubmitScore(id, score, userData, ScoreSubmitResult);
            // The per-user stored score is written before the server replies, and only when it is
            // higher than the one already stored.
            SetLocalFBScore(score, userData);
        }
    }

    private void ScoreSubmitResult(bool success, Dictionary<string, object> data, object userData)
    {
        if (success)
        {
            scoreSubmitRequired = false;
        }
    }

    //---------------------------------------------------
    public void UpdateScore(int score, UInt64 metaData)
    {
        // Without a main user no entry is touched, but visibility is still recomputed below.
        if (DFaceBook.mainUser != null)
        {
            bool found = false;
            foreach (Entry e in ourEntries)
            {
                if (e.user == DFaceBook.mainUser)
                {
                    found = true;
                    UpdateEntryScore(e, score, metaData);
                    // With ourEntry at 300 and this entry raised to 400, this entry becomes the
                    // visible one and the old one is hidden; UpdateOurEntry below recomputes the
                    // choice from scratch anyway.
                    if (ourEntry == null || e.Score > ourEntry.Score)
                    {
                        if (ourEntry != null)
                        {
                            ourEntry.hidden = true;
                        }
                        ourEntry = e;
                    }
                    else
                    {
                        e.hidden = true;
                    }
                    break;
                }
            }

            if (!found)
            {
                // This is our first entry for this leaderboard/leaderbooard
                Entry e = new Entry(DFaceBook.mainUser, score, metaData);

                // A first entry starts hidden, and UpdateOurEntry below makes the best entry
                // visible again.
                if (ourEntry == null)
                {
                    ourEntry = e;
                    e.hidden = true;
                }

                ourEntries.Add(e);
                entries.Add(e, e);

                scoreSubmitRequired = true;
            }
        }

        UpdateOurEntry();
    }

    private void UpdateEntryScore(Entry e, int score, UInt64 metaData)
    {
        if (e.Score >= score)
        {
            return;
        }
        // The entry is taken out, changed and reinserted, because its SortedList position depends
        // on the score, and changing it in place would break the order and lookups.
        entries.Remove(e);
        e.SetScore(score, metaData);
        entries.Add(e, e);

        scoreSubmitRequired = true;
    }

    //---------------------------------------------------
    private void UpdateOurEntry()
    {
        ourEntry = null;
        foreach (Entry e in ourEntries)
        {
            // The highest score wins; on a tie, a user with a picture beats one with the default
            // picture, and every entry not chosen ends hidden.
            if (ourEntry == null || ourEntry.Score < e.Score)
            {
                if (ourEntry != null)
                {
                    ourEntry.hidden = true;
                }
                ourEntry = e;
                e.hidden = false;
            }
            else if (ourEntry.Score == e.Score && ourEntry.user.IsDefaultPicture() && !e.user.IsDefaultPicture())
            {
                ourEntry.hidden = true;
                ourEntry = e;
                e.hidden = false;
            }

            if (ourEntry != e)
            {
                e.hidden = true;
            }
        }
    }

    //---------------------------------------------------
    private void FriendListChanged()
    {
        // Remove invalid entries..
        for (int i = 0; i < ourEntries.Count; )
        {
            Entry e = ourEntries[i];
            // Entries whose user is null or no longer valid leave ourEntries, and ourEntry is
            // reset so UpdateOurEntry picks again.
            if (e.user == null || !e.user.valid)
            {
                ourEntries.RemoveAt(i);
                ourEntry = null;
            }
            else
            {
                i++;
            }
        }

        bool update = false;
        // Iterates a copy of the keys, since removing from entries while enumerating it would
        // throw.
        List<Entry> es = new List<Entry>(entries.Keys);
        foreach (Entry e in es)
        {
            if (e.user == null || !e.user.valid)
            {
                entries.Remove(e);
                update = true;
            }
        }
        UpdateOurEntry();
        if (update && scoresUpdatedEvent != null)
        {
            scoresUpdatedEvent.Invoke(this);
        }

        // Get my score and friends scores for this leaderboard:
        ULeaderboard.GetFriendScore(id, ScoreReceived);
    }

    //---------------------------------------------------
    private void ScoreReceived(bool success, Dictionary<string, object> data, object userDataNotUsed)
    {
        bool containsUs = false;
        // Reset before parsing; AddScore sets it again when the reply includes the main user.
        ourFBScore = 0;
        if (data != null && success)
        {
            try
            {
                if (data["messageType"] is string && (data["messageType"] as string).CompareTo("getFriendScore") == 0)
                {
                    object o = data["scoreArray"];
                   
                    if (o is List<object>) 
                    {
                        List<object> scoreArray = data["scoreArray"] as List<object>;
                        int count = scoreArray.Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (scoreArray[i] is Dictionary<string, object>)
                            {
                                Dictionary<string, object> score = scoreArray[i] as Dictionary<string, object>;
                                string userID = score["id"].ToString();
                                if (DFaceBook.mainUser != null && userID.CompareTo(DFaceBook.mainUser.ID) == 0)
                                {
                                    containsUs = true;
                                }
                                string scoreString = score["score"].ToString();
                                // int.Parse throws on non-numeric text and the catch below takes
                                // it, so later rows are skipped but the steps after the catch
                                // still run.
                                int userScore = int.Parse(scoreString);

                                string userData = score["userData"].ToString();
                                UInt64 userData64 = 0;
                                // userData arrives as hex text, so "FF" gives 255 and bad text
                                // gives 0.
                                UInt64.TryParse(userData, System.Globalization.NumberStyles.HexNumber, null, out userData64);

                                AddScore(userID, userScore, userData64);
                            }
                        }
                    }

                    // When the reply lacks the main user, the stored per-user score and metadata
                    // are used instead, and a positive score is resent with no callback.
                    if ((!containsUs) && (DFaceBook.mainUser != null))
                    {
                        // Add us
                        int score = GetLocalFBScore();
                        UInt64 userData = GetLocalFBScoreMetaData();
                        AddScore(DFaceBook.mainUser.ID, score, userData);
                        if (score > 0)
                        {
                            // Submit our score as we have some
                            ULeaderboard.SubmitScore(id, score, userData, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("Exception in ScoreReceived = " + e.Message);
            }
            // Runs even after a parse exception, but only for a successful, non-null reply.
            UpdateOurEntry();
            CheckForDuplicateScores();
        }
	}

    private int GetLocalFBScore()
    {
        if (DFaceBook.mainUser == null)
        {
            return 0;
        }
        string key = GetLocalFBScoreKey();
		int score = TDPlayerPrefs.GetInt(key, 0);
        return score;
    }

    private UInt64 GetLocalFBScoreMetaData()
    {
        if (DFaceBook.mainUser == null)
        {
            return 0;
        }
        string key = GetLocalFBScoreKey();
        string userData = TDPlayerPrefs.GetString(key + "MD", "0");
        UInt64 userData64 = 0;
        UInt64.TryParse(userData, System.Globalization.NumberStyles.HexNumber, null, out userData64);
        return userData64;
    }

//
    private void SetLocalFBScore(int score, UInt64 metaData)
    {
        if (DFaceBook.mainUser == null)
        {
            return;
        }

        string key = GetLocalFBScoreKey();
		if (score > TDPlayerPrefs.GetInt(key, 0))
        {
            TDPlayerPrefs.SetInt(key, score);
            TDPlayerPrefs.SetString(key + "MD", metaData.ToString("X"));
        }
    }

    //---------------------------------------------------
    private string GetLocalFBScoreKey()
    {
        // For example, board "lb1" and main user "42" give "Scorelb1_42", with metadata stored
        // under "Scorelb1_42MD"; every caller checks mainUser for null before this.
        return "Score" + ID + "_" + DFaceBook.mainUser.ID;
    }

    private string GetLocalScoreKey()
    {
        // Not tied to any user, so it outlasts sign-out and feeds the placeholder entry in
        // CheckForDuplicateScores.
        return "Score" + ID + "_Local";
    }
    //---------------------------------------------------
    private int GetLocalBestScore()
    {
        string key = GetLocalScoreKey();
		int score = TDPlayerPrefs.GetInt(key, 0);
        return score;
    }
//
    private void SetLocalBestScore(int score)
    {
        string key = GetLocalScoreKey();
        // Keeps only the maximum, so lower scores are ignored.
        if (score > TDPlayerPrefs.GetInt(key, 0))
        {
            TDPlayerPrefs.SetInt(key, score);
        }
    }

    //---------------------------------------------------
    private void AddScore(string id, int userScore, UInt64 userData64)
    {
        // Scores for ids not found in User.allUsers are logged and dropped.
        if (User.allUsers.ContainsKey(id))
        {
            User u = User.allUsers[id];
            Entry score = new Entry(u, userScore, userData64);

            if (u.IsMainUser())
            {
                ourFBScore = userScore;
                bool found = false;
                foreach (Entry e in ourEntries)
                {
                    if (e.user == score.user)
                    {
                        found = true;
                        // For the main user an existing entry object is reused, so its stored
                        // score stays as it was and the new server value survives only in
                        // ourFBScore.
                        score = e;
                        break;
                    }
                }
                if (!found)
                {
                    ourEntries.Add(score);
                }
                UpdateOurEntry();
            }

            // ContainsKey matches through CompareTo, so an old entry is replaced only when score,
            // name and ID all match.
            if (entries.ContainsKey(score))
            {
                entries.Remove(score);
            }
            entries.Add(score, score);
        }
        else
        {
            Debug.LogError("user ID " + id + " not found");
        }
    }

    //-------------------------------------------------------
    private void CheckForDuplicateScores()
    {
        Entry last = null;
        // Walks visible entries from lowest to highest score, comparing each with the last one
        // kept, and hides one of each tied pair.
        foreach (Entry e in entries.Values)
        {
            if (!e.hidden)
            {
                if (last != null)
                {
                    if (last.Score == e.Score)
                    {
                        // Tie rules in order: the main user's entry stays, then an entry with a
                        // real picture beats a default one, and otherwise the later entry stays.
                        if (last.user.IsMainUser())
                        {
                            e.hidden = true;
                        }
                        else if (e.user.IsMainUser())
                        {
                            last.hidden = true;
                            last = e;
                        }
                        else if (last.user.IsDefaultPicture() == e.user.IsDefaultPicture())
                        {
                            // No preference - keep the later one
                            last.hidden = true;
                            last = e;
                        }
                        else if (e.user.IsDefaultPicture())
                        {
                            e.hidden = true;
                        }
                        else
                        {
                            last.hidden = true;
                            last = e;
                        }
                    }
                    else
                    {
                        last = e;
                    }
                }
                else
                {
                    last = e;
                }
            }
        }

        // If we have no entries yet add our best score..
        if (entries.Count == 0 && ourEntry == null)
        {
            // With no scores at all, a dummy-user entry carrying the stored local best score is
            // added so the board is not empty.
            ourEntry = new Entry(User.dummyUser, GetLocalBestScore(), 0);
            entries.Add(ourEntry, ourEntry);
            ourEntries.Add(ourEntry);
        }

        if (scoresUpdatedEvent != null)
        {
            scoresUpdatedEvent.Invoke(this);
        }
    }

    //========================================================
    // Score Object
    //========================================================
    public class Entry : IComparable
    {
        private int score;
        private UInt64 userData64;
        private User u;
        public bool hidden = false;

        //---------------------------------------------------
        public Entry(User user, int score, UInt64 userData)
        {
            u = user;
            this.score = score;
            this.userData64 = userData;
        }

        //---------------------------------------------------
        public User user
        {
            get { return u; }
        }

        //---------------------------------------------------
        public int Score
        {
            get { return score; }
        }

		public UInt64 UserData64
		{
			get { return userData64; }
		}
        //---------------------------------------------------
        public void SetScore(int s, UInt64 userData)
        {
            score = s;
            userData64 = userData;
        }

        //---------------------------------------------------
        // Always want descending, so swap base on +ve or -ve
        public int CompareTo(object obj)
        {
            if (obj is Entry)
            {
                Entry e = obj as Entry;
                if (score == e.score)
                {
                    // Equal scores order by name in reverse, then by ID ascending, so entries with
                    // different IDs never compare as equal.
                    int c = -(user.name.CompareTo(e.u.name));
                    if (c == 0)
                    {
                        return user.ID.CompareTo(e.u.ID);
                    }
                    return c;
                }
                else
                {
                    // The result is positive when this score is higher, so the list runs in
                    // ascending order by score: 300 against 200 gives 100 and puts 300 after 200.
                    return score - e.score;
                }
            }
            throw new ArgumentException("Object is not an Entry.");
        }
    }
}
