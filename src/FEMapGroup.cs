using UnityEngine;
using System.Collections;

/// <summary>
/// A place on the level map for the levels of one series and area. A click zooms in on its levels
/// (FELevelGroup), or starts the level straight away for a single level or a whole series.
/// </summary>
public class FEMapGroup : MonoBehaviour
{
	public int series;
	public TFLevelManager.AreaType area;
	public bool singleLevel;
	public bool wholeSeries;

	public GameObject lockedVisual;
	public GameObject unlockedVisual;
	public float unlockAnimTime = 1.0f;

	/// <summary>
	/// The map camera, set when the map is entered.
	/// </summary>
	public static Transform cameraTransform;

	public static System.Action<FEMapGroup> UnlockAnimCompleteCallBacks;

	public Vector3 GetCenter()
	{
		return transform.position;
	}

	TFLevelDefinition FirstLevel()
	{
		return UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevel(series, area, 1);
	}

	/// <summary>
	/// Shows the group locked or open; with unlocking, a newly opened group plays its unlock first
	/// and then tells the waiting callbacks.
	/// </summary>
	public void UpdateStatus(bool unlocking)
	{
		TFLevelDefinition level = FirstLevel();
		bool newlyUnlocked = level.GetNewlyUnlocked();
		SetVisuals(level.GetUnlocked() && !(unlocking && newlyUnlocked));
		if (unlocking && newlyUnlocked)
		{
			StartCoroutine(PlayUnlock(level));
		}
	}

	IEnumerator PlayUnlock(TFLevelDefinition level)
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

	// Drags that start on a group still move the map.
	void OnDrag(UIUser user)
	{
		UtilsMonoSceneSingleton<FEScrollMap>.Instance.OnDrag(user);
	}

	void OnDragUpdate(UIUser user)
	{
		UtilsMonoSceneSingleton<FEScrollMap>.Instance.OnDragUpdate(user);
	}

	void OnDragRelease(UIUser user)
	{
		UtilsMonoSceneSingleton<FEScrollMap>.Instance.OnDragRelease(user);
	}

	void OnRelease(UIUser user)
	{
		TFLevelDefinition level = FirstLevel();
		FELevelSelectMapScreen screen = UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance;
		if (!level.GetUnlocked())
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("ErrorLocked");
			string lockedText = level.GetLockedText();
			if (lockedText != null)
			{
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(lockedText, Language.Get("Ok"), string.Empty, null, null, true, FEQuestion.Characters.Coach);
			}
		}
		else if (singleLevel || wholeSeries)
		{
			screen.Highlight(this, false, false);
			screen.StartLevel(user, series, area, 1, wholeSeries);
		}
		else
		{
			screen.Highlight(this);
		}
	}
}
