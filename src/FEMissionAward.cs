using UnityEngine;

/// <summary>
/// Popup that awards coins, cash and fuel (a mission or the daily reward). The award is paid when
/// the player closes it; then the caller is told.
/// </summary>
public class FEMissionAward : MonoBehaviour
{
	public CCText titleText;
	public CCText messageText;
	public CCText coinsText;
	public float popupHeight = 1020;

	System.Action closed;
	int coins;
	int coins2;
	int petrol;

	/// <summary>
	/// useCoinDoubler doubles the coins when the coin doubler is owned.
	/// </summary>
	public void Show(System.Action closed, int coins, int coins2, string title, string message, int petrol, bool useCoinDoubler)
	{
		this.closed = closed;
		if (useCoinDoubler && IAPItems.IsOwned(IAPItem.Items.CoinDoubler, TFPowerUpBase.powerUpType.max))
		{
			coins *= 2;
		}
		this.coins = coins;
		this.coins2 = coins2;
		this.petrol = petrol;
		titleText.Text = title;
		messageText.Text = message;
		coinsText.Text = coins.ToString();
		gameObject.SetActive(true);
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Show(popupHeight, gameObject);
	}

	void OnRelease(UIUser user)
	{
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Hide(PopUpHidden);
	}

	void PopUpHidden(object userData)
	{
		gameObject.SetActive(false);
		FEInfoBar.AwardCoins(coins);
		FEInfoBar.AwardCoins2(coins2);
		UtilsMonoSceneSingleton<FEInfoBar>.Instance.AwardPetrol(petrol);
		System.Action done = closed;
		closed = null;
		if (done != null)
		{
			done();
		}
	}
}
