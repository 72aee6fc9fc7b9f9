using UnityEngine;

/// <summary>
/// On release, enables the results screen's transition, then opens the shop at its home area for
/// the releasing user.
/// </summary>
public class FEShopBtn : MonoBehaviour
{
	void OnRelease(UIUser user)
	{
		FEScreenTransition transition = UtilsMonoSceneSingleton<FEResultsScreen>.Instance.GetComponent<FEScreenTransition>();
		transition.enabled = true;

		FEShop.OpenShopData data = new FEShop.OpenShopData();
		data.root = FEShop.ShopAreas.Home;
		data.user = user;
		FEShop.GoToShop(data);
	}
}
