/*
 * Fades and scales a hint in or out. It shows while reward hints are allowed, a question is
 * showing and coin sponsorships exist. Update tweens Visible toward 0 or 1 only when that target
 * changes. Visible applies the value to scale and the quad's alpha, and deactivates the object at
 * 0 when hints are not allowed.
 */
using UnityEngine;

public class FERewardHint : MonoBehaviour
{
	float currentTarget;
	
	public TDQStretch quad;

	/// <summary>
	/// Starts at -1 so the Awake assignment of 0 counts as a change and is applied.
	/// </summary>
	private float visible = -1;
	

	public float Visible
	{
		get { return visible; }
		set
		{
			if (visible != value)
			{
				visible = value;
				if (visible == 0)
				{
					if (gameObject.activeSelf && (!TFLevelUnlockBase.CanShowRewardHint()))
					{
						gameObject.SetActive(false);
					}
				}
				else if (!gameObject.activeSelf)
				{
					gameObject.SetActive(true);
				}

				transform.localScale = new Vector3(visible, visible, 1);

				if (quad)
				{
					quad.Color = UtilsColor.ReplaceAlpha(quad.Color, visible);
				}
			}
		}
	}


	// Use this for initialization
	void Awake ()
	{
		Visible = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		Show();
	}

	public void Show()
	{
		bool b = 
			TFLevelUnlockBase.CanShowRewardHint() && 
			FEQuestion.Instance.IsVisible() &&
			FEInfoBar.Instance.NumCoinSponsorships() > 0;

		float target = b ? 1 : 0;
		
		if (target != currentTarget)
		{
			Go.to(this, 0.5f, new GoTweenConfig().floatProp("Visible", target));
			currentTarget = target;
		}
		
		if (visible == 0 && !TFLevelUnlockBase.CanShowRewardHint())
		{
			gameObject.SetActive(false);
		}
	}
}
