/*
 * Holds the shared logic for a challenge between two users; each subclass supplies the state, the
 * users, the level, the score and the ID. Every constructed challenge joins the static
 * allChallenges list. The first construction also hooks two static handlers onto
 * User.UserListChangedEvent, so each later user-list change sorts every challenge into the
 * weChallenged and weWereChallenged lists again and retries queued reward notifications.
 * NotifyCompleted queues a challenge for a coin reward. Showing that notification stores the
 * rewarded score under a player-prefs key built from GetKey, so the same score is not paid twice.
 * Remove raises aboutToBeRemoved before the challenge leaves any list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class DChallengeBase
{
	public enum States
	{
		Invalid,
		Pending,
		Completed,
		Declined
	};
	
	public enum ChallengeTypes
	{
		Level,
		Series,
	};
	
	public abstract States GetState();
	
	public abstract User GetChallenger();
	
	public abstract User GetChallenged();
	
	public abstract string GetLeaderboardID();
	
	public abstract string GetID();
	
	public abstract TFLevelDefinition GetLevel();
	
	public abstract ulong GetMetaData();
	
	//*******************************************************************************
	// Decline
	//*******************************************************************************
	public virtual void Decline()
	{
	}
	
	//*******************************************************************************
	// CanDecline
	//*******************************************************************************
	public virtual bool CanDecline()
	{
		return false;
	}
	
	
	//*******************************************************************************
	// GetScore
	//*******************************************************************************
	public abstract int GetScore();
	
	//*******************************************************************************
	// ConsiderNewScore
	//*******************************************************************************
	public virtual bool ConsiderNewScore( int score, ulong metaData )
	{
		return false;
	}
	
	//*******************************************************************************
	// GetChallengeType
	//*******************************************************************************
	public virtual ChallengeTypes GetChallengeType()
	{
		// GetLevel must return a level here. A freestyle area counts as a series challenge and
		// every other area counts as a single level.
		TFLevelDefinition level = GetLevel();
		if (level.LevelArea == TFLevelManager.AreaType.freestyle)
			return ChallengeTypes.Series;
		else
			return ChallengeTypes.Level;
	}
	
	public DChallengeBase()
	{
		// Init is static and guarded by a flag, so only the first challenge ever constructed adds
		// the event handlers.
		Init();
		// The challenge stays in this registry until Remove is called, even after it completes.
		allChallenges.Add( this );
	}
	
	public delegate void ChallengeStateChangeDelegate( DChallengeBase challenge );
	
	/// <summary>
	/// Raised by Remove while the challenge is still in every list, so handlers can still inspect
	/// it.
	/// </summary>
	public static ChallengeStateChangeDelegate aboutToBeRemoved = null;
	
	/// <summary>
	/// Raised at the end of UpdateChallengeState, and only when the challenger is known.
	/// </summary>
	public static ChallengeStateChangeDelegate updateState = null;
	
	public delegate void ChallengeListChangeDelegate();
	public static ChallengeListChangeDelegate challengesChanged = null;
	
	public static List<DChallengeBase> allChallenges = new List<DChallengeBase>();
	
	/// <summary>
	/// Both sublists are rebuilt one challenge at a time by UpdateChallengeState.
	/// </summary>
	public static List<DChallengeBase> weChallenged = new List<DChallengeBase>();

	public static List<DChallengeBase> weWereChallenged = new List<DChallengeBase>();
	
	/// <summary>
	/// Completed challenges waiting for a reward notification. An entry stays here only while coins
	/// are due but one of its users is still unresolved.
	/// </summary>
	private static List<DChallengeBase> completedChallenges = new List<DChallengeBase>();
	
	private static bool initialized = false;
	
	//*******************************************************************************
	// FireChallengesChanged
	//*******************************************************************************
	public static void FireChallengesChanged()
	{
		if ( challengesChanged != null )
			challengesChanged();
	}
	
	//*******************************************************************************
	// Remove
	//*******************************************************************************
	public virtual void Remove()
	{
		if ( aboutToBeRemoved != null )
		{
			aboutToBeRemoved( this );
		}
		
		RemoveFromSubLists();	// remove from we we Challenged and we we were Challenged lists
		
		allChallenges.Remove( this );
	}
	
	//*******************************************************************************
	// RemoveFromSubLists
	//*******************************************************************************
	private void RemoveFromSubLists()
	{
		// UpdateChallengeState adds a challenge to at most one sublist, so removing from the first
		// list that holds it is enough.
		if ( weChallenged.Contains( this ) )
			weChallenged.Remove( this );
		else if ( weWereChallenged.Contains( this ) )
			weWereChallenged.Remove( this );
	}
	
	//*******************************************************************************
	// UpdateChallengeState
	//*******************************************************************************
	public void UpdateChallengeState()
	{
		// Clearing the old entry first means repeated calls leave at most one entry.
		RemoveFromSubLists();

		// With an unknown challenger the challenge drops out of both sublists and no updateState
		// event fires.
		if ( GetChallenger() == null )
			return;
		
		// Challenges we sent are listed whatever their state. Challenges we received are listed
		// only while Pending, so completed or declined incoming ones are in neither list.
		if ( GetChallenger().IsMainUser() )
			weChallenged.Add( this );
		else if ( GetState() == States.Pending )
			weWereChallenged.Add( this );
		
		if ( updateState != null )
			updateState( this );
	}
	
	//*******************************************************************************
	// GetLevelName
	//*******************************************************************************
	public static string GetLevelName( TFLevelDefinition level )
	{
		// Freestyle and dragster2012 areas show only the group name. Every other area formats the
		// group name together with the level number through the "LevelName" template.
		string levelName = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetGroupName( level.LevelSeries, level.LevelArea );
		
		if ( level.LevelArea != TFLevelManager.AreaType.freestyle &&
			 level.LevelArea != TFLevelManager.AreaType.dragster2012 )
		{
			levelName = string.Format(Language.Get("LevelName"), levelName, level.LevelNumber );
		}
		
		return levelName;
	}

	//*******************************************************************************
	// GetDescription
	//*******************************************************************************
	public virtual string GetDescription()
	{
		TFLevelDefinition level = GetLevel();
		string levelName =  GetLevelName( level );
		string description;

		User challenger = GetChallenger();
		// This local hides the static list of the same name. When we issued the challenge, the
		// name shown is the other user's, so challenger is switched to the challenged user.
		bool weChallenged = challenger.IsMainUser();
		if ( weChallenged )
			challenger = GetChallenged();
	
		string template = string.Empty;
		
		// Every key carries this suffix; for example, a pending challenge we received looks up
		// "ChallengedYouNoLevelName".
		string levelNameKey = "NoLevelName";
		
		switch( GetState() )
		{
			case States.Pending:
				if ( weChallenged )
					template = Language.Get("YouChallenged" + levelNameKey);
				else
					template = Language.Get("ChallengedYou" + levelNameKey);
				break;
	
			case States.Completed:
				if ( weChallenged )
					template = Language.Get("YourChallengeCompleted" + levelNameKey);
				else
				{
					template = Language.Get("YouCompletedChallenge" + levelNameKey);
				}
	
				break;
	
			case States.Declined:
				if ( weChallenged )
					template = Language.Get("YourChallengDeclined" + levelNameKey);
				else
					template = Language.Get("YouDeclinedChallenge" + levelNameKey);
				break;
	
			case States.Invalid:
				// This text has no placeholders, so string.Format below returns it unchanged.
				template = "Invalid challenge";
				break;
		}
		
		string scoreString = GetScore().ToString();

		// Template placeholders are {0} the other user's name, {1} the score and {2} the level
		// name.
		description = string.Format(template, challenger.name, scoreString, levelName );
		
		return description;
		
	}
	
	//*******************************************************************************
	// NotifyCompleted
	//*******************************************************************************
	public virtual void NotifyCompleted()
	{
		// The challenge is queued and shown at once if possible. If its users are not yet known,
		// the next user-list change retries it.
		completedChallenges.Add( this );
		
		ShowChallengeNotifications();
		
		Init();
	}
	
	//*******************************************************************************
	// GetKey
	//*******************************************************************************
	public string GetKey()
	{
		// The ID must contain a comma. Fields after the second one are dropped, and an underscore
		// in the second field keeps only the part after it: "A,x_42" gives "A,42" and "A,B,C"
		// gives "A,B".
		string id = GetID();
		string[] idSplit = id.Split( ',' );
		
		string[] userSplit = idSplit[ 1 ].Split( '_' );
		if ( userSplit.Length > 1 )
			idSplit[ 1 ] = userSplit[ 1 ];
		return idSplit[ 0 ] + "," + idSplit[ 1 ];
	}
	
	//*******************************************************************************
	// GetLeaderboardKey
	//*******************************************************************************
	public static string GetLeaderboardKey( DLeaderboard l, User u )
	{
		Debug.Log ("GetLeaderboardKey user=" + u.name);
		Debug.Log ("GetLeaderboardKey l is null =" + (l==null) );
		Debug.Log ("GetLeaderboardKey l =" + l);
		Debug.Log ("GetLeaderboardKey l.ID =" + l.ID);
		
		// For example, leaderboard ID "7" and user ID "9" give "LB7,9".
		return "LB" + l.ID + "," + u.ID;
	}

	//*******************************************************************************
	// GetLevelKey
	//*******************************************************************************
	public static string GetLevelKey( TFLevelDefinition l, User u )
	{
		// For example, series 2, area value 3, level 5 and user "9" give "Le2:3:5,9".
		return "Le" + l.LevelSeries + ":" + (int)l.LevelArea + ":" + l.LevelNumber + "," + u.ID;
	}
	
	//*******************************************************************************
	// MakeAwardedKey
	//*******************************************************************************
	public static string MakeAwardedKey( string genericKey )
	{
		// The prefix keeps rewarded-score entries apart from other keys in the same player-prefs
		// store.
		return "AFCOC" + genericKey;
	}

	//*******************************************************************************
	// MakeChallengedKey
	//*******************************************************************************
	public static string MakeChallengedKey( string genericKey )
	{
		return "SCal" + genericKey;
	}
	
	//*******************************************************************************
	// NotificationDisplayed
	//*******************************************************************************
	private static void NotificationDisplayed(System.Object userData)
	{
		// The achievement display calls this once the notification has been shown. It records the
		// current score as rewarded, so GetRewardCoins returns 0 until the score rises again, then
		// pays the coins and cancels the challenge if we issued it.
		Notification notification = userData as Notification;
		if ( notification != null )
		{
			// The score stored is the score at display time, not the score when the challenge was
			// queued.
			notification.challenge.MarkAsRewarded(notification.challenge.GetScore());
			
			if (notification.coins > 0)
			{
				FEInfoBar.AwardCoins(notification.coins);
			}
			
			RemoveIfOurFBChallenge(notification.challenge);
		}
	}
	
	//*******************************************************************************
	// MarkAsRewarded
	//*******************************************************************************
	public void MarkAsRewarded( int score )
	{
		string key = MakeAwardedKey( GetKey() );

		TDPlayerPrefs.SetInt( key, score );
	}
	
	//*******************************************************************************
	// RemoveIfOurFBChallenge
	//*******************************************************************************
	private static void RemoveIfOurFBChallenge( DChallengeBase challenge )
	{
		if ( challenge is DChallengeFB )
		{
			DChallengeFB fbChallenge = challenge as DChallengeFB;
			User u = challenge.GetChallenger();
			// Only challenges we issued are cancelled; incoming ones are left alone.
			if ( u != null && u.IsMainUser() == true ) // If our challenge, just remove it
				fbChallenge.Cancel();
		}
	}

	
	//*******************************************************************************
	// GetRewardCoins
	//*******************************************************************************
	public int GetRewardCoins()
	{
		string key = MakeAwardedKey( GetKey() );

		int rewardedScore = TDPlayerPrefs.GetInt( key );
		int curScore = GetScore();
		Debug.Log ("GetRewardCoins "+GetKey()+ " Score= " + curScore + " rewardedScore=" + rewardedScore);
		
		// The reward is a flat 100 coins whenever the score beats the stored one, whatever the
		// size of the gain. A stored 500 with a current 650 gives 100, and a current 500 gives 0.
		if ( rewardedScore < curScore )
			return 100;
		else
			return 0;
	}

	//*******************************************************************************
	// ShowChallengeNotifications
	//*******************************************************************************
	public static void ShowChallengeNotifications()
	{
		// Finished entries are collected here and removed after the loop, because removing from
		// completedChallenges inside its foreach would break the enumeration.
		List<DChallengeBase> processed = new List<DChallengeBase>();
		
		foreach ( DChallengeBase challenge in completedChallenges )
		{
			bool removeFromList = true;	// this is a bit clunky, but if the challenged scores and the my stuff is not loaded
			// we remove it before it's processed
			
			int coins = challenge.GetRewardCoins();
			if ( coins > 0 )
			{
				User challenger = challenge.GetChallenger();
				User challenged = challenge.GetChallenged();
				
				// Both users must be resolved to build the message. Otherwise the entry stays
				// queued and is retried on the next UserListChangedEvent.
				if ( challenger != null && challenged != null )
				{
					string challengerMessage;
					string title;
			
					// The message is the same for both sides; only the title differs, naming the
					// other party.
					if ( challenger.IsMainUser() )
					{
						challengerMessage = challenge.GetDescription() + " " + string.Format(Language.Get("YouGain"), SpecialChars.CoinDyslexic() + coins);
						title = string.Format(Language.Get("YourChallengeDoneTitle"), challenged.name);
					}
					else
					{
						challengerMessage = challenge.GetDescription()  + " " + string.Format(Language.Get("YouGain"), SpecialChars.CoinDyslexic() + coins);
						title = string.Format(Language.Get("WeCompletedChallengeTitle"), challenger.name );
					}
	
					// This object comes back to NotificationDisplayed, which pays the coins and
					// records the score.
					Notification userData = new Notification(coins,challenge);
					UtilsMonoSceneSingleton<TFAchievementDisplay>.Instance.DisplayUserNotification(title, 
																challengerMessage, 
																challenger,
																challenged,
																NotificationDisplayed,
																userData );

				}
				else
				{
					removeFromList = false;
				}
			}
			else 
			{
				RemoveIfOurFBChallenge(challenge);	// if we've looked at it twice already then we need to remove if we created it.
			}
			
			// Entries with no coins due are dropped here as well as shown ones.
			if ( removeFromList == true)
			{
				processed.Add( challenge );
			}
		}
		
		foreach ( DChallengeBase challenge in processed )
		{
			completedChallenges.Remove( challenge );
		}
	}
	
	//*******************************************************************************
	// Init
	//*******************************************************************************
	static void Init()
	{
		// The flag keeps the handlers from being added twice. Notifications are retried before the
		// sublists are rebuilt.
		if ( !initialized )
		{
			initialized = true;
			
			User.UserListChangedEvent += ShowChallengeNotifications;
			User.UserListChangedEvent += UpdateAllChallengesState;
		}
	}
	
	//*******************************************************************************
	// UpdateAllChallengesState
	//*******************************************************************************
	static void UpdateAllChallengesState()
	{
		// UpdateChallengeState changes only the sublists, not allChallenges, so this foreach can
		// iterate it.
		foreach( DChallengeBase challenge in allChallenges )
		{
			challenge.UpdateChallengeState();
		}
	}
	
	//*******************************************************************************
	// Notification
	//*******************************************************************************
	class Notification
	{
		/// <summary>
		/// Pairs the coins promised in a notification with its challenge, for the display callback.
		/// </summary>
		public Notification(int coins, DChallengeBase challenge)
		{
			this.coins = coins;
			this.challenge = challenge;
		}
		public int coins;
		public DChallengeBase challenge;
	};	
}
