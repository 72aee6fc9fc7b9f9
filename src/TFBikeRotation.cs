/*
 * Drives and scores in-air bike flips. Swipe or button input loads a z-axis torque, and
 * FixedUpdate decays it and applies it to the rigidbody. During a jump, FixedUpdate also adds the
 * absolute angle turned each step into totalRotation. Update shows a pooled score message once
 * that rotation passes a threshold, and keeps sending point gains to the petrol system.
 * RotationScored settles the stunt when the spin reverses or the jump lands, then zeroes the
 * totals. JumpStarted must run before in-air tracking begins, and JumpLanded, Crashed or Reset
 * stops it; the input mode lives in player prefs, so the static helpers and instances share it.
 */
using System;
using UnityEngine;
using SmoothMoves;

public class TFBikeRotation : MonoBehaviour
{

	public enum RotationControl
	{
		Swipe,
		Buttons,
		SwipeAndButtons
	}

	public enum LastRotationInput
	{
		none,
		buttons,
		swipe
	}

	/// <summary>
	/// Per-instance copies of the swipe constants so button feel can be tuned in the Inspector;
	/// FixedUpdate uses torqueReductionBtn only in Buttons mode.
	/// </summary>
	public float torqueReductionBtn = TFBikeRotation.torqueReduction;
	public float defaultRotationTorqueBtn = TFBikeRotation.defaultRotationTorque;
	/// <summary>
	/// Upper limit on torque, applied by RotateBackwardsBtn and RotateForwards.
	/// </summary>
	public float maxRotationTorqueBtn = 1600f;

	const float minRotationTime = 0.1f;
	const float pointsPerAward = 2;
	const float degreesForPointsAward = 2;
	const float torqueReduction = 1050f;
	const float defaultRotationTorque = 1300f;

	public GameObject scoreMessagePrefab;
	public TDBitmap rotationBitmapForward;
	public TDBitmap rotationBitmapBackward;

	const float maxSwipeTime = 0.4f;
	const float minSwipeTime = 0.05f;
	const float minimumFreeRotation = 180;
	const float minimumSwipeRotation = 10;
	/// <summary>
	/// Points and logged rotation are floored to multiples of this many degrees.
	/// </summary>
	const float rotationScoreGranularity = 5f;
	/// <summary>
	/// Pool of six score messages, filled lazily in Reset and reused round-robin by
	/// DisplayScoreMessage.
	/// </summary>
	private MessageObject[] newMessageObjects = new MessageObject[6];
	
	//Called after every rotation
	public static RotationFinished RotationFinishedEvent = null;
	public delegate void RotationFinished(int angle, RotationType rotationType);
	//Called several times per rotation
	public static RotationUpdate RotationUpdateEvent = null;
	public delegate void RotationUpdate(int angle, RotationType rotationType);

	//Keep Bike perfectly flat
	public bool stabalize = false;

	PlayMakerFSM messageFSM;
	CCText scoreText;
	/// <summary>
	/// Only z is set by the rotate methods: positive z spins backward (positive angular velocity z)
	/// and negative z spins forward.
	/// </summary>
	Vector3 currentTorque;
	/// <summary>
	/// Seconds since the last rotate input. FixedUpdate advances it only while torque is non-zero,
	/// and IsInRotation reads it.
	/// </summary>
	float inRotationTime = 0;
	float lastAngle = 0;
	float totalRotation = 0;
	/// <summary>
	/// Value of totalRotation when RotationUpdateEvent last fired, used to throttle that event to
	/// steps of more than 10 degrees.
	/// </summary>
	float lastRotationUpdate = 0;
	bool inJump = false;
	bool displayingScore = false;
	RotationType currentRotationType = RotationType.none;
	/// <summary>
	/// Direction most recently requested by input. GetMinRotation lowers the display threshold
	/// while the bike spins this way, and RotationScored clears it once a stunt in that direction
	/// ends.
	/// </summary>
	RotationType swipeRotationType = RotationType.none;
	int rotationStuntNumber = 0;
	float defaultDrag;
	int forwardSwipes = 0;
	int backwardSwipes = 0;
	/// <summary>
	/// Points already sent to BikePetrol during this stunt, so each later send is only the
	/// increase.
	/// </summary>
	float previousRotationPoints = 0;
	LastRotationInput lastRotationInput = LastRotationInput.none;

	TFBikeBoost bikeBoost;

	public enum RotationType
	{
		forward,
		backward,
		none,
		either
	}

	void Start()
	{
		bikeBoost = GetComponent<TFBikeBoost>();
		// Captured before Reset because Reset writes defaultDrag back to the rigidbody.
		defaultDrag = rigidbody.angularDrag;
		Reset();
	}

	void Update()
	{
		if (inJump)
		{
			UpdateScoreMessage();
			UtilsMonoSingleton<TFLevelAnnouncer>.Instance.RotationUpdate(totalRotation);
		}
	}

	void FixedUpdate()
	{
		if (stabalize)
		{
			// High drag damps any spin; once angular speed drops below 0.15 the normal drag
			// returns. Pending torque is discarded on every step so no input fights the damping.
			rigidbody.angularDrag = 2f;
			float movement = rigidbody.angularVelocity.magnitude;
			if (movement < 0.15)
			{
				stabalize = false;
				rigidbody.angularDrag = defaultDrag;
			}
			currentTorque = Vector3.zero;
		}
		else if (currentTorque.z != 0)
		{
			//Check if the rotation is controled by swipe or buttons
			float torqueReductionAmt = 0;
			// Swipe modes always decay torque at the fixed 1050 per second; only Buttons mode uses
			// the tunable value.
			if (GetRotationControl() == RotationControl.Swipe || GetRotationControl() == RotationControl.SwipeAndButtons)
			{
				torqueReductionAmt = TFBikeRotation.torqueReduction;
			}
			else
			{
				torqueReductionAmt = torqueReductionBtn;
			}

			float movement = rigidbody.angularVelocity.magnitude;
			inRotationTime += Time.deltaTime;
			// Decays torque toward zero and clamps it so it never crosses sign. Example: 1300
			// decaying at 1050 per second reaches zero after about 1.24 s of physics steps, after
			// which this branch stops running.
			if (currentTorque.z > 0)
			{
				currentTorque.z -= torqueReductionAmt * Time.deltaTime;
				if (currentTorque.z < 0)
				{
					currentTorque.z = 0;
				}
			}
			else if (currentTorque.z < 0)
			{
				currentTorque.z += torqueReductionAmt * Time.deltaTime;
				if (currentTorque.z > 0)
				{
					currentTorque.z = 0;
				}
			}

			bool addTorque = true;

			//Cannot do extra rotations on button
			if (lastRotationInput == LastRotationInput.buttons)
			{
				// After button input, torque is not applied while the bike spins faster than 3 or
				// a downward boost is pending; the torque still decays in the meantime.
				if (rigidbody.angularVelocity.magnitude > 3f || bikeBoost.DownwardBoostPending())
				{
					addTorque = false;
				}
			}

			if (addTorque)
			{
				rigidbody.AddTorque(currentTorque);
			}
		}

		if (inJump)
		{
			// A reversal of spin, or the first spin after none, settles the current stunt before
			// switching type, so totals restart for the new direction. Negative z angular velocity
			// counts as forward.
			if ((rigidbody.angularVelocity.z < 0) && (currentRotationType != RotationType.forward))
			{
				RotationScored();
				currentRotationType = RotationType.forward;
			}
			
			if ((rigidbody.angularVelocity.z > 0) && (currentRotationType != RotationType.backward))
			{
				RotationScored();
				currentRotationType = RotationType.backward;
			}

			float angle = GetPhysicalRotation();
			// Angles wrap at ±180, so lastAngle is shifted a full turn when a step crosses that
			// seam. Example: lastAngle 170 and angle -175 give lastAngle -190, which adds 15
			// degrees rather than 345.
			if ((lastAngle > 90) && (angle < -90))
			{
				lastAngle -= 360;
			}
			else if ((lastAngle < -90) && (angle > 90))
			{
				lastAngle += 360;
			}

			totalRotation += Mathf.Abs(lastAngle - angle);
			lastAngle = angle;
		}

		// Outside a jump totalRotation stays put, so this fires only while rotation accumulates.
		// In the tutorial the event is suppressed but the marker still advances.
		if (Mathf.Abs(totalRotation - lastRotationUpdate) > minimumSwipeRotation)
		{
			if (RotationUpdateEvent != null && !UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.IsInTutorial())
			{
				RotationUpdateEvent((int)totalRotation, currentRotationType);
			}
			lastRotationUpdate = totalRotation;
		}
	}
	
	public float GetLastCalculatedAngle()
	{
		// Between -180 and 180 during a jump, 0 otherwise.
		if (inJump)
		{
			return lastAngle;
		}
		else
		{
			return 0;
		}
	}
	
	void IncrementRotationStat(RotationType rotation)
	{
		IncRotationStats(rotation);
		// The crowd cheers when the stored count reads 1 after the increment, meaning the first
		// stunt in that direction. In the tutorial the count is not increased.
		if (GetRotationStat(rotation) == 1)
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayCrowdReaction(TFSoundMgr.CrowdReactionType.good);
		}
	}
	
	public static RotationControl GetRotationControl()
	{
		//First time
		int rotationTypeSet = TDPlayerPrefs.GetInt("RotationTypeSetYet", 0);
		if (rotationTypeSet == 0)
		{
			TDPlayerPrefs.SetInt("RotationTypeSetYet", 1);
			TDPlayerPrefs.SetInt("RotationType", (int)RotationControl.SwipeAndButtons);
		}

		int rotationTypeInt = TDPlayerPrefs.GetInt("RotationType", 0);
		return (RotationControl)rotationTypeInt;
	}

	public static void ToggleRotationType()
	{
		int rotationTypeInt = TDPlayerPrefs.GetInt("RotationType", 0);

		//Change type and save
		rotationTypeInt++;

		// Cycles 0, 1, 2, 0, which is Swipe, Buttons, SwipeAndButtons.
		if (rotationTypeInt > 2)
		{
			rotationTypeInt = 0;
		}
		TDPlayerPrefs.SetInt("RotationType", rotationTypeInt);
	}
	
	//Swipe Rotating
	//---------------------------------------------------------------------------------------------
	public void RotateBackwards()
	{
		// Ignored in Buttons mode. Each call replaces the stored torque with +1300 (backward),
		// resets the rotation timer and ends stabilising.
		if (GetRotationControl() == RotationControl.Swipe || GetRotationControl() == RotationControl.SwipeAndButtons)
		{
			inRotationTime = 0;
			float torque = defaultRotationTorque;
			if (torque != 0)
			{
				torque += currentTorque.y;
				currentTorque.Set(0, 0, torque);
			}
			stabalize = false;
			swipeRotationType = RotationType.backward;
			backwardSwipes++;
			lastRotationInput = LastRotationInput.swipe;
		}
	}

	public void RotateBackwardsBtn()
	{
		// Ignored only in Swipe mode. Uses the Inspector torque capped at maxRotationTorqueBtn,
		// and marks the input as buttons so the speed lock in FixedUpdate applies.
		if (GetRotationControl() == RotationControl.Swipe)
			return;

		inRotationTime = 0;
		float torque = defaultRotationTorqueBtn;
		if (torque != 0)
		{
			torque += currentTorque.y;
			if (torque > maxRotationTorqueBtn)
			{
				torque = maxRotationTorqueBtn;
			}
			currentTorque.Set(0, 0, torque);
		}
		stabalize = false;
		swipeRotationType = RotationType.backward;
		backwardSwipes++;
		lastRotationInput = LastRotationInput.buttons;
	}

	public void RotateForwards()
	{
		// Ignored in Buttons mode. Sets a negative torque for a forward spin, capped at
		// maxRotationTorqueBtn.
		if (GetRotationControl() == RotationControl.Swipe || GetRotationControl() == RotationControl.SwipeAndButtons)
		{
			inRotationTime = 0;
			float torque = defaultRotationTorque;
			if (torque != 0)
			{
				torque += currentTorque.y;
				if (torque > maxRotationTorqueBtn)
				{
					torque = maxRotationTorqueBtn;
				}
				currentTorque.Set(0, 0, -torque);
			}
			stabalize = false;
			swipeRotationType = RotationType.forward;
			forwardSwipes++;
			lastRotationInput = LastRotationInput.swipe;
		}
	}

	public void RotateForwardsBtn()
	{
		// Works like RotateBackwardsBtn, but with negative torque and no cap.
		if (GetRotationControl() == RotationControl.Swipe)
			return;

		inRotationTime = 0;
		float torque = defaultRotationTorqueBtn;
		if (torque != 0)
		{
			torque += currentTorque.y;
			currentTorque.Set(0, 0, -torque);
		}
		stabalize = false;
		swipeRotationType = RotationType.forward;
		forwardSwipes++;
		lastRotationInput = LastRotationInput.buttons;
	}

	public void Reset()
	{
		stabalize = false;
		currentTorque = Vector3.zero;
		// Clears all stunt state and returns drag to the value saved in Start; setting inJump to
		// false stops in-air tracking.
		rigidbody.angularDrag = defaultDrag;
		rotationStuntNumber = 0;
		currentRotationType = RotationType.none;
		swipeRotationType = RotationType.none;
		displayingScore = false;
		inRotationTime = 0;
		inJump = false;
		forwardSwipes = 0;
		backwardSwipes = 0;
		lastRotationInput = LastRotationInput.none;

		//Create Message Objects
		for (int x = 0; x < newMessageObjects.Length; x++)
		{
			// Only empty slots are instantiated, so repeated resets reuse the same objects.
			// Without a prefab the slots stay null, and later uses skip them.
			if (newMessageObjects[x] == null && scoreMessagePrefab)
			{
				GameObject messageObj = Instantiate(scoreMessagePrefab, Vector3.zero, Quaternion.identity) as GameObject;
				newMessageObjects[x] = messageObj.GetComponent<MessageObject>();
			}
			
			if (newMessageObjects[x] != null)
			{
				newMessageObjects[x].Reset();
			}
		}
	}

	public void JumpStarted()
	{
		inJump = true;
		totalRotation = 0;
		lastRotationUpdate = 0;
		// Seeds lastAngle with the current pose so the first FixedUpdate step measures only real
		// movement.
		lastAngle = GetPhysicalRotation();
		previousRotationPoints = 0;
	}

	public void JumpLanded()
	{
		inJump = false;
		// Settles any pending stunt after inJump is already false.
		RotationScored();
		inRotationTime = 0;
	}

	public bool InJump()
	{
		return inJump;
	}

	public void Crashed()
	{
		inJump = false;
	}

	public void RotationScored()
	{
		//If we finish rotating then show that button is now available
		if (currentRotationType == swipeRotationType)
		{
			swipeRotationType = RotationType.none;
		}

		// Only a stunt whose message was shown, after passing the GetMinRotation threshold, is
		// scored, reported and counted; shorter spins just reset the totals.
		if (displayingScore)
		{
			TDBitmap rotationBitmap;
			string rotationString;
			float rotation = totalRotation;
			if (currentRotationType == RotationType.forward)
			{
				rotationBitmap = rotationBitmapForward;
				//Title_Stunt_Rotate_Forward
				rotationString = Language.Get("Title_Stunt_Rotate_Forward");
			}
			else
			{
				rotationBitmap = rotationBitmapBackward;
				//Title_Stunt_Rotate_Backward
				rotationString = Language.Get("Title_Stunt_Rotate_Backward");
			}
			// Floors the logged value to a multiple of 5, so 367 becomes 365.
			rotation -= rotation % rotationScoreGranularity;
			int scoreInflation = UtilsMonoSceneSingleton<TFJumpStats>.Instance.AddStuntScore(GetRotationPoints(), rotationString,
				                                                  TFJumpStats.TrickType.rotation, messageFSM, scoreText, rotationBitmap, TFPickuUp.PickUpType.Max);

			// Sends only the part beyond previousRotationPoints, which UpdateScoreMessage has
			// already forwarded.
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.BikePetrol.RotationScored(scoreInflation - previousRotationPoints, currentRotationType);
			if (RotationFinishedEvent != null && !UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.IsInTutorial())
			{
				RotationFinishedEvent((int)totalRotation, currentRotationType);
			}
			//Stats
			TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.rotation, rotation, -1);
			IncrementRotationStat(currentRotationType);
		}
		if (displayingScore)
		{
			EndScoreMessage();
			displayingScore = false;
		}
		// Zeroed in every case so the next stunt starts from nothing.
		totalRotation = 0;
		lastRotationUpdate = 0;
		previousRotationPoints = 0;
	}

	public float GetPhysicalRotation()
	{
		// Takes the angle of the object's local forward axis in the x-y plane; multiplying by
		// minimumFreeRotation (180) over π turns it into degrees between -180 and 180.
		Vector3 vector = transform.TransformDirection(new Vector3(0, 0, 1));
		float angle = Mathf.Atan2(vector.y, vector.x) * minimumFreeRotation / Mathf.PI;
		return angle;
	}

	int GetRotationPoints()
	{
		// Example: 367 degrees floors to 365, divided by 2 gives 182.5 awards, times 2 gives 365
		// points. Points therefore equal degrees floored to a multiple of 5.
		float rot = totalRotation;
		rot -= rot % rotationScoreGranularity;
		float stuntCount = rot / degreesForPointsAward;
		float points = stuntCount * pointsPerAward;
		return (int)points;
	}

	void DisplayScoreMessage()
	{
		// Wraps the pool index so the seventh message reuses slot 0. The index is left one past
		// the slot used, which UpdateScoreMessage relies on.
		if (rotationStuntNumber >= newMessageObjects.Length)
		{
			rotationStuntNumber = 0;
		}

		if (rotationStuntNumber < newMessageObjects.Length)
		{
			int points = GetRotationPoints();

			if (newMessageObjects[rotationStuntNumber])
			{
				newMessageObjects[rotationStuntNumber].Reset();
				newMessageObjects[rotationStuntNumber].SetScoreText(points);
				newMessageObjects[rotationStuntNumber].ShowScore();
				// The icon is left unchanged when the type is none or either.
				if (currentRotationType == RotationType.forward)
				{
					newMessageObjects[rotationStuntNumber].transform.Find("Message Icon").GetComponent<TDQStretch>().Bitmap = rotationBitmapForward;
				}
				else if (currentRotationType == RotationType.backward)
				{
					newMessageObjects[rotationStuntNumber].transform.Find("Message Icon").GetComponent<TDQStretch>().Bitmap = rotationBitmapBackward;
				}
			}
			displayingScore = true;

			UtilsMonoSceneSingleton<TFJumpStats>.Instance.StartTrick(TFJumpStats.TrickType.rotation, null);
		}
		rotationStuntNumber++;
	}

	void UpdateScoreMessage()
	{
		// Shows the message once rotation exceeds 180 degrees, or 10 when it matches the requested
		// direction. After that, each frame refreshes the points and forwards only the gain.
		if (totalRotation > GetMinRotation() && !displayingScore)
		{
			DisplayScoreMessage();
		}

		if (displayingScore)
		{
			int points = GetRotationPoints();

			if (newMessageObjects[rotationStuntNumber - 1] != null)
			{
				newMessageObjects[rotationStuntNumber - 1].SetScoreText(points);
			}
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.BikePetrol.RotationScored(points - previousRotationPoints, currentRotationType);
			previousRotationPoints = points;
		}
	}

	void EndScoreMessage()
	{
		for (int x = 0; x < newMessageObjects.Length; x++)
		{
			if (newMessageObjects[x] != null)
			{
				newMessageObjects[x].CompleteScore();
			}
		}
	}

	public bool IsInRotation()
	{
		if (inRotationTime > 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public int GetStuntsPointsPerRotation()
	{
		// 360 / 2 gives 180 awards, times 2 gives 360 points per full turn.
		float rotCount = 360 / degreesForPointsAward;
		float points = rotCount * pointsPerAward;
		return (int)points;
	}

	public void Bailed()
	{
		// Interrupts only when inRotationTime has grown since the last rotate input, landing or
		// reset.
		if (IsInRotation())
		{
			for (int x = 0; x < newMessageObjects.Length; x++)
			{
				if (newMessageObjects[x] != null)
				{
					newMessageObjects[x].InterruptScore();
				}
			}
			UtilsMonoSceneSingleton<TFJumpStats>.Instance.TrickBailed(TFJumpStats.TrickType.rotation);
		}
	}

	void IncRotationStats(RotationType rotation)
	{
		if (!UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.IsInTutorial())
		{
			int rotationStat = GetRotationStat(rotation);
			
			rotationStat++;
			
			TDPlayerPrefs.SetInt(GetRotationStatString(rotation), rotationStat);
		}
	}

	int GetRotationStat(RotationType rotation)
	{
		// The count persists in player prefs under the key from GetRotationStatString and defaults
		// to 0.
		int rotationStat = TDPlayerPrefs.GetInt(GetRotationStatString(rotation), 0);
		return rotationStat;
	}

	string GetRotationStatString(RotationType rotation)
	{
		string rotationString;
		// The key is the localized title plus "Stat", so any type other than forward uses the
		// backward key.
		if (rotation == RotationType.forward)
		{
			rotationString = Language.Get("Title_Stunt_Rotate_Forward");
		}
		else
		{
			rotationString = Language.Get("Title_Stunt_Rotate_Backward");
		}
		rotationString += "Stat";
		return rotationString;
	}

	float GetMinRotation()
	{
		// A free spin needs 180 degrees before its message shows; a spin matching the latest input
		// needs only 10.
		if (swipeRotationType == RotationType.none || swipeRotationType != currentRotationType)
		{
			return minimumFreeRotation;
		}
		else
		{
			return minimumSwipeRotation;
		}
	}
	
	public static RotationType ChooseRandomRotationType()
	{
		// Range(0, 100) returns 0 to 99, so 50 to 99 is exactly half.
		if (UnityEngine.Random.Range(0, 100) >= 50)
		{
			return RotationType.forward;
		}
		else
		{
			return RotationType.backward;
		}
	}

	/// <summary>
	/// These counters rise on every accepted rotate call and are zeroed by Reset.
	/// </summary>
	public int GetForwardRotationSwipes()
	{
		return forwardSwipes;
	}
	
	public int GetBackwardRotationSwipes()
	{
		return backwardSwipes;
	}
}
