/*
 * Runs the loading screen shown between menu and game. OnEnter is reached through the history
 * system or EnsureVisible; it resets the screen's panels, fills them according to the loader
 * field, and starts the Delay coroutine that begins the actual load. For Retry and MainMenu loads,
 * WillShowLocalAdvert may put a FELoadingAdverts advert on screen, which hides the hint and moves
 * the loading indicator aside. Delay waits while Advertising reports a paused transition, then
 * loads the main menu, the retry loader or the level. The loader field must be set before OnEnter,
 * because OnEnter, Delay and the advert's Close all branch on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FELoadingScreen : UtilsMonoSceneSingleton<FELoadingScreen>
{
    public enum Loaders
    {
        MainMenu,   // Load from MainMenu to Game
        Game,       // Load from Game to Game or MainMenu
        StuntSchool, // Load from Game to Game (StuntSchool specific)
        /// <summary>
        /// Retry may show a local advert, then loads the RetryLoader scene. RetryDoLoad skips all
        /// panel setup in OnEnter, starts the level load after the shared delay, and finishes in
        /// OnRetryLoaded.
        /// </summary>
        Retry,
        RetryDoLoad
    }

    private const int maxHintID = 24;
    private const int maxFuelHintID = 2;
    /// <summary>
    /// Inclusive upper bound for hint keys: SetHintText picks 0 to 14, giving Endless_HintText_00
    /// to Endless_HintText_14.
    /// </summary>
    private const int maxEndlessHintID = 14;

    public CCText messageHintTitle;
    public CCText messageHintText;

    public CCText jumpDistanceTitle;
    public CCText jumpDistanceText;

    public CCText personalBestTitle;
    public CCText personalBestText;

    public CCText challengeTitle;
    public CCText challengeText;
    public TDQStretch challengePic;
    public GameObject outOfFuel;

    public GameObject premiumBikeAdvert;
    public GameObject premiumStuntAdvert;

    public FELoadingAdverts adverts;

    public UtilsMultiTransform loading;

    public CCText stuntSchoolTitle;

    /// <summary>
    /// Layout position of the jump distance title, captured in Init. OnEnter restores it each time,
    /// after setting x to 0 for levels without a personal best.
    /// </summary>
    public Vector3 jumpDistPos;

    /// <summary>
    /// Also decides, in FELoadingAdverts.Close, whether a dismissed advert leads to EndlessPrerace
    /// or finishes the main menu load.
    /// </summary>
    public Loaders loader;

    public override void Init()
    {
        if (jumpDistanceTitle)
        {
            jumpDistPos = jumpDistanceTitle.transform.localPosition;
        }
    }

    // Check if we're currently showing an advert...
    public bool ShowingAdvert()
    {
        return adverts.IsShowing();
    }

    /// <summary>
    /// Called once the target has loaded. If an advert is current it becomes interactive and the
    /// loading indicator tweens off screen; otherwise nothing changes.
    /// </summary>
    public void MainMenuLoaded(bool goingToMainMenu = true)
    {
        if (adverts.IsShowing())
        {
            adverts.Interact();
            loading.TweenTo("OffScreen");
        }
    }

    public void EnsureVisible(float delayInEnteringToScene = 0.0f, float delayInHidingFromScene = 0.5f)
    {
        // When Loading is already the current history entry, OnEnter is called directly, so the
        // screen is rebuilt and a new Delay starts either way.
        if (UtilsHistory.Instance.CurrentHistory().name.CompareTo("Loading") != 0)
        {
            UtilsHistory.Instance.GoTo("Loading", delayInEnteringToScene, delayInHidingFromScene);
        }
        else
        {
            OnEnter();
        }
    }

    void Start()
    {
        // Only when the scene was not loaded through UtilsLoadScene: waits for AllLoaded, then
        // marks the splash closed and enters Loading through the history.
        if (!UtilsLoadScene.LoadedByUtilsLoadScene(name))
        {
            UtilsScene.CallWhenLoaded(new string[] { "AllLoaded" }, new UtilsScene.SceneLoaded(EnterScreenFromEditor), null);
        }
    }

    void EnterScreenFromEditor(object userData)
    {
        FirstScene.DebugPretendSplashClosed();
        UtilsHistory.Instance.GoTo("Loading");
    }


    private bool WillShowLocalAdvert(bool show)
    {
        // Loads with fuel and loads with an empty tank keep separate counters, and each has its
        // own threshold key formed by appending Every.
        string loadsSinceKey = FEInfoBar.GetPetrol() > 0 ? "LoadsSinceLocalAdd" : "LoadsEmptySinceLocalAdd";
        int loadsSinceAdvert = TDPlayerPrefs.GetInt(loadsSinceKey, 0);
        if (FEInfoBar.ShouldShowInterstatials(true))
        {
            Debug.Log("Should show");

            int every = 5;
            every = ServerStats.GetInt("LocalAddEvery", every);

            // The threshold comes from the stored key+Every, then the server's LocalAddEvery, then
            // 5. adverts.Show runs only once the counter exceeds that threshold.
            if (loadsSinceAdvert > TDPlayerPrefs.GetInt(loadsSinceKey + "Every", every)
                && adverts.Show(show))
            { // True if we've tried to show an advert
                if (show) TDPlayerPrefs.SetInt(loadsSinceKey, 0);
                Debug.Log("WillShowLocalAdvert " + show + " true");
                return true;
            }
            else
            { // We're not showing the advert, so lets update how long it is since we last tried to...
                if (show)
                {
                    loadsSinceAdvert++;
                    // The counter is incremented and then stored plus one, so it goes 0, 2, 4, 6;
                    // with threshold 5 the fourth load shows the advert. A probe call stores
                    // nothing.
                    TDPlayerPrefs.SetInt(loadsSinceKey, (loadsSinceAdvert + 1));
                }
            }
        }
        return false;
    }

    public void OnEnter()
    {
        // Info bar presses stay off while loading; OnLeave turns them back on.
        UtilsMonoSceneSingleton<FEInfoBar>.Instance.allowPress = false;
        UtilsMonoSceneSingleton<FECommonBackground>.Instance.TransitionOnWithScreen();
        FECommonBackground.Show();

        // Started before the RetryDoLoad return, so that loader still begins its level load.
        StartCoroutine(Delay());

        if (loader == Loaders.RetryDoLoad)
        {
            return;
        }

        // Every panel is hidden first, so only the loader branch below decides what is visible.
        if (outOfFuel)
        {
            outOfFuel.gameObject.SetActive(false);
        }

        if (challengeTitle)
        {
            challengeTitle.gameObject.SetActive(false);
        }

        TFLevelDefinition level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel;

        if (jumpDistanceTitle)
        {
            jumpDistanceTitle.gameObject.SetActive(false);
        }

        personalBestTitle.gameObject.SetActive(false);

        if (stuntSchoolTitle)
        {
            stuntSchoolTitle.gameObject.SetActive(false);
        }

        loading.gameObject.SetActive(true);

        // Hides each advert object; one chosen later shows itself through FELoadingAdverts.Show.
        foreach (Transform child in adverts.transform)
        {
            child.gameObject.SetActive(false);
        }

        if (premiumBikeAdvert != null)
        {
            premiumBikeAdvert.SetActive(false);
        }

        if (premiumStuntAdvert != null)
        {
            premiumStuntAdvert.SetActive(false);
        }

        if (loader != Loaders.MainMenu)
        {
            Advertising.Instance.ResetOpenState();
        }

        // For Game the first condition holds, so the local advert check is skipped and the panels
        // below are always set up. For Retry, a shown local advert leaves them all hidden.
        if (loader == Loaders.Game || loader == Loaders.Retry)
        {
            // Check if we're supposed to be showing a local advert, we should exit at this point if we are...
            if (loader != Loaders.Retry || !WillShowLocalAdvert(true))
            {
                // Setup the virtual challenge texts
                int bestBeaten = int.MaxValue;
                // Chooses the pending leaderboard1 challenge aimed at the main user, with a known
                // challenger and the lowest score; bestBeaten starts at int.MaxValue so any score
                // qualifies.
                DChallengeBase selectedChallenge = null;

                Debug.Log("level.challenges = "+level.challenges.Count);

                DLeaderboard leaderboard = DLeaderboard.GetLeaderboard("leaderboard1");

                foreach (var challenge in leaderboard.challenges)
                {
                    // Strict less-than keeps the first of equal scores: 300, 120, 120 selects the
                    // first 120.
                    if (challenge.GetState() == DChallengeBase.States.Pending && challenge.GetScore() < bestBeaten)
                    {
                        User challenged = challenge.GetChallenged();

                        if (challenged != null && challenged.IsMainUser())
                        {
                            User challenger = challenge.GetChallenger();

                            if (challenger != null)
                            {
                                bestBeaten = challenge.GetScore();
                                selectedChallenge = challenge;
                            }
                        }
                    }
                }

                if (selectedChallenge != null)
                {
                    challengeTitle.gameObject.SetActive(true);
                    challengeTitle.Text = String.Format(Language.Get("LoadingChallenge"), selectedChallenge.GetChallenger().name);

                    challengeText.Text = bestBeaten.ToString();
                    challengePic.Bitmap = selectedChallenge.GetChallenger().GetPicture();
                }
                else
                {
                    challengeTitle.gameObject.SetActive(false);

                    bool showedAdvert = false;
                    if (premiumBikeAdvert != null)
                    {
                        // Always shown while the ShownFirstBikeAdvert flag is 0. After that it
                        // needs a bike with an empty bestMessage and a roll of 0 to 99 at or under
                        // PremiumBikeProbability, so the default 25 passes 26 of 100 rolls.
                        if ((UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.bestMessage.Length == 0
                             && UnityEngine.Random.Range(0, 100) <= ServerStats.GetInt("PremiumBikeProbability", 25))
                            || TDPlayerPrefs.GetInt("ShownFirstBikeAdvert", 0) == 0)
                        {
                            TDPlayerPrefs.SetInt("ShownFirstBikeAdvert", 1);
                            premiumBikeAdvert.SetActive(true);
                            showedAdvert = true;
                        }
                    }

                    if (!showedAdvert)
                    {
                        if (jumpDistanceTitle)
                        {
                            // The cast truncates, so 12.9 shows as 12M and anything under 1 keeps
                            // the title hidden.
                            int jumpDistance = (int)level.GetActualJumpDistance();
                            if (jumpDistance > 0)
                            {
                                jumpDistanceTitle.Text = Language.Get("OverallDistanceTitle");
                                jumpDistanceText.Text = jumpDistance.ToString() + "M";
                                jumpDistanceTitle.gameObject.SetActive(true);
                                Vector3 pos = jumpDistPos;
                                // Without a personal best the PB title stays hidden, and the
                                // distance title moves to local x 0.
                                if (!level.HasPBBeenSet())
                                {
                                    pos.x = 0;
                                }
                                jumpDistanceTitle.transform.localPosition = pos;
                            }
                            else
                            {
                                jumpDistanceTitle.gameObject.SetActive(false);
                            }
                        }

                        // If the level has the PB data,
                        if (level.HasPBBeenSet())
                        {
                            int score = level.GetScore();
                            personalBestTitle.Text = Language.Get("PersonalBestTitle");
                            personalBestText.Text = score.ToString();
                            personalBestTitle.gameObject.SetActive(true);
                        }
                        else
                        {
                            personalBestTitle.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
        else if (loader == Loaders.MainMenu)
        {
            // When a local advert is shown here, the panels and outOfFuel stay hidden from the
            // reset above.
            if (!WillShowLocalAdvert(true))
            {
                if (jumpDistanceTitle)
                {
                    jumpDistanceTitle.gameObject.SetActive(false);
                }
                personalBestTitle.gameObject.SetActive(false);
                challengeTitle.gameObject.SetActive(false);

                if (outOfFuel)
                {
                    // Shown only when petrol is exactly 0.
                    outOfFuel.gameObject.SetActive(FEInfoBar.GetPetrol() == 0);
                }
            }
        }
        else if (loader == Loaders.StuntSchool)
        {
            // Stunt school loads never check for a local advert; only the stunt school title is
            // shown.
            if (jumpDistanceTitle)
            {
                jumpDistanceTitle.gameObject.SetActive(false);
            }
            personalBestTitle.gameObject.SetActive(false);
            challengeTitle.gameObject.SetActive(false);

            if (stuntSchoolTitle)
            {
                stuntSchoolTitle.gameObject.SetActive(true);
                stuntSchoolTitle.Text = Language.Get("Title_StuntSchool");
            }
        }

        // RetryDoLoad returned earlier, so only MainMenu, Retry and StuntSchool stop in-game
        // sounds here.
        if (loader != Loaders.Game)
        {
            UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopInGameSounds();
            UtilsMonoSceneSingleton<TFSoundMgr>.Instance.RemoveDistortTVAudio();
        }

        // Checked after the loader branches, since WillShowLocalAdvert may have made an advert
        // current.
        SetHintText(!adverts.IsShowing());

        if (!adverts.IsShowing())
        {
            loading.MoveTo("NormalPosition");
        }
        else
        {
            loading.MoveTo("AdvertPosition");
        }
    }

    private void SetHintText(bool show)
    {
        if (show)
        {
            // Setup the hint text
            string hintId;
            // Integer Random.Range excludes its maximum, hence the + 1. D2 pads to two digits, so
            // 7 becomes 07.
            int rand = UnityEngine.Random.Range(0, maxEndlessHintID + 1);
            hintId = "Endless_HintText_" + rand.ToString("D2");

            messageHintTitle.Text = Language.Get("HintTitle");
            messageHintText.Text = Language.Get(hintId);

            messageHintTitle.gameObject.SetActive(true);
        }
        else
        {
            messageHintTitle.gameObject.SetActive(false);
        }
    }

    private IEnumerator Delay()
    {
        // Needed for when we use EnsureVisible
        yield return new WaitForSeconds(0.5f);

        switch (loader)
        {
            case Loaders.MainMenu:
                {
                    UtilsMonoSceneSingleton<FEInfoBar>.Instance.ConsiderLoadingAdvert(false);

                    // Check if we're waiting for an advert to be finished...
                    while (Advertising.Instance.PauseTransition)
                    {
                        // Polls every 0.1 s while Advertising reports a paused transition; the
                        // scene load starts only after that clears.
                        yield return new WaitForSeconds(0.1f);
                    }

                    AsyncOperation async = Application.LoadLevelAsync(UtilsHistory.GetSceneName("MainMenu"));
                    yield return async;
                }
                break;

            case Loaders.Retry:
                {
                    UtilsMonoSceneSingleton<FEInfoBar>.Instance.ConsiderLoadingAdvert(false);

                    // Check if we're waiting for an advert to be finished...
                    while (Advertising.Instance.PauseTransition)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }

                    // Same wait as MainMenu, but the RetryLoader scene is loaded.
                    AsyncOperation async = Application.LoadLevelAsync(UtilsHistory.GetSceneName("RetryLoader"));
                    yield return async;
                }
                break;

            case Loaders.RetryDoLoad:
                {
                    // OnRetryLoaded is registered with PauseLoad before LoadLevel. This path does
                    // not wait on PauseTransition.
                    UtilsMonoSceneSingleton<TFGameMgr>.Instance.PauseLoad(new Action(OnRetryLoaded));
                    UtilsMonoSceneSingleton<TFGameMgr>.Instance.LoadLevel();
                }
                break;

            case Loaders.Game:
            case Loaders.StuntSchool:
                {
                    FirstScene.EnableEveryplay();
                    UtilsMonoSceneSingleton<FEInfoBar>.Instance.ConsiderLoadingAdvert(loader == Loaders.Retry);


                    // Check if we're waiting for an advert to be finished...
                    while (Advertising.Instance.PauseTransition)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                    UtilsMonoSceneSingleton<TFGameMgr>.Instance.LoadLevel();
                }
                break;
        }
    }

    private void OnRetryLoaded()
    {
        // With an advert current, it becomes interactive, and its Close later goes to
        // EndlessPrerace because the loader is not MainMenu. Without one, that happens right away.
        if (!ShowingAdvert())
        {
            UtilsHistory.Instance.GoTo("EndlessPrerace", 0.0f, 0.5f);
        }
        else
        {
            MainMenuLoaded(false);
        }
    }

    private void OnLeave()
    {
        // Presses come back only while the bar is visible.
        if (UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible)
        {
            UtilsMonoSceneSingleton<FEInfoBar>.Instance.allowPress = true;
        }
    }
}
