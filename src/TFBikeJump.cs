using UnityEngine;

/// <summary>
/// Tracks one run of the bike: takeoff and landing edges, landing speed, time in the air, distance
/// from the run start and distance covered while upside down.
/// </summary>
public class TFBikeJump : MonoBehaviour
{
    /// <summary>
    /// Landing speed limits, in the same units as the rigidbody velocity. The two suspension limits
    /// are the ends of the range interpolated in GetMaxLandingVelocity.
    /// </summary>
    private const float maxLandingVelocityBotSuspension = 18f;
    private const float maxLandingVelocityTopSuspension = 30f;
    private const float minLandingVelocity = 7f;
    /// <summary>
    /// Also used as the raycast length and the "nothing found" height in GetRealHeightFromSurface,
    /// and as the normal-slope limit in GetLandingVelocity.
    /// </summary>
    private const float maxDistance = 100f;

    // For testing on Newtons Planet
    public GameObject dirtLandingEffectPrefab;
    public GameObject genericLandingEffectPrefab;
    public GameObject sandLandingEffectPrefab;
    public GameObject snowLandingEffectPrefab;

    // Events
    public delegate void BikeLeftRamp();
    /// <summary>
    /// Static, so handlers outlive this instance and are shared by every bike in the scene.
    /// </summary>
    public static BikeLeftRamp BikeLeftRampEvent = null;
    public delegate void BikeTouchdown();
    /// <summary>
    /// Raised both on a normal landing in FixedUpdate and from SetCrashedPosition, so listeners can
    /// get it twice for one jump.
    /// </summary>
    public static BikeTouchdown BikeTouchdownEvent;
    public delegate void MultiplierIncreased();
    public static MultiplierIncreased MultiplierIncreasedEvent;

    public bool displayLandingBar = false;
    public CCText bikeSpeed;
    public ParticleSystem magnetWaves;

    // Control scripts for various things:
    private CarControl bike = null;
    private TFRider rider = null;
	// Rider animations
	private TFRiderAnims riderAnims;

    // Booleans:
    private bool startJumpPosSet = false;
    private bool endJumpPosSet = false;
    private bool crashedPositionSet = false;
    private bool bothWheelsGrounded = false;
    private bool rampMusicTriggered = false;
    private bool targetMarkerReached = false;    // When you land on the target you can overrun it
    private bool runStartPositionSet = false;

    // Positions:
    private Vector3 startJumpPos;
    private Vector3 runStartPosition;
    private Vector3 endJumpPos;
    private Vector3 crashedPos;

    // Needed to measure height from bike:
    private BoxCollider bikeCollider;

    // For recording upside down movement
    private TFBikeRotation bikeRotation = null;

    // Ground positions used to calculate the
    private bool isBikeGrounded = true;
    private bool isBikeOnMiddleRamp = false;
    private bool wasBikeGrounded = true;
    private bool wasUpsideDown = false;
    private Vector3 startUpsideDownPos = Vector3.zero;
    private float totalUpsideDownDistance = 0;

    // Used to highlight targets.
    private RampHighlight rampHighlight = null;

    // Track velocity to work out landing speed.
    private Vector3 lastVelocity;
    private Vector3 currVelocity;
    private float landingVelocity = 0;

    // Air score
    private TFAirScore airScore = null;
    private bool landedWithHighVelocity = false;
    private TFLandingVisualiser landingVisual = null;

    private float overrunTime = 0;

    // Keep track of time
    private float timeInAir = 0.0f;     // Time without touching the ground
    private float travelTime = 0.0f;
    public float TravelTime { get { return travelTime; } }

    private CarTelemetry telemetry = null;

    // Boost script - for resetting boosts.
    private TFBikeBoost bikeBoost = null;

    // Use this for initialization
    void Start()
    {
        // Locate control scripts;
        rider = FindObjectOfType(typeof(TFRider)) as TFRider;
		riderAnims = FindObjectOfType (typeof(TFRiderAnims)) as TFRiderAnims;
        bike = gameObject.GetComponent<CarControl>();
        bikeCollider = gameObject.GetComponent<BoxCollider>();
        bikeRotation = gameObject.GetComponent<TFBikeRotation>();
        airScore = gameObject.GetComponent<TFAirScore>();
        landingVisual = gameObject.GetComponent<TFLandingVisualiser>();
        telemetry = gameObject.GetComponent<CarTelemetry>();
        bikeBoost = gameObject.GetComponent<TFBikeBoost>();

        if (magnetWaves)
        {
            magnetWaves.gameObject.SetActive(true);
        }

        // Reset touches bikeSpeed without a null check, so that field must be assigned in the
        // inspector.
        Reset();
    }

    /// <summary>
    /// rampHighlight is only looked up here, so it stays null until the game manager calls this,
    /// and Reset skips it until then.
    /// </summary>
    public void GameMgrWakeScenes()
    {
        rampHighlight = FindObjectOfType(typeof(RampHighlight)) as RampHighlight;
        Reset();
    }

    /// <summary>
    /// Clears all per-run state. wasBikeGrounded and isBikeGrounded both start true so the first
    /// airborne physics step reads as a takeoff.
    /// </summary>
    public void Reset()
    {
        rampMusicTriggered = false;
        startJumpPosSet = false;
        endJumpPosSet = false;
        runStartPositionSet = false;
        crashedPositionSet = false;
        targetMarkerReached = false;

        bothWheelsGrounded = false;
        isBikeGrounded = true;
        isBikeOnMiddleRamp = false;
        wasBikeGrounded = true;

        totalUpsideDownDistance = 0;
        wasUpsideDown = false;

        landedWithHighVelocity = false;
        overrunTime = 0;

        timeInAir = 0.0f;
        travelTime = 0.0f;

        if (rampHighlight)
        {
            rampHighlight.SetGrounded(false);
        }

        if (airScore)
        {
            airScore.Reset();
        }

        if (magnetWaves)
        {
            if (magnetWaves.isPlaying)
            {
                magnetWaves.Stop(true);
            }

            if (magnetWaves.enableEmission)
            {
                magnetWaves.enableEmission = false;
            }
        }
        // Runs on every Reset without a null check.
        bikeSpeed.gameObject.SetActive(false);
    }

    /// <summary>
    /// Detects takeoff and landing by comparing this step's grounded state with the previous
    /// step's. All timers use Time.deltaTime, which is the fixed step inside FixedUpdate.
    /// </summary>
    void FixedUpdate()
    {
        // Sometimes the physics spins up before we want it to.
        if (!UtilsMonoSceneSingleton<TFGameMgr>.Instance.HasBikeReachedStartingPosition() || !UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsInGame())
        {
            // Returns before wasBikeGrounded is updated, so the grounded state from before the
            // pause is kept for the next live step.
            return;
        }

        // Remember the last and current velocity
        bool landed = false;

        if (bike)
        {
            // lastVelocity must be shifted before currVelocity is read. GetLandingVelocity uses
            // the velocity from the step before touchdown, since by the touchdown step contact has
            // already slowed the bike.
            lastVelocity = currVelocity;
            currVelocity = bike.rigidbody.velocity;
        }

        // Work out when the bike has really left or landed on the ground
        if (bike.GetBikeState()== BikeState.JUMPING && !rider.HasRiderCrashed())
        {
            if (!rider.HasRiderCrashed())
            {
                travelTime += Time.deltaTime;
            }

            isBikeGrounded = !bike.IsBikeOffTheGround();

            if (!isBikeGrounded)
            {
                timeInAir += Time.deltaTime;
            }

            // Runs every step in this state, including while on the ground, so the upside-down
            // distance stops accumulating once the bike turns back upright.
            UpdateUpsideDownDistance();

            // Grounded to airborne edge: takeoff. This happens once per leave of the ground, so it
            // fires again on bounces.
            if (!isBikeGrounded && wasBikeGrounded)
            {
                startJumpPos = transform.position;
                airScore.StartAirScore();

                bikeRotation.JumpStarted();

                startJumpPosSet = true;

                // Play anim on leaving ramp
                riderAnims.PlayAnim(TFRiderAnims.RiderAnims.takeoff);

                // Play a sound when ramp is left
                UtilsMonoSceneSingleton<TFSoundMgr>.Instance.LeftRamp();
                if (BikeLeftRampEvent != null)
                {
                    BikeLeftRampEvent();
                }
            }
            else if (isBikeGrounded && !wasBikeGrounded)
            {
                // Airborne to grounded edge: landing. The speed is read before anything resets
                // state.
                landingVelocity = GetLandingVelocity();
                landed = true;
                if (landingVelocity > GetMaxLandingVelocity())
                {
                    landedWithHighVelocity = true;
                }

                // Get the material type that we are landing on.
                WheelHit wheelHit;

                // Tries the front wheel first, then the rear. If neither wheel has a hit, wheelHit
                // is left at its default value when passed to BikeLanded.
                if (!bike.WheelFL.getWheelCollider().GetGroundHit(out wheelHit))
                {
                    bike.WheelRL.getWheelCollider().GetGroundHit(out wheelHit);
                }

                // Rotation and air score only count the landing if the rider survived and
                // CanRiderLand allows it. Boost, sound and events still run either way.
                if (!rider.HasRiderCrashed() && rider.CanRiderLand())
                {
                    bikeRotation.JumpLanded();
                    airScore.SafeLanding();
                }

                if (bikeBoost)
                {
                    bikeBoost.BikeLanded(timeInAir, wheelHit);
                }
                // Reset after the boost has read it, so the boost sees the whole time just flown.
                timeInAir = 0.0f;

                DisplayLandingVisual(landingVelocity, GetMaxLandingVelocity());

                // Play anim on landing
                riderAnims.PlayAnim(TFRiderAnims.RiderAnims.landing);

                // Play a sound when landed
                UtilsMonoSceneSingleton<TFSoundMgr>.Instance.Landed();
                if (BikeTouchdownEvent != null)
                {
                    BikeTouchdownEvent();
                }
            }
        }

        // Must stay outside the JUMPING block so it keeps tracking in the other states too.
        wasBikeGrounded = isBikeGrounded;
    }

    /// <summary>
    /// Counts time the rear wheel spends off the ground after the target marker was reached and the
    /// jump end was set. After more than 0.6 s this increments the consecutive-overrun count, and
    /// keeps doing so every call until HasOverranThisJump is true.
    /// </summary>
    void HasBikeOverran()
    {
        // Has overran, stop counting
        if(!UtilsMonoSceneSingleton<TFJumpStats>.Instance.HasOverranThisJump())
        {
            // Allready overran so just see if hes comming back
            if (endJumpPosSet && targetMarkerReached && !bike.WheelRL.getWheelCollider().isGrounded)
            {
                overrunTime += Time.deltaTime;

                // Has riden off the run for .6S Count as overran
                if (overrunTime > 0.6f)
                {
                    UtilsMonoSceneSingleton<TFJumpStats>.Instance.IncConsecutiveOverruns();
                }
            }
            else if (overrunTime > 0.0f)
            {
                overrunTime = 0.0f;
            }
        }
    }

    /// <summary>
    /// True only when both wheels are grounded and neither ground collider is tagged "Wood".
    /// </summary>
    public bool IsBikeOnABadSurface()
    {
        if (bike != null && bike.WheelFL.getWheelCollider().isGrounded && bike.WheelRL.getWheelCollider().isGrounded)
        {
            WheelHit flWheelHit;
            WheelHit rlWheelHit;
            if(bike.WheelFL.getWheelCollider().GetGroundHit(out flWheelHit) 
            && bike.WheelRL.getWheelCollider().GetGroundHit(out rlWheelHit) 
            && !flWheelHit.collider.gameObject.tag.Equals("Wood") 
            && !rlWheelHit.collider.gameObject.tag.Equals("Wood"))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Landing speed is the previous step's velocity projected onto the ground normal, so only the
    /// part of the speed going into the surface counts.
    /// </summary>
    private float GetLandingVelocity()
    {
        float landingVelocity;
        WheelHit wheelHit = bike.GetLandingCollider();

        // Get the normal of the ground were landing on:
        landingVelocity = Vector3.Dot(lastVelocity, wheelHit.normal);

        // Draw a normal where the wheel hit the ground
        Vector3 normalPos = wheelHit.point + wheelHit.normal;

        // Debug draws
        Debug.DrawLine(wheelHit.point, normalPos, Color.cyan);

        // Draw the velocity in LAST frame
        normalPos = wheelHit.point + lastVelocity;

        // Work out if this is a drop in speed to estimate work done.
        if (wheelHit.normal.y == 0.0f || Mathf.Abs(wheelHit.normal.x / wheelHit.normal.y) > maxDistance)
        {
            landingVelocity = 10000.0f;      //very high value to trigger a crash
        }

        // Get a palpable number - because we just don't like negative numbers!
        Debug.DrawLine(wheelHit.point, normalPos, Color.magenta);

        // The dot product is negative when moving into the surface, so the absolute value is
        // returned.
        return Mathf.Abs(landingVelocity);
    }

    /// <summary>
    /// Maps the landing speed to 1 (soft) down to 0 (hard). For example, with a max of 26.4 and a
    /// landing speed of 16.7: (16.7 - 7) / (26.4 - 7) = 0.5, giving 1 - 0.5 = 0.5. Anything below 7
    /// gives 1, and anything above the max gives 0.
    /// </summary>
    public float GetLandingVelocityAsPercentage()
    {
        float landingV = landingVelocity;
        float max = GetMaxLandingVelocity() - minLandingVelocity;

        // Check the values allowed
        if (landingV > GetMaxLandingVelocity())
        {
            landingV = GetMaxLandingVelocity();
        }
        else if (landingV < minLandingVelocity)
        {
            landingV = minLandingVelocity;
        }

        landingV -= minLandingVelocity;
        landingV /= max;   //get a ratio

        landingV = 1 - landingV;

        return landingV;
    }

    // This gets a value which tells you when the rider is going to break a bone rather than just crash
    private float GetMaxLandingVelocity()
    {
        // Expects the normalized stats to be in 0..1, so the result stays in 18..30. For example,
        // weight 0.4 and suspension 0.8 give a force factor of 0.1 + 0.6 = 0.7, and 18 + 0.7 × 12
        // = 26.4.
        TFBikeDefinition.BikeStats normStats = UtilsMonoSceneSingleton<TFBikeManager>.Instance.GetNormalizedStats();
        float forceFactor = normStats.weight * 0.25f + normStats.suspension * 0.75f;
        float maxLandingVelocity = maxLandingVelocityBotSuspension + forceFactor * (maxLandingVelocityTopSuspension - maxLandingVelocityBotSuspension);

        return maxLandingVelocity;
    }

    /// <summary>
    /// Surface type is the tag of the collider that was hit, or null when nothing was hit.
    /// </summary>
    private string GetGroundMaterial(WheelHit wheelHit)
    {
        if(wheelHit.collider != null)
        {
            return GetMaterialName(wheelHit.collider);
        }

        return  null;
    }

    private string GetMaterialName(Collider collider)
    {
        if (collider == null)
        {
            return null;
        }

        return collider.tag;
    }

    /// <summary>
    /// Returns true only the first time after a Reset that the landing collider is an object named
    /// exactly "Ramp". It then stays false until Reset clears the flag.
    /// </summary>
    public bool TriggerRampMusic()
    {
        // Only do this once per jump
        
        if(!rampMusicTriggered)
        {
            WheelHit landingCollider = bike.GetLandingCollider();
            if (landingCollider.collider != null)
            {
                // If the landing collider is a 'ramp' and rider had fuel then start up the PWeee music
                if (landingCollider.collider.gameObject.name.Equals("Ramp"))
                {
                    // Audio cue when the ramp is hit.
                    // Need to specify if music should be played or not for the ramps
                    bikeRotation.JumpStarted();
                    rampMusicTriggered = true;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Spawns the landing particle effect that matches the surface tag. Mud shares the dirt effect.
    /// Untagged, other and null surfaces get the generic effect.
    /// </summary>
    private void BikeLanded()
    {
        string surfaceType;
        WheelHit landingCollider = bike.GetLandingCollider();
        surfaceType = GetGroundMaterial(landingCollider);

        switch(surfaceType)
        {
            case "Mud":
            case "Dirt":
                if (dirtLandingEffectPrefab != null)
                {
                    Instantiate(dirtLandingEffectPrefab, landingCollider.point, transform.localRotation);
                }
                break;

            case "Sand":
                if (sandLandingEffectPrefab != null)
                {
                    Instantiate(sandLandingEffectPrefab, landingCollider.point, transform.localRotation);
                }
                break;

            case "Snow":
                if (snowLandingEffectPrefab != null)
                {
                    Instantiate(snowLandingEffectPrefab, landingCollider.point, transform.localRotation);
                }
                break;

            default:
                if (genericLandingEffectPrefab != null)
                {
                    Instantiate(genericLandingEffectPrefab, landingCollider.point, transform.localRotation);
                }
                break;
        }
    }

    public bool IsInJump()
    {
	 	if (bike.GetBikeState()== BikeState.JUMPING)
		{
				return true;
		}
        else
        {
            return false;
        }
    }

	public bool IsBikeAirborne  ()     
	{
		return bike.IsBikeOffTheGround ();	
	}

    public bool HasBikeLandedJump()                // This is when the bike landed before the run end has been passed.
    {
        return !bike.IsBikeOffTheGround();
    }

    /// <summary>
    /// The inner IsInJump check is false for JUMPING, so in practice this is true only in the RUNUP
    /// state.
    /// </summary>
    public bool IsBikeDoingRunUp()
    {
        if ((bike.GetBikeState()== BikeState.RUNUP ||        // Belt and braces 
            bike.GetBikeState()== BikeState.JUMPING))  // Start of the building ramp
        {
            if(!IsInJump())
            {
                return true;
            }
        }

        return false;
    }

    public bool HasJumpStarted()
    {
        return startJumpPosSet;
    }

    public bool HasBikeCrashed()
    {
        return crashedPositionSet;
    }

    /// <summary>
    /// Straight-line distance from the run start, not the path length. After a crash it is frozen
    /// at the crash point until RestartFromCrash.
    /// </summary>
    public float GetJumpDistance()  // Top view distance
    {
        float distance;
        if (crashedPositionSet)
        {
            distance = (crashedPos - runStartPosition).magnitude * TFJumpStats.GetDistanceScale();
        }
        else
        {
            distance = GetCurrentDistance();
        }

        return distance;
    }

    public float GetCurrentDistance()
    {
        // Stays 0 until SetRunStartPosition is called, even while the bike is moving.
        if (!runStartPositionSet)
        {
            return 0.0f;
        }
        
        return (transform.position - runStartPosition).magnitude * TFJumpStats.GetDistanceScale();
    }

    /// <summary>
    /// Freezes the distance at the crash point, raises the touchdown event for listeners, then
    /// tells rotation tracking about the crash.
    /// </summary>
    public void SetCrashedPosition()
    {
        crashedPos = transform.position;
        crashedPositionSet = true;

        if (BikeTouchdownEvent != null)
        {
            BikeTouchdownEvent();
        }

        bikeRotation.Crashed();
    }

    public bool IsBikeBelowTarget(float targetHeight)
    {
        if (startJumpPosSet && bikeCollider != null)
        {
            float bikeHeight = bikeCollider.transform.position.y;
            if (targetHeight > bikeHeight)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Height above targetHeight, only between takeoff and the end of the jump. Below the target it
    /// gives 0 rather than a negative value.
    /// </summary>
    public float GetHeight(float targetHeight)
    {
        if ( startJumpPosSet && !endJumpPosSet && bikeCollider != null)
        {
            float bikeHeight = bikeCollider.transform.position.y;
            if (targetHeight > bikeHeight)
            {
                return 0.0f;
            }
            else
            {
                return bikeHeight - targetHeight;
            }
        }
        return 0.0f;
    }

    /// <summary>
    /// Casts straight down from the rear wheel and keeps the nearest hit. If there is no hit within
    /// 100, or before takeoff, the result is 0, not 100. The cast can also hit the bike's own
    /// colliders.
    /// </summary>
    public float GetRealHeightFromSurface()                    // Height from the nearest landing
    {
        float height = maxDistance;    // Nothing over 100m
        WheelCollider player;

        // Check for bikeless
        if (startJumpPosSet && bike.WheelRL != null)
        {
            // Get the bikes position:
            player = bike.WheelRL.getWheelCollider();
            Vector3 pos = player.transform.position;

            // Find out how much higher than the ground the bike is:
            Vector3 raycastDir = new Vector3(0.0f, -1.0f, 0.0f);
            RaycastHit[] hitArray = Physics.RaycastAll(pos, raycastDir, maxDistance);
            for (int i = 0; i < hitArray.Length; i++)
            {
                if (hitArray[i].distance < height)
                {
                    height = hitArray[i].distance;
                }
            }
        }

        if (height >= maxDistance)
        {
            height = 0.0f;
        }

        return height;
    }

    public bool HighVelocityLanding()
    {
        return landedWithHighVelocity;
    }

    public void TargetMarkerReached()
    {
        targetMarkerReached = true;
    }

    private void DisplayLandingVisual(float landingVelocity, float maxLandingVelocity)
    {
    }

    /// <summary>
    /// Also restarts the travel timer, so TravelTime is measured from this point.
    /// </summary>
    public void SetRunStartPosition()
    {
        runStartPosition = transform.position;
        runStartPositionSet = true;
        travelTime = 0.0f;
    }

    public bool BikeGrounded()
    {
        return isBikeGrounded;
    }

    public void RestartFromCrash()
    {
        crashedPositionSet = false;
    }

    /// <summary>
    /// Adds the straight-line displacement between entering and leaving the upside-down state, not
    /// the path flown. A stretch still in progress when the run ends is not counted.
    /// </summary>
    private void UpdateUpsideDownDistance()
    {
        // Used for recording any horizontal movement distance when head is pointing to then ground.
        bool isUpsideDown = IsUpsideDown();

        if (isUpsideDown)
        {
            // Remember the position
            if (!wasUpsideDown)
            {
                startUpsideDownPos = transform.position;
            }
        }
        else
        {
            // Add any distance on
            if (wasUpsideDown)
            {
                Vector3 distance = transform.position - startUpsideDownPos;
                totalUpsideDownDistance += distance.magnitude * TFJumpStats.GetDistanceScale();
            }
        }

        wasUpsideDown = isUpsideDown;
    }

    /// <summary>
    /// Upside down means more than 130° either way, so 100° of the 360° circle counts, rather than
    /// only exactly 180°.
    /// </summary>
    private bool IsUpsideDown()
    {
        float angle = bikeRotation.GetLastCalculatedAngle();

        // Give a little leway on the 180 rotation to make success easier
        // Adjustend to be a bit more precise
        if (angle > 130.0f || angle < -130.0f)
        {
            return true;
        }
        return false;
    }

    public float GetUpsideDownDistance()
    {
        return totalUpsideDownDistance;
    }
}
