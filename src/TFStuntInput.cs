// Attach this as a component to the object the player will perform stunts on.

using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Turns mouse and touch drags on a 9x9 screen grid into bike stunts, stunt second stages and
/// rotations, driven once per frame by Update. Update gathers the pointer state, then runs a small
/// tap-state machine. GetTouchQuadrant records the trail of grid cells and moves the state on once
/// the drag is long enough. GetSwipe classifies the drag as a row-band or column-band swipe, and
/// FindAndDoStunts or DoRotation look the result up in the stuntControls table and act on TFStunts,
/// TFBikeRotation or the stunt tutorial. Tutorial and intro-help actions are queued in liftOff and
/// carried out by HandleLiftOffMessage only when the press ends, while SetWaitingForStuntSwipe,
/// SetWaitingForRotationSwipe and RestoreState save and restore the gesture state around intro
/// help.
/// </summary>
public class TFStuntInput : MonoBehaviour {
	
	/// <summary>
	/// Row bands of the grid, top to bottom; max is their count and also marks a stuntControls
	/// entry for a vertical swipe, where the row band does not apply.
	/// </summary>
	public enum HorSwipeArea
	{
		top = 0,
		middle = 1,
		bottom = 2,
		max = 3
	}
	
	/// <summary>
	/// Column bands of the grid, left to right; max marks entries for horizontal swipes. A vertical
	/// swipe in the left or right band is a rotation, one in the middle band a stunt.
	/// </summary>
	public enum VertSwipeArea
	{
		left = 0,
		middle = 1,
		right = 2,
		max = 3
	}
	
	/// <summary>
	/// One row of the stunt gesture table: which stunt and stage a swipe triggers, given its
	/// orientation, its start side and the band it ran through.
	/// </summary>
	public class StuntControl
	{
		public TFStunts.Stunts stunt;
		public bool isVerticalSwipe;
		/// <summary>
		/// True when the swipe starts at the left end (horizontal) or the top end (vertical), as
		/// GetSwipe derives it.
		/// </summary>
		public bool startTopLeft;
		public HorSwipeArea horSwipeArea;
		public VertSwipeArea vertSwipeArea;
		public int stuntStage;
		public string tutorialText;
	
		public StuntControl(TFStunts.Stunts inStunt, bool inIsVerticalSwipe, bool inStartTopLeft, HorSwipeArea inHorSwipeArea, VertSwipeArea inVertSwipeArea, int inStuntStage, string inTutorialText)
		{
			stunt = inStunt;
			isVerticalSwipe = inIsVerticalSwipe;
			startTopLeft = inStartTopLeft;
			horSwipeArea = inHorSwipeArea;
			vertSwipeArea = inVertSwipeArea;
			stuntStage = inStuntStage;
			tutorialText = inTutorialText;
		}
		
	}
	
	/// <summary>
	/// Per-press progress of a gesture. A stunt goes waitingForSwipe, holding,
	/// waitingForSecondInput, waitingForRelease, then holdingSecondInput after a second swipe;
	/// releasing in waitingForRelease without a swipe can exit the stunt instead.
	/// </summary>
	private enum TapControlState
	{
    	waitingForSwipe = 0,
		holding = 1,
		waitingForSecondInput = 2,
		waitingForRelease = 3,
		holdingSecondInput = 4
	}
	
	/// <summary>
	/// What the last classified swipe did, which decides where holding and holdingSecondInput go on
	/// release; none marks a swipe that was rejected.
	/// </summary>
	private enum SwipeType
	{
		stunt = 0,
		rotation = 1,
		none = 2
	}
	
	/// <summary>
	/// Action queued during a swipe and performed by HandleLiftOffMessage on the frame the press
	/// ends, so tutorial and intro-help steps happen on release rather than mid-drag.
	/// </summary>
	private enum LiftOffMessage
	{
		none = 0,
		stuntTutorialStuntPerformed = 1,
		stuntTutorialSecondStageEntered = 2,
		stuntTutorialForwardRotEntered = 3,
		stuntTutorialBackwardRotEntered = 4,
		intoTutorialSwipePerformed = 5
	}
	
	/// <summary>
	/// numRows divides the screen width and numColums the height; both are 9, so
	/// GetHorizontalSwipeArea and GetVertSwipeArea each bin 9 / 3 = 3 cells per band.
	/// </summary>
	private const int numRows = 9;
	private const int numColums = 9;
	private const int minQuadrantsNeededForStunt = 2;
	
	/// <summary>
	/// Scanned top to bottom and the first match wins, so order matters. A stage 1 horizontal swipe
	/// starting on the left gives superman in any row band, and one starting on the right gives
	/// coffin. Stage 2 entries only match the stunt being performed. FindStunt(stunt, stage)
	/// returns the first entry, so superman stage 1 reports the middle row.
	/// </summary>
	static StuntControl[] stuntControls = new StuntControl[]
	{
		new StuntControl(TFStunts.Stunts.superman, 	false, 	true, 	HorSwipeArea.middle, 	VertSwipeArea.max, 		1, "Tutorial_Superman"),
		new StuntControl(TFStunts.Stunts.superman, 	false, 	true, 	HorSwipeArea.top, 		VertSwipeArea.max, 		1, "Tutorial_Superman"),
		new StuntControl(TFStunts.Stunts.superman, 	false, 	true, 	HorSwipeArea.bottom, 	VertSwipeArea.max, 		1, "Tutorial_Superman"),
		
		new StuntControl(TFStunts.Stunts.coffin, 	false, 	false, 	HorSwipeArea.middle, 	VertSwipeArea.max, 		1, "Tutorial_Coffin"),
		new StuntControl(TFStunts.Stunts.coffin, 	false, 	false, 	HorSwipeArea.top, 		VertSwipeArea.max, 		1, "Tutorial_Coffin"),
		new StuntControl(TFStunts.Stunts.coffin, 	false, 	false, 	HorSwipeArea.bottom, 	VertSwipeArea.max, 		1, "Tutorial_Coffin"),
		
		new StuntControl(TFStunts.Stunts.superman, 	true, 	false,	HorSwipeArea.max, 		VertSwipeArea.middle, 	2, "Tutorial_Superman_2"),
		new StuntControl(TFStunts.Stunts.coffin, 	true, 	false,	HorSwipeArea.max, 		VertSwipeArea.middle, 	2, "Tutorial_Coffin_2"),
		new StuntControl(TFStunts.Stunts.cliff, 	true, 	false,	HorSwipeArea.max, 		VertSwipeArea.middle, 	1, "Tutorial_Cliff"),
		new StuntControl(TFStunts.Stunts.tsunami, 	true, 	true, 	HorSwipeArea.max, 		VertSwipeArea.middle,	1, "Tutorial_Tsunami"),
		
		new StuntControl(TFStunts.Stunts.cliff, 	false, 	true, 	HorSwipeArea.middle,	VertSwipeArea.max, 		2, "Tutorial_Cliff_2LR"),
		new StuntControl(TFStunts.Stunts.cliff, 	false, 	false, 	HorSwipeArea.middle,	VertSwipeArea.max, 		2, "Tutorial_Cliff_2RL"),
		new StuntControl(TFStunts.Stunts.tsunami, 	false, 	true, 	HorSwipeArea.middle,	VertSwipeArea.max, 		2, "Tutorial_Tsunami_2LR"),
		new StuntControl(TFStunts.Stunts.tsunami, 	false, 	false, 	HorSwipeArea.middle,	VertSwipeArea.max, 		2, "Tutorial_Tsunami_2RL")
	};

	TapControlState		tapState;
	/// <summary>
	/// Copies of tapState and lastSwipeType saved by StoreCurrentState when intro help starts and
	/// put back by RestoreState.
	/// </summary>
	TapControlState 	storesTapState;
	SwipeType			lastSwipeType;
	SwipeType			storeLastSwipe;
	TFStuntTutorial 	stuntTutorial;

	int quadrantWidth;
	int quadrantHeight;
	float minSwipeLen;
	
	TFRider 			rider;
	TFStunts 			bikeStunts;
	TFBikeRotation		bikeRotation;
	
	/// <summary>
	/// Start side of the last classified swipe, set by GetSwipe and read by DoRotation.
	/// </summary>
	bool					startTopLeft;
	float					swipeStartTime;
	float					swipeEndTime;
	Vector2					swipeStartPosition;
	Vector2					swipeEndPosition;
	/// <summary>
	/// Distinct consecutive grid cells visited by the current drag, with x = column and y = row,
	/// row 0 at the top. The first entry fixes swipeStartPosition; the list is cleared after each
	/// classified swipe or when a press ends unused.
	/// </summary>
	List<Vector2>			touchQuadrant = new List<Vector2>();
	
	UtilsCamera 			utilsCamera;
	FEHUDButtons		 	hudBtns;

	// if player is swiping for intro help new swipe controls	
	TFBikeRotation.RotationType introRotation 	= TFBikeRotation.RotationType.none;
	/// <summary>
	/// Stunt the intro help is waiting for; TFStunts.Stunts.max means none.
	/// </summary>
	TFStunts.Stunts			introStunt 			= TFStunts.Stunts.max;
	/// <summary>
	/// Whether the intro help also wants the stunt's second stage.
	/// </summary>
	bool					introStuntStage		= false;
	
	/// <summary>
	/// Pressed state from the previous frame, used to find the release edge.
	/// </summary>
	bool					btnDown				= false;
	LiftOffMessage			liftOff				= LiftOffMessage.none;
	/// <summary>
	/// Set once the intro stunt's first swipe has been released, so the next matching swipe counts
	/// as its stage 2 or its completion.
	/// </summary>
	bool					inIntroStunt		= false;

	/// <summary>
	/// Reused each frame for the position of the last input scanned.
	/// </summary>
	Vector2					pos					= new Vector2(0,0);

	Rect					swipeRect			= new Rect(0,0,0,0);
	TFBikeBoost				bikeBoost;
	UIUser					user;
	
	public void Awake()
	{
		// The component starts disabled, so Unity does not call Update until it is enabled.
		this.enabled = false;
	}
	
	public void OnEnable()
	{
	}

	void	Start()
	{
		// Split up the screen into a grid. Start off treating the grid as 9x9.
		quadrantWidth = Screen.width / numRows;
		// Integer pixel size of one grid cell; on a 1920x1080 screen a cell is 213x120, and a
		// swipe must travel at least one cell height (120 px) from its start to count.
		quadrantHeight = Screen.height / numColums;
		minSwipeLen = quadrantHeight;
	
		// Runs before the stunt and rotation components are looked up, so its null checks skip
		// their resets here and only this component's state is cleared.
		Reset();

		rider = gameObject.GetComponent<TFRider>();
		bikeStunts = gameObject.GetComponent<TFStunts>();
		bikeRotation = FindObjectOfType(typeof(TFBikeRotation)) as TFBikeRotation;
		
		stuntTutorial = FindObjectOfType(typeof(TFStuntTutorial)) as TFStuntTutorial;

		bikeBoost = FindObjectOfType ( typeof(TFBikeBoost) ) as TFBikeBoost;
		user = FindObjectOfType ( typeof(UIUser) ) as UIUser;
	}

	/// <summary>
	/// Fills utilsCamera and hudBtns, which GetTouchAreaRect and Update use; they stay null until
	/// this runs.
	/// </summary>
	void GameMgrWakeScenes()
	{
		utilsCamera = FindObjectOfType(typeof(UtilsCamera)) as UtilsCamera;
		hudBtns = FindObjectOfType(typeof(FEHUDButtons)) as FEHUDButtons;
	}

	/// <summary>
	/// True while intro help waits for a rotation or stunt swipe; lets Update handle input even
	/// when the rider does not allow stunts.
	/// </summary>
	bool	WaitingForIntroSwipe()
	{
		if (introRotation != TFBikeRotation.RotationType.none)
			return true;
		
		if (introStunt != TFStunts.Stunts.max)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Only pointers 0 and 1 are checked, so true means both are down.
	/// </summary>
	bool AreTwoFingersPressed()
	{
		int fingers = 0;
		for ( int i = 0; i < 2; ++i )
		{
			if ( user.GetPositionValid(i) )
				++fingers;
		}

		if ( fingers >= 2 )
			return true;

		return false;
	}
	
	void	Update()
	{
		// if this is set to null, we have not found our rotation and stunt components from the bike. 
		// Player cant do stunts yet.
		
		if (rider == null)
			return;

		if (!rider.AreStuntsAllowed() && !WaitingForIntroSwipe())
			return;

		// In the swipe control modes a two-finger press applies the downward boost and consumes
		// the frame, so no swipe is tracked.
		if ( TFBikeRotation.GetRotationControl () == TFBikeRotation.RotationControl.SwipeAndButtons
			 || TFBikeRotation.GetRotationControl () == TFBikeRotation.RotationControl.Swipe )
		{
			if ( AreTwoFingersPressed () )
			{
				bikeBoost.ApplyDownwardsBoost ();
				return;
			}
		}

		// The boost is stopped every frame in pure swipe mode, and in other modes whenever the HUD
		// slam buttons are not held.
		if ( TFBikeRotation.GetRotationControl () == TFBikeRotation.RotationControl.Swipe
			 || !UtilsMonoSceneSingleton<TFGameMgr>.Instance.HUDBtns.SlamBtnsPressed () )
		{
			bikeBoost.StopDownwardsBoost();
		}
		

		int minInputs = 0;
		// Index 0 is the mouse and 1 to touchCount the touches, so the loop always runs at least
		// once and pos ends as the last input scanned.
		int maxInputs = 1 + Input.touchCount;
			
		bool inputDown = false;
		pos.Set(float.NaN, float.NaN);
		int pressedBtns = 0;
		// Test mouse and touch inputs
		for(int i = minInputs; i < maxInputs; ++i)
		{
			if(i == 0)
			{
				inputDown = true;
				pos = Input.mousePosition;
				// Mouse buttons 0 to 2 set bits 0 to 2, and each touch that is not canceled sets
				// bit 0, so any pressed pointer makes pressedBtns non-zero.
				for( int m = 0; m < 3; ++m )
				{
					if ( Input.GetMouseButton(m) )
						pressedBtns |= ( 1 << (m & 31) );
				}
			}
			else
			{
				Touch t = Input.GetTouch(i - 1);
				pos = t.position;
				inputDown = true;
				int btn = 1 << 0;
				if ( t.phase != TouchPhase.Canceled )
					pressedBtns |= btn;
			}
			
			// pressedBtns accumulates, so from the first pressed input on, each input's position
			// goes to hudBtns.IsScreenCoordInButton, and a false result ends the frame before edge
			// detection and the state machine.
			if ( pressedBtns > 0 )
			{
				if ( !hudBtns.IsScreenCoordInButton( pos ) )
				{
					return;
				}
			}
		}

		// Only the release edge matters: queued liftOff actions run once, on the first frame with
		// nothing pressed after a press.
		if ( pressedBtns > 0 )
		{
			if ( !btnDown )
			{
				btnDown = true;
			}
		}
		else if ( btnDown )
		{
			HandleLiftOffMessage();
			btnDown = false;
		}

		switch(tapState)
		{
		case TapControlState.waitingForSwipe:
			if(inputDown)
			{
				if(pressedBtns > 0)
				{
					// GetTouchQuadrant may already switch to holding and set the swipe end; the
					// same length test here then classifies the swipe once, since later frames are
					// in holding.
					GetTouchQuadrant(pos);
					if(touchQuadrant.Count >= 2)
					{
						if(GetSwipeMagnitude(pos) >= minSwipeLen)
							GetSwipe();
					}
				}
				else
				{
					// Releasing before the drag is long enough drops the trail, so the next press
					// starts a new swipe.
					touchQuadrant.Clear();
					if ( tapState != TapControlState.waitingForSwipe )
						SetTapState( TapControlState.waitingForSwipe );
				}
			}
			break;
			
		case TapControlState.holding:
			// After a stunt swipe the next press can extend or exit the stunt; after a rotation or
			// a rejected swipe it is a new first swipe.
			if(pressedBtns == 0)
			{
				if(lastSwipeType == SwipeType.stunt)
				{
					SetTapState( TapControlState.waitingForSecondInput );
				}
				else if(lastSwipeType == SwipeType.rotation)
				{
					SetTapState( TapControlState.waitingForSwipe );
				}
				else if(lastSwipeType == SwipeType.none)
				{
					SetTapState( TapControlState.waitingForSwipe );
				}
			}
			break;
		
		case TapControlState.waitingForSecondInput:
			if(inputDown)
			{
				if(pressedBtns > 0)
				{
					// This press only seeds the trail; the swipe itself is measured in
					// waitingForRelease.
					GetTouchQuadrant(pos);
					SetTapState( TapControlState.waitingForRelease );
				}
			}
			break;
			
		case TapControlState.waitingForRelease:
			if(inputDown)
			{
				if(pressedBtns > 0)
				{
					bool isInIntroStunt = false;
					// Tells DoesCurrentStuntHaveSecondStage to treat the stunt as staged during
					// intro stage 2 help or while the tutorial waits for a second stage.
					if(introStunt != TFStunts.Stunts.max && inIntroStunt == true && introStuntStage == true)
					{
						isInIntroStunt = true;
					}
					else if(stuntTutorial && stuntTutorial.IsInTutorial()
							&& stuntTutorial.IsWaitingForSecondStageInput())
					{
						isInIntroStunt = true;
					}
						
					if(bikeStunts.DoesCurrentStuntHaveSecondStage(isInIntroStunt))
					{
						GetTouchQuadrant(pos);
						if(touchQuadrant.Count >= 2)
						{
							if(GetSwipeMagnitude(pos) >= minSwipeLen)
								GetSwipe();
						}
					}
					else{
						GetTouchQuadrant(pos);
						if(touchQuadrant.Count >= 2)
						{
							if(GetSwipeMagnitude(pos) >= minSwipeLen)
								GetSwipe();
						}
					}
				}
				else if(pressedBtns == 0) // buttons are not pressed anymore.
				{
					
					// Release without a second swipe. Inside a real stunt or an active intro
					// stunt, the intro or tutorial keeps waiting for the stage 2 swipe, or else
					// the stunt is exited if CanExitStunt allows; otherwise the press is
					// discarded.
					if(( introStunt == TFStunts.Stunts.max && bikeStunts &&  bikeStunts.IsInStunt() )
						|| ( introStunt != TFStunts.Stunts.max && inIntroStunt == true ))
					{
						if(introStunt != TFStunts.Stunts.max && inIntroStunt == true){
							if(introStuntStage == true)
							{
								// The intro wants stage 2, so wait for another press.
								touchQuadrant.Clear();
								SetTapState(TapControlState.waitingForSecondInput);
								SetLastSwipeType(SwipeType.stunt);
							}
							else{
								// An intro without stage 2 is complete on this release, so close
								// the popup and clear all intro state.
								IntroSwipeFinishes();
								touchQuadrant.Clear();
								introStunt = TFStunts.Stunts.max;
								introStuntStage = false;
								inIntroStunt = false;
							}
						}
						else if(stuntTutorial && stuntTutorial.IsInTutorial() && stuntTutorial.IsWaitingForSecondStageInput() )
						{
							touchQuadrant.Clear();
							SetTapState(TapControlState.waitingForSecondInput);
							SetLastSwipeType(SwipeType.stunt);
						}
						else if(bikeStunts.CanExitStunt())
						{
							if(stuntTutorial && stuntTutorial.WaitingForStuntRelease())
							{
								stuntTutorial.StuntReleased();
							}	
							
							bikeStunts.ExitStunt();
							touchQuadrant.Clear();
							SetTapState(TapControlState.waitingForSwipe);
						}
					}
					else
					{
						touchQuadrant.Clear();
						SetTapState(TapControlState.waitingForSwipe);
					}
				}
			}
			break;
		
		case TapControlState.holdingSecondInput:
			// Release after a second-input swipe: a stunt result returns to first-swipe mode, a
			// rotation waits for another second input, and a rejected swipe while in a stunt exits
			// it.
			if(pressedBtns == 0)
			{
				if(lastSwipeType == SwipeType.stunt)
				{
					SetTapState( TapControlState.waitingForSwipe );
				}
				else if(lastSwipeType == SwipeType.rotation)
				{
					SetTapState( TapControlState.waitingForSecondInput );
				}
				else if(lastSwipeType == SwipeType.none && bikeStunts.IsInStunt())
				{
					if(stuntTutorial && stuntTutorial.WaitingForStuntRelease())
				{
					stuntTutorial.StuntReleased();
				}	
					bikeStunts.ExitStunt();
					SetTapState( TapControlState.waitingForSwipe );
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Runs on the release edge and performs the action queued in liftOff, then clears it so each
	/// action runs once per press. Tutorial stunts are entered here, not in DoStunt.
	/// </summary>
	void HandleLiftOffMessage()
	{
		switch(liftOff)
		{
			case LiftOffMessage.stuntTutorialStuntPerformed:
				stuntTutorial.TutorialStuntPerformed();
				bikeStunts.EnterStunt(stuntTutorial.GetTutorialStunt());
				break;
			case LiftOffMessage.stuntTutorialSecondStageEntered:
				bikeStunts.EnterStage2();
				stuntTutorial.SecondStageEntered();
				break;
			case LiftOffMessage.stuntTutorialForwardRotEntered:
				stuntTutorial.RotationPerformed(TFBikeRotation.RotationType.forward);
				break;
			case LiftOffMessage.stuntTutorialBackwardRotEntered:
				stuntTutorial.RotationPerformed(TFBikeRotation.RotationType.backward);
				break;
			case LiftOffMessage.intoTutorialSwipePerformed:
				// rotation intro
				if(introRotation != TFBikeRotation.RotationType.none)
				{
					IntroSwipeFinishes();
					introRotation = TFBikeRotation.RotationType.none;
				}
				// stunt intro
				else if(introStunt != TFStunts.Stunts.max)
				{ 
					// First released intro swipe: the popup advances to the stage 2 prompt when
					// one is wanted (max otherwise) and the intro is marked as started.
					if(inIntroStunt == false)
					{
						if(introStuntStage == true)
							UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.SwipeAdvance(introStunt);
						else
							UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.SwipeAdvance(TFStunts.Stunts.max);
						
						inIntroStunt = true;
					}
					else
					{
						// Without stage 2 only the popup is closed here; the intro fields are
						// cleared in Update's release path in waitingForRelease.
						if(introStuntStage == false)
						{
							IntroSwipeFinishes();
						}
						else
						{
							IntroSwipeFinishes();
							introStunt = TFStunts.Stunts.max;
							inIntroStunt = false;
							introStuntStage = false;
						}
					}
				}
				break;
			case LiftOffMessage.none:
			default:
				break;
		}
		liftOff = LiftOffMessage.none;
	}
	
	
	/// <summary>
	/// Converts a screen position to a grid cell, appends it if it differs from the last cell, and
	/// advances the tap state once the drag has two cells and reaches minSwipeLen. Only consecutive
	/// repeats are skipped, so returning to an earlier cell adds it again.
	/// </summary>
	void	GetTouchQuadrant(Vector2 touchPos)
	{
		// Which quadrant in x are we in?
		Vector2 touchPosQuadrant;
		touchPosQuadrant.x = 0.0f;
		for(int ii = 0; ii < numRows; ii++)
		{
			// Picks the first column whose right edge is at or past x; with 213-pixel cells, x =
			// 500 gives column 2.
			if(touchPos.x <= quadrantWidth * (ii + 1))
			{
				touchPosQuadrant.x = ii;
				break;
			}
		}
	
		// Which quadrant in y are we in?
		touchPosQuadrant.y = 0.0f;
		for(int ii = 0; ii < numColums; ii++)
		{
			if(touchPos.y <= quadrantHeight * (ii + 1))
			{
				touchPosQuadrant.y = ii;
				break;
			}
		}
		
		// Screen y grows upward, so the row is flipped to put row 0 at the top; with 120-pixel
		// cells, y = 1000 is raw row 8 and becomes row 0.
		touchPosQuadrant.y = numColums - 1 - touchPosQuadrant.y;
		
		// Make sure we aren't adding the same quadrant multiple times.
		if(touchQuadrant.Count == 0 || touchPosQuadrant.Equals(touchQuadrant[touchQuadrant.Count - 1]) == false)
		{
			if(touchQuadrant.Count == 0)
			{
				swipeStartTime = Time.time; 
				swipeStartPosition = touchPos;
			}
		
			touchQuadrant.Add(touchPosQuadrant);
		}
		
		// Reaching the length moves waitingForSwipe to holding and waitingForRelease to
		// holdingSecondInput; since the state then changes, the end point and time are fixed at
		// the first qualifying position.
		if(touchQuadrant.Count >= 2 && GetSwipeMagnitude(touchPos) >= minSwipeLen)
		{
			if(tapState == TapControlState.waitingForSwipe || tapState == TapControlState.waitingForRelease)
			{
				if(tapState == TapControlState.waitingForSwipe)
				{
					SetTapState( TapControlState.holding );
				}
				else if(tapState == TapControlState.waitingForRelease)
				{
					SetTapState( TapControlState.holdingSecondInput );
				}
			
				swipeEndTime = Time.time;
				swipeEndPosition = touchPos;
			}
		}
	}
	
	/// <summary>
	/// Positive means the swipe started on the left or top; zero also counts as top-left.
	/// </summary>
	bool	StartTopLeft(float direction)
	{
		if(direction > 0.0f)
			return true;
	
		if(direction < 0.0f)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Starts a first-stage stunt. An intro or tutorial stunt is only queued in liftOff for the
	/// release; otherwise the stunt is entered now if unlocked. A refused stunt clears the trail
	/// and returns to waitingForSwipe.
	/// </summary>
	void	DoStunt(TFStunts.Stunts stunt)
	{
		if( introStunt != TFStunts.Stunts.max 
			&& introStunt == stunt )
		{
			liftOff = LiftOffMessage.intoTutorialSwipePerformed;
			SetLastSwipeType(SwipeType.stunt);
		}
		else if(rider.AreStuntsAllowed())
		{
			if(stuntTutorial && stuntTutorial.IsInTutorial())
			{
				if(stuntTutorial.IsStuntAllowed(stunt))
				{
					liftOff = LiftOffMessage.stuntTutorialStuntPerformed;
					SetLastSwipeType(SwipeType.stunt);
				}
				else{
					SetLastSwipeType(SwipeType.none);
					touchQuadrant.Clear();
					SetTapState( TapControlState.waitingForSwipe );
				}
			}
			else{
				if(TFStunts.IsStuntUnlocked(stunt, 1))
				{						
					bikeStunts.EnterStunt(stunt);
					SetLastSwipeType(SwipeType.stunt);
				}
				else{
					SetLastSwipeType(SwipeType.none);
					touchQuadrant.Clear();
					SetTapState( TapControlState.waitingForSwipe );
				}
			}
		}
	}
	
	/// <summary>
	/// Enters a second stage: queued for release during intro help or the tutorial, immediate
	/// otherwise.
	/// </summary>
	void	DoStuntStage2()
	{
		if(introStuntStage == true)
		{
			liftOff = LiftOffMessage.intoTutorialSwipePerformed;
			SetLastSwipeType(SwipeType.stunt);
		}
		else{
			if(rider.AreStuntsAllowed())
			{
				if(stuntTutorial && stuntTutorial.IsInTutorial())
				{
					liftOff = LiftOffMessage.stuntTutorialSecondStageEntered;
				}
				else{
					bikeStunts.EnterStage2();
				}
				SetLastSwipeType(SwipeType.stunt);
			}
	
		}
	}
	
	/// <summary>
	/// The dominant axis decides the start side: start (100, 500) to end (400, 450) gives xDist 300
	/// and yDist 50, so startTopLeft is true. A row-band swipe is tried first; a column-band swipe
	/// rotates in the left or right band and looks up a stunt in the middle.
	/// </summary>
	void	GetSwipe()
	{
		float xDist = swipeEndPosition.x - swipeStartPosition.x;
		// Reversed so that a downward drag, which lowers screen y, is positive and counts as
		// starting at the top.
		float yDist = swipeStartPosition.y - swipeEndPosition.y;

		// Swipe start direction.
		if(Mathf.Abs(xDist) >= Mathf.Abs(yDist))
		{
			startTopLeft = StartTopLeft(xDist);
		}
		else
		{
			startTopLeft = StartTopLeft(yDist);
		}
		
		int swipeArea = IsHorizontalSwipe();
		if(swipeArea != -1)
		{
			HorSwipeArea horSwipeArea = GetHorizontalSwipeArea(swipeArea);
			
			if(horSwipeArea != HorSwipeArea.max)
			{
				FindAndDoStunts(false, startTopLeft, horSwipeArea, VertSwipeArea.max);	
			}
		}
		else
		{
			swipeArea = IsVerticalSwipe();
			
			if(swipeArea != -1)
			{
				VertSwipeArea vertSwipeArea = GetVertSwipeArea(swipeArea);
				if(vertSwipeArea != VertSwipeArea.middle)
				{
					if(vertSwipeArea == VertSwipeArea.left)
					{
						DoRotation(VertSwipeArea.left);
					}
					else if(vertSwipeArea == VertSwipeArea.right)
					{
						DoRotation(VertSwipeArea.right);
					}
				}
				else{
					FindAndDoStunts(true, startTopLeft, HorSwipeArea.max, vertSwipeArea);
				}
			}
		}
		// Cleared whatever the outcome, so the next swipe starts afresh.
		touchQuadrant.Clear();
	}
	
	
	/// <summary>
	/// While a stunt runs, or after the first intro swipe, the swipe must match the stage 2 entry
	/// of the current or intro stunt; it then enters stage 2, or exits a stunt without one if
	/// CanExitStunt allows. With no stunt running, or before the first intro swipe, a stage 1 match
	/// starts the stunt unless intro help wants a different one.
	/// </summary>
	void FindAndDoStunts(bool inputIsVerticalSwipe, bool inputStartTopLeft, HorSwipeArea inputHorSwipeArea, VertSwipeArea inputVertSwipeArea)
	{
		// Checks if player is in stunt or trying to go to stage 2, or doing a non-intro stunt
		if( ( introStunt == TFStunts.Stunts.max && bikeStunts.IsInStunt() )
			|| inIntroStunt == true )
		{
			TFStunts.Stunts findStunt = FindStunt( inputIsVerticalSwipe, inputStartTopLeft, inputHorSwipeArea, inputVertSwipeArea, 2 );
			
			if( findStunt == bikeStunts.GetCurrentStunt()
				|| (introStunt != TFStunts.Stunts.max && findStunt == introStunt) )
			{
				// if is intro swipe and stage 2 then advance popup
				if(introStunt == findStunt && inIntroStunt == true)
				{
					if(introStuntStage == true)
					{
						DoStuntStage2();
					}
					else{
						liftOff = LiftOffMessage.intoTutorialSwipePerformed;
					}
				} // if is not intro swipe and is in tuturial and is not trying to go into second stage
				else if(stuntTutorial 
							&& stuntTutorial.IsInTutorial() 
								&& !stuntTutorial.IsWaitingForSecondStageInput())
				{
					// A tutorial not asking for stage 2 rejects the swipe and waits for another
					// second input.
					SetLastSwipeType(SwipeType.none);
					touchQuadrant.Clear();
					SetTapState( TapControlState.waitingForSecondInput );
				}
				else
				{
					bool isWaitingForSecondStageInput = false;
					if(stuntTutorial && stuntTutorial.IsInTutorial() && stuntTutorial.IsWaitingForSecondStageInput())
					{
						isWaitingForSecondStageInput = true;
					}
					if(bikeStunts.DoesCurrentStuntHaveSecondStage(isWaitingForSecondStageInput))
					{
						DoStuntStage2();
					}
					else if(bikeStunts.CanExitStunt())
					{
						if(stuntTutorial && stuntTutorial.WaitingForStuntRelease())
						{
							stuntTutorial.StuntReleased();
						}	
					
						bikeStunts.ExitStunt();
						touchQuadrant.Clear();
						SetTapState( TapControlState.waitingForSwipe );
					}
					else{
						SetLastSwipeType(SwipeType.none);
						touchQuadrant.Clear();
						SetTapState( TapControlState.waitingForSecondInput );
					}
				}
			}
			else if(stuntTutorial && stuntTutorial.IsInTutorial() && stuntTutorial.IsWaitingForSecondStageInput())
			{
				touchQuadrant.Clear();
				SetTapState( TapControlState.waitingForSecondInput );
				SetLastSwipeType(SwipeType.stunt);
			}
			else{
				SetLastSwipeType(SwipeType.none);
			}
		}
		else if( ( introStunt == TFStunts.Stunts.max && !bikeStunts.IsInStunt() )
			|| ( introStunt != TFStunts.Stunts.max && inIntroStunt == false ) )
		{
			TFStunts.Stunts findStunt = FindStunt( inputIsVerticalSwipe, inputStartTopLeft, inputHorSwipeArea, inputVertSwipeArea, 1 );
			if(findStunt != TFStunts.Stunts.max)
			{
				if(introStunt == TFStunts.Stunts.max ||  introStunt == findStunt)
				{
					DoStunt ( findStunt );
				}
				else if(introStunt != TFStunts.Stunts.max && introStunt != findStunt)
				{
					SetLastSwipeType(SwipeType.none);
					touchQuadrant.Clear();
					SetTapState( TapControlState.waitingForSwipe );
				}
			}
		}
	}
	
	/// <summary>
	/// On the left an upward swipe is forward and a downward one backward, on the right the
	/// reverse. During intro stunt help the swipe is only recorded, and during intro rotation help
	/// a match is queued for release. Otherwise the bike rotates if the rotation is unlocked, or if
	/// the tutorial waits for exactly that rotation.
	/// </summary>
	void	DoRotation(VertSwipeArea swipArea)
	{
		bool isForwardRotAllowed 		= false;
		bool isBackwardRotAllowed 		= false;
		TFBikeRotation.RotationType rotType = TFBikeRotation.RotationType.none;
		
		// Outside the tutorial a rotation must be unlocked; inside it the tutorial must be
		// teaching that rotation.
		if(((stuntTutorial.IsInTutorial() && stuntTutorial.IsRotationTutorial(TFBikeRotation.RotationType.forward)) 
				|| (!stuntTutorial.IsInTutorial() && TFStunts.IsRotationUnlocked(TFBikeRotation.RotationType.forward) ) ) ) 
		{
			isForwardRotAllowed = true;
		}
		
		if(((stuntTutorial.IsInTutorial() && stuntTutorial.IsRotationTutorial(TFBikeRotation.RotationType.backward) ) 
				|| (!stuntTutorial.IsInTutorial() && TFStunts.IsRotationUnlocked(TFBikeRotation.RotationType.backward) ) ) ) 
		{
			isBackwardRotAllowed = true;
		}
		
		// Left Swipe
		if(swipArea == VertSwipeArea.left)
		{
			if(!startTopLeft)
			{
				rotType = TFBikeRotation.RotationType.forward;
			}
			else{
				rotType = TFBikeRotation.RotationType.backward;
			}
		}
		// right swipe
		else if(swipArea == VertSwipeArea.right)
		{
			if(!startTopLeft)
			{
				rotType = TFBikeRotation.RotationType.backward;
			}
			else{
				rotType = TFBikeRotation.RotationType.forward;
			}
		}
		
		if(introStunt != TFStunts.Stunts.max && introRotation == TFBikeRotation.RotationType.none)
		{
			SetLastSwipeType(SwipeType.rotation);
		}
		else if(introRotation != TFBikeRotation.RotationType.none)
		{
			if(introRotation == rotType)
			{
				liftOff = LiftOffMessage.intoTutorialSwipePerformed;
			}
		}
		else
		{
			if(rider.AreStuntsAllowed())
			{
				if(rotType == TFBikeRotation.RotationType.forward && isForwardRotAllowed)
				{
					if(stuntTutorial && ( !stuntTutorial.IsInTutorial() || stuntTutorial.IsWaitingForRotation(TFBikeRotation.RotationType.forward) ) )
					{
						bikeRotation.RotateForwards();
					}
					
					// The tutorial learns of the awaited rotation on release, through liftOff.
					if(stuntTutorial && stuntTutorial.IsWaitingForRotation(TFBikeRotation.RotationType.forward))
							liftOff = LiftOffMessage.stuntTutorialForwardRotEntered;
					
					SetLastSwipeType(SwipeType.rotation);
				}
				else if(rotType == TFBikeRotation.RotationType.backward && isBackwardRotAllowed)
				{
					if(stuntTutorial && ( !stuntTutorial.IsInTutorial() || stuntTutorial.IsWaitingForRotation(TFBikeRotation.RotationType.backward) ) )
					{
						bikeRotation.RotateBackwards();
					}
					
					if(stuntTutorial && stuntTutorial.IsWaitingForRotation(TFBikeRotation.RotationType.backward))
						liftOff = LiftOffMessage.stuntTutorialBackwardRotEntered;
				
					SetLastSwipeType(SwipeType.rotation);
				}
				else
				{
					// A rotation that is not allowed still counts as a rotation swipe for the
					// release handling.
					SetLastSwipeType(SwipeType.rotation);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the row of the first trail cell. Horizontal dominance, ties included, is enough;
	/// otherwise every cell must stay in that row, or -1 is returned.
	/// </summary>
	int 	IsHorizontalSwipe()
	{
		int swipeArea = (int)(touchQuadrant[0].y);
		// Horizontal distance is larger.
		if(Mathf.Abs(swipeStartPosition.x - swipeEndPosition.x) >= Mathf.Abs(swipeStartPosition.y - swipeEndPosition.y))
		{
			return swipeArea;
		}
		// They might have the right y, but need to stay phrased horizontally too.
		else{
			for(int ii = 0; ii < touchQuadrant.Count; ii++)
			{
				if((int)(touchQuadrant[ii].y) != swipeArea)
				{
					return -1;
				}
			}
			return swipeArea;
		}
	}
	
	/// <summary>
	/// Same test on columns, but dominance must be strict; GetSwipe calls it only after
	/// IsHorizontalSwipe returned -1.
	/// </summary>
	int 	IsVerticalSwipe()
	{
		int swipeArea = (int)(touchQuadrant[0].x);
		
		// Vertical distance is larger.
		if(Mathf.Abs(swipeStartPosition.y - swipeEndPosition.y) > Mathf.Abs(swipeStartPosition.x - swipeEndPosition.x))
		{
			return swipeArea;
		}
		// They might have the right x, but need to stay phrased vertically too.
		else{

			for(int ii = 0; ii < touchQuadrant.Count; ii++)
			{
				if((int)(touchQuadrant[ii].x) != swipeArea)
				{
					return -1;
				}
			}
			return swipeArea;
		}
	}
	
	/// <summary>
	/// Straight-line pixel distance from the swipe start, not the path length.
	/// </summary>
	float	GetSwipeMagnitude(Vector2 currentTouchPos)
	{
		return (currentTouchPos - swipeStartPosition).magnitude;
	}
	
	// assume pass number between 0 and 8
	HorSwipeArea GetHorizontalSwipeArea(int yQuadrant)
	{
		// With bin size 3, rows 0-2 are top, 3-5 middle and 6-8 bottom; row 4 fails 4 < 3 and
		// passes 4 < 6, giving middle. The final return is reached only for rows of 9 or more.
		int numSwipeAreas = (int)HorSwipeArea.max;
		int binSize = numRows / numSwipeAreas;
		
		for(int ii = 0; ii < numSwipeAreas; ii++)
		{
			if(yQuadrant < ((ii + 1) * binSize))
			{
				return (HorSwipeArea)ii;
			}
		}
		return HorSwipeArea.middle;
	}
	
	// assume pass number between 0 and 8
	VertSwipeArea GetVertSwipeArea(int xQuadrant)
	{
		// Columns 0-2 are left, 3-5 middle and 6-8 right.
		int numSwipeAreas = (int)VertSwipeArea.max;
		int binSize = numColums / numSwipeAreas;
		
		for(int ii = 0; ii < numSwipeAreas; ii++)
		{
			if(xQuadrant < ((ii + 1) * binSize))
			{
				return (VertSwipeArea)ii;
			}
		}
		return VertSwipeArea.middle;
	}
	
	/// <summary>
	/// Clears tap state, the queued lift-off action and all intro-help state, and resets the stunt
	/// and rotation components once they have been found.
	/// </summary>
	public void	Reset()
	{
		SetLastSwipeType(SwipeType.none);
		SetTapState( TapControlState.waitingForSwipe );
		
		introRotation 	= TFBikeRotation.RotationType.none;
		introStunt 		= TFStunts.Stunts.max;
		introStuntStage = false;
		btnDown			= false;
		liftOff			= LiftOffMessage.none;
		inIntroStunt	= false;
		
		if(bikeStunts != null)
			bikeStunts.Reset(true);
		
		if(bikeRotation != null)
			bikeRotation.Reset();
	}
	
	public Rect GetTouchAreaRect(HorSwipeArea swipeArea)
	{
		// The argument is replaced by middle, so every call returns the same band: full camera
		// width centred on x = 0 and one third of the camera height tall, in the units of
		// utilsCamera.ActualSize.
		swipeArea = HorSwipeArea.middle;
		float width = utilsCamera.ActualSize.x;
		float yMax = utilsCamera.ActualSize.y;
		
		swipeRect.Set(0.0f, 0.0f, 0.0f, 0.0f);
		float swipeAreaIndex = (int)swipeArea;
		float numSwipeAreas = 3.0f;
		float stepSize = yMax / numSwipeAreas;
		swipeAreaIndex = numSwipeAreas - 1.0f - swipeAreaIndex;
		
		swipeRect.xMin = -(width/2.0f);
		swipeRect.xMax = swipeRect.xMin + width;
		swipeRect.yMin = (swipeAreaIndex + 1.0f) * stepSize;
		swipeRect.yMin = swipeRect.yMin - (yMax/2.0f);
		swipeRect.yMax = swipeRect.yMin + stepSize;
		
		return swipeRect;
	}
	
	public Rect GetTouchAreaRect(VertSwipeArea swipeArea)
	{
		float width = utilsCamera.ActualSize.x;
		float yMax = utilsCamera.ActualSize.y;
		
		swipeRect.Set(0.0f, 0.0f, 0.0f, 0.0f);
		float swipeAreaIndex = (int)swipeArea;
		float numSwipeAreas = 3.0f;
		float stepSize = width / numSwipeAreas;
		
		// Columns are one third of the camera width from x = -width/2; for a width of 900, left
		// spans -450 to -150, middle -150 to 150 and right 150 to 450.
		swipeRect.xMin = ((swipeAreaIndex) * stepSize) - (width/2.0f);
		swipeRect.xMax = swipeRect.xMin + stepSize;
		swipeRect.yMin = yMax / 2.0f;
		swipeRect.yMax = swipeRect.yMin + yMax;
		
		return swipeRect;
	}
	
	/// <summary>
	/// The left and right rotation columns, each with the swipe start that gives the prompted
	/// rotation: forward is a swipe up on the left or down on the right (see DoRotation).
	/// </summary>
	public void GetRotationAreas(out Rect leftArea, out bool leftStartTopLeft, out Rect rightArea, out bool rightStartTopLeft)
	{
		leftArea = GetTouchAreaRect(VertSwipeArea.left);
		rightArea = GetTouchAreaRect(VertSwipeArea.right);
		leftStartTopLeft = introRotation == TFBikeRotation.RotationType.backward;
		rightStartTopLeft = !leftStartTopLeft;
	}
	
	/// <summary>
	/// The area and swipe start of a stunt stage, from its stuntControls entry.
	/// </summary>
	public void GetStuntSwipeArea(TFStunts.Stunts stunt, int stuntStage, out Rect touchArea, out bool startTopLeftSwipe)
	{
		// Uses the first table entry for this stunt and stage.
		StuntControl control = FindStunt(stunt, stuntStage);
		touchArea = control.isVerticalSwipe ? GetTouchAreaRect(control.vertSwipeArea) : GetTouchAreaRect(control.horSwipeArea);
		startTopLeftSwipe = control.startTopLeft;
	}
	
	public string GetRotationText()
	{
		return Language.Get("StuntSchoolRotationHelp");
	}
	
	public string GetStuntText(TFStunts.Stunts stunt, int stuntStage)
	{
		StuntControl findControl = FindStunt(stunt, stuntStage);
		
		if(findControl != null)
		{
			// Stage 1 asks TFStunts.GetStuntString for the name with useLocked false, later stages
			// with true; the name fills the localized tutorialText format.
			bool useLocked = false;
			if(findControl.stuntStage == 1)
				useLocked = false;
			else
				useLocked = true;
				
			return string.Format(Language.Get(findControl.tutorialText), 
				TFStunts.GetStuntString(findControl.stunt, useLocked));
		}
		return null;
	}
	
	public string GetTapText()
	{
		return Language.Get("StuntSchoolTapToExitStunt");
	}
	
	/// <summary>
	/// Linear scan returning the first entry with this stunt and stage, or null.
	/// </summary>
	public static StuntControl FindStunt(TFStunts.Stunts stunt, int stuntStage)
	{
		for(int ii = 0; ii < stuntControls.Length; ii++)
		{
			if(stuntControls[ii].stunt == stunt && stuntControls[ii].stuntStage == stuntStage)
			{
				return stuntControls[ii];
			}
		}
		return null;
	}
	
	/// <summary>
	/// An entry must match orientation, band, start side and stage; for stage 2 its stunt must also
	/// equal currStunt. That is the intro stunt during stage 2 intro help, no stunt during other
	/// intro help, and the bike's current stunt otherwise. Returns Stunts.max when nothing matches.
	/// </summary>
	TFStunts.Stunts FindStunt(	bool inputIsVerticalSwipe, 
									bool inputStartTopLeft, 
									HorSwipeArea inputHorSwipeArea, 
									VertSwipeArea inputVertSwipeArea, 
									int inputStuntStage)
	{
		TFStunts.Stunts currStunt;
		if(introStunt != TFStunts.Stunts.max)
		{
			if(inputStuntStage == 2 && introStuntStage == true)
			{
				currStunt = introStunt;
			}
			else{
				currStunt = TFStunts.Stunts.max;
			}
		}
		else{
			currStunt = bikeStunts.GetCurrentStunt();
		}
	
		for(int ii = 0; ii < stuntControls.Length; ii++)
		{
			// Swipe found, now test what kind.
			if(stuntControls[ii].isVerticalSwipe == inputIsVerticalSwipe)
			{
				// vert swipe
				if(inputIsVerticalSwipe)
				{
					// A stage 1 middle-column swipe starting at the bottom gives cliff; starting
					// at the top gives tsunami.
					if(stuntControls[ii].vertSwipeArea == inputVertSwipeArea
							&& stuntControls[ii].startTopLeft == inputStartTopLeft
								&& stuntControls[ii].stuntStage == inputStuntStage)
					{
						if(inputStuntStage == 2)
						{
							if(stuntControls[ii].stunt == currStunt )
							{
								return stuntControls[ii].stunt;
							}
						}
						else{
							return stuntControls[ii].stunt;
						}
						
					}
				}
				// Horizontal swipe
				else
				{
					{
						if(stuntControls[ii].horSwipeArea == inputHorSwipeArea
							&& stuntControls[ii].startTopLeft == inputStartTopLeft
								&& stuntControls[ii].stuntStage == inputStuntStage)
						{
							if(inputStuntStage == 2)
							{
								if(stuntControls[ii].stunt == currStunt )
								{
									return stuntControls[ii].stunt;
								}
							}
							else{
								return stuntControls[ii].stunt;
							}
						}
					}
				}
			}
		}
		return TFStunts.Stunts.max;
	}
	
	/// <summary>
	/// Ignored while an intro stunt is pending; the current tap state is saved and reset so the
	/// requested swipe starts from scratch.
	/// </summary>
	public void SetWaitingForStuntSwipe(TFStunts.Stunts stunt, bool stage2)
	{
		if(introStunt != TFStunts.Stunts.max)
			return;
		
		introStunt = stunt;
		introStuntStage = stage2;
			
		StoreCurrentState();
	}
	
	/// <summary>
	/// Ignored while an intro rotation is pending.
	/// </summary>
	public void SetWaitingForRotationSwipe(TFBikeRotation.RotationType rotation)
	{
		if(introRotation != TFBikeRotation.RotationType.none)
			return;
		
		introRotation = rotation;
		StoreCurrentState();
	}
	
	public bool DisplayingStuntHelp()
	{
		if(introStunt == TFStunts.Stunts.max && introRotation == TFBikeRotation.RotationType.none)
		{
			return false;
		}
		return true;
	}
	
	void StoreCurrentState()
	{
		// Saves the gesture in progress so RestoreState can resume it after the intro swipe.
		storesTapState = tapState;
		storeLastSwipe = lastSwipeType;
		
		// reset state so stunts can be performed
		SetTapState( TapControlState.waitingForSwipe );
		SetLastSwipeType(SwipeType.none);
		
	}
	
	/// <summary>
	/// Ends all intro help and resumes the saved gesture state.
	/// </summary>
	public void RestoreState()
	{
		SetTapState(storesTapState);
		SetLastSwipeType(storeLastSwipe);
		introStunt = TFStunts.Stunts.max;
		introRotation = TFBikeRotation.RotationType.none;
		introStuntStage = false;
		inIntroStunt = false;
	}
	
	void IntroSwipeFinishes()
	{
		UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.SwipePerformed();
		
	}
	
	/// <summary>
	/// none sums both directions; returns 0 when there is no rotation component.
	/// </summary>
	public int GetNumRotationSwipes(TFBikeRotation.RotationType rotType)
	{
		if(bikeRotation)
		{
			switch(rotType)
			{
			case TFBikeRotation.RotationType.forward:
				return bikeRotation.GetForwardRotationSwipes();
			case TFBikeRotation.RotationType.backward:
				return bikeRotation.GetBackwardRotationSwipes();
			case TFBikeRotation.RotationType.none:
				return bikeRotation.GetForwardRotationSwipes() + bikeRotation.GetBackwardRotationSwipes();
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Sets swipeAngle from the stunt's first table entry for the stage: horizontal swipes give 180
	/// when starting left and 0 when starting right, vertical swipes 90 when starting at the top
	/// and 270 when starting at the bottom.
	/// </summary>
	public static void GetStuntHelpRotations(TFStunts.Stunts stunt, bool stage2, out int swipeAngle)
	{
		int stuntStage = 1;
		if(stage2 == true)
			stuntStage = 2;
		StuntControl controlFound = FindStunt(stunt, stuntStage);
		
		// Horizontal Swipe
		if(controlFound.isVerticalSwipe == false)
		{
			// Start from top left
			if(controlFound.startTopLeft)
			{
				swipeAngle = 180;
			}
			//start from bottom right
			else{
				swipeAngle = 0;
			}
		}
		// Vertical swipe
		else
		{
			if(controlFound.startTopLeft)
			{
				swipeAngle = 90;
			}
			else{
				swipeAngle = 270;
			}
		}
	}
	
	void SetTapState(TapControlState newTapState)
	{
		tapState = newTapState;
	}

	void SetLastSwipeType(SwipeType swipeType)
	{
		lastSwipeType = swipeType;
	}
}
