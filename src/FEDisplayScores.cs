/*
 * Displays a list of labelled scores plus a total, with the values animated by a PlayMaker FSM.
 * SetScoreStrings sets the labels, and SetScores writes targets to the ScoreNTar variables. Each
 * frame, Update copies the ScoreNCur values back and rebuilds the text. Reset zeroes every
 * variable up to totalScoreValues and broadcasts ResetScoreScreen.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public class FEDisplayScores : MonoBehaviour 
{	
	const int totalScoreValues = 10;
	
	CCText textComponent;
	List<float> scoreList = new List<float>();
	
	public int scoreItems = 0;
	
	public PlayMakerFSM playComponent;
	
	/// <summary>
	/// Restarted at 0.1 on each rebuild; F0 formatting shows 350.1 as 350.
	/// </summary>
	public float totalScore = 0.1f;
	
	private List<string> textList = new List<string>();
	
	void OnEnable() {
		textComponent = GetComponent<CCText>();
	}
	
	void Update() 
	{
		for(int i=0; i<scoreList.Count; i++)
		{
			if(playComponent!=null)
			{
				FsmFloat currentScore;
				currentScore = playComponent.FsmVariables.GetFsmFloat("Score" + (i+1) + "Cur");
				
				if(currentScore!=null) {
					scoreList[i] = currentScore.Value;
				}
			}
		} 
		
		SetScoreText();
	}
	
	void SetScoreText()
	{
		string newScoreString = null;
		
		totalScore = 0.1f;
		
		// textList needs at least scoreItems labels, so SetScoreStrings must be called first. A
		// null label drops that score from both the text and the total.
		for(int i=0; i<scoreItems; i++)
		{
			if(textList[i]!=null)
			{
				totalScore += scoreList[i];
				newScoreString += (textList[i] + scoreList[i].ToString("F0") + "\n");
			}
		}
		
		// A label beyond the scores becomes the total line: labels "A ", "B ", "Total " with
		// scores 120 and 30 give "A 120\nB 30\n\nTotal 150".
		if(textList.Count > scoreItems && textList[textList.Count-1] != null)
		{
			newScoreString += "\n" + textList[textList.Count-1] + totalScore.ToString("F0");
		}
		
		textComponent.Text = newScoreString;
	}
	
	public void SetScoreStrings(params string[] strings)
	{
		textList.Clear();
		
		for(int i=0; i<strings.Length; i++) {
			textList.Add(strings[i]);
		}
	}
	
	public void SetScores(params float[] playerScores)
	{
		scoreList.Clear();
		
		scoreItems = playerScores.Length;
		
		for(int i=0; i<playerScores.Length; i++)
		{
			scoreList.Add(playerScores[i]);
			
			if(playComponent!=null)
			{
				FsmFloat targetScore;
				targetScore = playComponent.FsmVariables.GetFsmFloat("Score" + (i+1) + "Tar");
				
				if(targetScore != null) {
					targetScore.Value = playerScores[i];
				}
			}
		}
		
		// Zeroes the targets of unused slots up to totalScoreValues so values from an earlier call
		// are not animated.
		for(int j=playerScores.Length; j<totalScoreValues; j++)
		{
			if(playComponent!=null)
			{
				FsmFloat targetScore;
				targetScore = playComponent.FsmVariables.GetFsmFloat("Score" + (j+1) + "Tar");
				
				if(targetScore != null) {
					targetScore.Value = 0;
				}
			}
		}
		
		// Refreshes the text now instead of waiting for the next frame.
		Update();
	}
	
	public void Reset()
	{
		for(int i=0; i<totalScoreValues; i++)
		{
			if(playComponent!=null)
			{
				FsmFloat targetScore;
				targetScore = playComponent.FsmVariables.GetFsmFloat("Score" + (i+1) + "Tar");
				
				if(targetScore != null) {
					targetScore.Value = 0;
				}
				
				FsmFloat currentScore;
				currentScore = playComponent.FsmVariables.GetFsmFloat("Score" + (i+1) + "Cur");
				
				if(currentScore != null) {
					currentScore.Value = 0;
				}
			}
		}
		
		scoreList.Clear();
		textList.Clear();
		scoreItems = 0;
		totalScore = 0.1f;
		PlayMakerFSM.BroadcastEvent("ResetScoreScreen");
	}
}
