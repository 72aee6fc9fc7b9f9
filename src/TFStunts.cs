/// <summary>
/// Runs the rider's stunt lifecycle and holds the static tables and saved unlock state for the four
/// stunts. EnterStunt starts stage one, EnterStage2 may upgrade it, and ExitStunt or StuntBailed
/// ends it; in between, Update adds points every tenth of a second and FixedUpdate replaces the
/// bike's air drag with a per-stunt value derived from its rotation and velocity. Score changes
/// reach the bike's petrol as deltas through AddFuel, so previousStuntScore is zeroed whenever a
/// stunt starts or ends. During stunts and slams the wheel sphere colliders follow animation bones,
/// and they are released only once an idle clip plays with no stunt active. Unlock flags, per-stunt
/// counts and rotation unlocks are stored in TDPlayerPrefs under keys built by the static helpers.
/// </summary>
public class TFStunts : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Signature of the event raised when a stunt stage begins; stage2 is true for the second
    /// stage.
    /// </summary>
    public delegate void StuntPerformed(TFStunts.Stunts stunt, bool stage2);

    /// <summary>
    /// Values 0 to 3 index every per-stunt array in this class; max means no stunt and has no entry
    /// in those arrays, so it must not be used as an index.
    /// </summary>
    public enum Stunts
    {
        superman,
        coffin,
        cliff,
        tsunami,
        max
    }

    /// <summary>
    /// One stunt-or-rotation item for unlock and achievement code: stage 0 with stunt max means no
    /// stunt, 1 or 2 names a stage, and rotation names a bike rotation instead.
    /// </summary>
    [System.Serializable]
    public class StuntDef
    {
        public int stage;

        public TFBikeRotation.RotationType rotation = TFBikeRotation.RotationType.none;

        public TFStunts.Stunts stunt = TFStunts.Stunts.max;

        public bool Stage2
        {
            get
            {
                return stage == 2;
            }
        }

        public StuntDef(TFStunts.Stunts stunt, int stage, TFBikeRotation.RotationType rotation = TFBikeRotation.RotationType.none)
        {
            this.stunt = stunt;
            this.stage = stage;
            this.rotation = rotation;
        }

        /// <summary>
        /// Maps the flag to a stage number: false gives 1, true gives 2.
        /// </summary>
        public StuntDef(TFStunts.Stunts stunt, bool stage2, TFBikeRotation.RotationType rotation = TFBikeRotation.RotationType.none)
        {
            this.stunt = stunt;
            stage = ((!stage2) ? 1 : 2);
            this.rotation = rotation;
        }

        /// <summary>
        /// Builds a rotation-only item with no stunt and stage 0.
        /// </summary>
        public StuntDef(TFBikeRotation.RotationType rotation = TFBikeRotation.RotationType.none)
        {
            stunt = TFStunts.Stunts.max;
            stage = 0;
            this.rotation = rotation;
        }

        /// <summary>
        /// The Set overloads mirror the constructors, so the shared static def can be refilled in
        /// place.
        /// </summary>
        public void Set(TFStunts.Stunts stunt, int stage, TFBikeRotation.RotationType rotation = TFBikeRotation.RotationType.none)
        {
            this.stunt = stunt;
            this.stage = stage;
            this.rotation = rotation;
        }

        public void Set(TFStunts.Stunts stunt, bool stage2, TFBikeRotation.RotationType rotation = TFBikeRotation.RotationType.none)
        {
            this.stunt = stunt;
            stage = ((!stage2) ? 1 : 2);
            this.rotation = rotation;
        }

        public void Set(TFBikeRotation.RotationType rotation = TFBikeRotation.RotationType.none)
        {
            stunt = TFStunts.Stunts.max;
            stage = 0;
            this.rotation = rotation;
        }
    }

    /// <summary>
    /// Static, so it is shared by all instances; EnterStunt and EnterStage2 raise it only when it
    /// is assigned and the tutorial is not running.
    /// </summary>
    public static TFStunts.StuntPerformed StuntPerformedEvent = null;

    /// <summary>
    /// Language keys for stunt titles; GetStuntString appends "_2" for stage two, e.g.
    /// Title_Cliff_2.
    /// </summary>
    private static string[] stuntStrings = new string[4] { "Title_Superman", "Title_Coffin", "Title_Cliff", "Title_Tsunami" };

    /// <summary>
    /// FSM events sent when a stage-one stunt starts; also the middle part of each saved unlock
    /// key, e.g. "StuntCoffin1".
    /// </summary>
    private static string[] playmakerStartEvents = new string[4] { "Superman", "Coffin", "Cliff", "Tsunami" };

    private static string[] playmakerStage2Events = new string[4] { "Stunt Superman 2", "Stunt Coffin 2", "Stunt Cliff 2", "Stunt Tsunami 2" };

    /// <summary>
    /// Per-stunt drag vectors for stage one, given in the bike's frame. CalculateAirDrag rotates
    /// each by the bike's angle and projects it on the direction of travel.
    /// </summary>
    public static UnityEngine.Vector2[] stageOneAirResistance = new UnityEngine.Vector2[4]
    {
        new UnityEngine.Vector2(0.3f, 1.5f),
        new UnityEngine.Vector2(0.6f, 1.2f),
        new UnityEngine.Vector2(1.8f, 0.9f),
        new UnityEngine.Vector2(1.2f, 0.6f)
    };

    public static UnityEngine.Vector2[] stageTwoAirResistance = new UnityEngine.Vector2[4]
    {
        new UnityEngine.Vector2(0.9f, 0.9f),
        new UnityEngine.Vector2(0.9f, 0.9f),
        new UnityEngine.Vector2(1.1f, 0.7f),
        new UnityEngine.Vector2(1f, 0.8f)
    };

    /// <summary>
    /// Player level at which each stunt's stage one unlocks, by stunt index; stage2StuntUnlocks
    /// gives the stage-two levels.
    /// </summary>
    public static int[] stage1StuntUnlocks = new int[4] { 1, 1, 8, 10 };

    public static int[] stage2StuntUnlocks = new int[4] { 4, 6, 12, 15 };

    /// <summary>
    /// One instance shared by NextStuntToUnlock and UnlockStunt; a reference returned earlier is
    /// overwritten by the next call to either.
    /// </summary>
    private static TFStunts.StuntDef def = new TFStunts.StuntDef(TFStunts.Stunts.max, 0, TFBikeRotation.RotationType.none);

    /// <summary>
    /// Seconds a stunt must run before CanExitStunt allows leaving it.
    /// </summary>
    private const float minStuntTime = 0.2f;

    /// <summary>
    /// Seconds between AddPoints ticks, i.e. ten per second, which GetStuntsPointsPerSecond also
    /// assumes.
    /// </summary>
    private const float pointsAddedTime = 0.1f;

    public UnityEngine.GameObject dragEffectPrefab;

    public UnityEngine.GameObject scoreMessagePrefab;

    /// <summary>
    /// Sphere colliders moved onto the animation's wheel bones while anim colliders are in use, and
    /// disabled otherwise.
    /// </summary>
    public UnityEngine.SphereCollider backWheel;

    public UnityEngine.SphereCollider frontWheel;

    /// <summary>
    /// Per-stunt icons for the score popup and TFJumpStats; stuntStage2IconBitmap replaces them in
    /// stage two.
    /// </summary>
    public TDBitmap[] stuntIconBitmap;

    public TDBitmap[] stuntStage2IconBitmap;

    /// <summary>
    /// Holds max while no stunt runs; IsInStunt and the per-frame work key off this.
    /// </summary>
    private TFStunts.Stunts currentStunt = TFStunts.Stunts.max;

    /// <summary>
    /// Sent only when leaving a stage-one stunt; a stage-two exit sends no event.
    /// </summary>
    private string[] playmakerExitEvents = new string[4] { "SupermanExit", "CoffinExit", "CliffExit", "TsunamiExit" };

    private TFRiderAnims riderAnims;

    private TFBikeRotation bikeRotation;

    /// <summary>
    /// Points granted on entering stage one; stage two adds its own value on top of the running
    /// total.
    /// </summary>
    private int[] initialStuntScores = new int[4] { 200, 150, 300, 400 };

    private int[] initialStuntStage2Scores = new int[4] { 250, 150, 350, 500 };

    /// <summary>
    /// Points added on each 0.1 s tick while in a stunt.
    /// </summary>
    private int[] extraStuntScore = new int[4] { 7, 5, 9, 10 };

    /// <summary>
    /// 0 with no stunt, 1 after EnterStunt, 2 after EnterStage2.
    /// </summary>
    private int stuntsStage;

    private float inStuntTime;

    private float timeToNextPoints;

    private int currentStuntPoints;

    private SmoothMoves.BoneAnimation boneAnimation;

    private CarControl carControl;

    private CarVisuals carVisuals;

    private bool usingAnimColliders;

    /// <summary>
    /// Stunts entered since the last Reset, used as a ring index into newMessageObjects; after
    /// EnterStunt the active stunt's popup sits at stuntNumber - 1.
    /// </summary>
    private int stuntNumber;

    private PlayMakerFSM riderFSM;

    /// <summary>
    /// Six pooled score popups created by Reset(true); successive stunts cycle through them.
    /// </summary>
    private MessageObject[] newMessageObjects = new MessageObject[6];

    private UnityEngine.GameObject dragEffectObject;

    private UnityEngine.ParticleSystem dragParticles;

    private bool airDragEffectActive;

    /// <summary>
    /// Set when a stunt or slam ends, so that Update switches the bone-driven colliders off once an
    /// idle clip plays.
    /// </summary>
    private bool waitingToDisableAnimWheelColliders;

    /// <summary>
    /// Last total passed to AddFuel, so only the increase is forwarded.
    /// </summary>
    private int previousStuntScore;

    /// <summary>
    /// When false, FixedUpdate leaves the bike's air drag alone.
    /// </summary>
    public bool alterDrag = true;

    private UnityEngine.Vector3 newDrag;

    /// <summary>
    /// References must be resolved before Reset(true), which uses riderAnims, carControl and
    /// carVisuals.
    /// </summary>
    private void Start()
    {
        riderFSM = base.gameObject.GetComponent<PlayMakerFSM>();
        boneAnimation = base.gameObject.GetComponent<SmoothMoves.BoneAnimation>();
        carControl = UnityEngine.Object.FindObjectOfType(typeof(CarControl)) as CarControl;
        carVisuals = UnityEngine.Object.FindObjectOfType(typeof(CarVisuals)) as CarVisuals;
        bikeRotation = UnityEngine.Object.FindObjectOfType(typeof(TFBikeRotation)) as TFBikeRotation;
        riderAnims = base.gameObject.GetComponent<TFRiderAnims>();
        Reset(true);
    }

    /// <summary>
    /// Drag is recomputed every physics step, which also restores the default whenever no stunt is
    /// active.
    /// </summary>
    private void FixedUpdate()
    {
        AlterAirResistance();
    }

    private void Update()
    {
        if (IsInStunt())
        {
            UpdateWheelColliders();
            inStuntTime += UnityEngine.Time.deltaTime;
            // At most one tick is added per frame, so a long frame leaves the countdown negative
            // and later frames keep firing until it catches up: 0.1 - 0.25 = -0.15, plus 0.1 gives
            // -0.05, which fires again on the next frame.
            timeToNextPoints -= UnityEngine.Time.deltaTime;
            if (timeToNextPoints < 0f)
            {
                timeToNextPoints += pointsAddedTime;
                AddPoints();
            }
            if (newMessageObjects[stuntNumber - 1] != null)
            {
                newMessageObjects[stuntNumber - 1].SetScoreText(currentStuntPoints);
            }
            // Stage two has no exit event; the stunt ends once the animation is back on an idle
            // clip.
            if (stuntsStage == 2 && IsPlayingIdleAnim())
            {
                ExitStunt();
            }
            // Bone-driven colliders are released only when no stunt runs and the pose has returned
            // to idle.
            if (waitingToDisableAnimWheelColliders && IsPlayingIdleAnim() && currentStunt == TFStunts.Stunts.max)
            {
                DisableAnimWheelColliders();
            }
        }
        else
        {
            UpdateWheelColliders();
            if (waitingToDisableAnimWheelColliders && IsPlayingIdleAnim() && currentStunt == TFStunts.Stunts.max)
            {
                DisableAnimWheelColliders();
            }
        }
    }

    /// <summary>
    /// True for any of the four idle-like clips; used to end stage two and to release the anim
    /// colliders.
    /// </summary>
    public bool IsPlayingIdleAnim()
    {
        if (boneAnimation.IsPlaying("Idle") || boneAnimation.IsPlaying("Idle2") || boneAnimation.IsPlaying("Standing") || boneAnimation.IsPlaying("Sitting"))
        {
            return true;
        }
        return false;
    }

    public bool IsPlayingSlamAnim()
    {
        if (boneAnimation != null && boneAnimation.IsPlaying("Nosedive Idle"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts stage one of a stunt (index 0 to 3): resets the timers, takes the next pooled popup,
    /// fires the FSM start event, switches to bone colliders, updates stats and sends the entry
    /// score to the petrol.
    /// </summary>
    public void EnterStunt(TFStunts.Stunts stunt)
    {
        inStuntTime = 0f;
        timeToNextPoints = pointsAddedTime;
        currentStunt = stunt;
        currentStuntPoints = initialStuntScores[(int)currentStunt];
        // Wraps the ring, so the seventh stunt since Reset reuses slot 0.
        if (stuntNumber >= newMessageObjects.Length)
        {
            stuntNumber = 0;
        }
        newMessageObjects[stuntNumber].Reset();
        if (playmakerStartEvents[(int)currentStunt] != null)
        {
            riderFSM.SendEvent(playmakerStartEvents[(int)currentStunt]);
        }
        if (stuntNumber < newMessageObjects.Length)
        {
            if (stuntIconBitmap[(int)currentStunt] != null)
            {
                newMessageObjects[stuntNumber].transform.Find("Message Icon").GetComponent<TDQStretch>().Bitmap = stuntIconBitmap[(int)currentStunt];
            }
            if ((bool)newMessageObjects[stuntNumber])
            {
                newMessageObjects[stuntNumber].SetScoreText(currentStuntPoints);
                newMessageObjects[stuntNumber].ShowScore();
            }
        }
        stuntsStage = 1;
        UtilsMonoSceneSingleton<TFJumpStats>.Instance.StartTrick(TFJumpStats.TrickType.stunt);
        EnableAnimWheelColliders();
        riderAnims.StartTrick();
        // Incremented only after the popup is set up, so Update, EnterStage2 and ExitStunt address
        // this stunt's popup as stuntNumber - 1.
        stuntNumber++;
        if (StuntPerformedEvent != null && !UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.IsInTutorial())
        {
            StuntPerformedEvent(stunt, false);
        }
        TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.stuntsStage1, 1f, (int)currentStunt);
        IncStuntStats(stunt, false);
        int stuntStat = GetStuntStat(stunt, false);
        // The crowd cheers when the saved count reads 1, the first counted performance of this
        // stage; inside the tutorial the count is not incremented.
        if (stuntStat == 1)
        {
            UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayCrowdReaction(TFSoundMgr.CrowdReactionType.good);
        }
        // firstPoints clears previousStuntScore, so the whole entry score reaches the petrol, e.g.
        // 200 for superman.
        AddFuel(currentStuntPoints, true);
        UtilsMonoSingleton<TFLevelAnnouncer>.Instance.EnterStunt(stunt, false);
    }

    /// <summary>
    /// Banks the running points with TFJumpStats, closes the popup and returns to the no-stunt
    /// state; it does nothing when no stunt is active.
    /// </summary>
    public void ExitStunt()
    {
        if (currentStunt != TFStunts.Stunts.max)
        {
            if (playmakerExitEvents[(int)currentStunt] != null)
            {
                TFJumpStats.TrickType type;
                TDBitmap icon;
                if (stuntsStage == 1)
                {
                    type = TFJumpStats.TrickType.stunt;
                    icon = stuntIconBitmap[(int)currentStunt];
                }
                else
                {
                    type = TFJumpStats.TrickType.stuntStage2;
                    icon = stuntStage2IconBitmap[(int)currentStunt];
                }
                string caption = GetStuntString(currentStunt, stuntsStage == 2);
                // The petrol receives the score that the bank returns minus the amount already
                // reported; e.g. a return of 457 after 457 were reported adds nothing.
                int score = UtilsMonoSceneSingleton<TFJumpStats>.Instance.AddStuntScore(currentStuntPoints, caption, type, null, null, icon, TFPickuUp.PickUpType.Max);
                AddFuel(score, false);
                // Zeroed so that the next stunt's deltas start from nothing.
                currentStuntPoints = 0;
                previousStuntScore = 0;
                if (stuntsStage == 1)
                {
                    riderFSM.SendEvent(playmakerExitEvents[(int)currentStunt]);
                }
                if (newMessageObjects[stuntNumber - 1] != null)
                {
                    newMessageObjects[stuntNumber - 1].CompleteScore();
                }
            }
            // Runs whether or not an exit event exists, so leaving a stunt always clears the stage
            // and the drag.
            currentStunt = TFStunts.Stunts.max;
            stuntsStage = 0;
            SetDefaultAirResistance();
            // The colliders stay bone-driven until Update sees an idle clip.
            waitingToDisableAnimWheelColliders = true;
            riderAnims.ExitTrick();
        }
    }

    /// <summary>
    /// Slams reuse the bone-driven wheel colliders; ExitSlam only flags them for release.
    /// </summary>
    public void EnterSlam()
    {
        EnableAnimWheelColliders();
    }

    public void ExitSlam()
    {
        waitingToDisableAnimWheelColliders = true;
    }

    /// <summary>
    /// False with no stunt. Otherwise stage two must be unlocked, unless the tutorial is waiting
    /// for stage two.
    /// </summary>
    public bool DoesCurrentStuntHaveSecondStage(bool waitingForTutorialStage2)
    {
        if (currentStunt == TFStunts.Stunts.max || playmakerStage2Events[(int)currentStunt] == null)
        {
            return false;
        }
        if (!IsStuntUnlocked(currentStunt, 2) && !waitingForTutorialStage2)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Requires an active stunt that has run at least minStuntTime (0.2 s).
    /// </summary>
    public bool CanExitStunt()
    {
        if (currentStunt != TFStunts.Stunts.max && inStuntTime >= minStuntTime)
        {
            return true;
        }
        return false;
    }

    public bool IsInStunt()
    {
        if (currentStunt == TFStunts.Stunts.max)
        {
            return false;
        }
        return true;
    }

    public TFStunts.Stunts GetCurrentStunt()
    {
        return currentStunt;
    }

    public int GetCurrentStuntStage()
    {
        return stuntsStage;
    }

    /// <summary>
    /// Upgrades the running stunt to stage two, once only; it needs an active stunt and its popup
    /// at stuntNumber - 1. The stage-two bonus is added to the running total.
    /// </summary>
    public void EnterStage2()
    {
        if (stuntsStage != 2)
        {
            currentStuntPoints += initialStuntStage2Scores[(int)currentStunt];
            if (playmakerStage2Events[(int)currentStunt] != null)
            {
                riderFSM.SendEvent(playmakerStage2Events[(int)currentStunt]);
                if (stuntStage2IconBitmap[(int)currentStunt] != null)
                {
                    newMessageObjects[stuntNumber - 1].transform.Find("Message Icon").GetComponent<TDQStretch>().Bitmap = stuntStage2IconBitmap[(int)currentStunt];
                }
                newMessageObjects[stuntNumber - 1].ShowStar();
            }
            stuntsStage = 2;
            UtilsMonoSceneSingleton<TFJumpStats>.Instance.StartTrick(TFJumpStats.TrickType.stuntStage2);
            riderAnims.StartTrick();
            // Not firstPoints, so only the bonus is forwarded: superman at 207 rises to 457 and
            // reports 250.
            AddFuel(currentStuntPoints, false);
            if (StuntPerformedEvent != null && !UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.IsInTutorial())
            {
                StuntPerformedEvent(currentStunt, true);
            }
            TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.stuntsStage2, 1f, (int)currentStunt);
            IncStuntStats(currentStunt, true);
            int stuntStat = GetStuntStat(currentStunt, true);
            if (stuntStat == 1)
            {
                UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayCrowdReaction(TFSoundMgr.CrowdReactionType.good);
            }
            UtilsMonoSingleton<TFLevelAnnouncer>.Instance.EnterStunt(currentStunt, true);
        }
    }

    private void AlterAirResistance()
    {
        if (!alterDrag)
        {
            return;
        }
        if (IsInStunt())
        {
            // drag stays 0 unless the stage is 1 or 2.
            float drag = 0f;
            if (stuntsStage == 1)
            {
                drag = CalculateAirDrag(stageOneAirResistance[(int)currentStunt]);
                carControl.SetAirDrag(drag);
            }
            else if (stuntsStage == 2)
            {
                drag = CalculateAirDrag(stageTwoAirResistance[(int)currentStunt]);
                carControl.SetAirDrag(drag);
            }
            // Projected drag below 0.5 requests the drag effect.
            if (drag < 0.5f)
            {
                ShowDragEffect();
            }
        }
        else
        {
            SetDefaultAirResistance();
        }
    }

    private void ShowDragEffect()
    {
    }

    private void HideDragEffect()
    {
    }

    /// <summary>
    /// Builds (x, y, 0), rotates it about z by the bike's physical rotation in degrees, and returns
    /// the absolute dot product with the unit velocity. At rotation 0, superman (0.3, 1.5) gives
    /// 0.3 when moving along +x and 1.5 when moving straight down. A zero velocity normalizes to
    /// zero and gives 0.
    /// </summary>
    private float CalcDrag(UnityEngine.Vector2 stuntDrag)
    {
        newDrag.Set(stuntDrag.x, stuntDrag.y, 0f);
        float physicalRotation = bikeRotation.GetPhysicalRotation();
        UnityEngine.Quaternion quaternion = UnityEngine.Quaternion.AngleAxis(physicalRotation, new UnityEngine.Vector3(0f, 0f, 1f));
        UnityEngine.Vector3 direction = quaternion * newDrag;
        UnityEngine.Rigidbody rigidbody = carControl.BikeRigidBody();
        UnityEngine.Vector3 velocity = rigidbody.velocity;
        return UnityEngine.Mathf.Abs(UnityEngine.Vector3.Dot(velocity.normalized, direction));
    }

    /// <summary>
    /// Also evaluates the vector with x negated and keeps the larger value. Example at rotation 0,
    /// moving diagonally (0.707, 0.707): superman gives 0.21 + 1.06 = 1.27 and mirrored 0.85, so
    /// 1.27 is used.
    /// </summary>
    private float CalculateAirDrag(UnityEngine.Vector2 stuntDrag)
    {
        float drag = CalcDrag(stuntDrag);
        stuntDrag.x = 0f - stuntDrag.x;
        float mirroredDrag = CalcDrag(stuntDrag);
        return UnityEngine.Mathf.Max(drag, mirroredDrag);
    }

    private void SetDefaultAirResistance()
    {
        carControl.ResetAirDrag();
    }

    /// <summary>
    /// Returns to the no-stunt state and restarts the popup ring at slot 0; resetAll also creates
    /// any missing popups from the prefab and resets all six.
    /// </summary>
    public void Reset(bool resetAll)
    {
        HideDragEffect();
        stuntNumber = 0;
        currentStunt = TFStunts.Stunts.max;
        inStuntTime = 0f;
        currentStuntPoints = 0;
        previousStuntScore = 0;
        stuntsStage = 0;
        SetDefaultAirResistance();
        DisableAnimWheelColliders();
        riderAnims.Reset();
        if (resetAll)
        {
            for (int i = 0; i < newMessageObjects.Length; i++)
            {
                if (newMessageObjects[i] == null && (bool)scoreMessagePrefab)
                {
                    // Spawned at x = -1000 with no rotation.
                    UnityEngine.GameObject message = UnityEngine.Object.Instantiate(scoreMessagePrefab, new UnityEngine.Vector3(-1000f, 0f, 0f), UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
                    newMessageObjects[i] = message.GetComponent<MessageObject>();
                }
                if (newMessageObjects[i] != null)
                {
                    newMessageObjects[i].Reset();
                }
            }
        }
    }

    /// <summary>
    /// Interrupts every popup, reports the bail for the current stage, and resets without
    /// rebuilding the popups.
    /// </summary>
    public void StuntBailed()
    {
        if (IsInStunt())
        {
            for (int i = 0; i < newMessageObjects.Length; i++)
            {
                if (newMessageObjects[i] != null)
                {
                    newMessageObjects[i].InterruptScore();
                }
            }
            if (stuntsStage == 1)
            {
                UtilsMonoSceneSingleton<TFJumpStats>.Instance.TrickBailed(TFJumpStats.TrickType.stunt);
            }
            else if (stuntsStage == 2)
            {
                UtilsMonoSceneSingleton<TFJumpStats>.Instance.TrickBailed(TFJumpStats.TrickType.stuntStage2);
            }
            Reset(false);
        }
        // Called even when no stunt was running.
        bikeRotation.Bailed();
    }

    /// <summary>
    /// One tick: superman goes from 200 to 207, and AddFuel forwards 7.
    /// </summary>
    private void AddPoints()
    {
        currentStuntPoints += extraStuntScore[(int)currentStunt];
        AddFuel(currentStuntPoints, false);
    }

    private void UpdateWheelColliders()
    {
        if (usingAnimColliders)
        {
            // The bone named "Wheel Front" drives frontWheel and "Wheel Back" drives backWheel.
            UnityEngine.Transform boneTransform = boneAnimation.GetBoneTransform("Wheel Front");
            UnityEngine.Transform boneTransform2 = boneAnimation.GetBoneTransform("Wheel Back");
            backWheel.transform.position = boneTransform2.position;
            frontWheel.transform.position = boneTransform.position;
        }
    }

    /// <summary>
    /// Positions are snapped to the bones before the colliders are enabled, so they don't start
    /// from where they were last left.
    /// </summary>
    private void EnableAnimWheelColliders()
    {
        usingAnimColliders = true;
        UnityEngine.Transform boneTransform = boneAnimation.GetBoneTransform("Wheel Front");
        UnityEngine.Transform boneTransform2 = boneAnimation.GetBoneTransform("Wheel Back");
        backWheel.transform.position = boneTransform2.position;
        frontWheel.transform.position = boneTransform.position;
        backWheel.enabled = true;
        frontWheel.enabled = true;
        carVisuals.SetUseAnimWheels(true);
    }

    /// <summary>
    /// Also clears the pending-release flag, so Update stops checking.
    /// </summary>
    private void DisableAnimWheelColliders()
    {
        usingAnimColliders = false;
        backWheel.enabled = false;
        frontWheel.enabled = false;
        carVisuals.SetUseAnimWheels(false);
        waitingToDisableAnimWheelColliders = false;
    }

    public static bool AnyStage2StuntsUnlocked()
    {
        for (int i = 0; i < 4; i++)
        {
            TFStunts.Stunts stunt = (TFStunts.Stunts)i;
            if (IsStuntUnlocked(stunt, 2))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Requires both stages of all four stunts to be unlocked.
    /// </summary>
    public static bool AreAllStuntsUnlocked()
    {
        for (int i = 0; i < 4; i++)
        {
            TFStunts.Stunts stunt = (TFStunts.Stunts)i;
            for (int j = 1; j <= 2; j++)
            {
                if (!IsStuntUnlocked(stunt, j))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Scans all eight stunt stages, counting unlocked ones and the total, and keeps the locked one
    /// with the lowest level. Strict &lt; keeps the earlier entry on ties. With nothing unlocked it
    /// returns superman stage 1 (coffin also needs level 1 but loses the tie), numUnlocked 0 and
    /// total 8. It returns null when everything is unlocked.
    /// </summary>
    public static TFStunts.StuntDef NextStuntToUnlock(out int numUnlocked, out int totalAvailiable)
    {
        bool found = false;
        totalAvailiable = 0;
        numUnlocked = 0;
        int lowestLevel = 10000;
        for (int i = 0; i < 4; i++)
        {
            TFStunts.Stunts stunt = (TFStunts.Stunts)i;
            for (int j = 1; j <= 2; j++)
            {
                if (!IsStuntUnlocked(stunt, j))
                {
                    int unlockLevel = stage1StuntUnlocks[i];
                    if (j == 2)
                    {
                        unlockLevel = stage2StuntUnlocks[i];
                    }
                    if (unlockLevel < lowestLevel)
                    {
                        lowestLevel = unlockLevel;
                        def.Set((TFStunts.Stunts)i, j);
                        found = true;
                    }
                }
                else
                {
                    numUnlocked++;
                }
                totalAvailiable++;
            }
        }
        if (found)
        {
            return def;
        }
        return null;
    }

    public static void PickRandomStunt(bool unlockedOnly, bool includeForStage2Stunts, out TFStunts.Stunts stunt, out bool stage2)
    {
        int eligible = 0;
        int maxStage;
        if (includeForStage2Stunts)
        {
            maxStage = 2;
        }
        else
        {
            maxStage = 1;
        }
        stunt = TFStunts.Stunts.max;
        stage2 = false;
        for (int i = 0; i < 4; i++)
        {
            for (int j = 1; j <= maxStage; j++)
            {
                bool unlocked = IsStuntUnlocked((TFStunts.Stunts)i, j);
                bool forSale = IsStuntAvailableForPurchase((TFStunts.Stunts)i, j);
                // An entry qualifies if unlocked, or if for sale when locked entries are allowed;
                // IsStuntAvailableForPurchase returns false, so only unlocked stages qualify here.
                if ((forSale && !unlockedOnly) || unlocked)
                {
                    eligible++;
                }
            }
        }
        // With nothing eligible, the outputs stay max and false.
        if (eligible <= 0)
        {
            return;
        }
        // The int overload excludes the upper bound, so pick lies in 0 to eligible - 1.
        int pick = UnityEngine.Random.Range(0, eligible);
        eligible = 0;
        for (int k = 0; k < 4; k++)
        {
            for (int l = 1; l <= maxStage; l++)
            {
                bool unlocked = IsStuntUnlocked((TFStunts.Stunts)k, l);
                bool forSale = IsStuntAvailableForPurchase((TFStunts.Stunts)k, l);
                // This is the exact negation of the first pass's test, so the pick-th entry
                // counted here is the one counted pick-th before.
                if ((!forSale || unlockedOnly) && !unlocked)
                {
                    continue;
                }
                if (eligible == pick)
                {
                    stunt = (TFStunts.Stunts)k;
                    if (l == 1)
                    {
                        stage2 = false;
                    }
                    else
                    {
                        stage2 = true;
                    }
                    return;
                }
                eligible++;
            }
        }
    }

    public static bool IsStuntUnlocked(TFStunts.Stunts stunt, int stuntStage)
    {
        // A missing key reads 0, which means locked.
        return TDPlayerPrefs.GetInt(GetStuntKey(stunt, stuntStage), 0) == 1;
    }

    /// <summary>
    /// Persists the flag, then refills the shared def and hands it to the achievement check.
    /// </summary>
    public static void UnlockStunt(TFStunts.Stunts stunt, int stuntStage)
    {
        TDPlayerPrefs.SetInt(GetStuntKey(stunt, stuntStage), 1);
        def.Set(stunt, stuntStage);
        TFStuntBoughtAchievement.Award(def);
    }

    public static bool IsStuntAvailableForPurchase(TFStunts.Stunts stunt, int stuntStage)
    {
        return false;
    }

    /// <summary>
    /// Any stage other than 1 reads the stage-two table.
    /// </summary>
    public static int GetLevelNeededForStunt(TFStunts.Stunts stunt, int stuntStage)
    {
        if (stuntStage == 1)
        {
            return stage1StuntUnlocks[(int)stunt];
        }
        return stage2StuntUnlocks[(int)stunt];
    }

    /// <summary>
    /// Returns the first match, walking stunts in index order and checking stage one before stage
    /// two; level 1 reports only superman, although coffin also unlocks at level 1.
    /// </summary>
    public static bool StuntUnlocked(int level, out TFStunts.Stunts stunt, out int stage)
    {
        stunt = TFStunts.Stunts.max;
        stage = 0;
        for (int i = 0; i < 4; i++)
        {
            if (stage1StuntUnlocks[i] == level)
            {
                stunt = (TFStunts.Stunts)i;
                stage = 1;
                return true;
            }
            if (stage2StuntUnlocks[i] == level)
            {
                stunt = (TFStunts.Stunts)i;
                stage = 2;
                return true;
            }
        }
        return false;
    }

    public static void UnlockAll()
    {
        for (int i = 0; i < 4; i++)
        {
            TFStunts.Stunts stunt = (TFStunts.Stunts)i;
            UnlockStunt(stunt, 1);
            UnlockStunt(stunt, 2);
        }
    }

    /// <summary>
    /// E.g. cliff stage 2 gives "StuntCliff2"; GetStuntFromID can read such keys back.
    /// </summary>
    public static string GetStuntKey(TFStunts.Stunts stunt, int stuntStage)
    {
        return "Stunt" + playmakerStartEvents[(int)stunt] + stuntStage;
    }

    public static bool IsRotationUnlocked(TFBikeRotation.RotationType type)
    {
        return TDPlayerPrefs.GetInt(GetRotationKey(type), 0) == 1;
    }

    public static void UnlockRotation(TFBikeRotation.RotationType type)
    {
        TDPlayerPrefs.SetInt(GetRotationKey(type), 1);
    }

    /// <summary>
    /// Only forward and backward have keys; any other type yields string.Empty.
    /// </summary>
    private static string GetRotationKey(TFBikeRotation.RotationType type)
    {
        string result;
        if (type == TFBikeRotation.RotationType.forward)
        {
            result = "StuntRotationFwd";
        }
        else if (type == TFBikeRotation.RotationType.backward)
        {
            result = "StuntRotationBwd";
        }
        else
        {
            result = string.Empty;
        }
        return result;
    }

    /// <summary>
    /// Rotation takes precedence; with a rotation set, the stage is only checked to log the error.
    /// </summary>
    public static string GetStuntString(TFStunts.StuntDef stunt)
    {
        if (stunt.rotation != TFBikeRotation.RotationType.none)
        {
            if (stunt.stage != 0)
            {
                UnityEngine.Debug.LogError("GetStuntString does not support rotation + stunt at the same time.");
            }
            switch (stunt.rotation)
            {
                case TFBikeRotation.RotationType.forward:
                    return Language.Get("Title_ForwardRotation");
                case TFBikeRotation.RotationType.backward:
                    return Language.Get("Title_BackwardRotation");
                default:
                    return Language.Get("Title_Rotation");
            }
        }
        return GetStuntString(stunt.stunt, stunt.Stage2);
    }

    public static string GetStuntString(TFStunts.Stunts stunt, bool stage2)
    {
        string key = stuntStrings[(int)stunt];
        if (stage2)
        {
            key += "_2";
        }
        return Language.Get(key);
    }

    public int GetInitialStuntPoints(TFStunts.Stunts stunt, bool stage2)
    {
        int result = 0;
        if (!stage2)
        {
            result = initialStuntScores[(int)stunt];
        }
        else
        {
            result = initialStuntStage2Scores[(int)stunt];
        }
        return result;
    }

    /// <summary>
    /// Ticks per second times points per tick, e.g. superman 7 × 10 = 70.
    /// </summary>
    public int GetStuntsPointsPerSecond(TFStunts.Stunts stunt)
    {
        float ticksPerSecond = 10f;
        float points = extraStuntScore[(int)stunt];
        points *= ticksPerSecond;
        return (int)points;
    }

    /// <summary>
    /// Ratio of the stunt's x drag to the car's default air drag, returned as 1 - ratio when below
    /// 1. With a default of 1, superman stage one gives 0.7 and cliff gives 1.8.
    /// </summary>
    public float GetDragChange(TFStunts.Stunts stunt, bool stage2)
    {
        float x;
        float defaultAirDrag = carControl.GetDefaultAirDrag();
        if (!stage2)
        {
            x = stageOneAirResistance[(int)stunt].x;
        }
        else
        {
            x = stageTwoAirResistance[(int)stunt].x;
        }
        float ratio = x / defaultAirDrag;
        if (ratio < 1f)
        {
            return 1f - ratio;
        }
        return ratio;
    }

    /// <summary>
    /// Counts only outside the tutorial.
    /// </summary>
    private void IncStuntStats(TFStunts.Stunts stunt, bool stage2)
    {
        if (!UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.IsInTutorial())
        {
            int count = GetStuntStat(stunt, stage2);
            count++;
            TDPlayerPrefs.SetInt(GetStuntStatString(stunt, stage2), count);
        }
    }

    private int GetStuntStat(TFStunts.Stunts stunt, bool stage2)
    {
        return TDPlayerPrefs.GetInt(GetStuntStatString(stunt, stage2), 0);
    }

    /// <summary>
    /// The key is whatever Language.Get returns for the title, followed by "Stat".
    /// </summary>
    private string GetStuntStatString(TFStunts.Stunts stunt, bool stage2)
    {
        string text = GetStuntString(stunt, stage2);
        text += "Stat";
        return text;
    }

    /// <summary>
    /// Capitalises each enum name and tests it as a substring of id, letting the last match win; no
    /// match leaves max. Any "2" in id selects stage two, so "StuntCliff2" gives cliff with stage2
    /// true and "StuntCliff1" gives cliff with stage2 false.
    /// </summary>
    public static void GetStuntFromID(string id, out TFStunts.Stunts stunt, out bool stage2)
    {
        stunt = TFStunts.Stunts.max;
        for (int i = 0; i < 4; i++)
        {
            TFStunts.Stunts candidate = (TFStunts.Stunts)i;
            string stuntName = candidate.ToString();
            stuntName = char.ToUpper(stuntName[0]) + stuntName.Substring(1);
            if (id.Contains(stuntName))
            {
                stunt = candidate;
            }
        }
        if (id.Contains("2"))
        {
            stage2 = true;
        }
        else
        {
            stage2 = false;
        }
    }

    /// <summary>
    /// Forwards only the growth since the last call; firstPoints restarts from 0. Example: 200
    /// entry, a 207 tick, then 457 at stage two send 200, 7 and 250.
    /// </summary>
    private void AddFuel(int currentScore, bool firstPoints)
    {
        if (firstPoints)
        {
            previousStuntScore = 0;
        }
        UtilsMonoSceneSingleton<TFGameMgr>.Instance.BikePetrol.StuntScored(currentScore - previousStuntScore, currentStunt, stuntsStage, firstPoints);
        previousStuntScore = currentScore;
    }
}
