/*
 * Coordinates the in-game HUD buttons: it shows and hides them and the score through PlayMaker
 * events, links the restart and pause buttons to the current pause HUD, and assigns up to two
 * power-ups to the power-up buttons. buttonsVisible guards show and hide so each event is sent
 * only on a change of state. IsScreenCoordInButton raycasts from the HUD camera to decide whether
 * a touch point may be used as stunt input.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;
public class FEHUDButtons : MonoBehaviour
{

	PlayMakerFSM fsm;
	PlayMakerFSM scoreFsm;
	
	FEPauseHUD pauseHUD;
	
	FEHUDRestartBtn restartBtn;
	FEHUDPauseBtn pauseBtn;
	
	public FEHUDPowerUpBtn powerUpBtn1;
	public FEHUDPowerUpBtn powerUpBtn2;
	public UtilsCamera hudCamera;
	public FEHUDRotationBtns rotationButtons;
	
	bool buttonsVisible;
	
	GameObject scooterSteve;
	
	void Awake()
	{
		fsm = GetComponent<PlayMakerFSM>();
		// The score object's name comes from TFGameMgr, and the lookup assumes that object exists
		// when this component wakes.
		scoreFsm = GameObject.Find (TFGameMgr.GetScoreItemName ()).GetComponent<PlayMakerFSM>();

		restartBtn = FindObjectOfType(typeof(FEHUDRestartBtn)) as FEHUDRestartBtn;
		pauseBtn = FindObjectOfType(typeof(FEHUDPauseBtn)) as FEHUDPauseBtn;
		
		buttonsVisible = false;
	}
	
	void Start()
	{
		if (scooterSteve == null)
		{
            scooterSteve = GameObject.Find("ScooterSteve");
		}

		hudCamera = UtilsPrefabSingleton.instances["GUI_Camera"].gameObject.GetComponent<UtilsCamera>();
	}
	
	public void ShowHudButtons()
	{
		//if already visible            
		if(buttonsVisible) return;

		if(fsm)
		{
			fsm.SendEvent("GameMgrshowHUDButtons");
			scoreFsm.SendEvent("GameMgrshowScore");
			// The flag changes only when the FSM exists, but pause permission below is updated
			// either way.
			buttonsVisible = true;
		}

		pauseBtn.AllowPause (true);

	}
	
	public void HideHudButtons()
	{
		//if already hidden            
		if(!buttonsVisible) return;
		
		if(fsm)
		{
			fsm.SendEvent("GameMgrhideHUDButtons");
			scoreFsm.SendEvent ("GameMgrhideScore");
			buttonsVisible = false;
		}

		pauseBtn.AllowPause (false);

	}
	
	
	public void RiderCrashed()
	{
		if (powerUpBtn1)
		{
			powerUpBtn1.RiderCrashed();
		}
		
		if (powerUpBtn2)
		{
			powerUpBtn2.RiderCrashed();
		}
	}
	
	public void SetupHUDBtns(FEPauseHUD currentPauseHUD)
	{
		if (restartBtn)
		{
		    restartBtn.SetPauseHUD(currentPauseHUD);
		}
		
		if (pauseBtn)
		{
			pauseBtn.SetPauseHUD(currentPauseHUD);
		}

		// Swipe control hides the rotation buttons; any other control scheme shows them.
		if (TFBikeRotation.GetRotationControl() == TFBikeRotation.RotationControl.Swipe)
		{
			ShowRotationBtns(false);
		}
		else
		{
			ShowRotationBtns(true);
		}
		
	}
	
	void ShowRotationBtns(bool show)
	{
		if (rotationButtons)
		{
			
			rotationButtons.gameObject.SetActive(show);
			// Runs whether the buttons are shown or hidden, so they always start disabled.
			rotationButtons.SetEnabled(false);
		}

	}

	
	/// <summary>
	/// powerUpNum is passed by ref so the caller learns how many power-ups were assigned; only
	/// enabled ones with some availability count.
	/// </summary>
	void SetUpPowerBtn(Component[] powerUpComponents, ref int powerUpNum)
	{
		foreach (Component currComp in powerUpComponents)
		{
			TFPowerUpBase currPowerUp = (TFPowerUpBase)currComp;
			
			if (currPowerUp.enabled)
			{
				Type theType = currComp.GetType();
				if (currPowerUp.GetAvailability() != TFPowerUpBase.btnAvailability.none)
				{
					AssignePowerUpToButton(currPowerUp, powerUpNum);
					powerUpNum++;
				}
			}
		}
	}

	public void SetUpPowerUpBtn()
	{
		//make sure that the PowerUp btns are all off
		
		int powerUpNum = 0;
		
		if (scooterSteve == null)
		{
            scooterSteve = GameObject.Find("ScooterSteve");
			
		}
		
		//assign the first 2 power ups
		Component[] powerUpComponents = scooterSteve.GetComponentsInChildren(typeof(TFPowerUpBase));
		
		SetUpPowerBtn(powerUpComponents, ref powerUpNum);

		// Turns off buttons left without a power-up; with a single power-up found, powerUpNum is
		// 1, so only the second button is disabled.
		if (powerUpNum < 2 && powerUpBtn2)
		{
			powerUpBtn2.SetEnabled(false);
		}
		
		if (powerUpNum < 1 && powerUpBtn1)
		{
			powerUpBtn1.SetEnabled(false);
		}
		
	}
	
	void AssignePowerUpToButton(TFPowerUpBase powerUp, int button)
	{
		switch (button)
		{
			case 0:
				powerUpBtn1.SetPowerUp(powerUp);
				break;
			case 1:
				powerUpBtn2.SetPowerUp(powerUp);
				break;
			// Power-ups past the second one are counted but get no button.
			default:
				break;
		}
	}
	
	public bool IsScreenCoordInButton(Vector2 screenPos)
	{
		//get the viewspace position
		Vector3 viewPos =  hudCamera.camera.ScreenToViewportPoint (screenPos);
		
		// A point outside the viewport skips the raycast and returns true.
		if(viewPos.x>=0 && viewPos.x<1 && viewPos.y>=0 && viewPos.y<1)
		{
			Ray ray = hudCamera.camera.ViewportPointToRay(viewPos);
			RaycastHit hit;
						
			// Adds the two popup layers to the HUD camera's mask so popup colliders also block
			// input.
			int HUD_Mask = hudCamera.camera.cullingMask | (1 << LayerMask.NameToLayer("maskPopUp")) | (1 << LayerMask.NameToLayer("unmaskedPopUp"));
			if (Physics.Raycast (ray, out hit, hudCamera.camera.farClipPlane, HUD_Mask))
			{				
				//check for button panels disabled during touch inputs (for mobile UI interactivity)
				StuntInputIgnore script = hit.collider.gameObject.GetComponent<StuntInputIgnore>();
				if(script != null)
				{
					return false;
				}
				
				//ignore back flips button
				if ( rotationButtons.IsRotationBtn(hit.collider.gameObject) )
				{
					return false;
				}
			}
		}
		
		// Reached when the ray misses or hits a collider that is neither marked StuntInputIgnore
		// nor a rotation button.
		return true;
		
	}
	
	public bool SlamBtnsPressed()
	{
		return rotationButtons.SlamBtnsPressed();
	}
	
	public void Reset()
	{
		rotationButtons.Reset();
	}

}
