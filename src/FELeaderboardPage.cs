/*
 * Fills one page of leaderboard rows when the pager sets up that page, showing entries from the
 * screen's leaderboard and hiding rows past the last entry.
 */
using UnityEngine;

public class FELeaderboardPage : MonoBehaviour
{
	public FELeaderboardScreen		leaderboardScreen;
	public FELeaderboardRow[]		rows;
	
	public void OnSetUpPage(TFPages.SetupPage setupPage)
	{
		DLeaderboard					leaderboard = leaderboardScreen.Leaderboard;
		int								numEntries = leaderboard.entries.Count;
		// Page 2 with pageSize 5 starts at entry 10, shown as positions 11 to 15; rows needs at
		// least pageSize elements.
		int								pageEntry = setupPage.page * leaderboardScreen.pageSize;
		
		for (int i = 0 ; i < leaderboardScreen.pageSize ; i++)
		{
			int		entryIndex = pageEntry + i;
			bool	active = entryIndex < numEntries;
			
			if (active != rows[i].gameObject.active)
			{
				rows[i].gameObject.SetActiveRecursively(active);
			}

			if (active)
			{
				DLeaderboard.Entry	entry = leaderboard.entries.Keys[entryIndex];
				
				rows[i].Populate(entryIndex + 1, entry.user, entry.Score);
			}
		}
	}
}
