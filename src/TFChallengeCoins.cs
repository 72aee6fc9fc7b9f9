/*
 * Counts collected coins toward coinsToCollect and can show the coins still needed on a help icon.
 * In one-jump mode the count is zeroed at each run start and never saved. Otherwise a non-level
 * challenge saves the count under the "Coins" key and reloads it in UpdateProgress. A target of 0
 * ignores coin events entirely. When helpID is empty, it is chosen from whether the magnet
 * power-up is locked.
 */
using UnityEngine;

public class TFChallengeCoins : TFChallengeBase {
	//==========================================================================================================
	// DATA
	//==========================================================================================================
	#region Data

	public int coinsToCollect;

	public bool toBeCollectedInOneJump;

	int progress;
	CCText textCounter;

	#endregion

	//==========================================================================================================
	// METHODS
	//==========================================================================================================
	#region Methods
	

	public override GameObject CreateHelpIcon ()
	{
        GameObject textureGO = Instantiate (Resources.Load ("GoalIcons/Coins")) as GameObject;
        // Keeping this text reference lets CoinCollected refresh the "X" counter on the icon as
        // coins come in.
        textCounter = textureGO.GetComponentInChildren<CCText>();
        TDQStretch q = textureGO.GetComponent<TDQStretch> ();
        
        UpdateText();

        return textureGO;
	}

    public override FEHUDPopUps.PopUpDef GetPopUpDef() {
        // The localised help string receives the coins left as argument 0 and the total as
        // argument 1.
        return new FEHUDPopUps.PopUpDef{id=helpID, text=string.Format(Language.Get(helpID), GetLeft(), coinsToCollect)};
    }
    void Awake() {
        SetHelpText();
    }
    /// <summary>
    /// Only fills an empty helpID, and gives up while no power-up manager exists. Calling it again
    /// from OnEnable fills helpID once the manager is present.
    /// </summary>
    void SetHelpText() {
        if (helpID == null || helpID.Length == 0) {
            if (!UtilsMonoSceneSingleton<TFPowerUpManager>.Exists()) {
                return;
            }
            if (UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.GetIsPowerUpLocked(TFPowerUpBase.powerUpType.magnet)) {
                helpID = "Coach_Coins_No_Magnet";
            } else {
                helpID = "Coach_Coins";
            }
        }
    }

	// Use this for initialization
	void Start () 
	{
		GetChallengeInfo();

	}

	public override void UpdateProgress()
	{
		// Level challenges and one-jump challenges hold only in-memory counts, so there is nothing
		// saved to load.
		if(!isLevelChallenge && !toBeCollectedInOneJump)
		{
			progress = TDPlayerPrefs.GetInt(GetKey("Coins"),0);
		}
	}
	public override void ResetEndlessChallenge()
	{
		progress = 0;
		SetIncomplete();
	}
	void Update () 
	{
	
	}
	#endregion

	//==========================================================================================================
	// EVENT HANDLERS
	//==========================================================================================================
	#region Event handlers

	void OnEnable()
	{
		EndlessCoins.CoinCollectedEvent += CoinCollected;
        TFGameMgr.ResetLevelEvent += Reset;
        TFGameMgr.StartRunEvent += StartRun;

        SetHelpText();
	}
	void OnDisable()
	{
		EndlessCoins.CoinCollectedEvent -= CoinCollected;
        TFGameMgr.ResetLevelEvent -= Reset;
        TFGameMgr.StartRunEvent -= StartRun;
	}

	int GetLeft()
	{
		// Clamped at zero. Example: a target of 10 with 12 collected gives 0, so the counter text
		// is blanked.
		int left = coinsToCollect - progress;
		if(left < 0) {
			left = 0;
		
		}
		return left;
	}

	void UpdateText()
	{
		if(textCounter) {
			int left = GetLeft ();
			if(left > 0)
    			textCounter.Text = "X"+left;
			else
                textCounter.Text = string.Empty;
        }
    }
    
	void CoinCollected()
	{
		if(coinsToCollect == 0)
		{
			return;
		}
		// Coins after completion are ignored, so the saved count stops at the completing value.
		if(!challengeCompleted)
		{
			progress ++;

            UpdateText();
			if(!toBeCollectedInOneJump && !isLevelChallenge)
			{
				// Save progress until complete
				TDPlayerPrefs.SetInt(GetKey("Coins"), progress);
			}

			if(progress >= coinsToCollect)
			{
				ChallengeCompleted();
			}
		}
	}

    void Reset()
    {
		// Only level goals lose their completed flag; the coin count itself is not touched here.
		ResetLevelChallenge();
    }

	void StartRun()
	{
		// One-jump challenges restart their count with each run; the others keep accumulating.
		if(toBeCollectedInOneJump)
		{
			progress = 0;
		}
	}

	#endregion

	//==========================================================================================================
	// PARENT OVERRIDES - TFChallengeBase
	//==========================================================================================================
	#region Parent overrides - TFChallengeBase

	public override string GetString()
	{
		string retString;
		if(coinsToCollect == 0)
		{
			retString = Language.Get("Challenge_Coins_Miss_All");
		}
		else if(coinsToCollect == 1)
		{
			retString = Language.Get("Challenge_Coins_Get_One");
		}
		else
		{
			retString = string.Format(Language.Get("Challenge_Coins_Get_Many"),coinsToCollect);
		}

		return retString;
	}

	public override bool GetProgress(out float amount, out float total)
	{
		total = coinsToCollect;

		if(challengeCompleted)
		{
			amount = coinsToCollect;
		}
		else
		{
			amount = progress;
		}

		// Always shows the count, including for a target of 0, where total is 0.
		return true;
	}



	#endregion
}
