/*
 * Lets the player set the angle of a RageSpline ramp, and keeps an AnglesSpinner dial, an
 * FEHUDAngles display and an aim path in step with it. Pressing this object's collider drags the
 * ramp's height, while pressing anything else drags it in degrees. GetAngle and GetHeight convert
 * between the two using spline geometry cached by SetHeightInit. SetHeightDo then moves the point,
 * reshapes its handles and runs particles and a surface sound. Setting RampAdjustHint true enables
 * input; after that, each in-game frame Update resyncs the ramp to the dial and prompts a
 * PlayMaker RampHint machine after idle time.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFRampAdjust : MonoBehaviour 
{
	private int lastClickSound = 0;
	private string[] dialClicks = {"DialClick_01", "DialClick_02", "DialClick_03"};

	public ParticleSystem particles;
	/// <summary>
	/// Seconds that particles and sound keep running after the last height change; stopParticlesIn
	/// counts this down, and zero or below means they are stopped.
	/// </summary>
	public float particleOffDelay = 0.05f;

	float stopParticlesIn = 0.0f;
	/// <summary>
	/// The spline point that gets raised; index ^ 1 (here 0) is the neighbour its height is
	/// measured from.
	/// </summary>
	int index = 1;
	Vector3 initializedPos = new Vector3(float.MinValue, float.MaxValue,float.MinValue);
	bool dragging = false;
	public float maxHeight = 11;
	public float minHeight = 1;

	public SurfaceType surfaceType;
	
	public GameObject ramp;
	public Camera camera;
	
	float startHeight;
	
	RageSpline rampSpline;

	Vector3 dragStartPoint;
	Vector3 dragStartOtherPoint;
	Vector3 dragStartOutControl;
	Vector3 dragStartInControl;
	
	UIUser user;
	
	AnglesSpinner anglesSpinner;
	PlayMakerFSM rampHintStateMachine;
	public float timeToShowHint = 2.0f;
	public float timeToShowRepeatHint = 4.0f;
	float nextShowHintTime = 0;
	BoxCollider boxCollider;
	
	float timeAdjustingRamp;
	public TFAimPath aimPath;
	
	FEHUDAngles angles;
	
	/// <summary>
	/// Reads the enabled flag. Turning it off cancels a playing hint, hides the aim path and stops
	/// the particles, and any change restarts the first-hint delay. Setting it true, even when it
	/// is already true, re-runs EnableRampAdjust.
	/// </summary>
	public bool RampAdjustHint
	{
		get
		{
			return enabled;	
		}
		set
		{
			if( rampHintStateMachine == null )
				SetUpRampHintStateMachineVariable();
			
			if( enabled != value )
			{
				if( !value )
				{
					SendCancelRampHint();
					aimPath.Visible = false;
					UpdateParticles(true);
				}
				
				nextShowHintTime = timeToShowHint;
				enabled = value;
			}
			
			if( value )
			{
				EnableRampAdjust();
                angles.ShowAdjust(true);
			}
		}
	}
	
	void SendCancelRampHint()
	{
		if( PlayingHint() )
		{
			Debug.Log("State = " + rampHintStateMachine.ActiveStateName);
			rampHintStateMachine.SendEvent("CancelRampHint");
		}
	}
	
	/// <summary>
	/// Disables what EnableRampAdjust turned on, then snaps the ramp to the dial if they differ by
	/// more than 0.01 degrees, without forcing click audio.
	/// </summary>
	public void CancelRampAdjustHint()
	{
		SendCancelRampHint();
		aimPath.Visible = false;
		nextShowHintTime = timeToShowHint;
		enabled = false;
		boxCollider.enabled = false;
		angles.ShowAdjust(false);
		
		UpdateParticles(true);
		if( user && camera )
			user.Cameras.Remove(camera);
		
		float diff = GetAnglesSpinner.degrees - GetAngle(currentHeight);
		if( Mathf.Abs(diff) > 0.01f )
		{
			SetAngle(GetAnglesSpinner.degrees, false);
		}
	}
	
	public void ShowRampAdjust(bool show)
	{
        angles.ShowAdjust(show);
	}
	
	public void AllowRampAdjust(bool allow)
	{
		angles.AllowAdjust(allow);
	}
	
	/// <summary>
	/// A hint counts as playing when the enabled machine's active state name does not begin with
	/// Idle.
	/// </summary>
	bool PlayingHint()
	{
		if( rampHintStateMachine && rampHintStateMachine.enabled)
		{
			return 	rampHintStateMachine.ActiveStateName != null && 
					rampHintStateMachine.ActiveStateName.Length > 0 && 
					rampHintStateMachine.ActiveStateName.Substring(0,4).CompareTo("Idle") != 0;
		}
		
		return false;
	}
	
	/// <summary>
	/// Idle time grows while no hint plays and resets to zero during one. The first hint is
	/// therefore sent after timeToShowHint (2 s), and later ones after timeToShowRepeatHint (4 s).
	/// </summary>
	void Update () 
	{
		TFGameMgr gameMgr = TFGameMgr.Instance;
		if( gameMgr.IsInGame() == false )
			return;
		
		if( PlayingHint() == false )
		{
			aimPath.Visible = false;
			timeAdjustingRamp += Time.deltaTime;
		}
		else
		{
			aimPath.Visible = true;
			timeAdjustingRamp = 0;
		}
		
		if( timeAdjustingRamp > nextShowHintTime )
		{
			if( rampHintStateMachine )
			{
				Debug.Log("ShowRampHint");
				rampHintStateMachine.SendEvent("ShowRampHint");
			}

			nextShowHintTime = timeToShowRepeatHint;
		}
		
		UpdateParticles(false);

		// A drag can leave the angle above 45 without the button code knowing about it, so do this extra check
		// to resync the ramp after letting go of the mouse.
		float diff = GetAnglesSpinner.degrees - GetAngle(currentHeight);
		if( Mathf.Abs(diff) > 0.01f )
		{
			SetAngle(GetAnglesSpinner.degrees, true);
		}
		
        angles.AngleChanged(GetAnglesSpinner.degrees);
	}
	
	/// <summary>
	/// With the default 0.05 s delay, the forced stop comes about three frames at 60 fps after the
	/// last height change.
	/// </summary>
	void UpdateParticles(bool ForceStop)
	{
		if( stopParticlesIn > 0 )
		{
			stopParticlesIn -= Time.deltaTime;
			if( stopParticlesIn <= 0 )
				ForceStop = true;
		}
		
		if(ForceStop)
			StopParticles(true);
	}
	void Start()
	{
		boxCollider = gameObject.GetComponent<BoxCollider>();
		rampSpline = ramp.GetComponent<RageSpline>();
		
		enabled = false;
		aimPath.Visible = false;

		if( boxCollider )
		{
			boxCollider.enabled = false;
		}
		if( particles == null )
		{
			Debug.LogError("Particles not setup on TFRampAdjust");
		}
		StopParticles(false);
	}

	AbstractGoTween tween;

	/// <summary>
	/// Go sets the Angle property by name, so SetAngle runs on each step for 0.5 s. BackOut easing
	/// overshoots slightly before settling, and completion calls OnDrop.
	/// </summary>
	public void MoveTo(float degrees)
	{
		//Travel to degrees
		this.tween = Go.to(this, 0.5f, new GoTweenConfig()
			.floatProp("Angle", degrees)
			.setEaseType(GoEaseType.BackOut)
			.onComplete(MoveToComplete)
		);
	}

	public void MoveToComplete(AbstractGoTween t)
	{
		this.tween = null;
		OnDrop(null);
	}
	
	float startDragAngle;
	bool dragAngle = false;
	
	/// <summary>
	/// Destroys any running tween so it cannot fight the drag. A press on this object returns
	/// early, and OnDragUpdate then moves the height from the geometry SetHeightInit last cached.
	/// </summary>
	public void OnDrag(UIUser user)
	{
		if(tween != null){
			tween.destroy();
			tween = null;
		}
		dragging = true;
		lastClickSound = 0;
		dragAngle = (user.Pressed != gameObject);
		if (dragAngle)
		{
			startDragAngle = GetAngle(Height);
		}
		else
		{
			return;
		}
		
		ShowRampAdjust(true);
		RampAdjustHint = false;
		user.Dragging = true;
		aimPath.Visible = true;

		SetHeightInit();
	}


	public float Angle{ get { return GetAngle(currentHeight); } set { SetAngle(value); } }

	/// <summary>
	/// Degrees become a height clamped to minHeight..maxHeight. The round-then-subtract steps take
	/// the floor: 12.6 rounds to 13, which is above 12.6, so the result is 12. A click plays when
	/// the floor changes, as from 12.9 to 13.1, but only at 45 degrees or less and only while
	/// dragging or when forced.
	/// </summary>
	public void SetAngle(float degrees, bool forceAudio = false)
	{
		// Get last angle
		float lastAngle = GetAngle(Height);

		// Get last angle, but rounded down so we can match and do our per-click logic
		float lastTruncAngle = Mathf.Round(lastAngle);
		if( lastTruncAngle > lastAngle )
			lastTruncAngle -= 1;
		
		// Get new angle, but round down so logic works
		float curAngle = degrees;
		float curTruncAngle = Mathf.Round(curAngle);
		if( curTruncAngle > curAngle )
			curTruncAngle -= 1;
		
		// Height is washed away, but we can re-create it from angle since we trust what it was in the first place
		float newHeight = GetHeight(degrees);
		newHeight = Mathf.Max(minHeight, newHeight);
		newHeight = Mathf.Min(maxHeight, newHeight);
		
		SetHeightDo(newHeight);

		if (degrees <= 45)
		{
			// make clicking sound, if we're allowed... we're allowed based on the upper snap and lower snap limits of the dial.
			if( dragging || forceAudio )
			{
				if( lastTruncAngle != curTruncAngle )
				{
					TFSoundMgr.Instance.PlaySound(dialClicks[lastClickSound], transform);
					lastClickSound = ++lastClickSound >= dialClicks.Length ? 0 : lastClickSound;
				}
			}
		}
		
        if (angles)
    		angles.AngleChanged(degrees);
	}

	public void OnDragUpdate(UIUser user)
	{
		Vector3 screenPoint = user.HoverDetails.camera.WorldToScreenPoint(user.HoverDetails.hit.point);
		Vector3 overGround = user.PressedDetails.camera.ScreenToWorldPoint(screenPoint);
		
		Vector3 delta = overGround - user.PressedDetails.hit.point;
		
		if (dragAngle)
		{
			// World units per degree, taken from the five-degree marker: a marker at x = -50 gives
			// 10, so a delta.x of 20 adds 2 degrees.
			float pixelsToDegrees = -angles.fiveDegrees.transform.localPosition.x / 5f;
			float angle = startDragAngle + delta.x / pixelsToDegrees;
			SetAngle(angle);
		}
		else
		{
			// Heights at or beyond the limits are ignored rather than clamped, so the ramp stays
			// at its last valid height.
			float newHeight = ((dragStartPoint.y - dragStartOtherPoint.y) + delta.y);

			if(newHeight < maxHeight && newHeight > minHeight)
			{
				SetHeightDo(newHeight);
				GetAnglesSpinner.degrees = GetAngle(newHeight);
			}
		}

		UpdateParticles(false);
		
		angles.AngleChanged(GetAnglesSpinner.degrees);
	}
	
	/// <summary>
	/// The run is three times the in-handle's x, negated. With x = -2 the run is 6, so a height of
	/// 6 gives 45 degrees, and GetHeight inverts it: tan 45° × 6 = 6.
	/// </summary>
	float GetAngle(float height)
	{
		SetHeightInit();
		return Mathf.Atan2(height, -dragStartInControl.x * 3.0f) * 180 / Mathf.PI;
	}
	
	float GetHeight(float angle)
	{
		SetHeightInit();
		
		angle = angle * Mathf.PI / 180;
		return Mathf.Tan(angle) * -dragStartInControl.x * 3.0f;
	}	
	
	/// <summary>
	/// Physics is rebuilt only here; during the drag only the mesh updates.
	/// </summary>
	public void OnDrop(UIUser user)
	{
		dragging = false;
		UpdatePhysics();
		aimPath.Visible = false;
		UpdateParticles(true);
	}	

	public void HideAdjustFinished(AbstractGoTween tween = null)
	{
		PlayMakerFSM.BroadcastEvent("AdjustRampFinished");
	}

	AnglesSpinner GetAnglesSpinner
	{
		get
		{
			if( anglesSpinner == null )
			{
				anglesSpinner = FindObjectOfType(typeof(AnglesSpinner)) as AnglesSpinner;
			}	
			
			return anglesSpinner;
		}	
	}	
	
	/// <summary>
	/// Finds the UIUser and the HUD on the object named Angles, primes the dial from the current
	/// height and adds this camera to the user's cameras.
	/// </summary>
	public void EnableRampAdjust()
	{
		boxCollider = gameObject.GetComponent<BoxCollider>();
		
		timeAdjustingRamp = 0;
		enabled = true;
		boxCollider.enabled = true;
		user = FindObjectOfType(typeof(UIUser)) as UIUser;

        angles = GameObject.Find("Angles").GetComponent<FEHUDAngles>();
        angles.SetRampAdjust(this);
		SetHeightInit();
		GetAnglesSpinner.degrees = GetAngle(Height);
		
		if( user && camera )
			user.Cameras.Add(camera);
	}
	
	void SetUpRampHintStateMachineVariable()
	{
		// Look through all PlayMakerFSMs and find a state machine named RampHint
		// If state machine is not found, send an error message
		
		// The reason we need to initialize this variables because the state machine is not available until 
		// the level is loaded.  When trying to do this from the awake() method, the state machine has not been loaded
		// yet.

		Object[] playMakerObjects =  FindObjectsOfType(typeof(PlayMakerFSM));
		foreach ( Object o in playMakerObjects )
		{
			PlayMakerFSM playMaker = o as PlayMakerFSM;
			if( playMaker.FsmName.CompareTo("RampHint") == 0 )
			{
				rampHintStateMachine = playMaker;
			}
		}
		
		if(!rampHintStateMachine)
		{
			Debug.LogError("Object with playmaker FSM named RampHint is missing");
		}
	}	
	
	public Vector3 GetControlPointPosition
	{
		get
		{
			 RageSplinePoint rsp = rampSpline.spline.GetRageSplinePoint(index);
			 Vector3 inWorldSpace = rampSpline.transform.TransformPoint(rsp.point);
			 return inWorldSpace;
		}
	}
	
	public float Height
	{
		get
		{
			if (!rampSpline)
			{
				rampSpline = ramp.GetComponent<RageSpline>();
			}
			RageSplinePoint rsp = rampSpline.spline.GetRageSplinePoint(index);
			RageSplinePoint otherRsp = rampSpline.spline.GetRageSplinePoint(index ^ 1);
			return rsp.point.y - otherRsp.point.y;
		}
		set
		{
			SetHeightInit();
			SetHeightDo(value);
		}
	}
	
	public void UpdatePhysics()
	{
		rampSpline.RefreshPhysics();
	}
	
	/// <summary>
	/// Recaches only after the spline object moves, so SetHeightDo's edits to the point never shift
	/// these references. The points are in world space and the handles in point space.
	/// </summary>
	void SetHeightInit()
	{
		if( rampSpline.transform.position == initializedPos )
			return;
		initializedPos = rampSpline.transform.position;
		
		// Height height is one units high when inControlH is one unit high, otherwise use the angular ratio.
		RageSplinePoint rsp = rampSpline.spline.GetRageSplinePoint(index);
		dragStartPoint = rampSpline.transform.TransformPoint(rsp.point);
		
		RageSplinePoint otherRsp = rampSpline.spline.GetRageSplinePoint(index ^ 1);
		dragStartOtherPoint = rampSpline.transform.TransformPoint(otherRsp.point);
		
		dragStartOutControl = rampSpline.GetOutControlPositionPointSpace(index);
		dragStartInControl = rampSpline.GetInControlPositionPointSpace(index);
	}
	
	float currentHeight = -1;
	/// <summary>
	/// The point keeps its cached world x and z and sits height above the neighbour. The handles
	/// take a third of the height as y, the in-handle with its original sign and the out-handle
	/// opposite. The aim path angle equals GetAngle in radians; for example, height 6 with x = -2
	/// gives atan2(2, 2) = π/4.
	/// </summary>
	Vector3 SetHeightDo(float height)
	{
		bool different = false;
		if( height != currentHeight )
		{
			if( stopParticlesIn <= 0 )
				StartParticles();
			stopParticlesIn = particleOffDelay;
			
			currentHeight = height;
			different = true;
		}
		
		GetAnglesSpinner.degrees = GetAngle(height);
		
		// Set ramp height
		Vector3 otherPoint = dragStartPoint;
		otherPoint.y = dragStartOtherPoint.y + height;

		if( different )
		{
			rampSpline.SetPointWorldSpace(index, otherPoint);
			
			height *= .33f;
			float sign = 1.0f;
			if( dragStartInControl.y < 0)
				sign = -1.0f;
			
			rampSpline.SetInControlPositionPointSpace(index, new Vector3(
				dragStartInControl.x, 
				height * sign, 
				0));
			
			rampSpline.SetOutControlPositionPointSpace(index, new Vector3(
				dragStartOutControl.x, 
				height * -sign, 
				0));
			
			rampSpline.RefreshMesh();
			
			if(aimPath)
			{
				float angle = Mathf.Atan2(height, -dragStartInControl.x);
				aimPath.Setup(
					otherPoint,
					angle,
					40.0f);
			}
			transform.position = new Vector3(transform.position.x, otherPoint.y, transform.position.z);
		}
		
		return otherPoint;
	}
	
	public void DisplayPBMarker(bool display, float pbRamp)
	{
		float PBAngle = GetAngle(pbRamp);
        angles.DisplayPBMarker(display, PBAngle);
	}
	
	void StartParticles()
	{
		particles.Play(true);	
		TFSoundMgr.Instance.PlaySound(GetSoundID(), transform );
	}
	
	void StopParticles(bool stopSound)
	{
		particles.Stop(true);
		if( stopSound )
		{
			if ( TFSoundMgr.Instance.IsSoundPlaying(GetSoundID()) )
			{
				TFSoundMgr.Instance.StopSound(GetSoundID(), true );
			} 
		}
	}
	
	/// <summary>
	/// Water picks the water sound; Land and any other value pick the dirt sound.
	/// </summary>
	string GetSoundID()
	{
		switch( surfaceType )
		{
		case SurfaceType.Water:
			return "RampWater" ;
		
		case SurfaceType.Land:
		default:
			return "DirtRamp";
		}
	}
	
	public enum SurfaceType
	{
		Land,
		Water
	}
}
