/*
 * Fills one row of a paged score list with an element's icon, name, base score and multiplier. It
 * reads the data from the FEScoresList stored in the pages' user data. The row the list marks as
 * animating slides its text in from 20 units left, and other rows snap to rest.
 */
using UnityEngine;

public class FEScoreListEntry : MonoBehaviour
{	
	public CCText text;
	public TDQStretch icon;
	
	/// <summary>
	/// The resting position captured in Awake, before the first page setup moves the text. Each
	/// slide-in animates back to it.
	/// </summary>
	Vector3 startPos;
	
	GoTween tween;
	
	void Awake()
	{
		startPos = text.transform.localPosition;
	}
	
	void OnSetUpPage (TFPages.SetupPage page) 
	{
		FEScoresList scoreList = page.pages.userData as FEScoresList;
		
		TFJumpStats.ScoreElement element = scoreList.scoreElements[page.page];
		
		icon.Bitmap = element.bitmap;
		icon.Color = element.colour;
		
		string t = element.name + " " + element.baseScore;
		
		// A multiplier of 1 or less adds no suffix; e.g. base 50 with multiplier 3 reads "name
		// 50x3".
		if (element.multiplier > 1)
		{
			t = t + "x" + element.multiplier;
		}
		
		text.Text = t;
		
		if (scoreList.AnimateOnItem(page.page))
		{
			// Finishing any running slide first stops two tweens from fighting over the text
			// position.
			if (tween != null)
			{
				tween.complete();
			}
			
			Vector3 newPos = startPos;
			newPos.x -= 20;
			text.transform.localPosition = newPos;
			
			tween = Go.to(text.transform, scoreList.showScoreDuration, new GoTweenConfig().localPosition(startPos).setEaseType(scoreList.easeType));
			
		}
		else
		{
			if (tween != null)
			{
				tween.complete();
				tween = null;
			}
			text.transform.localPosition = startPos;
		}
	}
}
