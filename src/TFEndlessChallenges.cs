/*
 * Runs the timed sequence of endless-mode goals. Once a run starts, Update waits
 * timeBetweenChallenges, picks a challenge type different from the last one, enables and
 * configures the matching challenge component on this object, and times it against challengeTimes.
 * Each frame it polls the level definition's goals: a completed goal feeds EndlessGoalsBoost and
 * schedules the next pick, while an expired one reports a failed requirement. When the boost
 * reports all requirements met, generation holds on the boost button until GoalRewardActivated
 * resumes it. Restart must run before StartRun, because it caches the level definition and adds
 * the challenge components that the generators look up.
 */
using UnityEngine;

public class TFEndlessChallenges : MonoBehaviour
{ 
    public enum ChallengeType
    {
        None,
        Stunt,
        Rotation,
        Multiplier,
        Obstacle,
        Coins,
        Max
    };

    /// <summary>
    /// Gates Update entirely; StartRun sets it, and Restart and EndRun clear it.
    /// </summary>
    bool generateChallanges = false;
    /// <summary>
    /// Delay between the last requirement completing and the boost being shown.
    /// </summary>
    const float showBoostTime = 0.5f;
    /// <summary>
    /// Retry delay used when GenerateChallenge returns None, e.g. when no stunt is left to pick.
    /// </summary>
    const float noChallangeTime = 10.0f;
    const float timeBetweenChallenges = 5.0f;
    const int numStarterChallenges = 2;
    /// <summary>
    /// Floor on every time limit; only coin challenges and failed stunt picks fall below it.
    /// </summary>
    const float minChallangeTime = 10.0f;

    /// <summary>
    /// Time limit in seconds, indexed by ChallengeType; the Coins entry is per coin, so 20 coins
    /// give 30 seconds.
    /// </summary>
    float[] challengeTimes = { 0.0f, 30.0f, 30.0f, 30.0f, 40.0f, 1.5f };
    /// <summary>
    /// Completions per type in the current run, zeroed by StartRun; the generators read them to
    /// ramp up difficulty.
    /// </summary>
    int[] challengesCompleted = new int[(int)ChallengeType.Max];

    /// <summary>
    /// Goal list fetched at the start of each generating frame; ChallengesExpired reads it, so it
    /// must only be called from Update after that fetch.
    /// </summary>
    TFChallengeBase[] newGeneratedChallenges = null;
    /// <summary>
    /// Countdown to the next pick or to showing the boost; 0 means a challenge is in progress and
    /// no countdown is running.
    /// </summary>
    float timeToNextChallenge = 0.0f;
    float timeToCompleteChallenge = 0.0f;
    TFLevelDefinition levelDef;
    /// <summary>
    /// Kept across StartRun when reRun is true, unlike the per-type counts.
    /// </summary>
    int totalChallengesCompleted;
    ChallengeType currentChallange = ChallengeType.None;
    /// <summary>
    /// Type of the last finished challenge, which the next pick excludes.
    /// </summary>
    ChallengeType previousChallenge = ChallengeType.None;
    const int coinMultiplier = 5;
    const int minCoins = 1;
    const int maxCoins = 10;
    /// <summary>
    /// Set once every requirement is completed and cleared by GoalRewardActivated; while it is set,
    /// Update neither times nor polls challenges.
    /// </summary>
    bool boostActive = false;

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        EndlessGoalsBoost.goalsRewardCallBack += this.GoalRewardActivated;
    }

    void OnDisable()
    {
        EndlessGoalsBoost.goalsRewardCallBack -= this.GoalRewardActivated;
    }

    /// <summary>
    /// Callback from EndlessGoalsBoost. Clearing boostActive and restarting the 5 second countdown
    /// is what releases Update from the boost hold so it picks again.
    /// </summary>
    void GoalRewardActivated()
    {
        boostActive = false;
        UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.HideRequirements(0.05f, 0.3f);
        timeToNextChallenge = timeBetweenChallenges;

        UtilsMonoSceneSingleton<TFGameMgr>.Instance.GoalsRewardTriggered();
    }

    // Update is called once per frame
    void Update()
    {
        if (!generateChallanges)
        {
            return;
        }

        // Fetched anew every frame, because the polling branch below sets it to null when done.
        newGeneratedChallenges = levelDef.GetGoals();

        if (timeToNextChallenge > 0.0f)
        {
            timeToNextChallenge -= Time.deltaTime;

            if (timeToNextChallenge <= 0.0f)
            {
                // Boost path: shows the boost button and refreshed requirements, then leaves the
                // countdown at or below zero with boostActive still set, so neither branch runs
                // again until GoalRewardActivated resets them.
                if (boostActive)
                {
                    UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.AbortShake();
                    UtilsMonoSceneSingleton<TFGameMgr>.Instance.GoalsBoost.ActiveBoostBtn(true);
                    levelDef.UpdateLevelGoals();
                    UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.AddRequirements();
                    UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.ShowRequirements(false);
                }
                else
                {
                    UtilsMonoSceneSingleton<TFGameMgr>.Instance.GoalsBoost.ActiveBoostBtn(false);
                    currentChallange = GenerateChallenge();

                    // A zero countdown with a current challenge means it is in progress; None
                    // retries after noChallangeTime.
                    if (currentChallange != ChallengeType.None)
                    {
                        timeToNextChallenge = 0.0f;
                    }
                    else
                    {
                        timeToNextChallenge = noChallangeTime;
                    }
                }
            }
        }
        else if (!boostActive)
        {
            // Counts down the time limit and clamps it to exactly 0 on expiry, since TimeExpired
            // and ChallengesExpired test for 0.
            if (currentChallange != ChallengeType.None && timeToCompleteChallenge > 0.0f)
            {
                timeToCompleteChallenge -= Time.deltaTime;

                if (timeToCompleteChallenge <= 0.0f)
                {
                    timeToCompleteChallenge = 0.0f;
                    ChallengesExpired();
                }

                UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.SetRemainingTime(timeToCompleteChallenge);
            }

            int notCompleted = 0;
            for (int i = 0; i < newGeneratedChallenges.Length; i++)
            {
                if (newGeneratedChallenges[i])
                {
                    if (!newGeneratedChallenges[i].HasBeenCompleted())
                    {
                        notCompleted++;
                    }
                    else
                    {
                        UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.HideRequirements(false);
                        newGeneratedChallenges[i].enabled = false;
                        // May set boostActive and a 0.5 second countdown if this completion fills
                        // the boost.
                        ChallengeCompleted();
                        // The count must be raised before currentChallange is cleared, or it would
                        // land in the None slot.
                        ++challengesCompleted[(int)currentChallange];
                        previousChallenge = currentChallange;
                        currentChallange = ChallengeType.None;
                    }
                }
            }

            // The exact-zero test keeps a countdown set earlier this frame, such as the boost
            // delay or the expiry delay, from being replaced; otherwise the next pick comes
            // timeBetweenChallenges later.
            if (notCompleted == 0 && timeToNextChallenge == 0.0f)
            {
                timeToNextChallenge = timeBetweenChallenges;
            }

            newGeneratedChallenges = null;
        }
    }

    /// <summary>
    /// Makes sure one component per challenge type exists on this object, adding any that are
    /// absent, and leaves each disabled; None and Max fall through the switch. The Generate methods
    /// fetch these with GetComponent and do not check for null.
    /// </summary>
    void CreateAndDisableChallenges()
    {
        for (int i = 0; i < (int)ChallengeType.Max; i++)
        {
            switch ((ChallengeType)i)
            {
                case ChallengeType.Stunt:
                    {
                        TFChallengePerformStunt chall = gameObject.GetComponent<TFChallengePerformStunt>();

                        if (chall)
                        {
                            chall.enabled = false;
                        }
                        else
                        {
                            chall = gameObject.AddComponent<TFChallengePerformStunt>();
                            chall.enabled = false;
                        }
                    }
                    break;
                case ChallengeType.Rotation:
                    {
                        TFChallengeRotation chall = gameObject.GetComponent<TFChallengeRotation>();

                        if (chall)
                        {
                            chall.enabled = false;
                        }
                        else
                        {
                            chall = gameObject.AddComponent<TFChallengeRotation>();
                            chall.enabled = false;
                        }
                    }
                    break;
                case ChallengeType.Multiplier:
                    {
                        TFChallengeMultiplier chall = gameObject.GetComponent<TFChallengeMultiplier>();

                        if (chall)
                        {
                            chall.enabled = false;
                        }
                        else
                        {
                            chall = gameObject.AddComponent<TFChallengeMultiplier>();
                            chall.enabled = false;
                        }
                    }
                    break;
                case ChallengeType.Obstacle:
                    {
                        TFChallengeObstacle chall = gameObject.GetComponent<TFChallengeObstacle>();

                        if (chall)
                        {
                            chall.enabled = false;
                        }
                        else
                        {
                            chall = gameObject.AddComponent<TFChallengeObstacle>();
                            chall.enabled = false;
                        }
                    }
                    break;
                case ChallengeType.Coins:
                    {
                        TFChallengeCoins chall = gameObject.GetComponent<TFChallengeCoins>();

                        if (chall)
                        {
                            chall.enabled = false;
                        }
                        else
                        {
                            chall = gameObject.AddComponent<TFChallengeCoins>();
                            chall.enabled = false;
                        }
                    }
                    break;
            }
        }

    }

    /// <summary>
    /// Prepares a new level: clears timers and state, caches the level definition that Update
    /// reads, and builds the challenge components and the requirement HUD. Generation stays off
    /// until StartRun.
    /// </summary>
    public void Restart()
    {
        generateChallanges = false;
        timeToNextChallenge = 0.0f;
        timeToCompleteChallenge = 0.0f;
        levelDef = GetComponent<TFLevelDefinition>();
        currentChallange = ChallengeType.None;
        previousChallenge = ChallengeType.None;

        CreateAndDisableChallenges();

        levelDef.UpdateLevelGoals();
        UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.AddRequirements();
        UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.ShowRequirements(false);
        UtilsMonoSceneSingleton<TFGameMgr>.Instance.GoalsBoost.Reset();
        boostActive = false;
    }

    /// <summary>
    /// Turns generation on with the first pick timeBetweenChallenges ahead. The per-type counts are
    /// always zeroed, so the difficulty ramps restart even when reRun keeps the run total.
    /// </summary>
    public void StartRun(bool reRun)
    {
        UtilsMonoSceneSingleton<TFGameMgr>.Instance.GoalsBoost.Reset();
        boostActive = false;
        generateChallanges = true;
        if (!reRun)
        {
            totalChallengesCompleted = 0;
        }
        timeToNextChallenge = timeBetweenChallenges;
        currentChallange = ChallengeType.None;

        for (int i = 0; i < (int)ChallengeType.Max; i++)
        {
            challengesCompleted[i] = 0;
        }
    }

    /// <summary>
    /// Stops generation and disables every TFChallengeBase component on this object, whatever its
    /// type.
    /// </summary>
    public void EndRun()
    {
        generateChallanges = false;

        //just disable any of these challenges that were active
        TFChallengeBase[] components = gameObject.GetComponents<TFChallengeBase>();
        for (int i = 0; i < components.Length; ++i)
        {
            components[i].enabled = false;
        }
        UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.HideRequirements(false);
    }

    /// <summary>
    /// True only while a challenge is current and its timer sits at exactly 0.
    /// </summary>
    public bool TimeExpired()
    {
        if (currentChallange != ChallengeType.None && timeToCompleteChallenge == 0.0f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called from Update in the frame the timer reaches 0. Schedules the next pick, then disables
    /// each non-null goal and calls FailRequirement once for each of them.
    /// </summary>
    void ChallengesExpired()
    {
        if (currentChallange != ChallengeType.None && timeToCompleteChallenge == 0.0f)
        {
            timeToNextChallenge = timeBetweenChallenges;
            UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.HideRequirements(false);

            for (int i = 0; i < newGeneratedChallenges.Length; i++)
            {
                if (newGeneratedChallenges[i])
                {
                    newGeneratedChallenges[i].enabled = false;
                    previousChallenge = currentChallange;
                    currentChallange = ChallengeType.None;
                    ChallengeFailed();
                }
            }
        }
    }

    /// <summary>
    /// Chooses, configures and enables the next challenge, sets timeToCompleteChallenge and
    /// refreshes the HUD; returns None when no stunt can be picked.
    /// </summary>
    ChallengeType GenerateChallenge()
    {
        ChallengeType newChallenge = ChallengeType.None;
        timeToCompleteChallenge = 0.0f;
        // Range excludes the upper bound, so this picks 0 to Max-2, or 1 to Max-2 once there was a
        // previous type; the increment below shifts values at or above previousChallenge up by
        // one, skipping the previous type. E.g. previous Rotation (2): a roll of 2 becomes
        // Multiplier, a roll of 1 stays Stunt.
        newChallenge = (ChallengeType)Random.Range(previousChallenge == ChallengeType.None ? 0 : 1, (int)ChallengeType.Max - 1);

        //Don't pick the same as the previous one
        if (newChallenge >= previousChallenge)
        {
            // With no previous type every roll shifts, so rolls 0 to 4 map to Stunt through Coins,
            // and neither None nor Max can come out.
            newChallenge++;
        }

        if (newChallenge == ChallengeType.Stunt)
        {
            if (GenerateStuntChallenge())
            {
                timeToCompleteChallenge = challengeTimes[(int)newChallenge];
            }
            else
            {
                // A failed stunt pick returns None, so Update waits noChallangeTime before trying
                // again.
                newChallenge = ChallengeType.None;
            }
        }
        else if (newChallenge == ChallengeType.Rotation)
        {
            GenerateRotationChallenge();
            timeToCompleteChallenge = challengeTimes[(int)newChallenge];
        }
        else if (newChallenge == ChallengeType.Multiplier)
        {
            GenerateMultiplierChallange();
            timeToCompleteChallenge = challengeTimes[(int)newChallenge];
        }
        else if (newChallenge == ChallengeType.Obstacle)
        {
            GenerateObstacleChallange();
            timeToCompleteChallenge = challengeTimes[(int)newChallenge];
        }
        else if (newChallenge == ChallengeType.Coins)
        {
            int coins = GenerateCoinChallange();
            // E.g. 15 coins give 22.5 seconds, while 5 coins give 7.5, which is raised to 10
            // below.
            timeToCompleteChallenge = challengeTimes[(int)newChallenge] * coins;
        }

        // The fixed limits of 30 and 40 seconds already exceed this floor.
        if (timeToCompleteChallenge < minChallangeTime)
        {
            timeToCompleteChallenge = minChallangeTime;
        }

        // Skipped for None, so a failed pick adds no new requirements.
        if (levelDef && newChallenge != ChallengeType.None)
        {
            levelDef.UpdateLevelGoals();
            UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.AddRequirements();
            UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.ShowRequirements(false);
        }

        return newChallenge;
    }

    bool GenerateStuntChallenge()
    {
        TFStunts.Stunts stunt;
        bool performStage2;

        //Pick the type of stunt based on the number of challenges that have been
        //completed so far. This allows the game to ramp the difficulty up slowly as
        //the player progresses
        bool allowStage2 = false;
        if(challengesCompleted[(int)ChallengeType.Stunt] >= numStarterChallenges)
        {
            allowStage2 = true;
        }

        bool canRepeatSimpleStunt = false;
        // Repeating a simple stunt is allowed only for the first stunt challenge of a run.
        if(challengesCompleted[(int)ChallengeType.Stunt] == 0)
        {
            canRepeatSimpleStunt = true;
        }

        TFStunts.PickRandomStunt(canRepeatSimpleStunt, allowStage2, out stunt, out performStage2);

        //We might get back a failure if all the stunts have been performed
        if (stunt == TFStunts.Stunts.max)
        {
            return false;
        }

        // The component was added disabled by CreateAndDisableChallenges; here it is enabled and
        // reset before the stunt fields are written.
        TFChallengePerformStunt performStuntChallenge = gameObject.GetComponent<TFChallengePerformStunt>();
        performStuntChallenge.enabled = true;
        performStuntChallenge.ResetEndlessChallenge();
        performStuntChallenge.stuntToPerform = stunt;
        performStuntChallenge.performStage2 = performStage2;
        return true;
    }

    void GenerateRotationChallenge()
    {
        int angleRequired;

        if (challengesCompleted[(int)ChallengeType.Rotation] < numStarterChallenges)
        {
            angleRequired = 1;
        }
        else
        {
            // Integer Random.Range excludes the upper bound, so this gives 1 or 2 turns, i.e. 360
            // or 720 degrees; the first two rotation challenges of a run always need 360.
            angleRequired = Random.Range(1, 3);
        }

        TFChallengeRotation rotationChallenge = gameObject.GetComponent<TFChallengeRotation>();
        rotationChallenge.enabled = true;
        rotationChallenge.ResetEndlessChallenge();
        rotationChallenge.angleRequired = angleRequired * 360;
        rotationChallenge.requiredRotationType = TFBikeRotation.ChooseRandomRotationType();
    }

    void GenerateMultiplierChallange()
    {
        TFChallengeMultiplier multiplierChallenge = gameObject.GetComponent<TFChallengeMultiplier>();
        multiplierChallenge.enabled = true;
        multiplierChallenge.ResetEndlessChallenge();

        // The multiplier stays at 2 until two multiplier challenges are done and some stage-2
        // stunt is unlocked; after that Random.Range(2, 4) gives 2 or 3.
        if (challengesCompleted[(int)ChallengeType.Multiplier] < numStarterChallenges || !TFStunts.AnyStage2StuntsUnlocked())
        {
            multiplierChallenge.multiplierRequired = 2;
        }
        else
        {
            multiplierChallenge.multiplierRequired = Random.Range(2, 4);
        }
    }

    void GenerateNearMissChallenge()
    {
    }

    void GenerateObstacleChallange()
    {
        TFChallengeObstacle obstacleChallenge = gameObject.GetComponent<TFChallengeObstacle>();
        obstacleChallenge.enabled = true;
        obstacleChallenge.ResetEndlessChallenge();
        // Always a ring-of-fire obstacle.
        obstacleChallenge.type = TFObstacleTriggerBase.ObstacleType.ringOfFire;
    }

    int GenerateCoinChallange()
    {
        // Gives 1 to 10 inclusive, and multiplying by coinMultiplier makes 5 to 50 coins in steps
        // of 5; the count is returned so GenerateChallenge can scale the time limit.
        int coins = Random.Range(minCoins, maxCoins + 1);

        coins *= coinMultiplier;

        TFChallengeCoins coinChallenge = gameObject.GetComponent<TFChallengeCoins>();
        coinChallenge.enabled = true;
        coinChallenge.ResetEndlessChallenge();
        coinChallenge.coinsToCollect = coins;

        return coins;
    }

    public int TotalChallengesCompleted()
    {
        return totalChallengesCompleted;
    }

    /// <summary>
    /// Counts a completion toward the boost; once all requirements are met, it flags the boost,
    /// which Update shows after showBoostTime.
    /// </summary>
    void ChallengeCompleted()
    {
        UtilsMonoSceneSingleton<TFGameMgr>.Instance.GoalsBoost.CompleteRequirement();

        if (UtilsMonoSceneSingleton<TFGameMgr>.Instance.GoalsBoost.RequirementsCompleted())
        {
            boostActive = true;
            timeToNextChallenge = showBoostTime;
        }

        ++totalChallengesCompleted;
    }

    void ChallengeFailed()
    {
        UtilsMonoSceneSingleton<TFGameMgr>.Instance.GoalsBoost.FailRequirement();
    }
}
