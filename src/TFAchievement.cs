using UnityEngine;

/// <summary>
/// One achievement; the goal, stat or purchase components beside it report its progress here.
/// </summary>
public class TFAchievement : MonoBehaviour
{
	public int id;

	/// <summary>
	/// percent runs from 0 to 100.
	/// </summary>
	public void UpdatePercent(float percent)
	{
		TFAchievementManager.SetProgress(id, percent);
	}
}
