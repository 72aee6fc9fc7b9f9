using UnityEngine;

//logic for the in-game HUD.
public class TFGameHUD : MonoBehaviour
{
	//A static reference to itself
	private static TFGameHUD gameHUD;

	public CCText coins;
	public CCText distance;
	public int lastDist = 0;

	private static UtilsShowHide showHide = null;

	//initialize the HUD
	private static void Init()
	{
		// The HUD is looked up lazily, on the first Show or Hide, and cached statically.
		if (showHide == null) //if the hud hasn't been initialized
		{
			gameHUD = FindObjectOfType(typeof(TFGameHUD)) as TFGameHUD; //setup the game HUD to point to this guy
			showHide = gameHUD.GetComponent<UtilsShowHide>();
		}
	}

	public void Start()
	{
		FEResultsScreen.coinsPickedUpChanged += CoinsChanged;
	}

	public void OnDestroy()
	{
		// Unsubscribing keeps the static event from calling a destroyed HUD.
		FEResultsScreen.coinsPickedUpChanged -= CoinsChanged;
	}

	private void CoinsChanged(int coins)
	{
		if (this.coins != null)
		{
			this.coins.Text = coins.ToString();
		}
	}

	//look at the current distance and update the HUD accordingly
	private void Update()
	{
		if (distance != null)
		{
			// The cast truncates, so 12.9 shows as "12m", and the text is rebuilt only when the
			// whole metre changes.
			int dist = (int)TFJumpStats.Instance.GetCurrentDistance();
			if (dist != lastDist)
			{
				distance.Text = dist.ToString() + "m";
				lastDist = dist;
			}
		}
	}

	public static void Show()
	{
		Init();
		showHide.Show();
	}

	public static void Hide()
	{
		Init();
		// A hide is skipped if the HUD is already hidden.
		if (showHide.IsHidden == true)
			return;
		showHide.Hide(true);
	}
}
