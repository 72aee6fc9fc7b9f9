/*
 * Shows a rewarded-video button. It is visible only while the advertising system reports a
 * positive reward for its location, checked on enable and then polled. Fuel buttons are hidden
 * once infinite fuel is owned. Pressing it captures the current reward and asks for the video. On
 * success a thank-you dialog appears, and the reward is granted only when that dialog's button is
 * pressed.
 */
using UnityEngine;

public class EarnButton : MonoBehaviour 
{
	public enum RewardTypes
	{
		Fuel,
		Coins
	}

	private TDQuad quad;
	public string formatIDSingular;
	public string formatIDPlural;
	public CCText amount;
	public string location;
	private float lastCheck = 0;
	public float checkEvery = 60;
	public RewardTypes rewardType;
	/// <summary>
	/// Starting at -1 means the first reported reward, even 0, differs from it.
	/// </summary>
	private int currentReward = -1;
	public bool onMap = true;
	/// <summary>
	/// Holds the amount captured at press time until ThanksPressed grants it and resets it to 0.
	/// </summary>
	private int rewarding = 0;


	// Use this for initialization
	void Awake () 
	{
		quad = GetComponent<TDQuad>();
	}

	void OnEnable()
	{
		SetVisibility(Advertising.Instance.IsV4VCAvailiable(location, false, 0), true);
	}

	// Update is called once per frame
	void Update () 
	{
		// With the default checkEvery of 60 and lastCheck 0, the first poll waits until Time.time
		// passes 60; OnEnable covers the time before that.
		if(Time.time - lastCheck > checkEvery)
		{
			bool ok = true;
			if(rewardType == RewardTypes.Fuel)
			{
				ok = !IAPItems.IsOwned(IAPItem.Items.InfiniteFuel, TFPowerUpBase.powerUpType.max);
			}
			SetVisibility(ok ? Advertising.Instance.IsV4VCAvailiable(location, false, 0) : 0, false);
			lastCheck = Time.time;
		}
	}

	private void SetVisibility(int reward, bool force)
	{
		// Unchanged rewards are skipped unless forced, as OnEnable does, to rebuild the display.
		if(reward == currentReward && !force)
			return;

		currentReward = reward;

		bool visible = reward > 0;
		if(quad)
		{
			quad.enabled = visible;
		}
		if(collider)
		{
			collider.enabled = visible;
		}
		
		foreach(Transform child in transform)
		{
			child.gameObject.SetActiveRecursively(visible);
		}
			
		if(amount)
		{
			// Only a reward of exactly 1 uses the singular format, so a reward of 3 uses the
			// plural one.
			string id = reward == 1 ? formatIDSingular : formatIDPlural;
			amount.Text = string.Format(Language.Get(id), reward);
		}
	}
	
	private void OnRelease(UIUser user)
	{
		// Snapshotting the reward keeps later polls that change currentReward from altering what
		// is granted.
		rewarding = currentReward;
		Advertising.Instance.ShowV4VC(location, false, currentReward, RewardDone, null);

	}
	
	private void RewardDone(object userData, bool success)
	{
		if(success)
		{
			// The enum name is appended, giving keys such as "RewardSingleCoins" or
			// "RewardPluralFuel".
			string id = "RewardSingle" + rewardType;
			if(rewarding != 1)
				id = "RewardPlural" + rewardType;

			if(rewardType == RewardTypes.Coins)
			{
				id = string.Format(Language.Get(id), SpecialChars.MakeYellow(SpecialChars.CoinDyslexic(false) + rewarding));
			}
			else
			{	
				id = string.Format(Language.Get(id), rewarding);
			}
			FEQuestion.Instance.Ask(id, 
				Language.Get("ButtonThanks"), 	
			    string.Empty,
				ThanksPressed, null, true, FEQuestion.Characters.Sponser);
		}
	}
	
	private void ThanksPressed(int button, object userData)
	{
		switch(rewardType)
		{
		case RewardTypes.Coins:
			FEInfoBar.AwardCoins(rewarding);
			break;
		case RewardTypes.Fuel:
			FEInfoBar.Instance.AwardPetrol(rewarding);
			break;
		}
		rewarding = 0;
	}
	
	public void OnDrag(UIUser user)
	{
		if(onMap)
			FEScrollMap.Instance.OnDrag(user);
	}
	
	public void OnDragUpdate(UIUser user)
	{
		if(onMap)
			FEScrollMap.Instance.OnDragUpdate(user);
	}
	
	public void OnDragRelease(UIUser user)
	{
		if(onMap)
			FEScrollMap.Instance.OnDragRelease(user);
	}

}
