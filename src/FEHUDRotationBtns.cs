/*
 * Turns touches on the two rotation buttons into bike rotation and slam input during jumps. Each
 * Update enables the buttons only while the bike is in a jump and has not crashed. It reads
 * presses from debug input axes or from up to two touch points raycast against the HUD camera,
 * then steps a state machine. Holding one button rotates the bike after 0.1 seconds in that state,
 * holding both applies a downward boost every frame, and a grounded wheel returns the machine to
 * waiting. Press state lives in the FERotationBtn objects; this class sets and reads it.
 */
using UnityEngine;

public class FEHUDRotationBtns : MonoBehaviour {
	/// <summary>
	/// Delay in seconds before a held rotation acts; SetState zeroes timeInState, so switching
	/// direction restarts the delay.
	/// </summary>
	private const float minTimeInRotationState = 0.1f;
	
	public FERotationBtn bwdRotation;
	public FERotationBtn fwdRotation;
	
	/// <summary>
	/// When true, presses come from the DebugRotateBack and DebugRotateForward axes instead of
	/// touches.
	/// </summary>
	bool debugRotations = false;
	
	private bool btnsEnabled;
	private TFBikeJump bikeJump;
	private TFBikeRotation bikeRotation;
	private TFBikeBoost bikeBoost;
	
	private RotBtnState currentState;
	private float timeInState;
	
	private UIUser user;
	private UtilsCamera hudCamera;

	public enum RotBtnState {
		waiting, rotateBwd, rotateFwd, slam
	}

	// Use this for initialization
	void Start () {
		bikeJump = FindObjectOfType( typeof(TFBikeJump) ) as TFBikeJump;
		bikeRotation = FindObjectOfType( typeof(TFBikeRotation) ) as TFBikeRotation;
		bikeBoost = FindObjectOfType( typeof(TFBikeBoost) ) as TFBikeBoost;
		user = FindObjectOfType( typeof(UIUser) ) as UIUser;
		// The GUI camera is looked up by name in the prefab singleton registry and used for the
		// button raycasts.
		hudCamera = UtilsPrefabSingleton.instances["GUI_Camera"].gameObject.GetComponent<UtilsCamera>();
	}
	
	// Update is called once per frame
	void Update () {
		bool inJump = bikeJump.IsInJump();		
		
		// A crash or leaving the jump disables and resets the buttons; they come back on only in a
		// jump without a crash.
		if( btnsEnabled && ( bikeJump.HasBikeCrashed() || !inJump ) ) {
			SetEnabled( false );
			Reset();
		} else if( !btnsEnabled && !bikeJump.HasBikeCrashed() && inJump ) {
			SetEnabled( true );
		}
		
		
		if( debugRotations ) {
			float bwdRotate = Input.GetAxis( "DebugRotateBack" );
			float fwdRotate = Input.GetAxis( "DebugRotateForward" );

			if( bwdRotate > 0 ) {
				bwdRotation.SetPressed( true, -1, true );
			} else if( bwdRotate <= 0 ) {
				bwdRotation.SetPressed( false, -1, true );
			}
			if( fwdRotate > 0 ) {
				fwdRotation.SetPressed( true, -1, true );
			} else if( fwdRotate <= 0 ) {
				fwdRotation.SetPressed( false, -1, true );
			}
		}
		else {
			CheckBtnsForMultiTouch();
		}

		UpdateState();
	}

	bool IsOverButton( Vector2 screenPos, GameObject button ) {
		// Points outside the viewport range [0, 1) are rejected first. The ray then runs to the
		// far clip plane against the camera's culling mask, and the result is true only if the
		// first collider hit belongs to the button.
		Vector3 viewportPos = hudCamera.camera.ScreenToViewportPoint( screenPos );
		if( viewportPos.x >= 0 && viewportPos.x < 1.0f && viewportPos.y >= 0 && viewportPos.y < 1.0f ) {
			Ray ray = hudCamera.camera.ViewportPointToRay( viewportPos );
			RaycastHit hit;
			int layermask = hudCamera.camera.cullingMask;
			if( Physics.Raycast( ray, out hit, hudCamera.camera.farClipPlane, layermask ) ) {
				if( button && hit.collider.gameObject == button.gameObject ) {
					return true;
				}
			}
		}

		return false;
	}
	
	void CheckBtnsForMultiTouch() {
		// Depress dead touches
		if( bwdRotation.IsPressed() && !user.GetPositionValid( bwdRotation.GetPressedUserIdx() ) ) {
			bwdRotation.SetPressed( false, -1, true );
		}
		if( fwdRotation.IsPressed() && !user.GetPositionValid( fwdRotation.GetPressedUserIdx() ) ) {
			fwdRotation.SetPressed( false, -1, true );
		}

		// Depress if the press did not start on the button
		if( bwdRotation.IsPressed() && !bwdRotation.PressStartedOnBtn() && !fwdRotation.IsPressed() ) {
			bwdRotation.SetPressed( false, -1, true );
		}
		if( fwdRotation.IsPressed() && !fwdRotation.PressStartedOnBtn() && !bwdRotation.IsPressed() ) {
			fwdRotation.SetPressed( false, -1, true );
		}
		
		// Check Btns
		int numValidTouches = 0;
		int notOverButtonUserIdx = -1;
		// Only touch indexes 0 and 1 are checked. A touch over neither button is remembered, and
		// if both touches miss, index 1 wins.
		for( int userIdx=0; userIdx<2; ++userIdx ) {
			if( user.GetPositionValid( userIdx ) ) {
				numValidTouches ++;
				Vector2 screenPos = user.GetPosition( userIdx );
				if( IsOverButton( screenPos, bwdRotation.gameObject ) ) {
					bwdRotation.SetPressed( true, userIdx, true );
				}
				else if( IsOverButton( screenPos, fwdRotation.gameObject ) ) {
					fwdRotation.SetPressed( true, userIdx, true );
				}
				else {
					notOverButtonUserIdx = userIdx;
				}
			}
		}
		
		// Check if forced pressed
		if( bwdRotation.IsPressed() && !fwdRotation.IsPressed() && numValidTouches > 1 ) {
			fwdRotation.SetPressed( true, notOverButtonUserIdx, false );
		} else if( fwdRotation.IsPressed() && !bwdRotation.IsPressed() && numValidTouches > 1 ) {
			bwdRotation.SetPressed( true, notOverButtonUserIdx, false );
		}
	}
	
	void UpdateState() {
		if( !btnsEnabled ) {
			return;
		}
		
		timeInState += Time.deltaTime;
		// A grounded wheel overrides every state, ending any rotation or slam.
		if( currentState != RotBtnState.waiting && UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsEitherBikeWheelGrounded() ) {
			SetState( RotBtnState.waiting );
		} else {		
			switch( currentState ) {
				case RotBtnState.waiting:
					// Both buttons are tested first in every state, so a slam takes priority over
					// either rotation.
					if( bwdRotation.IsPressed() && fwdRotation.IsPressed() ) {
						SetState( RotBtnState.slam );
					} else if( bwdRotation.IsPressed() ) {
						SetState( RotBtnState.rotateBwd );
					} else if( fwdRotation.IsPressed() ) {
						SetState( RotBtnState.rotateFwd );
					}
					break;
					
				case RotBtnState.rotateBwd:
					if( bwdRotation.IsPressed() && fwdRotation.IsPressed() ) {
						SetState( RotBtnState.slam );
					} else if( fwdRotation.IsPressed() ) {
						SetState( RotBtnState.rotateFwd );
					} else if( bwdRotation.IsPressed() ) {
						// A hold of 0.05 seconds does nothing; from 0.1 seconds on,
						// RotateBackwardsBtn is called every frame.
						if( timeInState >= minTimeInRotationState ) {
							bikeRotation.RotateBackwardsBtn();
						}
					} else {
						SetState( RotBtnState.waiting );
					}
					break;
					
				case RotBtnState.rotateFwd:
					if( bwdRotation.IsPressed() && fwdRotation.IsPressed() ) {
						SetState( RotBtnState.slam );
					} else if( bwdRotation.IsPressed() ) {
						SetState( RotBtnState.rotateBwd );
					} else if( fwdRotation.IsPressed() ) {
						if( timeInState >= minTimeInRotationState ) {
							bikeRotation.RotateForwardsBtn();
						}
					} else {
						SetState( RotBtnState.waiting );
					}
					break;
					
				case RotBtnState.slam:
					if( bwdRotation.IsPressed() && fwdRotation.IsPressed() ) {
						// Called every frame while both buttons stay held.
						bikeBoost.ApplyDownwardsBoost();
					} else {
						SetState( RotBtnState.waiting );
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Deactivating the button objects hides them and stops further touches on them.
	/// </summary>
	public void SetEnabled( bool enable ) {
		btnsEnabled = enable;
		if( bwdRotation ) {
			bwdRotation.gameObject.SetActive( enable );
		}
		if( fwdRotation ) {
			fwdRotation.gameObject.SetActive( enable );
		}
	}
	
	public bool GetEnabled() {
		return btnsEnabled;
	}
	
	private void SetState( RotBtnState state ) {
		timeInState = 0;
		currentState = state;
	}
	
	public void Reset() {
		SetState( RotBtnState.waiting );
		fwdRotation.Reset();
		bwdRotation.Reset();
	}

	public bool IsRotationBtn( GameObject go ) {
		if( (bwdRotation && bwdRotation.gameObject==go) || (fwdRotation && fwdRotation.gameObject==go) ) {
			return true;
		}
		return false;
	}
	
	public bool SlamBtnsPressed() {
		return bwdRotation.IsPressed() && fwdRotation.IsPressed();
	}
}
