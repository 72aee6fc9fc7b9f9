using UnityEngine;

/// <summary>
/// The shop button on the level map; its badge counts what the player can afford, refreshed when
/// the highlighted group changes.
/// </summary>
public class FEMapShopButton : MonoBehaviour
{
	public FEBadge badge;

	FEMapGroup shownGroup;
	bool updated;

	public void UpdateState(FEMapGroup group)
	{
		if (updated && group == shownGroup)
		{
			return;
		}
		updated = true;
		shownGroup = group;
		badge.Number = FEShop.GetNumForBadge();
	}

	void OnRelease(UIUser user)
	{
		UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.OnGotoShop(user);
	}
}
