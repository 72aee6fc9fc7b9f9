/*
 * Shows a tabbed, paged list that is one of three things: leaderboard scores, Facebook friends to
 * challenge, or pending received challenges. Open records the leaderboard or level and a bitmask
 * of allowed modes. DoOpen then either asks the player to log in to Facebook, or calls Setup and
 * moves to the "SendChallenge" history entry. Setup configures the title, tabs and mask camera,
 * then calls SwitchTab. SwitchTab rebuilds filteredList and selected from scratch for the current
 * mode and shows either the message line or a centered error. The page callbacks look up entries
 * by position in filteredList.Keys. OnChallenge sends the selected friends along with the ourScore
 * and metaData gathered during setup.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class FESendChallengeScreen : UtilsMonoSceneSingleton<FESendChallengeScreen>
{
	/// <summary>
	/// Raised by OnChallenge with the number of selected friends, before any challenge is sent.
	/// </summary>
	public delegate void ChallengeFriends(int friendsChallenged);
	
	public static FESendChallengeScreen.ChallengeFriends ChallengeFriendsEvent = null;
	
	/// <summary>
	/// Each value is used both as a bit index in supportedModes and as a tab's userData; e.g.
	/// ReceivedChallenge is 3, so its bit is 1&lt;&lt;3 = 8.
	/// </summary>
	public enum Modes
	{
		Leaderboard,
		SendChallenge,
		SendChallengeFB,
		ReceivedChallenge,
		
		ReceivedChallengeDesc,
		Max
	}
	
	public UtilsCameraMask	maskCamera;
	public TFPages			pages;
	
	public GameObject		challengeButton;
	
	public CCText			message;
	public CCText			centeredMessage;
	public CCText			title;
	
	private Vector3			messageDefaultPos;
	
	/// <summary>
	/// Recomputed by SwitchTab: true for ReceivedChallengeDesc, and for ReceivedChallenge only when
	/// the leaderboard is "leaderboard0"; false otherwise.
	/// </summary>
	public bool				allowSetup;
	
	public FETabs			tabs;
	public GameObject		loginFacebookButton;
	
	public TDBitmap			newGameCenterIcon;
	public TDBitmap			oldGameCenterIcon;
	
	/// <summary>
	/// Bitmask of modes whose tabs are enabled, built by Open and read by Setup.
	/// </summary>
	public int				supportedModes;
	

	
	public Modes					mode = Modes.SendChallenge;
	
	/// <summary>
	/// Best score of the main user found by the last setup, sent with outgoing challenges together
	/// with metaData.
	/// </summary>
	private int						ourScore = 0;
	private ulong					metaData = 0;
	/// <summary>
	/// Number of enabled entries after the last SwitchTab; the tick-all button is hidden once
	/// selected reaches it.
	/// </summary>
	private int						maxSelectable;
	private bool					creatingChallengesError;
	
	public DLeaderboard				leaderboard;
	public TFLevelDefinition		level;
	
/// <summary>
/// Wraps a leaderboard entry, a received challenge, or the daily-challenge marker, depending on the
/// constructor. It is comparable so that SortedList keeps the entries ordered.
/// </summary>
public class ListEntry : System.IComparable
{
	public int		prioritySort;
	public bool		enabled = true;
	public bool		isDailyChallenge = false;
	
	DLeaderboard.Entry 	leaderboardEntry;
	DChallengeBase		challenge;
	
	public ListEntry(DLeaderboard.Entry e)
	{
		leaderboardEntry = e;
	}
	
	public ListEntry(DChallengeBase c)
	{
		challenge = c;
	}
	
	public ListEntry(bool daily)
	{
		isDailyChallenge = daily;
	}	

	/// <summary>
	/// A leaderboard entry takes precedence over a challenge; the daily marker has neither, so it
	/// yields 0.
	/// </summary>
	public ulong MetaData
	{
		get
		{
			if(leaderboardEntry != null)
				return leaderboardEntry.UserData64;
			
			if(challenge != null)
				return challenge.GetMetaData();
			
			return 0;
		}
	}
	
	public int Score
	{
		get
		{
			if(leaderboardEntry != null)
				return leaderboardEntry.Score;
			
			if(challenge != null)
				return challenge.GetScore();
			
			return 0;
		}
	}
	
	public User User
	{
		get
		{
			if(leaderboardEntry != null)
				return leaderboardEntry.user;
			
			if(challenge != null)
				return challenge.GetChallenger();
			
			return null;
		}
	}
	
	/// <summary>
	/// Order of preference: the challenge's own text, then the user's name, then the daily text
	/// filled with the current reward, else an empty string.
	/// </summary>
	public string GetDescription()
	{
		User user = User;
		if(challenge != null)
			return challenge.GetDescription();
		
		if(user != null)
			return user.name;
		
		if(isDailyChallenge)
			return string.Format(Language.Get("DailyChallengeDesc"), FEDailyChallenge.GetReward());
	
		return string.Empty;
	}
	
    /// <summary>
    /// Orders entries ascending by prioritySort, then by score, so the highest score lands at the
    /// largest index. SortedList.Add throws on a key that compares equal to an existing one, which
    /// is why the tie-breakers below try hard never to return 0.
    /// </summary>
    public int CompareTo(System.Object obj)   
	{
        if (obj is ListEntry) 
		{         
			ListEntry e = obj as ListEntry;
				
			// Daily challenge is always placed last
			if((isDailyChallenge && !e.isDailyChallenge) || (!isDailyChallenge && e.isDailyChallenge))
			{
				if(isDailyChallenge)
					return 1;
				
				return -1;
			}
			
			// Sort order is
			// prioritySort
			// score
			// user name
			// user id 
			// challenge id			
						
			if(prioritySort	== e.prioritySort)
			{	
				if(Score == e.Score)
				{
					User u = User;
					User o = e.User;
					
		
					if(u == null && o == null)
						return 0;
					
					if(u == null)
						return -1;
					else if(o == null)
						return 1;
					
		            // Negated, so equal scores are ordered by name descending.
		            int ret = - u.name.CompareTo(o.name);
					
					if(ret == 0)
					{					
						ret = u.ID.CompareTo(o.ID);
						if(ret == 0)
						{		
							// A challenge entry compares greater than a non-challenge entry; two
							// challenge entries are ordered by challenge ID.
							if(challenge != null)
							{
								if(e.challenge != null)
				           			return challenge.GetID().CompareTo(e.challenge.GetID());
								
								return 1;
							}
							else
							{
								// Returning -1 rather than 0 keeps SortedList.Add from rejecting
								// the entry as a duplicate key.
								Debug.LogError("Items that compare to be the same in list!");
								return -1;
							}
						
						}
						return ret;
					}
	
					return ret;
				}			
				
				return Score - e.Score;
			}
			
        	return prioritySort - e.prioritySort;
		}
		throw new System.ArgumentException("Object is not an ListEntry.");                
   	}

	public DChallengeBase GetChallenge()
	{
		return challenge;
	}
}
	
	/// <summary>
	/// Key and value are the same object; only Keys is read, and page indices are positions in
	/// Keys.
	/// </summary>
	public SortedList<ListEntry, ListEntry>	filteredList;
	public List<ListEntry>					selected;

	
	public GameObject untickAll;
	public GameObject tickAll;
	/// <summary>
	/// Captures the message label's starting local position.
	/// </summary>
	public override void Init ()
	{
		messageDefaultPos = message.transform.localPosition;
	}
	
	void Start()
	{
    	// When the scene was not loaded through UtilsLoadScene, initialises the social system and
    	// opens leaderboard0 once "ALLLOADED" has loaded.
    	if(!UtilsLoadScene.LoadedByUtilsLoadScene(base.name))
		{
			SocialSystemManager.Initialize();
			UtilsScene.CallWhenLoaded(new string[] { "ALLLOADED" }, new UtilsScene.SceneLoaded(EnterScreenFromEditor), null);
		}
	}
	
	private void EnterScreenFromEditor(object userData)
	{
		Open(DLeaderboard.GetLeaderboard("leaderboard0"), Modes.Leaderboard);	
	}
	
	
	void OnEnter ()
	{
		// These subscriptions are removed again in OnLeave.
		UtilsMonoSingleton<SocialSystemManager>.Instance.AddFBLoginStateChangeDelegate(FBStateChanged);	
		tabs.tabSelectedEvent = TabSelected;
		Setup();
		UIUser uiUser = ((UIUser)FindObjectOfType(typeof(UIUser)));
		int layer = LayerMask.NameToLayer("scrollMask1");
		// Adds the scrollMask1 layer bit to the UIUser's mask; e.g. layer 9 would OR in 1<<9 =
		// 512.
		uiUser.layerMask = uiUser.layerMask | (1<<layer);
		
		if(leaderboard != null)
			leaderboard.scoresUpdatedEvent += ScoresUpdated;
		
	}
	
	/// <summary>
	/// The login button shows only when Facebook is logged out and the mode is not SendChallenge.
	/// </summary>
	void FBStateChanged()
	{
		bool enable = false;
		if(!UtilsMonoSingleton<SocialSystemManager>.Instance.IsFBLoggedIn())
		{
			if (mode != Modes.SendChallenge)
				enable = true;
		}
		
		loginFacebookButton.SetActive(enable);
	}
	
	void TabSelected(FETabs.Tab tab)
	{
		SwitchTab((FESendChallengeScreen.Modes)tab.userData);
	}
	
	void ScoresUpdated (DLeaderboard leaderboard)
	{
		SwitchTab(mode);
	}
	
	/// <summary>
	/// Each Setup* helper returns null on success or a localised message when there is nothing to
	/// list. A mode with no case leaves errorString empty but non-null, so the centered label shows
	/// with no text.
	/// </summary>
	void SwitchTab (FESendChallengeScreen.Modes mode)
	{
		string errorString = string.Empty;
		this.mode = mode;
		FBStateChanged();
	
		// Fresh collections, so any selection is discarded on every tab switch or leaderboard
		// score update.
		filteredList = new SortedList<ListEntry, ListEntry>();
		selected = new List<ListEntry>();
		
		allowSetup = false;
		
		switch(mode)
		{
			case Modes.Leaderboard:
	
			errorString = SetupLeaderboard();
				
			break;
			case Modes.SendChallenge:
			errorString = SetupSendMode(false);
			break;
			case Modes.SendChallengeFB:
			if(leaderboard != null)
				errorString = SetupSendMode(true);
			else
				errorString = SetupSendLevelMode();
			break;
			case Modes.ReceivedChallenge:
				allowSetup = false;
				
				allowSetup = leaderboard != null && leaderboard.ID.CompareTo("leaderboard0") == 0;
					
				errorString = SetUpReceivedChallengesMode();
			break;
			case Modes.ReceivedChallengeDesc:
				allowSetup = true;
				errorString = SetUpReceivedChallengesDescMode();
			break;
		}
			
	
		maxSelectable = 0;
		foreach(ListEntry e in filteredList.Keys)
		{
			if(e.enabled)
				maxSelectable++;
		}
		
			
		// Exactly one of the two labels is active.
		centeredMessage.gameObject.SetActive(errorString != null);
		message.gameObject.SetActive(errorString == null);
		if(errorString != null)
			centeredMessage.Text = errorString;
		
		UpdateTickAllButtons();
		
	}
	
	
	
	/// <summary>
	/// Always returns string.Empty, so DoOpen's error check never stops navigation on its result.
	/// </summary>
	string Setup ()
	{	
		if(mode == Modes.ReceivedChallengeDesc)
		{
			title.Text = Language.Get("TitleAllReceivedChallenges");
		}
		else
		{
			title.Text = Language.Get("TitleChallenges");
		}
		
		
		for(int i = 0 ; i < tabs.tabs.Length ; i++)
		{
			// A tab is enabled when its mode's bit is set. Open(leaderboard, …) gives 1|4|8 = 13,
			// so a tab with userData 1 computes 2 & 13 = 0 and is disabled.
			tabs.tabs[i].enabled = ((1 << tabs.tabs[i].userData) & supportedModes) != 0;
			
			if(tabs.tabs[i].userData == (int)mode)
				tabs.selected = i;
		}
	
		tabs.UpdateState();
		
		pages.userData = this;

		FECommonBackground.Show ();
		
		UtilsPrefabSingleton c = UtilsPrefabSingleton.instances ["GUI_Camera"];
		maskCamera.ParentCamera = c.GetComponent<Camera>();
		
		// Falls back to leaderboard0 when neither a leaderboard nor a level was supplied.
		if(leaderboard == null && level == null)
			leaderboard = DLeaderboard.GetLeaderboard("leaderboard0");
		
		SwitchTab(mode);
		

		return string.Empty;
	}

	string SetUpReceivedChallengesMode()
	{
		Debug.Log("SetUpReceivedChallengesMode " + (leaderboard != null) + ", " + (leaderboard != null ? leaderboard.ID : string.Empty));
		List<DChallengeBase> challenges;
		
		// The leaderboard's challenges take precedence; level challenges are used only when no
		// leaderboard is set.
		if(leaderboard != null)
			challenges = leaderboard.challenges;
		else
			challenges = level.challenges;
		
		Debug.Log("Num challenges =  " + challenges.Count);
		foreach(DChallengeBase c in challenges)
		{
			// Only pending challenges whose challenger resolves to a user are listed.
			if(c.GetState() ==  DChallengeBase.States.Pending)
			{
				ListEntry entry = new ListEntry(c);
				if(entry.User != null)
		    		filteredList.Add(entry,		entry);
				else
					Debug.Log("listEntry user == null : " + c.ToString());
			}
		}
		
		// One page per entry, scrolled back to the start.
		pages.numPages = filteredList.Count;
		pages.ResetPages();
		pages.SetScrollPos(0);
		
		// Singular text for exactly one challenge, plural for any other count, including 0.
		if(filteredList.Count == 1)
			message.Text = string.Format(Language.Get("ReceivedChallenge"), filteredList.Count);
		else
			message.Text = string.Format(Language.Get("ReceivedChallenges"), filteredList.Count);
		
		if(filteredList.Count == 0)
			return Language.Get("NoChallenges");
		
		return null;
	}
	
	string SetUpReceivedChallengesDescMode()
	{
		Debug.Log("SetUpReceivedChallengesDescMode " + (leaderboard != null));
		
		
		// The daily marker is added first but always sorts last, by CompareTo's rule.
		if(UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.IsDailyChallangeAvaiable())
		{
		
			ListEntry entry = new ListEntry(true);
			filteredList.Add(entry,		entry);
		}
		
		// Unlike SetUpReceivedChallengesMode, this reads the global weWereChallenged list rather
		// than one leaderboard or level.
		foreach(DChallengeBase c in DChallengeBase.weWereChallenged)
		{
			if(c.GetState() ==  DChallengeBase.States.Pending)
			{
				ListEntry entry = new ListEntry(c);
				if(entry.User != null)
		    		filteredList.Add(entry,		entry);
				else
					Debug.Log("listEntry user == null : " + c.ToString());
			}
		}
		
		pages.numPages = filteredList.Count;
		pages.ResetPages();
		pages.SetScrollPos(0);
		
		SetupReceivedChallengesDescModeMessage();
		
		if(filteredList.Count == 0)
			return Language.Get("NoChallenges");
		
		return null;
	}
	
	void SetupReceivedChallengesDescModeMessage()
	{
		if(filteredList.Count == 1)
			message.Text = string.Format(Language.Get("ReceivedChallenge"), filteredList.Count);
		else
			message.Text = string.Format(Language.Get("ReceivedChallenges"), filteredList.Count);
	}
	
		
	/// <summary>
	/// With useFB false the else branch selects no users, so the list stays empty and
	/// GameCenterNeedFriends is returned.
	/// </summary>
	string SetupSendMode(bool useFB)
	{
		ourScore = 0;
		metaData = 0;
			
		foreach(User u in User.allUsers.Values)
		{
			bool useUser = false;
			
			if(useFB)
			{
				FBUserBasic	fbu = u as FBUserBasic;
				if(fbu != null)
					useUser = fbu.IsMainUser()|| fbu.HasCapableDevice();
			}
			else
			{
				
			}
			
			if(useUser)
			{
				// Find current user in leaderboard
				bool found = false;
				// The main user's entry only updates ourScore and metaData; every other user found
				// becomes a list entry.
				foreach(DLeaderboard.Entry e in leaderboard.entries.Keys)
				{
					if(e.user == u)
					{
						if(u.IsMainUser())
						{
							if(e.Score > ourScore)
							{
								ourScore = e.Score;
								metaData = e.UserData64;
							}
						}
						else
						{
							ListEntry l = new ListEntry(e);
							// Friends challenged before get priority 1, which sorts them after
							// priority-0 friends.
							l.prioritySort = u.HasChallengedBefore() ? 1 : 0;
							filteredList.Add(l, l);
						}
						
						found = true;
						break;
					}
				}
			
				if(!found && !u.IsMainUser())
				{
					// A friend with no leaderboard record is listed with a score of 0.
					DLeaderboard.Entry e = new DLeaderboard.Entry(u, 0, 0); 
					
					ListEntry l = new ListEntry(e);
					l.prioritySort = u.HasChallengedBefore() ? 1 : 0;
					filteredList.Add(l, l);
				}
			}
		}
		
		// Work out if we have already challenged
		foreach(ListEntry l in filteredList.Keys)
		{
			// Disables friends already challenged at ourScore.
			l.enabled = !leaderboard.HaveWeChallenged(l.User, ourScore);
		}
		
		int setOnPage = 0;
		// Walks from the largest index down. setOnPage ends at Count-i-1 for the smallest i whose
		// score beats ours: with 5 entries beating at indices 4 and 3, it ends at 1.
		for(int i = filteredList.Count-1; i >= 0; i--)
		{
			ListEntry l = filteredList.Keys[i];
			
			// if their record is beyond ours then they are on a later page always
			if(l.Score > ourScore)
			{
					setOnPage = filteredList.Count - i - 1;
			}
			else if(l.enabled)  
			{
				// In Facebook mode only friends with a capable device who were challenged before
				// are preselected; otherwise every enabled entry is.
				if(useFB)
				{
					if(l.User.HasCapableDevice() && l.User.HasChallengedBefore())
						selected.Add(l);
				}
				else
					selected.Add(l);
			}
		}
		
		pages.numPages = filteredList.Count;
		pages.ResetPages();
		pages.SetScrollPos(setOnPage);
		
		message.Text = string.Format(Language.Get("SendChallenges"), ourScore);
		if(filteredList.Count == 0)
		{
			if(useFB)
				return Language.Get("FacebookNeedFriends");
			
			return Language.Get("GameCenterNeedFriends");
		}
	
		
		// Checked after the empty-list case: with no score of our own, the list is emptied and a
		// score-needed message is returned instead.
		if(ourScore <= 0 )
		{
			filteredList.Clear();
			selected.Clear();
			pages.numPages = 0;
			pages.ResetPages();
			pages.SetScrollPos(0);
			
			if(useFB)
				return Language.Get("FacebookScoreNeeded");
			
			return Language.Get("GameCenterScoreNeeded");
		}
		
		return null;
	}
	
	
	
	string SetupLeaderboard()
	{
		ourScore = 0;
		metaData = 0;
		
		ListEntry ourRecord = null;
		
		// Need to find our meta data
		foreach(DLeaderboard.Entry e in leaderboard.entries.Keys)
		{
			Debug.Log("Entry " + e.user.name + "," + e.hidden + "," + e.Score);
			// Hidden entries and zero scores are never listed.
			if(!e.hidden && e.Score > 0)
			{
				ListEntry l = new ListEntry(e);
				if(e.user.IsMainUser())
				{
					ourRecord = l;
				
					if(e.Score > ourScore)
					{
						ourScore = e.Score;
						metaData = e.UserData64;
					}
				}
					
				filteredList.Add(l, l);
			}
		}
		
			
		float goTo = 0;
		
		if(ourRecord != null)
		{
			// Work out which page we are on
			for(int i = 0 ; i < filteredList.Count ; i++)
			{
				if(filteredList.Keys[i].User.IsMainUser())
				{
					goTo = i;
					break;
				}
			}
			
			int rank = filteredList.Count - Mathf.RoundToInt(goTo);
			
			
			message.Text = string.Format(Language.Get("YouRank"), rank);
		}
		else
		{
			goTo = 0;
			message.Text = string.Format(Language.Get("YouNotRanked"));
		}
		
		// Converts the index to a position counted from the end, then backs up so that row sits at
		// the bottom of the visible window. For Count 10, index 2 and 4 visible pages: 10-2-1 = 7,
		// then 7-4+1 = 4. Negative results clamp to 0.
		goTo = filteredList.Count - goTo - 1.0f;
		goTo = goTo  - pages.numPagesVisibleAtOnce + 1;
		
		if(goTo < 0)
			goTo = 0;

		
		pages.numPages = filteredList.Count;
		pages.ResetPages();
		pages.SetScrollPos(goTo);
		
		return null;
	}
	
	string SetupSendLevelMode()
	{
		// Score comes from the level itself; metadata is freshly built by the level manager.
		ourScore = level.GetScore();
		metaData = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CreateScoreMetaData();
		
		foreach(FBUserBasic u in FBUserBasic.allFBUsers.Values)
		{
			if(u.HasCapableDevice())
			{
				DLeaderboard.Entry e = new DLeaderboard.Entry(u, 0, 0); 
				ListEntry l = new ListEntry(e);
				// Every Facebook friend with a capable device is listed, disabled if already
				// challenged at this score.
				l.enabled = !level.HaveWeChallenged(u, ourScore);
				l.prioritySort = e.user.HasChallengedBefore() ? 1 : 0;
				filteredList.Add(l, l);
			}
		}
		
		// Stays 0: this mode always scrolls to the start.
		int setOnPage = 0;
		for(int i = filteredList.Count-1; i >= 0; i--)
		{
			ListEntry l = filteredList.Keys[i];
			if(l.enabled)  
			{
				if(l.User.HasCapableDevice() && l.User.HasChallengedBefore())
					selected.Add(l);
			}
		}
		
		pages.numPages = filteredList.Count;
		pages.ResetPages();
		pages.SetScrollPos(setOnPage);
		
		message.Text = string.Format(Language.Get("SendChallenges"), ourScore);
		if(filteredList.Count == 0)
		{
			return Language.Get("FacebookNeedFriends");
		}
	
		return null;
	}
	

	
	/// <summary>
	/// Undoes OnEnter's subscriptions; selected and filteredList remain null until SwitchTab
	/// rebuilds them.
	/// </summary>
	public void OnLeave()
	{	
		UtilsMonoSingleton<SocialSystemManager>.Instance.RemoveFBLoginStateChangeDelegate(FBStateChanged);
		
		if(leaderboard != null)
			leaderboard.scoresUpdatedEvent -= ScoresUpdated;
		
		selected.Clear();
		selected = null;
		
		filteredList.Clear();
		filteredList = null;
		
	}

	public void Open(DLeaderboard leaderboard, Modes mode)
	{
		// Enables Leaderboard, ReceivedChallenge and SendChallengeFB (1|8|4 = 13); a requested
		// SendChallenge is replaced by SendChallengeFB.
		supportedModes = 0;
		supportedModes |= (1 << (int)(Modes.Leaderboard));
		supportedModes |= (1 << (int)(Modes.ReceivedChallenge));	
		if(mode == Modes.SendChallenge)
			mode = Modes.SendChallengeFB;
		
		supportedModes |= (1 << (int)(Modes.SendChallengeFB));	
		
		this.mode = mode;
		this.leaderboard = leaderboard;
		// The matching level is looked up from the leaderboard ID.
		this.level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevelFromLeaderboardID(leaderboard.ID);

		DoOpen(0);
	}	
	
	public void Open(TFLevelDefinition level, Modes mode, float delay)
	{
		// Only ReceivedChallenge and SendChallengeFB (8|4 = 12). With leaderboard null,
		// SendChallengeFB uses SetupSendLevelMode and received challenges come from the level.
		supportedModes = 0;
		supportedModes |= (1 << (int)(Modes.ReceivedChallenge));	
		
		supportedModes |= (1 << (int)(Modes.SendChallengeFB));	
		
		this.mode = mode;
		this.leaderboard = null;
		this.level = level;

		DoOpen(delay);
	}
	
	void LoginToFaceBook(int answer, object userData)
	{
		// Only answer 2 starts the Facebook connection; any other answer does nothing.
		if(answer == 2)
			UtilsMonoSingleton<SocialSystemManager>.Instance.ConnectToFaceBook(true, "SendChallenge", null, null, null);
	}
	
	void DoOpen(float delay)
	{
		
		// When Facebook is logged out, the screen is not set up or navigated to; only the login
		// question is asked.
		if(mode == Modes.SendChallengeFB && !UtilsMonoSingleton<SocialSystemManager>.Instance.IsFBLoggedIn())
		{
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("FacebooLoginToChallenge"), Language.Get("Cancel"), Language.Get("ButtonLogin"), LoginToFaceBook, null);
		}
		else
		{
		    string errorString = Setup();
		
			if(errorString != null && errorString.Length > 0)
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(errorString, Language.Get("Ok"), null, null);
			else
				UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("SendChallenge", delay, 0.5f);	
		}
	}
	
	public void OnSetup(int index)
	{		
		
		// The index is a position in the sorted keys, as supplied by the pages.
		ListEntry l = filteredList.Keys[index];
		
		TFLevelDefinition levelDef;
		
		if(l.isDailyChallenge)
		{
			// The daily challenge always plays this fixed level.
			levelDef = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevel(5, TFLevelManager.AreaType.arena, 1);
		}
		else
		{
			levelDef = l.GetChallenge().GetLevel();
			 
			// Custom-area challenges hand their configurable settings and the challenge itself to
			// FELevelStadium through static fields before the level is entered.
			if(levelDef. LevelArea == TFLevelManager.AreaType.custom)
			{
				ulong metaData = l.GetChallenge().GetMetaData();
				ulong configurableMetaData = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetConfigurableMetaData(metaData);
				
				FELevelStadium.PackedSettings = configurableMetaData;
				FELevelStadium.PlayUserChallenge = l.GetChallenge();			
				
			}
		}
	
		// From the all-received list the map auto-selects the level; from any other mode the
		// screen just goes back.
		if(mode == Modes.ReceivedChallengeDesc)
		{
	   		FELevelSelectMapScreen.SetUpAutoClickLevel(levelDef , l.isDailyChallenge);
		}
		else
		{
			UtilsMonoSingleton<UtilsHistory>.Instance.GoBack(0f, 0.5f);
		}
	}
	
	public void OnToggle(int index)
	{
		ListEntry l = filteredList.Keys[index];
		
		// In this mode the toggle declines the challenge. The entry is removed first, then the
		// pages are rebuilt while staying on the current page.
		if(mode == Modes.ReceivedChallengeDesc)
		{
			filteredList.RemoveAt(index);
			l.GetChallenge().Decline();
			pages.numPages = filteredList.Count;
			pages.ResetPages();
			pages.SetScrollPos(pages.curPage);
			
			SetupReceivedChallengesDescModeMessage();
		}
		else
		{
			// Any other mode flips the entry's membership in selected and redraws the page.
			if(selected.Contains(l))
				selected.Remove(l);
			else
				selected.Add(l);
		
			pages.ResendOnSetUpPage();
		}
	}
	
	public bool IsSelected(int index)
	{
		ListEntry l = filteredList.Keys[index];
		
		// Called for each queried row, so the tick-all buttons are refreshed whenever rows are
		// redrawn.
		UpdateTickAllButtons();
		return selected.Contains(l);
	}
	
	public void OnTickAll()
	{
		selected.Clear();
		// Selects only enabled entries, so friends who were already challenged stay unticked.
		foreach(ListEntry l in filteredList.Keys)
		{
			if(l.enabled)
				selected.Add(l);
		}
		
		pages.ResendOnSetUpPage();
		UpdateTickAllButtons();
		
	}
	
	public void OnUntickAll()
	{
		selected.Clear();
		pages.ResendOnSetUpPage();
		UpdateTickAllButtons();
	}
	
	
	public void UpdateTickAllButtons()
	{
		
		// The tick and challenge buttons appear only in the two send modes.
		bool haveOffering = mode == Modes.SendChallenge || mode == Modes.SendChallengeFB;
		untickAll.SetActive(selected.Count > 0 && haveOffering);
		// For example, with maxSelectable 3 and 3 selected, tick-all hides while untick-all stays
		// visible.
		tickAll.SetActive(selected.Count < maxSelectable && maxSelectable > 0 && haveOffering);
		challengeButton.SetActive(selected.Count > 0 && haveOffering);
	}
	
	
	
	public void OnChallenge()
	{
		if(selected.Count == 0)
			return;
		
		// In SendChallenge mode the event still fires, but DoGCChallenges sends nothing.
		if(mode == Modes.SendChallenge)
		{
			if(ChallengeFriendsEvent != null)
				ChallengeFriendsEvent(selected.Count);
			
		
			DoGCChallenges();
		}
		else if(mode == Modes.SendChallengeFB)
		{
			if(ChallengeFriendsEvent != null)
				ChallengeFriendsEvent(selected.Count);
			
			DoFBChallenges();
		}
	
	}
	
	public void SentChallengesPopUp (string message)
	{
		// An empty message is replaced by default text: the friend's name for one selection, the
		// count for more.
		if(message == null || message.Length == 0)
		{
			if(selected.Count == 1)
			message = string.Format(Language.Get("FriendChallenged"), selected[0].User.name);
		else
			message = string.Format(Language.Get("FriendsChallenged"), selected.Count);
		}
		
		// Only when the screen is the current history entry does OK also go back.
		if(UtilsMonoSingleton<UtilsHistory>.Instance.CurrentHistory().name.Equals("SendChallenge"))
		{
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(message, Language.Get("ButtonOk"), string.Empty, GoBack, null, true, FEQuestion.Characters.Announcer_MicUp);
		}
		else
		{
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(message, Language.Get("ButtonOk"), string.Empty, null, null, true, FEQuestion.Characters.Announcer_MicUp);
		}
	}
	
	/// <summary>
	/// Challenges one entry from elsewhere. It overwrites level, score, metadata, leaderboard and
	/// selected, and sends only if the user is a Facebook user.
	/// </summary>
	public void DoChallenge(ListEntry e, int score, ulong metaData, DLeaderboard leaderboard)
	{
		level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;
		ourScore = score;
		this.metaData = metaData;
		selected = new List<ListEntry>();
		selected.Add(e);
		this.leaderboard = leaderboard;
		
		if(e.User is FBUserBasic)
			DoFBChallenges();
		
	}
	
	void DoFBChallenges()
	{
		// Create a comma separated string of friends
		string friends = string.Empty;
		// Builds IDs like "a,b,c", skipping non-Facebook users. Each user is marked as challenged
		// before sending, which gives them prioritySort 1 on the next rebuild.
		foreach(ListEntry e in selected)
		{
			FBUserBasic fbu = e.User as FBUserBasic;
			if(fbu != null)
			{
				if(friends.Length > 0)
					friends += ",";
				
				friends += fbu.FaceBookID;
				fbu.SetHasChallengedBefore();
			}
		
		}
		FESendFBChallenge.SendChallenges(SentChallengesPopUp, friends, level, ourScore, metaData);
	}
	
	public void GoBack(int Answer, object userData)
	{
		UtilsMonoSingleton<UtilsHistory>.Instance.GoBack();
	}

	
	int DoGCChallenges()
	{
		int offeredChallenges = 0; // Game center challenges are no longers supported
		
	return offeredChallenges;
	}
	
	public void OnLoginToFacebook()
	{
		UtilsMonoSingleton<SocialSystemManager>.Instance.ConnectToFaceBook(true, "SendChallenge2", null, null, null);
	}
	
	public void OnInviteFriends()
	{
		UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("InviteQuestion"), Language.Get("ButtonFacebook"), Language.Get("ButtonEmail"), InviteAnswer, null, true, FEQuestion.Characters.None);
	}
	
	void InviteAnswer(int answer, object userData)
	{
		// Answer 1 is Facebook; any other answer takes the email path.
		if(answer == 1)
		{
			if(!UtilsMonoSingleton<SocialSystemManager>.Instance.IsFBLoggedIn())
			{
				// Passes itself as the callback so that the invite can resume after login.
				UtilsMonoSingleton<SocialSystemManager>.Instance.ConnectToFaceBook(true, "InviteFriend", InviteAnswer, null, null);
				return;
			}
			
			Dictionary<string, string> message = new Dictionary<string, string>();
            message.Add("message", Language.Get("FacebookInviteMessage"));
			message.Add("title", Language.Get("FacebookInviteTitle"));
			// Opens the Facebook "apprequests" dialog with the localised message and title.
			UFacebook.ShowDialog("apprequests", message, null, null);
			
		}
		else
		{
			if(UtilsEmail.IsAvailable())
			{
				UtilsEmail.Send(this, string.Empty, Language.Get("EmailFriendSubject"), Language.Get("EmailFriendBody") + Language.Get("EmailFriendFooter_Endless"), true, false);
			}
			else
			{
	            UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("NoEmailSetup"), Language.Get("ButtonOk"), string.Empty, null, null, true, FEQuestion.Characters.None);
			}
			
		}
	}
}
