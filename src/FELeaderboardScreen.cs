/*
 * Binds to the leaderboard named by leaderboardID and rebinds whenever that ID changes. On every
 * score update it sets the pager's page count and asks the pager to set up its pages again, which
 * FELeaderboardPage fills.
 */
using UnityEngine;

public class FELeaderboardScreen : MonoBehaviour
{
	public TFPages						pages;
	public string						leaderboardID = "user";
	public int							pageSize = 5;
	
	private DLeaderboard				leaderboard;
	private string						currentLeaderboardID = string.Empty;

	public DLeaderboard Leaderboard
	{
		get
		{
			return leaderboard;
		}
	}
	
	//------------------------------------------------------------------------------//
	
	void Awake()
	{
		SocialSystemManager.Initialize();
	}
	
	void Start()
	{
		// Runs the rebind once at start so the pages are set up before the first Update.
		Update();
	}
	
	void Update()
	{
		if (leaderboardID != currentLeaderboardID)
		{
			if (leaderboard != null)
			{
				// The old leaderboard is unsubscribed first so its updates stop reaching this
				// screen.
				leaderboard.scoresUpdatedEvent -= LeaderboardUpdated;
			}

			leaderboard = DLeaderboard.GetLeaderboard(leaderboardID);
			currentLeaderboardID = leaderboardID;
			
			leaderboard.scoresUpdatedEvent += LeaderboardUpdated;
			LeaderboardUpdated(leaderboard);
		}
	}
	
	void OnDestroy()
	{
		if (leaderboard != null)
		{
			leaderboard.scoresUpdatedEvent -= LeaderboardUpdated;
		}
	}
	
	void LeaderboardUpdated(DLeaderboard leaderboard)
	{
		// Decimal division lets partial pages round up: 12 entries at pageSize 5 give 3 pages.
		// pageSize must be nonzero.
		int		numPages = System.Convert.ToInt32(System.Math.Ceiling((decimal)leaderboard.entries.Count / pageSize));
		pages.numPages = numPages;
		pages.ResendOnSetUpPage();
	}}
