using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fuel for a run and which bar (petrol or boost) is shown. Fuel stays clamped to 0..20. It is
/// spent during the JUMPING state and earned from stunts, rotations and pickups.
/// </summary>
public class TFBikePetrol : MonoBehaviour
{
    // Settings:
    private const float maxPetrol = 20.0f;
    private const int storedScoreEvents = 10;
    private TFBikeBoost bikeBoost = null;
    private TFBikeJump bikeJump = null;
    private TFStunts stunts = null;
    private TFBikeRotation rotation = null;

    /// <summary>
    /// These three constants are only used by ConvertPointsToFuel: 1% less fuel per 5 s in the
    /// jump, capped at 75%.
    /// </summary>
    private const float timeToFuelRduction = 5.0f;     // How much fuel is taken away for not moving
    private const float percentageReducedOverTime = 1.0f;  // If the bike takes more than this time all fuel is wasted.
    private const float maxFuelReduction = 75.0f;     // If you take more the maximum then all fuel is wasted

    /// <summary>
    /// GetCurrentEndlessLevel goes up one level every 30 s in the jump, up to level 5.
    /// </summary>
    private const float levelTime = 30.0f;
    private const int maxLevel = 5;     // Max level (0 to 5 not 0 to 4)

    // State:
    private state petrolState;
    public enum state
    {
        petrol,
        boost
    }

    // Variables:
    private float currentPetrol = 0.0f;
    /// <summary>
    /// -1 means no stunt stage yet, so the first stunt is always handled as new.
    /// </summary>
    private int previousStuntStage = -1;
    private float fuelMultiplier = 1.0f;
    /// <summary>
    /// Non-null while the refill tween runs. Fuel is not spent during that time, and StartRun cuts
    /// it short.
    /// </summary>
    private AbstractGoTween fillingPetrol;

    // Don't like this, having a 2nd level list of events - should only need the score when score added!!!
    public class ScoreEvent
    {
        public TFStunts.Stunts stunt;
        public int stuntStage;
        public TFBikeRotation.RotationType rotation;

        public ScoreEvent(TFStunts.Stunts stunt, int stuntStage, TFBikeRotation.RotationType rotation)
        {
            this.stunt = stunt;
            this.stuntStage = stuntStage;
            this.rotation = rotation;
        }
    }
    private List<ScoreEvent> scoreEvents = new List<ScoreEvent>();

    // Fuel pickup
    private float fuelPickUp = 0;
    private float pickUpSpeed = 4.0f;   

    void Start()
    {
        bikeBoost = GetComponent<TFBikeBoost>();
        rotation = GetComponent<TFBikeRotation>();
        stunts = GetComponentInChildren<TFStunts>();
        bikeJump = GetComponent<TFBikeJump>();
    }

    public void FillPetrol(float duration)
    {
        // Tweens the Petrol property up to 20. The setter clamps the value and updates the bar on
        // each tween step.
        fillingPetrol = Go.to(this, duration, new GoTweenConfig().floatProp("Petrol", maxPetrol).setEaseType(GoEaseType.CubicInOut).onComplete(FillPetrolCompleted));
    }

    void FillPetrolCompleted(AbstractGoTween tween)
    {
        fillingPetrol = null;
    }

    void Update()
    {
        // Gat fuel total/TimePicked up
        if (fuelPickUp > 0)
        {
            // Amount of fuel
            float amount = Time.deltaTime * pickUpSpeed;

            if (amount > fuelPickUp)
            {
                amount = fuelPickUp;
            }

            // This has timed out!
            fuelPickUp -= amount;

            // Eat it!
            AddFuel(amount);
        }

        // Check the game is actually running.
        if (!UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsInGame() || UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsInStuntTutorial())
        {
            return; 
        }

        // Check the run has started
        if (!UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsPaused() && !UtilsMonoSceneSingleton<TFGameMgr>.Instance.Rider.HasRiderCrashed() && UtilsMonoSceneSingleton<TFGameMgr>.Instance.newBike.GetBikeState() == BikeState.JUMPING)
        {
            if (petrolState == state.petrol)
            {
                if (bikeBoost.IsBoosting())
                {
                    ChangeState(state.boost);
                }
                else
                {
                    // Drains 1 per second on the ground and 0.5 per second in the air, so a full
                    // 20 lasts 20 s on the ground. Nothing is spent while refilling, during a
                    // stunt or during a rotation.
                    if (UsingFuel() && fillingPetrol == null &&
                        !stunts.IsInStunt() && !rotation.IsInRotation() && currentPetrol > 0.0f)
                    {
                        // Both wheels grounded so increase fuel consumption
                        if(!bikeJump.BikeGrounded())
                        {
                            // In the air - use half the fuel
                            SetCurrentPetrol(currentPetrol - (Time.deltaTime * 0.5f));
                        }
                        else
                        {
                            SetCurrentPetrol(currentPetrol - Time.deltaTime);
                        }
                    }
                }
            }
            else if (petrolState == state.boost)
            {
                if (!bikeBoost.IsBoosting())
                {
                    // Sets the bar to zero before switching, so it does not stay at full nitro for
                    // a frame.
                    UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetNitroValue(0); // Avoids a 1-frame desync leaving the bar at full nitro
                    ChangeState(state.petrol);
                }
                else
                {
                    UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetNitroValue(bikeBoost.GetRemainingBoost());
                }
            }
        }
    }


    /// <summary>
    /// force re-sends the bar setup even when the state is unchanged. Reset uses this so the bar is
    /// correct after a new run.
    /// </summary>
    private void ChangeState(state newState, bool force = false)
    {
        if (newState != petrolState || force )
        {
            // Change state!
            this.petrolState= newState;

            // Inform change.
            UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetBar(newState);

            if (newState==state.petrol)   // Tell bar fuel left
            {
                UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetPetrolMax(maxPetrol);
                UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetPetrolValue(this.currentPetrol, maxPetrol);
            }
            else if (newState==state.boost)  // Tell bar boost left
            {
                UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetNitroMax(bikeBoost.GetMaxBoost());
                UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetNitroValue(bikeBoost.GetRemainingBoost());
            }
        }
    }

    /// <summary>
    /// Only true when fuel is in use and not in the stunt tutorial. In any other mode fuel never
    /// runs out.
    /// </summary>
    public bool PetrolExpired()
    {
        if (!UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsInStuntTutorial() && UsingFuel())
        {
            return (currentPetrol <= 0.0f);
        }
        return false;
    }

    public void StartRun()
    {
        // Ensure fill petrol has finished off.
        if(fillingPetrol != null)
        {
            // Stops the refill tween where it is, so the run starts with whatever fuel the tween
            // had reached.
            fillingPetrol.destroy();
            fillingPetrol = null;
        }
        
        if (!UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsInStuntTutorial() && UsingFuel())
        {
            UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.HideBoostBar(true);

            // Set the bar values correctly.
            UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetPetrolMax(maxPetrol);
            UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetPetrolValue(currentPetrol, maxPetrol);

            UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetNitroMax(bikeBoost.GetMaxBoost());
            UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetNitroValue(bikeBoost.GetRemainingBoost());  
        }
    }

    /// <summary>
    /// The order matters: fuel is refilled before the forced state change, so the bar is sent the
    /// full value.
    /// </summary>
    public void Reset()
    {
        SetCurrentPetrol(maxPetrol);
        ChangeState(state.petrol, true); 

        UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.HideBoostBar(false);
        scoreEvents.Clear();
        fuelPickUp = 0;
    }

    public void BuyBackIn()
    {
        SetCurrentPetrol(maxPetrol);
    }

    // ScoreEvents:
    public void StuntScored(float points, TFStunts.Stunts stunt, int stuntStage, bool newStunt)
    {
        // Check to see if the last stunt stage is the same as this one
        if (newStunt || stuntStage != previousStuntStage)
        {
            // Is a new stunt, check to see if stunt has been performed recently.
            int occurances = GetStuntOccurances(stunt, stuntStage);

            ScoreEvent scoreEvent = new ScoreEvent(stunt, stuntStage, TFBikeRotation.RotationType.none);
            AddEvent(scoreEvent);

            // Convert points to fuel.
            float fuel = ConvertPointsToFuel(points);

            // Because the event was already added, an occurrence count of 0 is not reachable. A
            // count of 1 (first time in the window) leaves the multiplier unchanged. Higher counts
            // scale it down, for example 4 gives 1 - 4/10 = 0.6, and 10 gives 0.
            if (occurances == 0)
            {
                // This is variable, stunts next to each other will give a percentage of fuel
                fuelMultiplier = 1.5f;
                fuel *= fuelMultiplier;
            }
            else if (occurances > 1 && occurances <= storedScoreEvents)
            {
                // Full combo (10x50 points)
                fuelMultiplier = 1.0f - ((float)(occurances)/10);
                fuel *= fuelMultiplier;
            }

            // Add correct amount of fuel.
            AddFuel(fuel);

            previousStuntStage = stuntStage;
        }
        else // is same stunt
        {
            float fuel = ConvertPointsToFuel(points);
            fuel *= fuelMultiplier;

            AddFuel(fuel);
        }
    }


    public void RotationScored(float points, TFBikeRotation.RotationType rotation)
    {
        float fuel = ConvertPointsToFuel(points);
        fuel *= 1.25f;  // more fuel than a regular stunt 

        // Add on fuel; rotations are not counted as events.
        AddFuel(fuel);
    }

    public void AirScored(float points)
    {
    }

    public void ObstacleScored(float points)
    {
    }


    /// <summary>
    /// Keeps only the newest 10 events. The oldest one is dropped first.
    /// </summary>
    private void AddEvent(ScoreEvent scoreEvent)
    {
        scoreEvents.Add(scoreEvent);

        // Limit number of stored events
        if (scoreEvents.Count > storedScoreEvents)
        {
            scoreEvents.RemoveAt(0);
        }
    }

    /// <summary>
    /// 200 points become 1 fuel, less 1% for every 5 s spent in the jump. For example, 200 points
    /// after 10 s: 2% off gives 0.98. The cap of 75% is reached at 375 s.
    /// </summary>
    private float ConvertPointsToFuel(float points)
    {
        // Get the amount of time we have been in the jump.
        float timeInJump = UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetTimeInJump();

        // Calculate the fuel reduction over time
        float divider = timeInJump / timeToFuelRduction; 
        float multiplied = divider*percentageReducedOverTime;
        if (multiplied > maxFuelReduction)
        {
            multiplied = maxFuelReduction;
        }

        // Given 200 points is 8 seconds (earning 25 points per second) 
        // Then points are converted to fuel at the following rate.
        float points2Fuel = points / 200.0f;
        points2Fuel -= points2Fuel * (multiplied / 100.0f);

        return points2Fuel;
    }

    private void AddFuel(float fuel)
    {
        SetCurrentPetrol(currentPetrol + fuel);
    }

    public void PickUpFuel()
    {
        // Queued rather than added at once, so Update can eat it gradually.
        fuelPickUp += 4.0f/3.0f;      // Fuel for a petrol station pickup
    }

    public void FillFuel()
    {
        SetCurrentPetrol(maxPetrol);
    }

    private int GetRotationOccurances(TFBikeRotation.RotationType rotation)
    {
        int occurances = 0;

        for (int i = 0; i < scoreEvents.Count; i++)
        {
            if (rotation == scoreEvents[i].rotation)
            {
                occurances++;
            }
        }

        return occurances;
    }

    private int GetStuntOccurances(TFStunts.Stunts stunt, int stuntStage)
    {
        int occurances = 0;

        for (int i = 0; i < scoreEvents.Count; i++)
        {
            if (stunt == scoreEvents[i].stunt && stuntStage==scoreEvents[i].stuntStage)
            {
                occurances++;
            }
        }

        return occurances;
    }


    /// <summary>
    /// Used as the tween target by FillPetrol under the name "Petrol", so renaming it breaks the
    /// refill.
    /// </summary>
    public float Petrol
    {
        get
        {
            return currentPetrol;
        }
        set
        {
            SetCurrentPetrol(value);

            // Update the bar.
            UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetPetrolValue(this.currentPetrol, maxPetrol);
        }
    }

    /// <summary>
    /// Every fuel change goes through here, so the value stays in 0..20 and the bar is always
    /// updated.
    /// </summary>
    private void SetCurrentPetrol(float petrolAmount)
    {
        if (petrolAmount > maxPetrol)
        {
            currentPetrol = maxPetrol;
        }
        else if (petrolAmount < 0.0f)
        {
            currentPetrol = 0.0f;
        }
        else
        {
            currentPetrol = petrolAmount;
        }

        UtilsMonoSceneSingleton<TFGameMgr>.Instance.BoostBar.SetPetrolValue(this.currentPetrol, maxPetrol);
    }


    /// <summary>
    /// Any stored value other than 1 means fuel is off. A missing key counts as on.
    /// </summary>
    public static bool UsingFuel()
    {
        // Control (on 1st bike).

        int petrol = TDPlayerPrefs.GetInt("UsingFuel", 1);

        if (petrol == 1)
        {
            return true;
        }

        return false;
    }

    public static void ToggleFuel()
    {
        int petrol = TDPlayerPrefs.GetInt("UsingFuel", 1);
        TDPlayerPrefs.SetInt("UsingFuel", ~petrol);
    }

    public int GetCurrentEndlessLevel()
    {
        // Get the amount of time we have been in the jump.
        float timeInJump = UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetTimeInJump();

        // For example, 95 s in the jump gives level 3. Level 5 is reached at 150 s and stays
        // capped there.
        int level = (int)(timeInJump / levelTime);

        if(level > maxLevel)
        {
            level = maxLevel;
        }

        return level;
    }

}
