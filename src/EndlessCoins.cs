using UnityEngine;

/// <summary>
/// An endless-mode coin. The bike (layer 30) collects it once per reset: the coin goes to the
/// results screen's payout and CoinCollectedEvent tells the goals. An active magnet pulls coins
/// within its radius towards it.
/// </summary>
public class EndlessCoins : EndlessCollectableBase
{
	public delegate void CoinCollected();
	public static CoinCollected CoinCollectedEvent = null;

	private const float magnetSpeed = 20.0f;

	private bool collected = false;

	// The magnet is looked up once a frame for all coins.
	private static TFPowerUpMagnet magnet;
	private static int magnetFrame = -1;

	void Update()
	{
		if (collected)
			return;

		if (magnetFrame != Time.frameCount)
		{
			magnetFrame = Time.frameCount;
			magnet = FindObjectOfType(typeof(TFPowerUpMagnet)) as TFPowerUpMagnet;
		}
		if (magnet != null && magnet.IsMagnetic() && Vector3.Distance(transform.position, magnet.transform.position) < magnet.GetRadius())
		{
			transform.position = Vector3.MoveTowards(transform.position, magnet.transform.position, magnetSpeed * Time.deltaTime);
		}
	}

	protected override void DoReset(object timeObj = null)
	{
		collected = false;
		transform.localScale = Vector3.one;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		Collect(other.gameObject.layer);
	}

	void OnTriggerEnter(Collider other)
	{
		Collect(other.gameObject.layer);
	}

	private void Collect(int layer)
	{
		if (collected || layer != 30)
			return;
		collected = true;

		TFSoundMgr.Instance.PlaySound("CoinAccent", transform, true, 1f, 1f);
		UtilsMonoSceneSingleton<FEResultsScreen>.Instance.CoinPickedUp();
		if (CoinCollectedEvent != null)
		{
			CoinCollectedEvent();
		}

		transform.localScale = Vector3.zero;
	}
}
