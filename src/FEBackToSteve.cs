/*
 * Slides an on-screen element between its authored position and a spot 250 units below. Init
 * records the authored position and starts the element hidden. ShowHide tweens it either way over
 * 0.25 s with a bounce.
 */
using UnityEngine;

public class FEBackToSteve : UtilsMonoSceneSingleton<FEBackToSteve>
{
	private Vector3 visiblePos;

    public override void Init()
    {
		visiblePos = transform.localPosition;

		Vector3 hiddenPos = visiblePos;
		hiddenPos.y -= 250f;

		transform.localPosition = hiddenPos;
    }

	public void ShowHide(bool visible)
	{
		// Init must have run first, because the shown position is the one it captured.
		Vector3 visiblePos = this.visiblePos;

		if(!visible)
		{
			visiblePos.y -= 250f;
		}

		Go.to(transform, 0.25f, new GoTweenConfig().localPosition(visiblePos, false).setEaseType(GoEaseType.BounceOut));
	}
}
