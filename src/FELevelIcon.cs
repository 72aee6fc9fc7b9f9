using UnityEngine;
using System.Collections;

/// <summary>
/// One level of the zoomed-in group on the map; a click starts the level.
/// </summary>
public class FELevelIcon : MonoBehaviour
{
	public TFLevelDefinition level;

	public GameObject lockedVisual;
	public GameObject unlockedVisual;
	public CCText numberText;
	public float unlockAnimTime = 1.0f;

	public static System.Action<FELevelIcon> UnlockAnimCompleteCallBacks;

	/// <summary>
	/// Shows the level locked or open; a newly unlocked level plays its unlock, then tells the
	/// waiting callbacks.
	/// </summary>
	public void UpdateStatus()
	{
		bool newlyUnlocked = level.GetNewlyUnlocked();
		SetVisuals(level.GetUnlocked() && !newlyUnlocked);
		if (numberText != null)
		{
			numberText.Text = level.LevelNumber.ToString();
		}
		if (newlyUnlocked)
		{
			StartCoroutine(PlayUnlock());
		}
	}

	IEnumerator PlayUnlock()
	{
		yield return new WaitForSeconds(unlockAnimTime);
		level.ClearNewlyUnlocked();
		SetVisuals(true);
		if (UnlockAnimCompleteCallBacks != null)
		{
			UnlockAnimCompleteCallBacks(this);
		}
	}

	void SetVisuals(bool unlocked)
	{
		if (lockedVisual != null)
		{
			lockedVisual.SetActive(!unlocked);
		}
		if (unlockedVisual != null)
		{
			unlockedVisual.SetActive(unlocked);
		}
	}

	void OnRelease(UIUser user)
	{
		if (level.GetUnlocked())
		{
			UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.StartLevel(user, level.LevelSeries, level.LevelArea, level.LevelNumber, false);
		}
		else
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("ErrorLocked");
			string lockedText = level.GetLockedText();
			if (lockedText != null)
			{
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(lockedText, Language.Get("Ok"), string.Empty, null, null, true, FEQuestion.Characters.Coach);
			}
		}
	}
}
