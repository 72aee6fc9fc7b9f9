/*
 * Shows and hides the boost bar group, feeds values to the petrol and nitro slider bars, and picks
 * a crowd icon and effects from the petrol level. The group slides between the position recorded
 * on first use and the position of boostBarTweenTo, with one tween held in showHideTween so a new
 * slide replaces the old one. Particles on both bars stay off while the group moves and come back
 * on only when a show slide finishes. Value setters call UpdateVisibility, which starts the show
 * slide while nitroVisible is false.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class FEHUDBoostBar : MonoBehaviour
{	
	const float tweenTime = 0.2f;
	public Color petrolBar;
	public Color nitroBar;
	
	Color targetColor;

	public TDQStretch icon;
	public TDBitmap iconPetrol;
	public TDBitmap iconNitro;
	public TDQStretch boostBar_Petrol;
	public TDQStretch boostBar_Nitro;
	
	public FESliderBar petrolSliderBar;
	public FESliderBar nitroSliderBar;

	public GameObject showHide;
	public GameObject boostBarTweenTo;

	public TDQStretch crowdIcon;
	public TDBitmap[] crowdBitmaps;

	public ParticleSystem boostEmitter1;
	public ParticleSystem boostEmitter2;
	public GameObject crowdStar;
	public ParticleSystem crowdOverlayFull;
	public ParticleSystem crowdOverlayFull2;
	public ParticleSystem crowdOverlayDanger;
	public PulsingScale iconPulsingScale;
	
	public TDQStretch edgeGlowBad;
	public TDQStretch edgeGlowGood;

	Color fanColor;

	Vector3 boostBarDefaultPos;

	bool nitroVisible;
	bool defaultBarPosSet;
	
	GoTween showHideTween;
	
	void Start()
	{	
		// Without an assigned group, the nitro slider's object is the one that slides.
		if (showHide == null)
		{
			showHide = nitroSliderBar.gameObject;
		}
		
		// Must run before HideBoostBar(true) so the recorded default is the on-screen position,
		// not the hidden one.
		SetDefaultBarPos();
		HideBoostBar(true);
		
		Camera guiCamera = UtilsPrefabSingleton.instances["GUI_Camera"].GetComponent<Camera>();
		Vector3 screenRightEdgeWorld = guiCamera.ViewportToWorldPoint(new Vector3(1,1,0));
		
		// Doubling the x of the viewport's top-right corner gives the full screen width when the
		// GUI camera is centred on x zero.
		edgeGlowBad.SizeX = screenRightEdgeWorld.x * 2;
		if (edgeGlowGood)
		{
			edgeGlowGood.SizeX = screenRightEdgeWorld.x * 2;
		}
		
	}
	
	void SetDefaultBarPos()
	{
		// Records only once, so later calls made mid-slide or while hidden keep the first, visible
		// position.
		if (!defaultBarPosSet)
		{
			boostBarDefaultPos = showHide.transform.position;
			defaultBarPosSet = true;
		}
	}
	
	public void HideBoostBar(bool immediate)
	{
		SetDefaultBarPos();
		
		petrolSliderBar.EnableParticles(false, tweenTime);
		nitroSliderBar.EnableParticles(false, tweenTime);

		// Ends any running slide so it cannot keep moving the group after the hide.
		if (showHideTween != null)
		{
			showHideTween.destroy();
			showHideTween = null;
		}
		if (immediate)
		{
			showHide.transform.position = boostBarTweenTo.transform.position;
		}
		else
		{
			showHideTween = Go.to(showHide.transform, tweenTime, new GoTweenConfig().position(boostBarTweenTo.transform.position, false));
		}
		
		nitroVisible = false;		
	}
	/// <summary>
	/// Completion callback of the show tween: that tween has finished, so the reference is cleared
	/// before the particles turn on.
	/// </summary>
	public void EnableBoostEmitters( AbstractGoTween tween  )
	{
		showHideTween = null;
		petrolSliderBar.EnableParticles(true, tweenTime);
		nitroSliderBar.EnableParticles(true, tweenTime);
	}
		
	public void ShowBoostBar()
	{
		SetDefaultBarPos();

		petrolSliderBar.EnableParticles(false, tweenTime);
		nitroSliderBar.EnableParticles(false, tweenTime);

		if (showHideTween != null)
		{
			showHideTween.destroy();
		}		
		// The particles stay off during the slide and are switched back on by EnableBoostEmitters
		// once it completes.
		showHideTween = Go.to(showHide.transform, tweenTime, new GoTweenConfig().position(boostBarDefaultPos, false).onComplete(EnableBoostEmitters));

		nitroVisible = true;		
	}

	public void SetBar(TFBikePetrol.state fuelState)
	{
		switch(fuelState)
		{
			//petrol
			case TFBikePetrol.state.petrol:
				break;
			//boost
			case TFBikePetrol.state.boost:
				break;
		}
	}
	
	public void SetNitroMax(float max)
	{
		if (nitroSliderBar.Max != max)
		{
			nitroSliderBar.Max = max;
		}
	}
	
	public void SetPetrolMax(float max)
	{
		if (petrolSliderBar.Max != max)
		{
			petrolSliderBar.Max = max;
		}
	}
	
	public void SetPetrolValue(float currVal, float maxPetrol)
	{
		petrolSliderBar.CurrentValue = currVal;
		UpdateFanIcon(currVal, maxPetrol);
		
		UpdateVisibility();
	}
	
	public void SetNitroValue(float currVal)
	{
		nitroSliderBar.CurrentValue = currVal;
		UpdateVisibility();
	}
	
	void UpdateVisibility()
	{
        bool wantShowImportanceStuff = true;
        // The nitro slider's object is active only while it holds a positive value.
        nitroSliderBar.gameObject.SetActive(nitroSliderBar.CurrentValue > 0.0f);
        
		// With wantShowImportanceStuff true, the hide branch cannot run, so any update while the
		// bar is flagged hidden triggers ShowBoostBar.
		if (nitroVisible && !wantShowImportanceStuff)
		{
			HideBoostBar(false);
		}
		else if (!nitroVisible && wantShowImportanceStuff)
		{
			ShowBoostBar();
		}
	}
	
	public void UpdateFanIcon(float petrol, float maxPetrol)
	{
		// Splits the maximum into equal bands, one per bitmap; with 5 bitmaps and a maximum of
		// 100, each band is 20, so petrol 50 gives 2.5 and index 2.
		float iconNumSpan = maxPetrol / crowdBitmaps.Length;
		
		float iconNum = petrol / iconNumSpan;
		
		// A full tank gives 100 / 20 = 5, one past the last index, so it is clamped to 4.
		if (iconNum > (crowdBitmaps.Length - 1))
		{
			iconNum = (crowdBitmaps.Length - 1);
		}

		crowdIcon.Bitmap = crowdBitmaps[(int)iconNum];
		
		// Index 4, the top band when there are five bitmaps, turns on the full-crowd effects and
		// the good edge glow.
		if ((int)iconNum == 4)
		{
			crowdOverlayFull.enableEmission = true;
			crowdOverlayFull2.enableEmission = true;
			crowdOverlayDanger.enableEmission = false;
			iconPulsingScale.enabled = false;
			iconPulsingScale.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			crowdStar.SetActive(true);
			edgeGlowBad.enabled = false;
			if (edgeGlowGood)
			{
				edgeGlowGood.enabled = true;
			}
		}
		else if ((int)iconNum == 0)
		{
			crowdOverlayFull.enableEmission = false;
			crowdOverlayFull2.enableEmission = false;
			crowdOverlayDanger.enableEmission = true;
			iconPulsingScale.enabled = true;
			edgeGlowBad.enabled = true;
			if (edgeGlowGood)
			{
				edgeGlowGood.enabled = false;
			}
		}
		else 
		{
			crowdOverlayFull.enableEmission = false;
			crowdOverlayFull2.enableEmission = false;
			crowdOverlayDanger.enableEmission = false;
			iconPulsingScale.enabled = false;	
			
			iconPulsingScale.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			crowdStar.SetActive(false);
			edgeGlowBad.enabled = false;
			if (edgeGlowGood)
			{
				edgeGlowGood.enabled = false;
			}
		}
			
	}
	
}
