/*
 * Shows the completed-series popup with the score. A rechallenge dialog for the level's
 * leaderboard is offered first. If the dialog is not shown, ContinueShow runs at once; otherwise
 * the dialog calls it later. A button answer is stored, the popup hides, and answer 2 calls the
 * series screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class FETourCompleted : MonoBehaviour
{
	public CCText scoreText;

	int answer;
	FESeriesScreen screen;
	public float popupHeight = 1020;

	public void Show(int score, FESeriesScreen screen)
	{
		this.screen = screen;

		if (scoreText)
		{
			scoreText.Text = score.ToString();
		}

		List<DChallengeBase> list = null;

		TFLevelDefinition def = TFLevelManager.Instance.CurrentLevel;
		
		string leaderboardKey = TFLevelManager.Instance.GetLeaderboardID(def.LevelSeries, def.LevelArea, -1);

		DLeaderboard challenge = DLeaderboard.GetLeaderboard(leaderboardKey);
		if (challenge != null)
		{
			list = challenge.challenges;
		}

		// GetLeaderboard creates a leaderboard that does not exist yet, so challenge and list are
		// always set here.
		DChallengeBase[] challenges = list.ToArray();
		
		// The dialog gets ContinueShow as its continuation, so the popup opens only after the
		// dialog is done.
		bool show = FEResultsScreen.Instance.rechallengeDialog.Show(ContinueShow, challenges, score,
			TFLevelManager.Instance.CreateScoreMetaData(),
			def);					

		if (!show)
		{
			ContinueShow();
		}
	}


	// show overlay
	// show completed screen
	void ContinueShow()
	{
		this.gameObject.SetActive(true);
		FEPopUp.Instance.Show(popupHeight, this.gameObject);

		TFSoundMgr.Instance.PlayOneShotAmbientSound("CheerAccent_SeriesSuccess");
	}

	public void OnAnswer1()
	{
		Answer(1);
	}

	public void OnAnswer2()
	{
		Answer(2);
	}

	/// <summary>
	/// The answer is kept in a field because the hide callback only gets it after the popup has
	/// finished hiding.
	/// </summary>
	private void Answer(int answer)
	{
		this.answer = answer;
		FEPopUp.Instance.Hide(PopUpHidden);
	}

	// answer callback
	private void PopUpHidden(object userData)
	{
		this.gameObject.SetActive(false);

		// Only answer 2 goes on to the screen. Answer 1 just closes the popup.
		if (answer == 2)
		{
			screen.OnChalleneg();
		}
	}
}
