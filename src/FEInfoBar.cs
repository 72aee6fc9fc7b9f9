/*
 * Runs the front-end info bar that shows coins, a second currency and petrol, with all balances
 * kept in TDPlayerPrefs and read back on every access rather than cached. Awake builds the ordered
 * container list and registers the offer-taken callback. Init records the starting balances, runs
 * the resume handling and places the bar off screen. The Visible setter slides the bar in and out
 * with Go tweens. Each award or spend writes prefs and then calls an Update*Visual method, which
 * compares against the last* snapshot to pick spend or gain particles and to tween the shown
 * counter. Update refills petrol on a timer every frame, and pause/resume schedules local
 * notifications, grants timed coin gifts and decides whether an interstitial advert is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene singleton. Static helpers reach the live bar through FEInfoBar.Instance, so the ones that
/// do (AwardCoins with animation, AwardCoins2 with animation, SetInitialPetrol, IsPaidFor's first
/// paid call) need the bar to exist in the scene.
/// </summary>
public class FEInfoBar : UtilsMonoSceneSingleton<FEInfoBar>
{    
    /// <summary>
    /// Pairs a delay in days with a coin amount. It is used both to schedule gift notifications on
    /// pause and to grant at most one gift on the next resume.
    /// </summary>
    private class CoinAward
    {
        public float days;
        public int coins;
        public CoinAward( float duration, int amount )
        {
            days = duration;
            coins = amount;
        }
    }
    
    /// <summary>
    /// Full-screen advert location used by ConsiderAdvert when the shop closes with an empty tank
    /// and no purchase.
    /// </summary>
    private const string outOfPetrolCloseShopLocation = "OutOfPetrolCloseShop";
    /// <summary>
    /// Base consolation award. AwardConsolationCoins doubles it to 20 when the CoinDoubler upgrade
    /// is owned.
    /// </summary>
    private const int consolationCoins = 10;
    public Transform container;
    public Transform barGraphic;
    public GameObject fuelContainer;
    public GameObject coinsContainer;
    public GameObject coins2Container;
    public GameObject contactContainer;
    public FEEmailSupport emailSupport;
    public FEBadge petrolBadge;
    public FEBadge coinBadge;    
    public ParticleSystem fromGainCoins;
    public ParticleSystem gainCoins;
    public ParticleSystem spendCoins;
    public ParticleSystem fromGainCash;
    public ParticleSystem gainCash;
    public ParticleSystem spendCash;
    public ParticleSystem gainPetrol;
    public ParticleSystem spendPetrol;
    /// <summary>
    /// Set back to true every time the bar becomes visible.
    /// </summary>
    public bool allowPress=true;
    public bool firstGainFocus=true;    
    
    /// <summary>
    /// Raised after SpendCoins and AwardCoins change the coin balance. Changes to the second
    /// currency do not raise it.
    /// </summary>
    public static System.Action coinsChanged;
    

    /// <summary>
    /// Ordered by increasing days. CheckForCoinAwards walks it from the end so the longest elapsed
    /// award wins. Each index i is stored under the key "CoinSponsorship"+i, so reordering entries
    /// changes which saved claim flag belongs to which award.
    /// </summary>
    private     CoinAward [] coinAwards = new CoinAward[] 
    { 
    	new CoinAward(2, 500 ),
    	new CoinAward(3, 1000 ),
    	new CoinAward(5, 1500 ),
    	new CoinAward(8, 2000 ),
    	new CoinAward(12, 2500 )     
    };
    
    /// <summary>
    /// Seconds needed to earn one petrol unit. After a refill, CheckPetrolNeedsRefilling replaces
    /// petrolRefilRate with the server value "PRR", falling back to this default.
    /// </summary>
    private static int defaultPetrolRefilRate = 300;
    private static int petrolRefilRate = defaultPetrolRefilRate; //300
    /// <summary>
    /// Base tank size. GetMaxPetrol and the refill code double it to 20 when PetrolDouble is owned.
    /// </summary>
    private static int maxPetrol = 10;
    /// <summary>
    /// Start of the current refill period. It is persisted as a string under "LastFillTimeS",
    /// loaded by GainFocus and advanced by CheckPetrolNeedsRefilling.
    /// </summary>
    private static System.DateTime lastFillTime;
    static long startDate = 634879815871857770;
    
    
    
    public static int GetPetrol()
    {
    	// Returns 20 when nothing has been stored yet. That is above the base maximum of 10, so
    	// AllowRefillNow stays false until some petrol is used.
    	return TDPlayerPrefs.GetInt("Petrol", 20);
    }

    public static int GetCoins()
    {
        return coins;
    }

    public static int GetCoins2()
    {
        return coins2;
    }

    /// <summary>
    /// Coin balance read from prefs on each access, with a default of 1000 when the key has never
    /// been written.
    /// </summary>
    static int coins
    {
        get
        {
            return TDPlayerPrefs.GetInt("Coins", 1000);
        }
    }
    
    static int coins2
    {
    	get
    	{
    		return TDPlayerPrefs.GetInt("Coins2", 5 );
    	}
    }

    static int  petrol
    {
        get
        {
            return GetPetrol();
        }
    }

    /// <summary>
    /// Always true, so UpdateBarComponentVisibility keeps the second-currency container active.
    /// </summary>
    public static bool Coins2Enabled()
    {
        return true;
    }

    /// <summary>
    /// Last value assigned to Visible, whether or not the bar actually appeared. AwardCoins uses it
    /// to bring the bar in once the player's first coins arrive.
    /// </summary>
    static bool requestedVisibility = false;
    /// <summary>
    /// Always true. Because of this, the petrol particle branches are skipped, the fuel container
    /// is hidden and ShouldShowInterstatials skips its petrol limit.
    /// </summary>
    public static bool HasInfiniteFuel()
    {
        return true;	
    }

    public static bool AllowRefillNow()
    {
        return petrol < GetMaxPetrol();
    }
    public void ShowRewardHint()
    {
        rewardHint.Show();
    }
    bool visible = false;
    AbstractGoTween showHideTween = null;
    
    /// <summary>
    /// Assigning true shows the bar only if showing is allowed. Assigning false always hides it.
    /// The tweens ignore time scale so they still run while the game is paused.
    /// </summary>
    public bool Visible
    {
        get
        {
            return visible;
        }
        set
        {
            // Looks up the score item lazily on the first assignment where it exists. If the
            // object is missing, the lookup is tried again on the next assignment.
            if ( scoreItem == null )
            {
                if( GameObject.Find ( TFGameMgr.GetScoreItemName() ) )
                {
                    GameObject scoreItemObj = GameObject.Find ( TFGameMgr.GetScoreItemName() );
                    if ( scoreItemObj )
                    {
                        scoreItem = scoreItemObj.transform.FindChild( "Pivot" );
                    }

                    GameObject endlessEmitterObj = GameObject.Find("Score Item Endless Emitter");
                    scoreItemEmitter = endlessEmitterObj != null ? endlessEmitterObj.GetComponent<ParticleSystem>() : null;
                }
            }

            requestedVisibility = value;
            // Shows the bar only when it is requested and the player either has the
            // HadInitialCoins flag or a positive coin balance. For example, true with the flag at
            // 0 and 0 coins keeps the bar hidden but records the request, and a later AwardCoins
            // then brings it in.
            bool showInfoBar = (value == true) &&
                               (TDPlayerPrefs.GetInt( "HadInitialCoins", 0 ) != 0 || coins > 0);

            // Runs only when the effective state changes, so assigning the same value repeatedly
            // does not restart the tweens.
            if (visible != showInfoBar)
            {
                visible = showInfoBar;
                if (!visible)
                {
                    if (showHideTween != null)
                    {
                        // Destroys any running slide first, so two position tweens never fight
                        // over the transform.
                        showHideTween.destroy();
                    }

                    // Slides to hiddenPosition over half a second. HideTweenComplete then clears
                    // the tween reference and runs UpdateAllVisual, which deactivates
                    // activeInactiveObject because visible is now false.
                    showHideTween = Go.to(transform, 0.5f, new GoTweenConfig().position(hiddenPosition, false).onComplete(HideTweenComplete).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
                    
                    if ( scoreItemEmitter )
                    {
                        // Stops the score emitter while the score item slides.
                        // EnableScoreItemEmitter sets it back to 0.2 when that tween completes.
                        scoreItemEmitter.emissionRate = 0.0f;
                    }
                    
                    if ( scoreItem ) 
                    {
                        // When hiding, the score item pivot returns to local x 0. The show branch
                        // moves it to x -834.
                        Go.to( scoreItem, 0.5f, new GoTweenConfig().localPosition(new Vector3(0, -26, 0), false).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).onComplete(EnableScoreItemEmitter) );                        
                    }
                }
                else
                {
                    allowPress = true;
                    // Forces a full refresh before the slide starts, so activeInactiveObject is
                    // active and the counters are current while the bar moves in.
                    UpdateAllVisual(true);
                    
                    if (showHideTween != null)
                    {
                        showHideTween.destroy();
                    }
                    showHideTween = Go.to(transform, 0.5f, new GoTweenConfig().position(visiblePosition, false).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
                    
                    if ( scoreItemEmitter )
                    {
                        scoreItemEmitter.emissionRate = 0.0f;
                    }

                    if ( scoreItem ) 
                    {
                        Go.to( scoreItem, 0.5f, new GoTweenConfig().localPosition(new Vector3(-834, -26, 0), false).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).onComplete(EnableScoreItemEmitter) );                       
                    }
                }

                // Turns off the gain audio on every toggle. Later gains switch it back on in
                // UpdatePetrolVisual, UpdateCoinsVisual and UpdateCoins2Visual.
                if (gainFuelAudio != null) gainFuelAudio.GetComponent<PetrolAudio>().enabled = false;
                if (gainCoinsAudio != null) gainCoinsAudio.GetComponent<CoinsAudio>().enabled = false;
                if (gainCoins2Audio != null) gainCoins2Audio.GetComponent<CoinsAudio>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Completion callback for the score item tweens. It sets the emission back to its running rate
    /// of 0.2.
    /// </summary>
    public void EnableScoreItemEmitter(AbstractGoTween tween)
    {
        if ( scoreItemEmitter )
        {
            scoreItemEmitter.emissionRate = 0.2f;
        }
    }
    Transform scoreItem;
    ParticleSystem scoreItemEmitter;
    public void HideTweenComplete(AbstractGoTween tween)
    {
        showHideTween = null;
        UpdateAllVisual();
    }

    /// <summary>
    /// Layer captured in Init. RestoreLayer returns the whole hierarchy to it after SetLayer.
    /// </summary>
    int  initialLayer;
    public void SetLayer(int layer)
    {
        MoveToLayer(transform,layer);
    }

    public void RestoreLayer()
    {
        MoveToLayer(transform, initialLayer );
    }
    
    /// <summary>
    /// Recurses depth first, so every descendant takes the layer, not just the direct children.
    /// </summary>
    void MoveToLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        foreach(Transform child in root)
        {
            MoveToLayer(child,layer);
        }
    }
    
    /// <summary>
    /// Loads lastFillTime from prefs and falls back to the current UTC time when the string does
    /// not parse. If the stored year is behind the current year, it moves the time forward by the
    /// gap minus one year. For example, three years behind adds two years, leaving it one year
    /// back, which is at most about two years of refill time. The result is written back.
    /// </summary>
    public static void GainFocus()
    {
    	string timeKey = "LastFillTimeS";
    	
    	int dayOffset;
        if ( !DateTime.TryParse(TDPlayerPrefs.GetString(timeKey,DateTime.MinValue.ToString()), out lastFillTime ) )
        {
            lastFillTime = System.DateTime.UtcNow;
        }
    	if ( lastFillTime.Year < DateTime.Now.Year )
    	{
    		dayOffset = (DateTime.Now.Year - lastFillTime.Year) - 1;
    		lastFillTime = lastFillTime.AddYears(dayOffset);
    	}
    	TDPlayerPrefs.SetString("LastFillTimeS", lastFillTime.ToString());
    }

    /// <summary>
    /// Pausing maps to losing focus and resuming maps to gaining focus.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        DoApplicationFocus(!pause);
    }
    
    /// <summary>
    /// Always cancels scheduled notifications and updates fuel first. A resume within 3 minutes of
    /// lastUpdate returns early, without rescheduling notifications or moving lastUpdate. A pause
    /// always reaches the scheduling steps at the end.
    /// </summary>
    private void DoApplicationFocus(bool focus)
    {
        Debug.Log("Gift Start DoApplicationFocus");
        UtilsLocalNotification.CancelAllLocalNotifications(true);
        UpdateFuelAfterPause(!focus);
        if (focus)
        {
            System.TimeSpan tSp = DateTime.UtcNow - lastUpdate;
            Debug.Log("Focus " + tSp);
            // On the first call from Init, lastUpdate is MinValue, so this test passes. The
            // MinValue check further down then blocks the boot advert for that first call.
            if ( tSp.TotalMinutes > 3 )
            {
            	URewards.GetRewards();
                // The else branch runs both when a rating prompt was shown and when interstitials
                // are not allowed. In either case it only caches the LoadingFE advert.
                if (!FEAskRate.AskForRatings() && ShouldShowInterstatials())
                {
                    if (!Advertising.Instance.ShowBootOnceCached() &&
                        Advertising.Instance.IsShowing() != Advertising.States.Showing &&
                        lastUpdate != System.DateTime.MinValue)
                    {
                        // The advert waits two frames inside the coroutine. One second later,
                        // Update considers showing Fuse notifications once no advert is on screen.
                        StartCoroutine(DisplayFocusAdvert());
                        showNotificationAfter = Time.time + 1.0f;
                    }
                }
                else
                {
                    Advertising.Instance.CacheFullScreen("LoadingFE", true);
                    showNotificationAfter = Time.time + 1.0f;
                }
            }
            else
            {
                Debug.Log("No need to update data - less than a minute since last update");
                return;
            }
        }
        // Order matters: lastUpdate is stamped first, then coin gifts, offer reminders and
        // challenge notifications are prepared, and OrderAndSubmitNotifications submits them last
        // under the game title.
        lastUpdate = System.DateTime.UtcNow;
        SetCoinNotifications(focus);
        OfferTimeOutNotifications();
        TFPlayerChallengeMgr.SetupNotifications();
        OrderAndSubmitNotifications();
    }

    void OrderAndSubmitNotifications()
    {
        UtilsLocalNotification.Submit(Language.Get("GAME_TITLE"));
    }
    
    /// <summary>
    /// Returns 10, or 20 when PetrolDouble is owned. RefillToTop, HowMuchToRefill,
    /// CheckPetrolNeedsRefilling and FillTanks compute the same value inline.
    /// </summary>
    public static int GetMaxPetrol()
    {
        int res = maxPetrol;
        if ( IAPItems.IsOwned( IAPItem.Items.PetrolDouble, TFPowerUpBase.powerUpType.max ) )
        {
            res *= 2;
        }
        return res;
    }
    
    /// <summary>
    /// On resume, reloads lastFillTime, applies any refill earned while away, and refreshes all
    /// three counters so their changes animate.
    /// </summary>
    void UpdateFuelAfterPause(bool paused)
    {
        if ( !paused )
        {
        	GainFocus();
            CheckPetrolNeedsRefilling();
            UpdatePetrolVisual();
            UpdateCoinsVisual();
            UpdateCoins2Visual();
            
        }
        else
        {
            System.DateTime now = DateTime.UtcNow;
            int max = GetMaxPetrol();
            int numPumps = petrol;
            if (numPumps < max)
            {
                        int fuelNeeded = max - numPumps;
                        DateTime fuelEmpty = lastFillTime.AddSeconds(fuelNeeded * petrolRefilRate);
                        System.TimeSpan timeSinceEmpt = fuelEmpty - now;
            }
        }
    }

    /// <summary>
    /// Builds the per-award claim flag key, for example "CoinSponsorship2" for index 2.
    /// </summary>
    string GetCoinAwardKey(int awardNum)
    {
        return "CoinSponsorship" + awardNum.ToString();
    }

    /// <summary>
    /// On pause, prepares one gift notification for each unclaimed award, firing its days from now,
    /// and stores the pause time. On resume, it grants an award instead.
    /// </summary>
    void SetCoinNotifications(bool focus)
    {
        DateTime now = DateTime.Now;

        if ( !focus )
        {    

            for ( int i=0;i<coinAwards.Length;i++ )
            {
                if ( TDPlayerPrefs.GetInt( GetCoinAwardKey(i), 0 ) == 0 )
                {
                    UtilsLocalNotification note = new UtilsLocalNotification();
                    DateTime firdate = now.AddDays( coinAwards[i].days );
                	note.fireDate=firdate;
                	note.alertBody = string.Format( Language.Get( "CoinGift"), coinAwards[i].coins );
                	note.alertAction = string.Format( Language.Get( "CollectCoinGift"), coinAwards[i].coins );
                	note.hasAction=true;
                	note.applicationIconBadgeNumber = 1;
            	}
            }
            // save off date for awarding coins
            string nowString = System.DateTime.UtcNow.ToString();
            // Stored as a UTC string. CheckForCoinAwards parses it back with Convert.ToDateTime.
            // DoSave flushes it because the app is about to pause.
            TDPlayerPrefs.SetString("CoinAwardNoteTime", nowString);
            TDPlayerPrefs.DoSave();
        }
        else
        {
            CheckForCoinAwards();
        }
        
    }

    /// <summary>
    /// Measures days since the last pause time and grants only the largest unclaimed award that has
    /// elapsed. The coins go into pending sponsorship coins, not straight into the balance. For
    /// example, after 6 days with none claimed, the 12- and 8-day awards fail and the 5-day award
    /// queues 1500, leaving the 2- and 3-day awards unclaimed. Each pause resets the reference
    /// time.
    /// </summary>
    void CheckForCoinAwards()
    {
        string noteT = TDPlayerPrefs.GetString( "CoinAwardNoteTime", "none" );
        if (noteT.Equals( "none" ) )
        {
            return;
        }
        System.DateTime noteTime;
        noteTime = System.Convert.ToDateTime( noteT );
        System.DateTime now = System.DateTime.UtcNow;
        
        TimeSpan tSince;
        tSince = now - noteTime;
        
          for ( int i= coinAwards.Length -1;i>=0;i-- )
            {
                if ( TDPlayerPrefs.GetInt( GetCoinAwardKey(i), 0 ) ==0 && tSince.TotalDays >= coinAwards[i].days )
                {
                    FEInfoBar.Instance.AddSponsorshipCoins(coinAwards[i].coins, false);
                    TDPlayerPrefs.SetInt( GetCoinAwardKey(i),1);
                    break;                    
                }
            }
    }
    
    /// <summary>
    /// Takes the last* snapshots before anything else, so the first visual update does not animate
    /// the whole balance as a gain.
    /// </summary>
    public override void Init()
    {
        lastCoins = coins;
        lastCoins2 = coins2;
        lastPetrol = petrol;

        initialLayer = gameObject.layer;
        // Runs the resume path so refills, coin gifts and notifications are handled at startup
        // too.
        DoApplicationFocus(true);

        guiCamera = UtilsPrefabSingleton.instances["GUI_Camera"].gameObject.GetComponent<Camera>();
        
        // Anchors the bar to the top-left corner of the GUI camera viewport at its own depth. The
        // hidden position is the same point moved 1000 units left, and the bar starts there.
        visiblePosition= guiCamera.ViewportToWorldPoint(new Vector3(0,1,0));    
        visiblePosition.z = transform.position.z;    
        hiddenPosition = visiblePosition;
        hiddenPosition.x -= 1000;
        transform.position = hiddenPosition;

        activeInactiveObject.SetActive( false );
    }
    
    /// <summary>
    /// Reports a balance to Fuse only when it is connected. In this class, currency 1 is coins, 2
    /// is petrol and 3 is the second currency.
    /// </summary>
    static void FuseCurrency( int currency, int balance )
    {
        if ( FuseProvider.connected )
        {
            FuseAPI.RegisterCurrency( currency, balance );
        }
    }

    public GameObject infoButton;
    public GameObject activeInactiveObject;
    /// <summary>
    /// Tops petrol up to the maximum if it is below. The refill timer restarts from now either way,
    /// so a partial period already earned is dropped.
    /// </summary>
    public void RefillToTop()
    {
        int  numPumps = petrol;
        int max = maxPetrol;
        if (IAPItems.IsOwned(IAPItem.Items.PetrolDouble, TFPowerUpBase.powerUpType.max))
        {
            max *= 2;
        }
        if (numPumps < max)
        {
            FuseCurrency( 2, max );
            TDPlayerPrefs.SetInt("Petrol", max);
            TFMetrics.LogEvent( "Petrol", false, "petrol", max );
            UpdatePetrolVisual();
        }

        lastFillTime = DateTime.UtcNow;
        TDPlayerPrefs.SetString("LastFillTimeS",lastFillTime.ToString());
    }

    /// <summary>
    /// Seconds left in the current refill period, clamped at 0. For example, with a rate of 300 and
    /// 120 seconds passed, it returns 180.
    /// </summary>
    public static int SecondsUntilNextFuel()
    {
        System.DateTime now = DateTime.UtcNow;
        int passedSeconds = (int)(now - lastFillTime).TotalSeconds;
        int secondsUntilNeeded =  petrolRefilRate - passedSeconds;
        if ( secondsUntilNeeded < 0 )
            secondsUntilNeeded = 0;
        return secondsUntilNeeded;
    }
    
    /// <summary>
    /// unclamped counts the whole refill periods that have elapsed. The return value is how much
    /// can be added without passing the maximum. For example, with a rate of 300 and 1000 seconds
    /// passed, unclamped is 3, and with petrol 8 and max 10 the result is min(10,11)-8 = 2. The
    /// result is 0 before one period has passed and can be negative when petrol is already above
    /// the maximum.
    /// </summary>
    public static int HowMuchToRefill(out int unclamped)
    {
        System.DateTime now = DateTime.UtcNow;
        int passedSeconds = (int)(now - lastFillTime).TotalSeconds;
        unclamped=0;
        int res =0;
        if ( passedSeconds >= petrolRefilRate)
        {
            unclamped = passedSeconds / petrolRefilRate;
            int numPumps = GetPetrol();
            
            int max = maxPetrol;
            if (IAPItems.IsOwned(IAPItem.Items.PetrolDouble, TFPowerUpBase.powerUpType.max))
            {
                max *= 2;
            }
            res = Math.Min(max, (numPumps + unclamped)) - numPumps;
        }

        return res;
    }

    /// <summary>
    /// Runs every frame from Update and on resume.
    /// </summary>
    void CheckPetrolNeedsRefilling()
    {
        int unclamped = 0;
        int refill = HowMuchToRefill(out unclamped);
        bool filledToTop = false;
        // Runs only once at least one whole period has passed, so calling it every frame costs
        // little.
        if ( unclamped > 0 )
        {
            if ( refill > 0 )
            {
                int numPumps = petrol;
                int max = maxPetrol;
                if (IAPItems.IsOwned(IAPItem.Items.PetrolDouble, TFPowerUpBase.powerUpType.max))
                {
                    max *= 2;
                }
                if ( numPumps < max )
                {
                    numPumps = Math.Min( max, numPumps + refill );
                    FuseCurrency( 2, numPumps );
                    TDPlayerPrefs.SetInt("Petrol", numPumps);
                    TFMetrics.LogEvent( "Petrol", false, "petrol", numPumps );
                    UpdatePetrolVisual();
                    if ( numPumps == max )
                    {
                        filledToTop = true;
                    }
                }
                // The server rate is picked up only when a refill was possible, and the advance
                // below then uses that new rate.
                petrolRefilRate = ServerStats.GetInt( "PRR", defaultPetrolRefilRate );
            }
            // Moves the period start forward by the periods consumed, so leftover seconds carry
            // over. For example, with rate 300, 1000 seconds passed and petrol 3, petrol becomes 6
            // and the time moves forward 900 seconds, keeping 100 seconds toward the next unit.
            lastFillTime = lastFillTime.AddSeconds( unclamped * petrolRefilRate );
            if ( filledToTop )
            {
                // Once the tank is full, the timer restarts from now, so time spent full earns
                // nothing.
                lastFillTime = DateTime.UtcNow;
            }
            TDPlayerPrefs.SetString("LastFillTimeS",lastFillTime.ToString());
        }
    }

    /// <summary>
    /// Never deducts petrol and returns true on every path.
    /// </summary>
    public bool UsePetrol(int reduceBy, bool retrying )
    {
        if ( TDPlayerPrefs.GetInt( "HadInitialCoins", 0 ) == 0 )
        {
            return true;
        }

        return true;

    }
    
    /// <summary>
    /// Returns 0 on every path.
    /// </summary>
    public float TimeLeftOnOffer( string offerID )
    {
        if ( !UtilsMonoSceneSingleton<IAPItems>.Exists() )
        {
            return 0.0f;
        }
        return 0.0f;
    }

    /// <summary>
    /// For the "In" timed coin offer, prepares a notification 30 minutes (1800 s) before it ends. A
    /// second notification 24 hours before the end is added only when that moment is still ahead.
    /// For example, an offer ending in 3 hours gets the first at 2.5 hours, and the second is
    /// skipped because it would be 21 hours in the past.
    /// </summary>
    void OfferTimeOutNotifications()
    {
        if ( !UtilsMonoSceneSingleton<IAPItems>.Exists() )
        {
            return;
        }

        IAPItem specialOffer = UtilsMonoSceneSingleton<IAPItems>.Instance.GetTimedOffer( IAPItem.Items.Coins, "In" );
        if ( specialOffer != null )
        {
            int secondsUntil = (int)((specialOffer.OfferEndTime() - System.DateTime.UtcNow).TotalSeconds - 1800);
            if ( secondsUntil > 0 )
            {
                UtilsLocalNotification note = new UtilsLocalNotification();
                note.fireDate = DateTime.Now.AddSeconds( secondsUntil );
                // The hours shown are the offer's full length rounded, not the time remaining.
                int hoursLeftChance = Mathf.RoundToInt( specialOffer.OfferLength / (60.0f * 60.0f) );
                note.alertBody = string.Format(Language.Get("IAPOfferInAboutToEnd"), hoursLeftChance);
                note.hasAction = false;
                note.applicationIconBadgeNumber = 1;
                // secondary to remind the user
                secondsUntil = (int)((specialOffer.OfferEndTime() - System.DateTime.UtcNow).TotalSeconds - 60*60*24);
                if ( secondsUntil > 0 )
                {
                    note = new UtilsLocalNotification();
                    note.fireDate = DateTime.Now.AddSeconds( secondsUntil );
                    note.alertBody = string.Format(Language.Get("IAPOfferInAboutToEndIn"), hoursLeftChance, 24 );
                    note.hasAction = false;
                    note.applicationIconBadgeNumber = 1;
                }
            }
        }
    }

    /// <summary>
    /// Returns true when it has shown an offer question, so callers such as CanWeAfford do not also
    /// open the shop. The reminder branch still returns false, so the shop opens after it.
    /// </summary>
    public bool ConsiderIAPAdvert(bool openingCoinShop, string specialOfferID )
    {
        // The "Su" prompt appears once. Its response grants 500 coins and sets the flag that
        // blocks it from showing again.
        if ( specialOfferID == "Su" && TDPlayerPrefs.GetInt( "SupermanOffer", 0 ) == 0 )
        {
            string message = string.Format(Language.Get("CantAffordSuperman"), SpecialChars.MakeYellow(SpecialChars.CoinDyslexic(false) + "500"));
            FEQuestion.Instance.Ask(message, Language.Get("ButtonThanks"), string.Empty, SupermanOfferResponse, null, true, FEQuestion.Characters.Sponser);
            return true;
        }
        else
        if (specialOfferID != null && specialOfferID.Length > 0)
        {
            IAPItem specialOffer = UtilsMonoSceneSingleton<IAPItems>.Instance.GetTimedOffer( IAPItem.Items.Coins, specialOfferID );
            if ( specialOffer != null )
            {
                // Each offer id has its own shown-once flag under "HadOffer"+id.
                string offerGottenKey = "HadOffer" + specialOfferID;
                if ( TDPlayerPrefs.GetInt(offerGottenKey,0) == 0 )
                {
                    int numLevs = TDPlayerPrefs.GetInt( "NumLevelsCompleted", 0 );
                    // The threshold comparison uses the numJumps stat, and the level count read on
                    // the line before is replaced. Opening the coin shop shows the offer
                    // regardless of the count.
                    numLevs = (int)TFPlayerStats.GetStat( TFPlayerStats.StatType.numJumps, -1 );    
                    int minNumLevelsFiest = 0;
                    minNumLevelsFiest = ServerStats.GetInt( "IntroOfferNumLevels" + specialOfferID, 6);
                    bool introfferReady =  true;
                    if ( openingCoinShop || (numLevs > minNumLevelsFiest && introfferReady ))
                    {
                        TDPlayerPrefs.SetInt(offerGottenKey,1);
                        int hoursLeft = Mathf.RoundToInt( specialOffer.OfferLength / (60.0f * 60.0f) ); 
                        string message = string.Format(Language.Get( "IAPOffer" + specialOfferID ), hoursLeft);
                        FEQuestion.Instance.Ask(message, Language.Get("ButtonThanks"), string.Empty, IAPOfferResponse, null, true, FEQuestion.Characters.Sponser);
                        return true;
                    }
                }
                else
                {
                    // remind user of coin offer if ready
                    if ( specialOfferID.Equals( "In" ) && specialOffer.IsAvailiable() && TFPlayerStats.GetStat( TFPlayerStats.StatType.numJumps, -1 ) > ServerStats.GetInt( "IntroOfferReminderNumLevels", 20 ) && TDPlayerPrefs.GetInt( offerGottenKey + "R", 0 ) == 0 )
                    {
                        // The "R" suffix flag limits the reminder to one time. It needs the offer
                        // to be available and jumps above "IntroOfferReminderNumLevels", which
                        // defaults to 20.
                        TDPlayerPrefs.SetInt(offerGottenKey + "R",1);
                        // remind user of offer
                        FEQuestion.Instance.Ask( Language.Get("RemindSpecialOffer"), Language.Get("Ok"), string.Empty, IAPOfferResponse, null, true, FEQuestion.Characters.Sponser);

                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Any answer marks the offer as used and grants the 500 coins.
    /// </summary>
    public void SupermanOfferResponse(int Answer, object userData)
    {
        TDPlayerPrefs.SetInt( "SupermanOffer", 1 );
        AwardCoins( 500 );
    }

    /// <summary>
    /// Whatever id raised the question, this starts the "In" coin offer and opens the coins shop,
    /// as long as that offer exists.
    /// </summary>
    public void IAPOfferResponse(int Answer, object userData)
    {
        IAPItem specialOffer = UtilsMonoSceneSingleton<IAPItems>.Instance.GetTimedOffer( IAPItem.Items.Coins, "In" );
        if ( specialOffer != null )
        {
            specialOffer.StartOffer();
            FEShop.OpenIAPShop( IAPItem.Areas.Coins );
        }
    }

    public bool OffersForFreeFuelAvailiable()
    {
        return false;
    }

    /// <summary>
    /// OffersForFreeFuelAvailiable returns false, so every answer leads to the petrol shop.
    /// </summary>
    public void OutOfFuelResponse(int answer, object userData)
    {
        if ( answer == 1 && OffersForFreeFuelAvailiable() )
        {
        }
        else
        {
            FEShop.OpenIAPShop( IAPItem.Areas.Petrol );
        }
    }

    public void DisplayFreeFuel2(int answer, object userDatas)
    {
        FEQuestion.Instance.Ask(Language.Get("FreeFuelMessage2"), Language.Get("Ok"), null, ShowFreeFuelShop, null, true, FEQuestion.Characters.Mechanic );
    }
    
    /// <summary>
    /// Marks free fuel as given and sets the petrol sponsorship count to 1. UserClaimedFreeFuel
    /// stays false until AwardFreePetrol clears that count.
    /// </summary>
    public void ShowFreeFuelShop( int answer, object userData)
    {
        TFMetrics.LogEvent("Had Free Fuel", false);
        TDPlayerPrefs.SetInt("FreePetrolAwarded",1);
        UpdatePetrolBadge();
        TDPlayerPrefs.SetInt("NumPetrolSponsorships",1);
        FEShop.OpenIAPShop( IAPItem.Areas.Petrol );
    }

    /// <summary>
    /// Ignores zero or negative amounts. The result is not clamped to the tank maximum, so awards
    /// can fill past it.
    /// </summary>
    public void AwardPetrol( int increaseBy )
    {
        if ( increaseBy <= 0 )
            return;
        int awardPetrol = petrol;
        awardPetrol += increaseBy;
        FuseCurrency( 2, awardPetrol );
        TDPlayerPrefs.SetInt("Petrol", awardPetrol);
        UpdatePetrolVisual();
        TFMetrics.LogEvent("Petrol", false, "petrol", petrol );
    }

    /// <summary>
    /// Unlike RefillToTop, this leaves lastFillTime alone, so the refill timer keeps running.
    /// </summary>
    public void FillTanks()
    {
        int max = maxPetrol;
        if  ( IAPItems.IsOwned( IAPItem.Items.PetrolDouble, TFPowerUpBase.powerUpType.max ) )
        {
            max *= 2;
        }
        if ( petrol < max )
        {
            FuseCurrency( 2, max );
            TDPlayerPrefs.SetInt("Petrol", max);
            TFMetrics.LogEvent("Petrol", false, "petrol", max );
            UpdatePetrolVisual();
        }
    }

    /// <summary>
    /// Writes zero directly, without a Fuse or metrics report.
    /// </summary>
    public void EmptyTanks()
    {
        TDPlayerPrefs.SetInt("Petrol", 0);
        UpdatePetrolVisual();
    }


    public int Coins
    {
        get
        {
            return coins;
        }
    }

    public int Coins2
    {
        get
        {
            return coins2;
        }
    }

    /// <summary>
    /// Returns true whenever the balance covers the amount. A zero or negative amount returns true
    /// and changes nothing.
    /// </summary>
    public bool SpendCoins( int spend )
    {
        int currentCoins = coins;
        if ( currentCoins >= spend )
        {
            if ( spend > 0 )
            {
                currentCoins -= spend;
                FuseCurrency( 1, currentCoins );
                TFMetrics.LogEvent( "SpendCoins", false, "Coins", spend );
                TDPlayerPrefs.SetInt( "Coins", currentCoins );
                UpdateCoinsVisual();
                if ( coinsChanged != null )
                {
                    coinsChanged();
                }
            }
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Same rules as SpendCoins, but it does not raise coinsChanged.
    /// </summary>
    public bool SpendCoins2( int spend )
    {
    	int currentCoins = coins2;
    	if ( currentCoins >= spend )
    	{
            if ( spend > 0 )
            {
                currentCoins -= spend;
                FuseCurrency( 3, currentCoins );
                TDPlayerPrefs.SetInt( "Coins2", currentCoins );
                TFMetrics.LogEvent( "SpendCoins2", false, "Coins2", spend );
                UpdateCoins2Visual();
            }
            return true;
       	}
        return false;
    }


    /// <summary>
    /// Returns true only when affordable. Otherwise it punches the coin counter's scale and routes
    /// the player to help, then returns false. specialOfferID must not be null because Equals is
    /// called on it. For example, a cost of 300 with 200 coins and "NC" asks the special offer
    /// about a 100 shortfall. With the default "", ConsiderIAPAdvert finds nothing and the coins
    /// shop opens.
    /// </summary>
    public bool CanWeAfford( int spend, string specialOfferID = "" )
    {
        if ( spend <= coins )
        {
            return true;
        }

        Go.to( coinsCount.transform, 1, new GoTweenConfig().setEaseType(GoEaseType.Punch).scale( new Vector3 ( 91.25f, 91.25f,0), true ).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

        if  ( specialOfferID.Equals( "NC" ) )
        {
            FESpecialOffer.Instance.NotEnoughCoins( spend - coins );
        }
        else
        {
            if ( ConsiderIAPAdvert(true,specialOfferID) )
            {
                return false;
            }
            FEShop.OpenIAPShop( IAPItem.Areas.Coins );
        }
        return false;
    }

     /// <summary>
     /// Second-currency version of CanWeAfford. "NK" routes to the special offer, and any other id
     /// goes straight to the Coins2 shop.
     /// </summary>
     public bool CanWeAfford2( int spend, string specialOfferID = "")
     {
        if ( spend <= coins2 )
        {
            return true;
        }

        Go.to( cashCount.transform, 1, new GoTweenConfig().setEaseType(GoEaseType.Punch).scale( new Vector3 ( 91.25f, 91.25f,0), true ).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        
        if  ( specialOfferID.Equals( "NK" ) )
        {
        	FESpecialOffer.Instance.NotEnoughCoins2( spend - coins2 );        
    	}
    	else
    	{
            FEShop.OpenIAPShop( IAPItem.Areas.Coins2 );
        }
        return false;
    }

    /// <summary>
    /// Skipped during the tutorial and before the player has had their initial coins.
    /// </summary>
    public static void AwardConsolationCoins()
    {
        if ( !UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsInTutorial() &&
             TDPlayerPrefs.GetInt( "HadInitialCoins", 0 ) != 0 )
        {
            int awardCoins = consolationCoins;
            if ( IAPItems.IsOwned( IAPItem.Items.CoinDoubler, TFPowerUpBase.powerUpType.max ) )
            {
                awardCoins *= 2;
            }
            FEInfoBar.AwardCoins( awardCoins );
        }
    }
    
    /// <summary>
    /// Plays the incoming burst at the given world point before crediting. While that burst plays,
    /// UpdateCoinsVisual skips the local gain burst and delays the counter tween.
    /// </summary>
    public static void AwardCoins( int awardCoins, Vector3 animateFrom )
    {
        FEInfoBar.Instance.fromGainCoins.transform.position = animateFrom;
        FEInfoBar.Instance.fromGainCoins.gameObject.SetActive(true);
        FEInfoBar.Instance.fromGainCoins.Play();
        FEInfoBar.AwardCoins( awardCoins );
    }

    
    /// <summary>
    /// The first call finds -1 and copies the server "PaidForGame" flag, which defaults to unpaid.
    /// For a paid copy it then grants the ownership keys the server allows (by default infinite
    /// fuel and no ads, but not double fuel) and relays out the bar. Later calls only read the
    /// stored flag.
    /// </summary>
    public static bool IsPaidFor()
    {
        if ( TDPlayerPrefs.GetInt( "PaidForGame", -1 ) == -1 )
        {
            TDPlayerPrefs.SetInt( "PaidForGame", ServerStats.GetInt( "PaidForGame", 0 ) );
            if ( TDPlayerPrefs.GetInt( "PaidForGame", 1 ) != 0 )
            {
                if ( ServerStats.GetInt( "PaidForGetDoubleFuel", 0 ) != 0 )
                {
                    TDPlayerPrefs.SetInt( IAPItems.GetOwnedKey( IAPItem.Items.PetrolDouble, TFPowerUpBase.powerUpType.max ), 1 );
                }
                if ( ServerStats.GetInt( "PaidForInfiniteFuel", 1 ) != 0 )
                {
                    TDPlayerPrefs.SetInt( IAPItems.GetOwnedKey( IAPItem.Items.InfiniteFuel, TFPowerUpBase.powerUpType.max ), 1 );
                }
                if ( ServerStats.GetInt( "PaidForNoAds", 1 ) != 0 )
                {
                    TDPlayerPrefs.SetInt( IAPItems.GetOwnedKey( IAPItem.Items.NoAdverts, TFPowerUpBase.powerUpType.max ), 1 );
                }
                FEInfoBar.Instance.UpdateBarComponentVisibility();
            }
        }
        return (TDPlayerPrefs.GetInt( "PaidForGame", 1 ) == 0 ? false : true);
    }

    /// <summary>
    /// Overwrites the petrol balance with the initial amount rather than adding to it.
    /// </summary>
    public static void SetInitialPetrol()
    {
        int initialAward;
        if ( IsPaidFor() )
        {
            initialAward = ServerStats.GetInt( "InitialPetrolPaid", 20 );
        }
        else
        {
            initialAward = ServerStats.GetInt( "InitialPetrol", 20 );
        }
        TDPlayerPrefs.SetInt("Petrol", initialAward);
        TFMetrics.LogEvent("InitialPetrol", false, "Petrol", initialAward );
        FEInfoBar.Instance.UpdatePetrolVisual();
    }

    /// <summary>
    /// Adds the initial amount to the current balance through AwardCoins instead of setting it.
    /// </summary>
    public static void SetInitialCoins()
    {
        int initialAward;
        if ( IsPaidFor() )
        {
            initialAward = ServerStats.GetInt( "InitialCoinsPaid", 1000 );
        }
        else
        {
            initialAward = ServerStats.GetInt( "InitialCoins", 1000 );
        }
        TFMetrics.LogEvent("InitialCoins", false, "Coins", initialAward );
        FEInfoBar.AwardCoins( initialAward );
    }

    /// <summary>
    /// Tops the second currency up to the target only. For example, with a target of 5, a balance
    /// of 3 gets 2 more and a balance of 8 gets nothing. Metrics record the target, not the amount
    /// added.
    /// </summary>
    public static void SetInitialCoins2()
    {
        int current = coins2;
        int awards;
        if ( IsPaidFor() )
        {
            awards = ServerStats.GetInt( "InitialCoins2Paid", 15 );
        }
        else
        {
            awards = ServerStats.GetInt( "InitialCoins2", 5 );
        }
        if ( awards > current )
        {
            AwardCoins2(awards-current);
        }

        TFMetrics.LogEvent("InitialCoins2", false, "Coins2", awards );
    }
    
    /// <summary>
    /// Ignores non-positive amounts. It still works when no bar exists, in which case it only
    /// stores the balance, updates stats and raises the event.
    /// </summary>
    public static void AwardCoins(int awardCoins)
    {
        if (awardCoins <= 0)
            return;

        TFMetrics.LogEvent("AwardCoins", false, "Coins", awardCoins );
        // Called for its first-call side effect of setting up the paid flags; the result is not
        // used.
        IsPaidFor();
        int current = coins;
        current += awardCoins;
        FuseCurrency( 1, current );
        TDPlayerPrefs.SetInt("Coins", current);
        
        if ( UtilsMonoSceneSingleton<FEInfoBar>.Exists() )
        {
            // Brings in a bar that was requested while hidden for lack of coins.
            if ( current > 0 && requestedVisibility && !FEInfoBar.Instance.Visible )
            {
                FEInfoBar.Instance.Visible = true ;
            }
            
            if ( UtilsMonoSceneSingleton<FEInfoBar>.initialised )
            {
                FEInfoBar.Instance.UpdateCoinsVisual();
            }
        }

        TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.moneyEarned, awardCoins, -1 );
        if ( coinsChanged != null )
        {
            coinsChanged();
        }
    }
    
    public static void AwardCoins2(int awardCoins2, Vector3 animateFrom )
    {
        FEInfoBar.Instance.fromGainCash.transform.position = animateFrom;
        FEInfoBar.Instance.fromGainCash.gameObject.SetActive(true);
        FEInfoBar.Instance.fromGainCash.Play();
        FEInfoBar.AwardCoins2( awardCoins2 );
    }
    
	
    /// <summary>
    /// Like AwardCoins, but it does not reveal the bar, log metrics or raise coinsChanged.
    /// </summary>
    public static void AwardCoins2(int awardCoins2)
    {
        if (awardCoins2 <= 0)
            return;
            
        int current = coins2;
        current += awardCoins2;
        FuseCurrency( 3, current );
        TDPlayerPrefs.SetInt("Coins2", current);
        if ( UtilsMonoSceneSingleton<FEInfoBar>.initialised )
        {
            FEInfoBar.Instance.UpdateCoins2Visual();
        }
        TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.coins2Earned, awardCoins2, -1 );
    }

    /// <summary>
    /// Adds to pending sponsorship coins and the badge count. With nothing pending, requireOffer
    /// replaces the stored flag, and otherwise it is OR-ed with the stored flag. For example, with
    /// 0 pending, a stored flag of 1 and false passed in, the flag becomes 0.
    /// </summary>
    public void AddSponsorshipCoins( int coins, bool requireOffer )
    {
        int c = TDPlayerPrefs.GetInt( "SponsorshipCoins", 0 );
        TDPlayerPrefs.SetInt( "SponsorshipCoins", c + coins );
        TDPlayerPrefs.SetInt( "NumCoinSponsorships", TDPlayerPrefs.GetInt( "NumCoinSponsorships", 0 ) + 1 );
        // add require offer only if we already have sponsorships, otherwise set it
        if ( c != 0 )
        {
            requireOffer |= !(TDPlayerPrefs.GetInt( "SponsorshipCoinsReqOffer", 0 ) == 0);
        }
        TDPlayerPrefs.SetInt( "SponsorshipCoinsReqOffer", requireOffer ? 1 : 0 );
        UpdateCoinBadge();
    }

    public int GetSponsorhipAmount()
    {
        return TDPlayerPrefs.GetInt( "SponsorshipCoins", 0 );
    }

    /// <summary>
    /// Defaults to requiring the offer wall when the flag has never been written.
    /// </summary>
    public bool DoesSponsorshipRequireOfferWall()
    {
        return !(TDPlayerPrefs.GetInt( "SponsorshipCoinsReqOffer", 1 ) == 0);
    }

    /// <summary>
    /// Registered in Awake. It does nothing without a pending bonus. When a provider was recorded,
    /// a different non-null provider is ignored, while a null provider always passes. If the advert
    /// type has no text of its own, the message falls back to the OfferWall key.
    /// </summary>
    void OfferTaken(AdvertProvider provider )
    {
        int bonusAmount = TDPlayerPrefs.GetInt( "DomBonusAmount", 0 );
        if ( bonusAmount <= 0)
        {
            return;
        }

        if ( provider != null && provider.idBit() != TDPlayerPrefs.GetInt("DomBonusProvider",0 ) )
        {
            return;
        }

        Advertising.AdvertTypes adType = (Advertising.AdvertTypes)TDPlayerPrefs.GetInt( "DomBonusType", 0 );
        string message = "SponsorAward_" + adType.ToString();
        if (!Language.Has( message ) )
        {
            message = "SponsorAward_OfferWall";
        }
        FEQuestion.Instance.Ask(string.Format( Language.Get( message), SpecialChars.CoinDyslexic(false) + SpecialChars.MakeYellow( bonusAmount.ToString() )), Language.Get("ButtonThanks"), string.Empty, DoAwardSponsorshipBonus, null, true, FEQuestion.Characters.Sponser);
        
        
    }

    /// <summary>
    /// Clears the bonus after paying it, so a second answer pays nothing.
    /// </summary>
    void DoAwardSponsorshipBonus( int answer, System.Object userData )
    {
        int bonus = TDPlayerPrefs.GetInt( "DomBonusAmount", 0 );
        AwardCoins(bonus);
        TDPlayerPrefs.SetInt( "DomBonusAmount", 0 );
    }

    /// <summary>
    /// Snapshots the pending sponsorship amount as the bonus and resets the provider to 0.
    /// SetupBonusProvider must follow for a real provider to be accepted.
    /// </summary>
    public void SetupBonus(Advertising.AdvertTypes sponsorAdvertType )
    {

        TDPlayerPrefs.SetInt( "DomBonusAmount", FEInfoBar.Instance.GetSponsorhipAmount() );
        TDPlayerPrefs.SetInt( "DomBonusType", (int)sponsorAdvertType );
        TDPlayerPrefs.SetInt( "DomBonusProvider", 0 );
    }

    public void SetupBonusProvider( AdvertProvider provider)
    {
        TDPlayerPrefs.SetInt( "DomBonusProvider", provider != null ? provider.idBit() : 0 );
    }
    
    /// <summary>
    /// Pays all pending sponsorship coins and clears the pending count. DomBonusAmount is left
    /// unchanged.
    /// </summary>
    public void AwardSponsorshipCoins()
    {
        AwardCoins( TDPlayerPrefs.GetInt( "SponsorshipCoins", 0 ) );
        TDPlayerPrefs.SetInt( "NumCoinSponsorships", 0 );
        TDPlayerPrefs.SetInt( "SponsorshipCoins", 0 );
        UpdateCoinBadge();
    }

    public void UpdateCoinBadge()
    {
        coinBadge.Number = NumCoinSponsorships();
    }

    public int NumCoinSponsorships()
    {
        return TDPlayerPrefs.GetInt( "NumCoinSponsorships", 0 );
    }

    public void UpdatePetrolBadge()
    {
        if (petrolBadge != null)
        {
            petrolBadge.Number = NumPetrolSponsorships();
        }
    }

    public int NumPetrolSponsorships()
    {
        return TDPlayerPrefs.GetInt( "NumPetrolSponsorships", 0 );
    }

    /// <summary>
    /// True after free fuel was marked as given and AwardFreePetrol has cleared the petrol
    /// sponsorship count.
    /// </summary>
    public bool UserClaimedFreeFuel()
    {
        return UserHadFreeFuel() && NumPetrolSponsorships() == 0;
    }

    public void AwardFreePetrol()
    {
        TFMetrics.LogEvent("Claimed Free Fuel", false, "Petrol", petrol );    
        FillTanks();
        TDPlayerPrefs.SetInt("NumPetrolSponsorships", 0 );
        UpdatePetrolBadge();
    }
    
    public static bool UserHadFreeFuel()
    {
        return !( TDPlayerPrefs.GetInt("FreePetrolAwarded",0) == 0 );
    }
    
    class PreSponsorAdvert
    {
        public string id;
        public Advertising.AdvertTypes adType;
    }
    /// <summary>
    /// The id acts both as a once-only prefs key and as the Language key for the message. The
    /// prompt is offered only on the LevelSelectMap or Shop screens, and the id is marked as used
    /// only when the advert is available to show.
    /// </summary>
    public bool ConsiderShowingPreSponsorAdvert(string id, Advertising.AdvertTypes adType)
    {
        Debug.Log("ConsiderShowingPreSponsorAdvert " + id );
        if ( TDPlayerPrefs.GetInt(id) != 0 )
        {
            return false;
        }
        GameObject currentHistory = UtilsHistory.Instance.CurrentHistory();
        if (currentHistory == null || (currentHistory.name.CompareTo("LevelSelectMap") != 0 && currentHistory.name.CompareTo("Shop") != 0 ))
        {
            return false;
        }
        // Carries the id and type through the question's userData to ShowPreSponsorAdvert.
        PreSponsorAdvert ad = new PreSponsorAdvert();
        ad.id = id;
        ad.adType = adType;

        if (Advertising.Instance.IsAvailiable(adType, id))
        {
            TDPlayerPrefs.SetInt(id, 1);
            FEQuestion.Instance.Ask(Language.Get(id), Language.Get("ButtonThanks"), null, ShowPreSponsorAdvert, ad, true, FEQuestion.Characters.Sponser);
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Shows the advert whatever the answer was.
    /// </summary>
    void ShowPreSponsorAdvert(int answer, object userData )
    {
        PreSponsorAdvert ad = userData as PreSponsorAdvert;
        Advertising.Instance.Show(ad.adType, ad.id);
    }
    
    /// <summary>
    /// Seeds the shown counters with the real balances, then lays out the containers and forces a
    /// redraw.
    /// </summary>
    void Start()
    {
        VisualCoins = coins ;
        VisualNumPetrol = petrol;
        VisualCoins2 = coins2;
        UpdateBarComponentVisibility();
        UpdateAllVisual(true);
    }

    void UpdateAllVisual()
    {
        UpdateAllVisual(false);
    }
    /// <summary>
    /// Keeps activeInactiveObject in step with visible. Counters and badges are refreshed only
    /// while the bar is visible.
    /// </summary>
    void UpdateAllVisual( bool force )
    {
        if ( activeInactiveObject.active != visible )
        {
            activeInactiveObject.SetActive ( visible );
        }
        if ( visible )
        {
            if ( infoButton )
            {
                infoButton.SetActive( false );
            }
            UpdatePetrolVisual(force);
            UpdateCoinsVisual(force);
            UpdateCoins2Visual(force);
            UpdateCoinBadge();
            UpdatePetrolBadge();
        }
    }

    public GameObject secondTank;
    /// <summary>
    /// The -1 sentinel ensures the first real value always redraws.
    /// </summary>
    int visualPetrol = -1;
    /// <summary>
    /// Go tweens this property by its string name, so renaming it breaks the count-up animation.
    /// Without a PetrolDouble upgrade, half the segments are used. For example, 20 segments give
    /// 10, so petrol 7 shows the tank with 7 full segments and petrol 15 shows the number instead.
    /// When petrolCount is missing, the value is not stored.
    /// </summary>
    public int VisualNumPetrol
    {
        get
        {
            return visualPetrol;
        }
        set
        {
            if ( value != visualPetrol  )
            {
                if ( petrolCount )
                {
                    visualPetrol = value;
                    petrolCount.Text=visualPetrol.ToString();
                    int numSegsToShow= petrolSegments.Count;
                    bool useTwoTanks = IAPItems.IsOwned( IAPItem.Items.PetrolDouble, TFPowerUpBase.powerUpType.max );

                    if ( !useTwoTanks )
                    {
                        numSegsToShow /=2;
                    }
                    bool showTank = (visualPetrol <= numSegsToShow );
                    petrolSegmentContainer.SetActive( showTank );
                    petrolCount.gameObject.SetActive( !showTank );
                    if ( showTank )
                    {
                        for ( int i=0;i<petrolSegments.Count;i++ )
                        {
                            // Segment i is full when i is less than the shown petrol. Style and
                            // mesh are rebuilt only on a change, because RefreshMesh rebuilds
                            // geometry.
                            RageSplineStyle style = visualPetrol > i ? fullCol : emptyCol;
                            if ( petrolSegments[i].GetStyle() != style )
                            {
                                petrolSegments[i].SetStyle( style );
                                petrolSegments[i].RefreshMesh();
                            }
                        }
                    }
                    secondTank.SetActive( useTwoTanks && showTank );
                }
            }
        }
    }

    public CCText petrolCount;
    public CCText coinsCount;
    public CCText cashCount;
    public FERewardHint rewardHint;

    public List<RageSpline> petrolSegments;
    public GameObject petrolSegmentContainer;
    public GameObject petrolSegmentContainer2;

    public RageSplineStyle fullCol;
    public RageSplineStyle emptyCol;
    public CoinsAudio gainCoinsAudio;
    public CoinsAudio gainCoins2Audio;
    public PetrolAudio gainFuelAudio;

    /// <summary>
    /// Balances as of the last visual update. The difference from the live balance decides the
    /// particle direction and size.
    /// </summary>
    int lastPetrol;
    int lastCoins;
    int lastCoins2;

    int visualCoins2 = -1;

    /// <summary>
    /// Also tweened by its string name through Go intProp.
    /// </summary>
    public int VisualCoins2
    {
        get
        {
            return visualCoins2;
        }
        set
        {
            if ( value != visualCoins2  )
            {
                visualCoins2 = value;
                if (cashCount)
                {
                    cashCount.Text=visualCoins2.ToString();
                }
            }
        }
    }


    int visualCoins = -1;

    /// <summary>
    /// Tweened by name like VisualCoins2. Unlike that property, it expects coinsCount to be
    /// assigned.
    /// </summary>
    public int VisualCoins
    {
        get
        {
            return visualCoins;
        }
        set
        {
            if ( value != visualCoins  )
            {
                visualCoins = value;
                coinsCount.Text=visualCoins.ToString();
            }
        }
    }

    /// <summary>
    /// With an empty tank, free fuel already given and no purchase, it tries the more-games sponsor
    /// prompt first and otherwise shows the out-of-petrol advert. In other cases,
    /// "ConsiderAdvertAllways" at 1 (the default) suppresses the advert after a purchase, while 0
    /// shows it regardless. An empty id shows nothing.
    /// </summary>
    public void ConsiderAdvert( string id, bool anythingBought)
    {
        if ( !ShouldShowInterstatials() )
            return;
        // if petrol is zero & free petrol available & user hadn't bought anything, load the free offers
        if ( petrol == 0 && UserHadFreeFuel() && !anythingBought )
        {
            if (ConsiderShowingPreSponsorAdvert("SponsorPreMoreGames", Advertising.AdvertTypes.MoreApps))
            {
                return;
            }
            Advertising.Instance.ShowFullScreen(outOfPetrolCloseShopLocation);
        }
        else
        {   
            bool showAdvert = true;
            if ( ServerStats.GetInt( "ConsiderAdvertAllways", 1 ) == 1 )
            {
                showAdvert = !anythingBought;                
            }
            if ( showAdvert )
            {                   
                if ( id.Length > 0 )
                {
                    Advertising.Instance.ShowFullScreen(id);
                }
            }
        }
    }

    public static bool AdvertsDisabled()
    {
        Debug.Log("NoAds = " + TDPlayerPrefs.GetInt("NoAds", 0));
        // Only the exact value written by DisableAdverts counts. Any other stored number leaves
        // adverts enabled.
        return TDPlayerPrefs.GetInt( "NoAds", 0 ) == 158;
    }

    public static void DisableAdverts()
    {
        Debug.Log("Disable Adverts");
        TDPlayerPrefs.SetInt( "NoAds", 158 );
    }

   /// <summary>
   /// The server switch for local adverts is checked first and can allow them even when adverts are
   /// removed. Otherwise it requires no NoAdverts purchase, no disable flag and at least
   /// "NumJumpsBeforeAdverts" jumps, which defaults to 2. The petrol limit is skipped while
   /// HasInfiniteFuel returns true.
   /// </summary>
   public static bool ShouldShowInterstatials(bool isLocalAdvert = false)
    {
        if (isLocalAdvert && ServerStats.GetInt("AllwaysShowLocalAdverts", 0 ) != 0) 
        {
            return true;
        }

        if (IAPItems.IsOwned(IAPItem.Items.NoAdverts, TFPowerUpBase.powerUpType.max) || AdvertsDisabled())
        {
            return false;
        }
        int minJumps = 2;
        if (TFPlayerStats.GetStat(TFPlayerStats.StatType.numJumps, -1) < ServerStats.GetInt("NumJumpsBeforeAdverts", minJumps))
        {
            return false;
        }
                
        if ( ! HasInfiniteFuel() )
        {
            if (GetPetrol() > TDPlayerPrefs.GetInt("AdvertsShowPetrol", 10))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Counts consecutive fail screens only while interstitials are allowed. The advert is cached
    /// one fail before the threshold and shown at it, and then the counters reset. With the default
    /// of 5, the 4th fail caches and the 5th shows.
    /// </summary>
    public static void ConsiderFailJumpAdvert()
    {
        if (ShouldShowInterstatials())
        {
            int failsInARow = TDPlayerPrefs.GetInt("FailedScreensInARow", 0) + 1;
            TDPlayerPrefs.SetInt("FailedScreensInARow", failsInARow);
            Debug.Log("FailedScreensInARow = " + failsInARow);
            int showAfterFails = ServerStats.GetInt("ShowAdvertAfterFails", 5);
            if (failsInARow >= showAfterFails)
            {
                Advertising.Instance.ShowFullScreen("AfterFail");
                ResetPerLevelAdvertCounters();
            }
            else if (failsInARow == showAfterFails - 1)
            {
                Advertising.Instance.CacheFullScreen("AfterFail");
            }
        }
    }

    /// <summary>
    /// Same scheme for retries, with a default threshold of 12: the 11th retry caches and the 12th
    /// shows.
    /// </summary>
    public static void ConsiderRestartAdvert()
    {
        if (ShouldShowInterstatials())
        {
            int retriesInARow = TDPlayerPrefs.GetInt("RetriesInARow", 0) + 1;
            TDPlayerPrefs.SetInt("RetriesInARow", retriesInARow);
            int showAfter = ServerStats.GetInt("ShowAdvertAfterNumRetries", 12);
            if (retriesInARow >= showAfter )
            {
                Advertising.Instance.ShowFullScreen("AfterSelectRetry");
                ResetPerLevelAdvertCounters();
            }
            else if (retriesInARow == showAfter - 1)
            {
                Advertising.Instance.CacheFullScreen("AfterSelectRetry");
            }
        }
    }

    public static void ResetPerLevelAdvertCounters()
    {
        TDPlayerPrefs.SetInt("RetriesInARow", 0 );
        TDPlayerPrefs.SetInt("FailedScreensInARow", 0 );
    }
    
    /// <summary>
    /// Always clears the fail and retry counters. Loading the game only caches both loading
    /// adverts. Returning to the front end increments a tally, and the advert shows once the tally
    /// exceeds "AdvertsShowJumps", which is read from player prefs and defaults to 2. For example,
    /// tallies 1 and 2 cache, and 3 shows and resets to 0.
    /// </summary>
    public void ConsiderLoadingAdvert(bool loadingGame = true)
    {
        ResetPerLevelAdvertCounters();
        if (ShouldShowInterstatials())
        {
            int advertJumpTally = TDPlayerPrefs.GetInt("AdvertJumpTally", 0);
            Debug.Log("ConsiderLoadingAdvert " + loadingGame);
            // make sure there's adverts cached
            if (loadingGame)
            {
                Advertising.Instance.CacheFullScreen("LoadingFE", true);
                Advertising.Instance.CacheFullScreen("LoadingFEEmpty", true);
            }
            else
            {
                advertJumpTally += 1;
                int showAfterJumps = 2;
                if (advertJumpTally > TDPlayerPrefs.GetInt("AdvertsShowJumps", showAfterJumps))
                {
                    if (!FELoadingScreen.Instance.adverts.IsShowing())
                    {
                        Debug.Log("Show LoadingFE");
                        // An empty tank selects the separate LoadingFEEmpty location.
                        if (petrol == 0)
                        {
                            Advertising.Instance.ShowFullScreen("LoadingFEEmpty", true);
                        }
                        else
                        {
                            Advertising.Instance.ShowFullScreen("LoadingFE", true);
                        }
                    }
                    
                    // Reset even when the loading screen was already showing an advert, so that
                    // advert counts toward the tally.
                    advertJumpTally = 0;
                }
                else
                {
                    // make sure there's adverts cached
                    Advertising.Instance.CacheFullScreen("LoadingFE", true);
                    Advertising.Instance.CacheFullScreen("LoadingFEEmpty", true);
                }
                TDPlayerPrefs.SetInt("AdvertJumpTally", advertJumpTally);
            }
        }
    }

    void UpdatePetrolVisual()
    {
        UpdatePetrolVisual(false);
    }
    
    /// <summary>
    /// Moves the tank layout to match ownership of PetrolDouble. Particle emission is the size of
    /// the change, capped at 20.
    /// </summary>
    void UpdatePetrolVisual(bool force)
    {
        bool useTwoTanks = IAPItems.IsOwned( IAPItem.Items.PetrolDouble, TFPowerUpBase.powerUpType.max );
        UtilsMultiTransform.BroadcastMoveTo ( useTwoTanks ? "2Tanks" : "1Tank", false );

        int change = System.Math.Abs(petrol - lastPetrol);
        if ( change > 20 )
        {
            change = 20;
        }
        if ( force )
        {
            int p = VisualNumPetrol;
            // Sets the backing field one lower so the setter sees a change and redraws even when
            // the value is the same.
            visualPetrol = p-1;
            VisualNumPetrol = p;
        }
        if ( Visible )
        {
            if ( lastPetrol > petrol )
            {
                if ( spendPetrol && !HasInfiniteFuel() )
                {
                    spendPetrol.emissionRate = change;
                    spendPetrol.Play();
                    VisualNumPetrol=petrol;
                }
            }
            else
            {
                if ( gainPetrol && !HasInfiniteFuel() )
                {
                    // Gains count up over one second, while spends set the number immediately.
                    Go.to( this, 1.0f, new GoTweenConfig().intProp("VisualNumPetrol",petrol, false ).setEaseType(GoEaseType.CubicIn));

                    gainPetrol.emissionRate = change;
                    gainPetrol.Play();
                        if (gainFuelAudio != null) gainFuelAudio.GetComponent<PetrolAudio>().enabled = true;
                }
            }
        }
        else
        {
            VisualNumPetrol = petrol;
        }

        lastPetrol = petrol;
    }

    void UpdateCoins2Visual()
    {
        UpdateCoins2Visual(false);
    }
    
    /// <summary>
    /// Same flow as UpdateCoinsVisual, but it also tolerates fromGainCash being unassigned.
    /// </summary>
    void UpdateCoins2Visual(bool force)
    {
        if ( force )
        {
            int p = visualCoins2;
            visualCoins2 = p-1;
            VisualCoins2 = p;
        }
        if ( lastCoins2 != coins2 )
        {
            int change = System.Math.Abs(coins2 - lastCoins2);
            if ( change > 20 )
            {
                change = 20;
            }
            if ( lastCoins2 > coins2 )
            {
                spendCash.emissionRate = change;
                spendCash.Play();
            }
            else
            {
                if ( fromGainCash == null || !fromGainCash.isPlaying )
                {
                    gainCash.emissionRate = change;
                    gainCash.Play();
                    if (gainCoins2Audio != null) gainCoins2Audio.GetComponent<CoinsAudio>().enabled = true;
                }
            }
            if ( fromGainCash != null && fromGainCash.isPlaying )
            {
                // When an incoming burst is playing, the counter starts 1.2 seconds later and runs
                // for 0.5 seconds. Otherwise it runs for one second straight away.
                Go.to( this, 0.5f,new GoTweenConfig().intProp("VisualCoins2",coins2, false).setEaseType(GoEaseType.CubicIn).setDelay(1.2f));
            }
            else
            {
                Go.to( this, 1.0f, new GoTweenConfig().intProp("VisualCoins2",coins2, false).setEaseType(GoEaseType.CubicIn));
            }
            lastCoins2 = coins2;
        }
        
    }

    void UpdateCoinsVisual()
    {
        UpdateCoinsVisual(false);
    }
    
    void UpdateCoinsVisual(bool force)
    {
        if ( force )
        {
            int p = visualCoins;
            visualCoins = p-1;
            VisualCoins = p;
        }

        if (lastCoins != coins)
        {
            int change = System.Math.Abs(coins - lastCoins);
            if ( change > 20 )
            {
                change = 20;
            }
            if (lastCoins > coins)
            {
                spendCoins.emissionRate = change;
                spendCoins.Play();
            }
            else
            {
                if ( !fromGainCoins.isPlaying )
                {
                    gainCoins.emissionRate = change;
                    gainCoins.Play();
                    if (gainCoinsAudio != null) gainCoinsAudio.GetComponent<CoinsAudio>().enabled = true;
                }
            }
            if ( fromGainCoins.isPlaying )
            {
                Go.to( this, 0.5f,new GoTweenConfig().intProp("VisualCoins",coins, false).setEaseType(GoEaseType.CubicIn).setDelay(1.2f));
            }
            else
            {
                Go.to( this, 1.0f,new GoTweenConfig().intProp("VisualCoins",coins, false).setEaseType(GoEaseType.CubicIn));
            }
            lastCoins = coins;
        }
    }

    /// <summary>
    /// Under a minute the result is plain seconds, for example 45 gives "45s". Otherwise it is
    /// minutes and two-digit seconds, for example 125 gives "2:05".
    /// </summary>
    public string TimeToNextFuel()
    {
		int seconds = SecondsUntilNextFuel();
		if ( seconds < 60)
		{
			return seconds.ToString()+"s";
		}
		int minutes = seconds / 60;
		seconds -= minutes * 60;
		return minutes.ToString()+":"+ seconds.ToString("D2");
    }

    /// <summary>
    /// Waits two frames, then zeroes the boot-advert count so the Boot location shows again.
    /// </summary>
    IEnumerator DisplayFocusAdvert()
    {
        yield return null;
        yield return null;
        // force display
        TDPlayerPrefs.SetInt("NumBootAdvertsShown", 0);
        Advertising.Instance.ShowFullScreen("Boot");
    }

    /// <summary>
    /// Zero means no Fuse notification is pending. Otherwise it holds the Time.time after which one
    /// may show.
    /// </summary>
    float showNotificationAfter = 0;

    /// <summary>
    /// A pending notification waits until no advert is showing. It is cleared only when Fuse is
    /// connected, so otherwise it is checked again every frame. The chance is a percentage: with
    /// "FuseNotificationsChance" at 30, Random.Range(0,100) gives 0 to 99 and shows for values
    /// below 30.
    /// </summary>
    void Update()
    {
        CheckPetrolNeedsRefilling();
        if ( showNotificationAfter != 0 && Time.time > showNotificationAfter )
        {
            if ( Advertising.Instance.IsShowing() != Advertising.States.Showing )
            {
                if ( FuseProvider.connected )
                {
                    if ( ShouldShowInterstatials ( ) )
                    {
                        if ( ServerStats.GetInt( "FuseNotificationsChance", 0 ) > UnityEngine.Random.Range( 0, 100 ) )
                        {
                            FuseAPI.DisplayNotifications ();
                        }
                    }
                    showNotificationAfter = 0;
                }
            }
        }
    }
    UnityEngine.Vector3 visiblePosition;
    UnityEngine.Vector3 hiddenPosition;
    
    /// <summary>
    /// Sets the support address, records the bar's default position for
    /// UpdateBarComponentVisibility, and lists the containers left to right as coins, second
    /// currency, fuel (when assigned) and contact.
    /// </summary>
    void Awake()
    {
        // make sure email is set properly
        if (emailSupport != null)
        {
            emailSupport.email = "support@game.example";
        }
        
        // store default for adjustment later
        if ( barGraphic != null )
        {
            defaultBarPosition = barGraphic.transform.localPosition;
        }
        
        // setup containers array
        if ( fuelContainer )
        {
            containers = new GameObject[ 4 ];
        }
        else
        {
            containers = new GameObject[ 3 ];
        }
        
        containers[0] = coinsContainer;
        containers[1] = coins2Container;
        if ( fuelContainer )
        {
            containers[2] = fuelContainer;
            containers[3] = contactContainer;
        }
        else
        {
            containers[2] = contactContainer;
        }
        Advertising.RegisterOfferTakenCallBack( OfferTaken );
    }

    GameObject[] containers;
    
    Vector3 defaultBarPosition;
    
    /// <summary>
    /// First sums the widths of all containers, active or not. It then places them left to right,
    /// and inactive ones take the current x without advancing it. The bar graphic shifts left by
    /// the width of the hidden ones. For example, widths 100, 80, 120 and 60 with fuel hidden give
    /// a total of 360 and a final width of 240, so the bar sits 120 left of its default.
    /// </summary>
    public void UpdateBarComponentVisibility()
    {
        float totWidth=0;
        for ( int i=0;i<containers.Length;i++ )
        {
            if ( containers[i] != null )
            {
                FEInfoBarComponent comp = containers[i].GetComponent<FEInfoBarComponent>();
                if ( comp != null )
                {
                    totWidth += comp.width;
                }
            }
        }
                   
        coins2Container.SetActive( Coins2Enabled() );
        
        bool petrolCont = false;
        if ( ! HasInfiniteFuel() )
        {
            petrolCont = true;
        }
        if ( fuelContainer )
        {
            fuelContainer.SetActive ( petrolCont );
        }
        Vector3 newPos = Vector3.zero;
        // move containers based on their sizes
        for ( int i=0;i<containers.Length;i++ )
        {
            if ( containers[i] != null )
            {
                containers[i].transform.localPosition=newPos;
                if ( containers[i].activeSelf )
                {
                    FEInfoBarComponent comp = containers[i].GetComponent<FEInfoBarComponent>();
                    if ( comp != null )
                    {
                        newPos.x += comp.width;
                    }
                }
            }
        }
        float totWidthFinal = newPos.x;
        newPos = defaultBarPosition;
        newPos.x -= totWidth;
        newPos.x += totWidthFinal;
        if ( barGraphic != null )
        {
            barGraphic.transform.localPosition = newPos;
        }
        
    }

    /// <summary>
    /// MinValue marks "never updated", which both lets the first focus pass the 3-minute test and
    /// blocks the boot advert on it.
    /// </summary>
    DateTime lastUpdate=DateTime.MinValue;

    Camera guiCamera;
}
