/*
 * Handles a button release by sending UtilsHistory to the named scene, with half-second delays
 * unless useDefaultTimes is cleared.
 */
using UnityEngine;

public class UtilsHistoryGoToButton : MonoBehaviour
{
	public string gotoScene;
	public float delayInEnteringScene;
	public float delayHidingFromScene;
	public bool useDefaultTimes = true;
	public void OnRelease(UIUser user)
	{
		if (useDefaultTimes)
		{
			UtilsHistory.Instance.GoTo(gotoScene, 0.5f, 0.5f);
		}
		else
		{
			UtilsHistory.Instance.GoTo(gotoScene, delayInEnteringScene, delayHidingFromScene);
		}
	}
}
