/*
 * Wiggles the lock icon and plays an error sound when the locked button is pressed, at most once
 * per second while the tween runs.
 */
using UnityEngine;

public class FEDailyRewardBtnLocked : MonoBehaviour
{
	public GameObject lockedIcon;

	private float lockTweenTime;

	void Start()
	{
		lockTweenTime = 0;
	}
	
	// Update is called once per frame
	void Update()
	{
		if(lockTweenTime > 0)
		{
			lockTweenTime -= Time.deltaTime;
			// Clamped to exactly 0 so the equality test in OnRelease passes.
			if(lockTweenTime < 0)
				lockTweenTime = 0;
		}	
	}

	void OnRelease(UIUser user)
	{
		if(lockTweenTime == 0)
		{
			lockTweenTime = 1;
			Go.to(lockedIcon.transform, lockTweenTime, new GoTweenConfig().setEaseType(GoEaseType.PingPong).localRotation(new Vector3(0, 0, 45), true).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("ErrorLocked");
		}
	}
}
