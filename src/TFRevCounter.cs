/*  Truck Fall - Rev Counter
*
*	Handles the controls for a virtual rev counter.
*/

using UnityEngine;

public class TFRevCounter : MonoBehaviour
{

	const float minRevs = 10f;
	const float minRevsRed = minRevs * 3f;				// 30f
	const float maxRevsRed = minRevsRed * 4f;		// 120f
	const float maxRevs = minRevsRed * 5f;		// 150f
	const float rateOfChange = 400f;
	const float minNeedleRotation = 32f;
	const float maxNeedleRotation = -124f;

	const float maxTimeMultiplier = 2f;
	const int minNeedleRumble = -5;
	const int maxNeedleRumble = 5;
	const float timeToNeedleJump = 0.8f;

	const float dampnerDivider = 4f;

	const float maxSwipeTime = 0.5f;
	const float throttleScale = 80f;	// To keep it consistant with the previos touch throttleScale

	public enum RevControl
	{
		touchRevs,
		swipeRevs,
		pullRevs				
	}
	
	public System.Action<float> notifyRevsOutOfRange;	// if not null this is called when pulling finger off throttle revs while outside notify range

	public float notifyMinRevs = float.MinValue;	// min for notifying if pulling throttle finger away
	public float notifyMaxRevs = float.MaxValue;	// max for notifying if pulling throttle finger away

	[System.NonSerialized]
	public RevControl controlType = RevControl.pullRevs;
	
	public GoEaseType easeType = GoEaseType.BackOut;
	public float displayTime = 1.0f;
	public float timeToShowHint = 2.0f;
	public float timeToShowRepeatHint = 4.0f;
		
	#region variables
	// Publics
	public Transform revDial;
	public Transform pbRevDial;
	public Transform pbRevPointer;
	public GameObject pbDialObject;
	public Transform prevRevsDial;

	public GameObject revHud;
	public Vector3 revHudHiddenOffset;
	float timeFullyVisible;
	float newHiddenTime;
	bool newHidden;
	bool hidden;
	float previousRevs;
	
	public float CurrentRevs {
		get {
			return simulationRevs;
		}
		set {
			simulationRevs = value;
		}
	}

	// Privates
	float currentRevs;
	float revsAtLifted;
	float simulationRevs;
	float timeOnPedal;
	float timeOffPedal;
	TextMesh revText;
	MeshRenderer meshRenderer;
	Color textColour;
	TFThrottle throttle;

	float remainingTimeToNeedleJump;
	float throttleJump;
	
	Vector3 revHudInitialPosition;
	bool initialPositionSet = false;
	bool playingHint = false;
	
	bool pullRevsLifted = false;
	PlayMakerFSM fsm;

	AbstractGoTween tween;
	
	#endregion

	// Use this for initialization
	void Start ()
	{
		previousRevs = 0f;
		
		initialPositionSet = false;
	
		pullRevsLifted = false;
		simulationRevs = currentRevs = minRevs;
		timeOnPedal = 0f;
		timeOffPedal = 0f;
		revText = gameObject.GetComponent<TextMesh>();
		meshRenderer = gameObject.GetComponent<MeshRenderer>();	

		if(meshRenderer)
		{
			meshRenderer.material.SetColor("_Color", Color.red);
		}
		textColour = Color.red;
	
		// Get the throttle
		throttle = FindObjectOfType(typeof(TFThrottle)) as TFThrottle;

		remainingTimeToNeedleJump = timeToNeedleJump;

		if(revHud) {
			revHudInitialPosition = revHud.transform.localPosition;
			revHud.transform.localPosition = revHudInitialPosition + revHudHiddenOffset;

			fsm = revHud.GetComponent<PlayMakerFSM>();
		}
		initialPositionSet = true;

		// On a first run the hint is shown almost at once.
		if(TDPlayerPrefs.GetInt("HadInitialCoins", 0) == 0) {
			timeToShowHint = 0.1f;
		}
	}

	public bool AreRevsInNotifyRange(float minMargin, float maxMargin = 0f) {
		if(playingHint) {
			return false;
		}
		 
		float revsAsPercent = GetCurrentRevsAsPercent();
		// Same 1..8 scale as the release check in Update, so notifyMinRevs and notifyMaxRevs are
		// expressed in these units, not raw revs.
		float revs = revsAsPercent * 7f + 1f;
		// Margins narrow the range from both ends; with default notify bounds of float.MinValue
		// and float.MaxValue this is true unless a hint is playing.
		return revs >= notifyMinRevs + minMargin && revs + maxMargin <= notifyMaxRevs;
	}
	
	void Update () 
	{
		if(!revDial) {
			return;
		}
	
		if(newHidden != hidden && Time.time > newHiddenTime) {
			HideRevs(newHidden, 0);
		}
	
		// How much to adjust the revs per second
		float adjustment = rateOfChange * Time.deltaTime;
	
		playingHint = false;
		if(fsm)
		{
			if(fsm.ActiveStateName != null)
			{
				if(fsm.ActiveStateName.CompareTo("Init") != 0)
				{
					playingHint = true;
				}
			}
		}
		
		if(FullyVisible() && !playingHint && !throttle.IsDragging()) 
		{
			timeFullyVisible += Time.deltaTime;
		}
		else
		{
			timeFullyVisible = 0;
		}
			
		// Touch revs
		if(controlType == RevControl.swipeRevs || controlType == RevControl.pullRevs)
		{
			// Raise the revs at a rate
			if(throttle != null)
			{
				float throt = throttle.GetThrottle();
		
				throt *= maxRevs;

				if (throttle.IsDragging()) 
				{
					if(playingHint)
					{
						fsm.SendEvent("HideHint");
					}
					
					if (timeOnPedal == 0f)
					{
						// On the first frame of a drag the throttle is seeded from the current
						// revs, so the needle continues from where it is instead of jumping to the
						// raw throttle value.
						throttle.SetThrottle(currentRevs / maxRevs);
						throt = currentRevs;
					}
					
					timeOnPedal += Time.deltaTime;
					if(timeOnPedal > maxTimeMultiplier)
					{
						timeOnPedal = maxTimeMultiplier;
					}
					timeOffPedal = 0f;
					
					if(controlType == RevControl.swipeRevs && timeOnPedal >= maxSwipeTime)
					{
						throttle.Reset();
					}
					
					if(throttleJump > 0f)
					{
						// The random needle jump decays towards zero faster the longer the pedal
						// is held; the clamp stops it overshooting past zero.
						throttleJump -= (adjustment * timeOnPedal);
						if(throttleJump < 0f)
						{
							throttleJump = 0f;
						}
					}
					else if(throttleJump < 0f)
					{
						throttleJump += (adjustment * timeOnPedal);
						if(throttleJump > 0f)
						{
							throttleJump = 0f;
						}
					}

					if(throt > maxRevs)
					{
						throt = maxRevs;
					}

					currentRevs = throt + throttleJump;

					// Inhibit the rise if over the safe zone
					if (currentRevs <= maxRevs)
					{
						// Do nothing here
					}
					else
					{
						// Above maxRevs the revs are pulled back down by a rate scaled by hold
						// time, so a positive jump cannot keep them over the top.
						currentRevs -= adjustment * timeOnPedal;
					}
				}
				else
				{
					// Console hint
					if(controlType == RevControl.pullRevs && timeFullyVisible > timeToShowHint)
					{
						fsm.SendEvent("ShowHint");
						timeToShowHint = timeToShowRepeatHint;
					}
				
					// Reduce at a rate dependent on how long it has been off,
					// up to a maximum timed one		
					float dampner = (adjustment * (timeOffPedal * dampnerDivider));
					// timeOnPedal being non-zero marks the first frame after release; it is zeroed
					// below so the lift is handled only once.
					if (timeOnPedal != 0f)
					{
						if(!playingHint) {
							// On release while a drag had been active, the revs are capped at
							// maxRevs, so the value recorded at lift is the revs at release.
							currentRevs = Mathf.Min(currentRevs, maxRevs);
							
							// calc used %age of revs
							if(currentRevs > 15f) {				
								float revsAsPercent = GetCurrentRevsAsPercent();
								// Maps the 0..1 rev fraction onto a 1..8 scale before comparing
								// with the notify range; e.g. 150 revs gives 1*7+1 = 8, 10 revs
								// gives 1.
								float revs = revsAsPercent * 7f + 1f;
								if(revs >= notifyMinRevs && revs <= notifyMaxRevs) {
									pullRevsLifted = true;
									revsAtLifted = currentRevs;
									previousRevs = revsAtLifted;
								} else {
									if(notifyRevsOutOfRange != null)
										notifyRevsOutOfRange(revs);
								}
							}
						}
						timeOnPedal = 0f;
					}
					timeOffPedal += Time.deltaTime;
					if (timeOffPedal > maxTimeMultiplier)
					{
						timeOffPedal = maxTimeMultiplier;
					}
					if(currentRevs >= (minRevs))
					{
						if ((currentRevs - dampner) < (minRevs))
						{
							currentRevs = minRevs;
						}
						else
						{
							currentRevs -= dampner;
						}
					}
					else
					{
						// Below minRevs (possible after a negative needle jump) revs climb back at
						// a rate scaled by time off the pedal.
						currentRevs += adjustment * timeOffPedal;
					}
				}
			}
			
			// While a hint plays and nobody is dragging, the display follows simulationRevs
			// clamped to 10..150, which is what CurrentRevs writes.
			if(playingHint && timeOnPedal == 0f)
			{
				currentRevs = simulationRevs;

				if (currentRevs > maxRevs)
				{
					currentRevs = maxRevs;
				}
				if (currentRevs < minRevs)
				{
					currentRevs = minRevs;
				}
			}
		}
		else if (controlType == RevControl.touchRevs)
		{
			// Raise the revs up to a maximum of 
			if ((Input.GetMouseButton (0)) || (Input.touchCount > 0))	
			{
				// Stops the automatic change of direction when over revving
				timeOnPedal += Time.deltaTime;
				if(timeOnPedal > maxTimeMultiplier)
				{
					timeOnPedal = maxTimeMultiplier;
				}
				timeOffPedal = 0f;

				float dampner = (adjustment * (timeOnPedal * dampnerDivider));
				if (currentRevs <= maxRevs)
				{
					if (currentRevs + dampner > maxRevs)
					{

						currentRevs = maxRevs;
					}
					else
					{
						currentRevs += dampner;
					}
				}
				else
				{
					currentRevs -= (adjustment * timeOnPedal);
				}
			}
			else
			{
				// Stop the acceleration if applied and reset the ratio
				if (timeOnPedal != 0f)
				{
					timeOnPedal = 0f;
				}

				// Lower the revs down once the touch pad has been released
				timeOffPedal += Time.deltaTime;
				if (timeOffPedal > maxTimeMultiplier)
				{
					timeOffPedal = maxTimeMultiplier;
				}
				
				// Reduce at a rate dependent on how long it has been off,
				// up to a maximum timed one
				float dampner = (adjustment * (timeOffPedal * dampnerDivider));

				// Stops the automatic change of direction when over revving
				timeOffPedal += Time.deltaTime;
				if (timeOffPedal > maxTimeMultiplier)
				{
					timeOffPedal = maxTimeMultiplier;
				}
				if(currentRevs >= (minRevs))
				{
					if ((currentRevs - dampner) < (minRevs))
					{
						currentRevs = minRevs;
					}
					else
					{
						currentRevs -= dampner;
					}
				}
				else
				{
					currentRevs += adjustment * timeOffPedal;
				}
			}
		}


			
		if(meshRenderer)
		{
			// Hazard colour
			if( (currentRevs < minRevsRed) || (currentRevs > maxRevsRed))
			{
				if(textColour != Color.red)
				{
					meshRenderer.material.SetColor("_Color", Color.red);
					textColour = Color.red;
				}
			}
			else
			{
				if(textColour != Color.white)
				{
					meshRenderer.material.SetColor("_Color", Color.white);
					textColour = Color.white;
				}
			}
		}
		
		if(revText)
		{
			revText.text = currentRevs.ToString("F0");
		}
		
		UpdateNeedleRotation();
	}
	
	public float GetRevs()
	{
		return currentRevs;
	}

	public float GetRevsAsPercent(float revs)
	{
		// Maps minRevs..maxRevs onto 0..1; e.g. 80 revs gives (80-10)/140 = 0.5. Values outside
		// that range give results below 0 or above 1.
		float dialRange = maxRevs - minRevs;	// Range of revs
		float rev = revs - minRevs;								// Subtract off the minimum possible revs
		float revPct = rev / dialRange;							// Get the revs as a percentage of the maximum
		return revPct;
	}

	// returns revs as %age taking into account lifting
	public float GetCurrentRevsAsPercent() {

		float revs = currentRevs;
		// After a lift the needle and range checks use the revs captured at release rather than
		// the live value.
		if(pullRevsLifted) {
			revs = revsAtLifted;
		}
		return GetRevsAsPercent(revs);
	}

	public bool FullyVisible() {
	
		// The HUD counts as fully visible only once a tween has returned it exactly to its start
		// position.
		return revHud && revHud.gameObject.transform.localPosition == revHudInitialPosition;
	}

		
	public void HideRevs(bool hide, float delay) {
		// Requesting the state already held cancels any pending delayed change by resetting
		// newHidden.
		if(hide != hidden) {
			// A non-zero delay only stores the request; Update applies it once Time.time passes
			// newHiddenTime.
			if(delay != 0) {
				// Stash the current state to carry out the change after a delay
				// NB this is only implemented for hiding at this point
				newHidden = hide;
				newHiddenTime = Time.time + delay;
			} else {
				newHidden = hidden = hide;
				newHiddenTime = Time.time;
				Vector3 v = revHudInitialPosition;
				if(hide) {
					v += revHudHiddenOffset;
				} else {
					// allow back to steve
					FEBackToSteve.Instance.ShowHide(false);
				}

				
				// The previous tween is destroyed so two tweens never fight over the HUD position.
				if(tween != null) {
					tween.destroy();
				}
				// Hiding takes half of displayTime, showing the full displayTime.
				tween = Go.to(revHud.transform, hide ? displayTime / 2 : displayTime, new GoTweenConfig().localPosition(v).setEaseType(easeType));
			}
		} else {
			newHidden = hidden;
		}
	}

	void SetPrevNeedleAngle()
	{
		// Set the end rev marker in the correct position
		// diff is -156 degrees, so 0% sits at 32 degrees and 100% at -124; e.g. 50% gives -78 + 32
		// = -46.
		float diff = (maxNeedleRotation - minNeedleRotation);
		float rev = GetRevsAsPercent(previousRevs) * diff;

		float residual = rev + minNeedleRotation;

		// Rotate the needle around the axis in the z axis
		Vector3 endAngle = transform.localRotation.eulerAngles;
		endAngle.z = residual;

		if(prevRevsDial)
		{
			prevRevsDial.localRotation = Quaternion.Euler(endAngle);
		}
	}

	/// Updates the angle of the needle to reflect the number of revs
	void UpdateNeedleRotation()
	{
		// Get the range of needle rotation
		float diff = (maxNeedleRotation - minNeedleRotation);

		float rev = GetCurrentRevsAsPercent() * diff;

		float residual = rev + minNeedleRotation;

		// At the extremeties, shake it up a bit to convey more excitement!
		if (currentRevs <= minRevs + 1 || currentRevs >= maxRevs - 1||controlType == RevControl.pullRevs)
		{
			remainingTimeToNeedleJump -= Time.deltaTime;

			if(remainingTimeToNeedleJump <= 0)
			{
				remainingTimeToNeedleJump += timeToNeedleJump;
				// Random.Range with ints excludes the upper bound, so the jump is -5..4.
				throttleJump = Random.Range(minNeedleRumble, maxNeedleRumble);
				currentRevs += throttleJump;
				// Capping the pedal timers to 0.01 makes the jump decay slowly, so the shake stays
				// visible instead of being cancelled at once.
				if(timeOnPedal > 0.01f)
				{
					timeOnPedal = 0.01f;
				}
				if(timeOffPedal > 0.01f)
				{
					timeOffPedal = 0.01f;
				}
			}
		}

		// Rotate the needle around the axis in the z axis
		Vector3 endAngle = transform.localRotation.eulerAngles;
		endAngle.z = residual;
		revDial.localRotation = Quaternion.Euler(endAngle);
	}
	
	public void SetPBNeedleRotation(float revs)
	{
		float diff = (maxNeedleRotation - minNeedleRotation);

		// Here revs is already a 0..1 fraction, unlike the other needle methods that take raw
		// revs.
		float rev = revs * diff;

		float residual = rev + minNeedleRotation;

	    pbDialObject.SetActive(true);

		// Rotate the needle around the axis in the z axis
		Vector3 endAngle = transform.localRotation.eulerAngles;
		endAngle.z = residual;
		pbRevDial.localRotation = Quaternion.Euler(endAngle);
		
		// If pbPointer is present the need to ensure it is always aligned
		pbRevPointer.rotation = Quaternion.identity;
	}
	
	public bool RevsLifted()
	{
		if(controlType == RevControl.pullRevs)
		{			
			return pullRevsLifted;
		}
		
		return false;
	}
	
	public bool UseLights()
	{
		if(controlType == RevControl.pullRevs)
			return false;
		else
			return true;
	}        

	public void ResetRevCounter(bool resetPosition)
	{
		if(resetPosition) {
			
			notifyMinRevs = float.MinValue;
			notifyMaxRevs = float.MaxValue;
			notifyRevsOutOfRange = null;

			// Get rid of the rev GUI used for comparing PB
			if(pbDialObject) {
				pbDialObject.SetActive(false);			
			}

			// initialPositionSet guards against using revHudInitialPosition before Start has
			// recorded it.
			if(initialPositionSet && revHud) {
				revHud.gameObject.transform.localPosition = revHudInitialPosition + revHudHiddenOffset;
			}
			hidden = newHidden = true;
		}
		
		// Rev counter starts at min rev'ing
		if(previousRevs > 0)
		{
			// Apply the previous setting
			SetPrevNeedleAngle();
			if (prevRevsDial)			
				prevRevsDial.gameObject.SetActive(true);
		}
		else
		{
			// Turn of the indication of the last game's highest revs
			if (prevRevsDial)			
				prevRevsDial.gameObject.SetActive(false);
		}
		
		// simulationRevs and currentRevs are reset together so a playing hint does not restore an
		// old value.
		simulationRevs = currentRevs = minRevs;
		pullRevsLifted = false;
		timeOnPedal = 0f;
		timeOffPedal = 0f;
		if (throttle)			
			throttle.Reset();
	}

	public void ClearPrevRevs() {
		previousRevs = 0;
		if(prevRevsDial)
			prevRevsDial.gameObject.SetActive(false);
	}

	public void PullAwayEndless() {
		// Records a full-rev lift directly, matching what a release in pullRevs mode stores.
		currentRevs = maxRevs;
		pullRevsLifted = true;
		revsAtLifted = currentRevs;
		
		previousRevs = revsAtLifted;
	}
}
