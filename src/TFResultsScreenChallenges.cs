using UnityEngine;

/// <summary>
/// The results screen's list of the current level's goals: one text line per goal, ticked lines
/// for goals done; lines beyond the goals are hidden.
/// </summary>
public class TFResultsScreenChallenges : MonoBehaviour
{
	public CCText[] challengeTexts = new CCText[0];
	public GameObject[] completedTicks = new GameObject[0];

	public void SetChallengeStrings()
	{
		TFLevelDefinition level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;
		TFChallengeBase[] goals = level != null ? level.GetGoals() : new TFChallengeBase[0];
		for (int i = 0; i < challengeTexts.Length; i++)
		{
			bool used = i < goals.Length && goals[i] != null;
			challengeTexts[i].gameObject.SetActive(used);
			if (used)
			{
				challengeTexts[i].Text = goals[i].GetString();
			}
			if (i < completedTicks.Length)
			{
				completedTicks[i].SetActive(used && goals[i].HasBeenCompleted());
			}
		}
	}
}
