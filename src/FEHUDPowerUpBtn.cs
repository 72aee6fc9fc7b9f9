/*
 * Drives an on-screen power-up button. Each frame, Update turns it on or off from the bike's state
 * and the power-up's availability rule, and refreshes a progress slider. A one-shot power-up fires
 * once, and the button then stays off until SetPowerUp assigns a new one. Other power-ups fire on
 * press and again every frame while held, until release. SetEnabled keeps images, collider and
 * slider visibility in step with btnEnabled.
 */
using UnityEngine;

public class FEHUDPowerUpBtn : MonoBehaviour
{
	public TDQStretch btnImage;
	TDQStretch usImg;
	
	
	public FESliderBar slider;
	
	public Color readyColor;
	public Color chargingColor;
	
	bool btnEnabled;
	TFPowerUpBase powerUp;
	
	void Awake()
	{
		usImg = GetComponent<TDQStretch>();
	}
	
	// Use this for initialization
	void Start()
	{
		bikeJump = GameObject.FindObjectOfType(typeof(TFBikeJump)) as TFBikeJump;
	}
	
	/// <summary>
	/// Set after a one-shot use; it blocks re-enabling until SetPowerUp clears it.
	/// </summary>
	bool pressed;
	
	bool btnDown;
	
	TFBikeJump bikeJump;
	
	void Update()
	{
		bool inJump = bikeJump.IsInJump();
		
		// A missing power-up, a crash or expiry forces the button off and skips the rest of the
		// frame.
		if (powerUp == null || bikeJump.HasBikeCrashed() || powerUp.PowerUpExpired())
		{
			if (btnEnabled)
			{
				SetEnabled(false);
			}
			return;
		}
		else
		{
			// Whatever the availability mode, the button is switched on during a jump once these
			// conditions hold.
			if (powerUp != null && !bikeJump.HasBikeCrashed() && !btnEnabled && !powerUp.PowerUpExpired() && inJump && (!powerUp.IsOneShotOnly() || !pressed))
			{
				SetEnabled(true);
			}
		}
		
		if (slider != null && powerUp != null && powerUp.DisplayProgress())
		{
			slider.CurrentValue = powerUp.GetProgress();
			slider.InnerBar.Color = powerUp.CanBeUsed() ? readyColor : chargingColor;
		}
		
		// "always" enables whenever a one-shot has not been used, "fromJump" only during a jump,
		// and "fromRamp" during the run-up or a jump.
		if ( powerUp.GetAvailability() == TFPowerUpBase.btnAvailability.always )
		{
			if (!btnEnabled)
			{
				if (!powerUp.IsOneShotOnly() || !pressed)
				{
					SetEnabled(true);
				}
			}
		} 
		else if ( powerUp.GetAvailability() == TFPowerUpBase.btnAvailability.fromJump )
		{
			if (!btnEnabled && inJump)
			{
				if (!powerUp.IsOneShotOnly() || !pressed)
				{
					SetEnabled(true);
				}
			}
			else if (btnEnabled && !inJump)
			{
				SetEnabled(false);
			}
				
		} 
		else if ( powerUp.GetAvailability() == TFPowerUpBase.btnAvailability.fromRamp )
		{
			if (!btnEnabled && (bikeJump.IsBikeDoingRunUp() || inJump))
			{
				if (!powerUp.IsOneShotOnly() || !pressed)
				{
					SetEnabled(true);
				}
			}
			else if (btnEnabled && !bikeJump.IsBikeDoingRunUp() && !inJump)
			{
				SetEnabled(false);
			}
		}
		
		// While held, a repeatable power-up receives a press every frame.
		if (btnEnabled && !powerUp.IsOneShotOnly() && btnDown)
		{
			powerUp.PowerUpBtnPressed();
		}
	}
	
	void LateUpdate()
	{
	}
	
	void OnPress(UIUser user)
	{
		if (btnEnabled && powerUp)
		{
			powerUp.PowerUpBtnPressed();
			
			if (powerUp.IsOneShotOnly())
			{
				pressed = true;
				SetEnabled(false);
			}
			else
			{
				btnDown = true;
			}
		}
	}
	
	void OnRelease(UIUser user)
	{
		if (btnEnabled && powerUp)
		{
			powerUp.PowerUpBtnReleased();
			
			if (powerUp.IsOneShotOnly())
			{
				pressed = true;
				SetEnabled(false);
			}
			else
			{
				btnDown = false;
			}
		}
	}
	
	void OnCancel(UIUser user)
	{
		OnRelease(user);
	}
	
	public void SetEnabled(bool enabled)
	{
		btnEnabled = enabled;
		this.btnImage.enabled = enabled;
		this.usImg.enabled = enabled;
		this.collider.enabled = enabled;
		// Clearing btnDown means disabling the button also ends a held, repeating press.
		this.btnDown = false;
		
		if ( powerUp != null && slider != null && powerUp.DisplayProgress() && enabled)
		{
			this.slider.gameObject.SetActive(true);
		}
		else if (slider != null)
		{
			this.slider.gameObject.SetActive(false);	
		}
	}
	
	public void SetPowerUp(TFPowerUpBase power)
	{
		btnDown = false;
		this.pressed = false;
		powerUp = power;
		// A new power-up starts disabled, and Update enables it when its conditions hold.
		SetEnabled(false);
		btnImage.Bitmap = TFPowerUpManager.Instance.GetBitmap(power.GetPowerUpType());
	}
	
	public void RiderCrashed()
	{
		// Forwards the crash to the power-up only if the button was enabled.
		if (btnEnabled)
		{
			SetEnabled(false);
			if (powerUp)
			{
				powerUp.RiderCrashed();
			}
		}
	}
}
