/*
 * Daily challenge won by landing one jump whose total score reaches targetScore. Each completed
 * jump reports either completion or failure to TFPlayerChallengeMgr, and a completion also raises
 * the dailyChallenges stat.
 */
using UnityEngine;

public class TFDailyChallange : TFChallengeBase {

    public int targetScore;

    public override GameObject CreateHelpIcon()
    {
	    GameObject helpIcon = Instantiate(Resources.Load("GoalIcons/MinimumScore")) as GameObject;
	    CCText textComponent = helpIcon.GetComponentInChildren<CCText>();
	    // The help icon prefab shows the target score in its child text.
	    textComponent.Text = targetScore.ToString();

	    return helpIcon;
    }

    public override FEHUDPopUps.PopUpDef GetPopUpDef()
    {
        // The localized help text is a format string that receives targetScore.
        FEHUDPopUps.PopUpDef def = new FEHUDPopUps.PopUpDef{ id = helpID, text = string.Format(Language.Get(helpID), targetScore) };
        return def;
    }
	
	// Use this for initialization
	void Awake () 
	{
	    // Falls back to the minimum-score coach text when no help ID was set.
	    if (helpID == null || helpID.Length == 0)
	    {
		    helpID = "Coach_MinimumScore";
	    }
	}
	
	void Start () 
	{	
	}
	
	void Update () 
	{
	}
	
	void OnEnable()
    {
        TFJumpStats.JumpCompletedEvent += JumpCompleted;
    }

    void OnDisable()
    {
        TFJumpStats.JumpCompletedEvent -= JumpCompleted;
    }
	
	void JumpCompleted (bool jumpLanded, float actualLandingMultiplier, float distanceJumped, float totalScore, float pickupsValue, float topHeight, float distanceInverted)
    {
        // Every completed jump that misses the landing or the score reports a failure, not only
        // the last jump.
        if (jumpLanded && totalScore >= targetScore)
        {
            this.ChallengeCompleted();
        }
        else
        {
            this.ChallengeFailed();
        }
    }

    protected override  void ChallengeCompleted()
    {
		UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.ChallangeCompleted();
        // Sets the flag that GetProgress reads.
        challengeCompleted = true;
        TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.dailyChallenges, 1, -1);
    }

    void ChallengeFailed()
    {
        UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.ChallangeFailed();
    }

    public override string GetString()
    {
        string str = string.Format(Language.Get("Challenge_Score"), targetScore);

        return str;
    }

    //Amount represents progress from 0.0 to 1.0. Total represents how many actual outstanding stunts
    //are required.
    public override bool GetProgress(out float amount, out float total)
    {
        // Progress is all-or-nothing: amount is 0 until completion and 1 after, out of a total of
        // 1, and the method always returns false.
        total = 1.0f;

        if (challengeCompleted)
        {
            amount = 1.0f;
        }
        else
        {
            amount = 0.0f;
        }

        return false;
    }
}
