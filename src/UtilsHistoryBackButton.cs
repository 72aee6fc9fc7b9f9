/*
 * Handles a button release by firing an optional static callback, then stepping UtilsHistory back
 * with default or inspector delays.
 */
using UnityEngine;

public class UtilsHistoryBackButton : MonoBehaviour
{
	
	public float delayInEnteringScene;
	public float delayHidingFromScene;
	public bool useDefaultTimes = true;
	
	/// <summary>
	/// Static, so it is shared by every instance.
	/// </summary>
	public static System.Action onRelease = null;
	public void OnRelease(UIUser user)
	{
		if (onRelease != null)
		{
			onRelease();
		}
		if (useDefaultTimes)
		{
			UtilsHistory.Instance.GoBack(0f, 0.5f);
		}
		else
		{
			UtilsHistory.Instance.GoBack(delayInEnteringScene, delayHidingFromScene);
		}
	}
}
