/*
 * Reveals score elements one page at a time, timed from BeginShowingScores, while adding each
 * revealed element's score into a PlayMaker variable and scrolling the list. Update derives the
 * page count from elapsed time. Once every element is shown, it sets a completion flag and stops.
 * A timeZero of 0 means idle. Rows ask AnimateOnItem whether they are the newest one to slide in.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public class FEScoresList : MonoBehaviour 
{
	TFPages pages;
	
	public PlayMakerFSM scoreChangeFSM;
	public UtilsCameraMask cameraMask;
	
	float timeZero;
	
	public float delayBeforeShowingFirstScore = 0.05f;
	public float showScoreDuration = 0.2f;
	public float timeBetweenScores = 0.15f;
	public GoEaseType easeType = GoEaseType.BackIn;
	
	public float stationaryPercent = 0.75f;
	
	public List<TFJumpStats.ScoreElement> scoreElements;
	
	int animatePage = -1;
	
	int score;
	int scoredUpTo;
	
	public string scoreChangeVariableName = "scoreCurrentTar";
	public string scoreChangesCompleteVariableName = "scoreFinishedAddingElements";
	
	void Awake()
	{
		pages = GetComponent<TFPages>();
		pages.userData = this;
		pages.numPages = 0;
	}
	
	void Start()
	{
		cameraMask.ParentCamera = UtilsPrefabSingleton.instances["GUI_Camera"].GetComponent<Camera>();
	}
	
	public void BeginShowingScores(List<TFJumpStats.ScoreElement> scoreElements)
	{
		timeZero = Time.time;
		
		this.scoreElements = scoreElements;
		
		pages.numPages = 0;
		animatePage = -1;
		
		score = 0;
		scoredUpTo = 0;
		
		pages.ResetPages();
	}


	void Update()
	{
		if (timeZero == 0)
		{
			return;
		}
		
		float timePassed = Time.time - timeZero;
		
		if (timePassed > delayBeforeShowingFirstScore)
		{
			timePassed -= delayBeforeShowingFirstScore;
			
			float newPagePerfectPos = timePassed / timeBetweenScores;
			
			// The 0.9 bias moves the animating row ahead of the rounded count, e.g. 1.6 slots
			// elapsed gives 2 pages and animatePage 2, so page 1 slides in.
			animatePage = Mathf.RoundToInt(newPagePerfectPos + 0.9f);
			
			// Clamped so the page count never passes the element count, e.g. 5 elements cap it at
			// 5.
			newPagePerfectPos = Mathf.Min(newPagePerfectPos, scoreElements.Count);
			
			int newNumPages = Mathf.RoundToInt(newPagePerfectPos);
			
			pages.numPages = newNumPages;

			// scoredUpTo makes each element add to the score only once, even though Update runs
			// every frame.
			for (int i = scoredUpTo; i < newNumPages; i++)
			{
				score += scoreElements[i].baseScore * scoreElements[i].multiplier;
				scoredUpTo++;

				FsmFloat scoreFsmVariable = scoreChangeFSM.FsmVariables.GetFsmFloat(scoreChangeVariableName);
				scoreFsmVariable.Value = score;
			}
											
			// Scrolling only starts once more pages exist than fit on screen at once.
			float scrollTarget = Mathf.Max(0, newPagePerfectPos - pages.numPagesVisibleAtOnce);
						
			float whole = Mathf.Round(scrollTarget);
			
			float remainder = scrollTarget - whole;

			float direction = 1.0f;
			if (remainder < 0) 
			{
				remainder = -remainder;
				direction = -1.0f;
			}

			// Near whole pages the scroll holds still: with stationaryPercent 0.75, offsets under
			// 0.375 become 0, and 0.375 to 0.5 are stretched to 0 to 0.5, then eased by the sine
			// so the motion meets at the half-page point.
			float sixteenth = stationaryPercent / 2.0f;

			if (remainder < sixteenth)
			{
				remainder = 0.0f;
			}
			else
			{
				remainder -= sixteenth;
				remainder = 0.5f * (remainder / (0.5f - sixteenth));
			}

			remainder = 0.5f - Mathf.Sin((0.5f - remainder) * Mathf.PI) / 2.0f;

			scrollTarget = whole + direction * remainder;

			pages.SetScrollPos(scrollTarget);
			
			
			// Setting timeZero to 0 stops further Update work and clears the animating row.
			if (pages.numPages == scoreElements.Count)
			{
				timeZero = 0;
				animatePage = -1;
				
				FsmBool scoreFinishedChangeFsmVariable = scoreChangeFSM.FsmVariables.GetFsmBool(scoreChangesCompleteVariableName);
				scoreFinishedChangeFsmVariable.Value = true;
			}
		}
	}
	
	public bool AnimateOnItem(int page)
	{
		return page == animatePage - 1;
	}
}
