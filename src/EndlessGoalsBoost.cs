/*
 * Tracks progress across a row of requirement slots, each with a flare emitter and a tick, and
 * swaps that row for a boost button when ActiveBoostBtn(true) is called. Reset runs on Start and
 * on every StartRunEvent; it caches each slot's emitter and tick and clears progress. Activating
 * reparents the button and tweens it to the nitro destination. OnRelease plays an icon animation
 * whose midpoint clears the goals, fires goalsRewardCallBack and refills petrol, and deactivating
 * destroys the tweens and restores every moved transform.
 */
using UnityEngine;

public class EndlessGoalsBoost : MonoBehaviour
{
    public delegate void GoalsRewardDelegate();
    public static GoalsRewardDelegate goalsRewardCallBack = null;

    // Attached in editor
    public Transform[] completedRequirements;
    public CCText boostText;
    public GameObject boostButton;
    public GameObject requirementsContainer;
    public GameObject nitroDestination;
    public GameObject iconCrowdDest;
    public GameObject iconNitroDest;
    public GameObject iconCrowd;
    public GameObject iconNitro;
    public GameObject buttonBackground;

    private Vector3 nitroStartPosition;

    private Vector3 iconCrowdStart;
    private Vector3 iconNitroStart;
    private ParticleSystem[] requirementEmitters;
    private Transform[] requirementTicks;

    private int completionCount = 0;

    AbstractGoTween tweenBoost;
    AbstractGoTween tweenBoost2;
    AbstractGoTween tweenBoost3;
    AbstractGoTween[] tweens = new AbstractGoTween[5];

    void Awake()
    {
        // Added here and removed in OnDestroy so that later runs do not call a destroyed
        // component; removing a new delegate with the same target and method detaches the one
        // added here.
        TFGameMgr.StartRunEvent += new TFGameMgr.StartRun(Reset);

        // These positions are captured before any tween moves the objects, so
        // ActiveBoostBtn(false) can put them back.
        nitroStartPosition = boostButton.transform.localPosition;
        iconCrowdStart = iconCrowd.transform.localPosition;
        iconNitroStart = iconNitro.transform.localPosition;
    }

    void OnDestroy()
    {
        TFGameMgr.StartRunEvent -= new TFGameMgr.StartRun(Reset);
    }
	
	void Start()
	{
		Reset();
	}

	void Update()
    {
	    
	}

    void ScaleToZero(AbstractGoTween tween)
    {
        if (tweens[0] != null)
        {
            tweens[1] = Go.to(iconCrowd.transform, 0.1f, new GoTweenConfig().scale(Vector3.zero, false).setEaseType(GoEaseType.Linear));
            tweens[3] = Go.to(iconNitro.transform, 0.1f, new GoTweenConfig().scale(Vector3.zero, false).setEaseType(GoEaseType.Linear));
        }
    }

    /// <summary>
    /// Runs when the crowd icon reaches 3x scale: both icons ease back to normal size over 0.25
    /// seconds, the crowd tween then chains into ScaleToZero, and the reward is granted straight
    /// away rather than at the end.
    /// </summary>
    void ScaleHalfComplete(AbstractGoTween tween)
    {
        Debug.Log("ScaleHalfComplete");
        // StopTweens nulls tweens[0], so a completion that arrives after the boost is deactivated
        // does nothing.
        if (tweens[0] != null)
        {
            tweens[1] = Go.to(iconCrowd.transform, 0.25f, new GoTweenConfig().scale(Vector3.one, false).setEaseType(GoEaseType.CubicOut).onComplete(ScaleToZero));
            tweens[3] = Go.to(iconNitro.transform, 0.25f, new GoTweenConfig().scale(Vector3.one, false).setEaseType(GoEaseType.CubicOut));
            DoGoalReward(null);
        }
    }

    /// <summary>
    /// Over one second both icons travel to their destinations; in the first half the crowd icon
    /// grows to 3x, the nitro icon to 2x and the button background collapses. Slots 1 and 3 are
    /// later reused by the scale-back steps.
    /// </summary>
    void OnRelease()
    {
        tweens[0] = Go.to(iconCrowd.transform, 1.0f, new GoTweenConfig().position(iconCrowdDest.transform.position, false).setEaseType(GoEaseType.CubicInOut));
        tweens[1] = Go.to(iconCrowd.transform, 0.5f, new GoTweenConfig().scale(new Vector3(3.0f, 3.0f, 1.0f), false).setEaseType(GoEaseType.CubicIn).onComplete(ScaleHalfComplete));
        tweens[2] = Go.to(iconNitro.transform, 1.0f, new GoTweenConfig().position(iconNitroDest.transform.position, false).setEaseType(GoEaseType.CubicInOut));
        tweens[3] = Go.to(iconNitro.transform, 0.5f, new GoTweenConfig().scale(new Vector3(2.0f, 2.0f, 1.0f), false).setEaseType(GoEaseType.CubicIn));
        tweens[4] = Go.to(buttonBackground.transform, 0.5f, new GoTweenConfig().scale(new Vector3(0.0f, 0.0f, 1.0f), false).setEaseType(GoEaseType.CubicIn));
    }

    void StopTweens()
    {
        for (int i = 0; i < tweens.Length; i++)
        {
            if (tweens[i] != null)
            {
                tweens[i].destroy();
                tweens[i] = null;
            }
        }
    }

    void DoGoalReward(AbstractGoTween tween)
    {
        ResetCompletedGoals();
        // Inform everyone!
        if (goalsRewardCallBack != null)
        {
            Debug.Log("goalsRewardCallBack");
            goalsRewardCallBack();
        }

        TFGameMgr.Instance.BikePetrol.FillPetrol(1.0f);
    }

    public int GetNumRequirements()
    {
        return completedRequirements.Length;
    }

    public bool RequirementsCompleted()
    {
        return (completionCount >= GetNumRequirements());
    }

    public void CompleteRequirement()
    {
        // Ignores a completion past the last slot or into an empty slot, so completionCount never
        // exceeds the slot count.
        if (completionCount >= GetNumRequirements() || completedRequirements[completionCount] == null)
        {
            return;
        }

        requirementEmitters[completionCount].Emit(1);
        // With three slots, a second completion tweens tick index 1 to full size and the label
        // then reads "2/3 complete".
        Go.to(requirementTicks[completionCount], 0.5f, new GoTweenConfig().scale(Vector3.one, false).setEaseType(GoEaseType.BackOut));
        completionCount++;
        UpdateCompletionText();
    }

    public void FailRequirement()
    {
        // Undoes the most recent completion by hiding its tick at once; does nothing at zero.
        if (completionCount > 0)
        {
            completionCount--;
            requirementTicks[completionCount].localScale = Vector3.zero;
        }
    }
	
	public void ResetCompletedGoals()
	{
		// The ticks are cached only by Reset, so this does nothing until Reset has run.
		if (requirementTicks == null)
		{
			return;
		}
		
		for (int i = 0; i < GetNumRequirements(); i++)
        {
            requirementTicks[i].localScale = Vector3.zero;
        }

        completionCount = 0;
	}
	
	public void Reset()
	{
		if (requirementEmitters == null)
        {
            requirementEmitters = new ParticleSystem[GetNumRequirements()];
        }

		if (requirementTicks == null)
        {
            requirementTicks = new Transform[GetNumRequirements()];
        }

        // Transform.Find without a path searches direct children only, so each slot needs children
        // named "Flare Emitter" and "Tick".
        for (int i = 0; i < GetNumRequirements(); i++)
        {
            requirementEmitters[i] = completedRequirements[i].Find("Flare Emitter").GetComponent<ParticleSystem>();
            requirementTicks[i] = completedRequirements[i].Find("Tick").transform;
        }
        ResetCompletedGoals();

        UpdateCompletionText();
        ActiveBoostBtn(false);
	}

    void UpdateCompletionText()
    {
        // Reads the button's own active flag, so that flag must be set before this runs, as
        // ActiveBoostBtn does.
        if (IsBoostActive())
        {
            boostText.Text = string.Empty;
        }
        else
        {
            boostText.Text = completionCount + "/" + GetNumRequirements() + " complete";
        }
    }

    void NowScaleDown(AbstractGoTween tween)
    {
        if (tweenBoost != null)
        {
            tweenBoost2 = Go.to(boostButton.transform, 0.5f, new GoTweenConfig().scale(Vector3.one, false));
        }
    }

    public void ActiveBoostBtn(bool activate)
    {
        if (!activate)
        {
            // tweenBoost2 is destroyed without its own check because both boost tweens are always
            // created together.
            if (tweenBoost != null)
            {
                tweenBoost.destroy();
                tweenBoost = null;
                tweenBoost2.destroy();
            }
            boostButton.transform.parent = transform;
            boostButton.transform.localPosition = nitroStartPosition;
            boostButton.transform.localScale = Vector3.one;
            
            StopTweens();
            iconCrowd.transform.localPosition = iconCrowdStart;
            iconNitro.transform.localPosition = iconNitroStart;
            iconCrowd.transform.localScale = Vector3.one;
            iconNitro.transform.localScale = Vector3.one;

            buttonBackground.transform.localScale = Vector3.one;
        }
        else if (boostButton.transform.parent == transform)
        {            
            // Reached only while the button still sits under this object, so a second activation
            // does not restart the fly-out. Saving and reapplying the world position keeps the
            // button in place across the reparenting, so the tween starts from where it was.
            Vector3 currPos = boostButton.transform.position;
            boostButton.transform.parent = nitroDestination.transform;
            boostButton.transform.position = currPos;

            tweenBoost = Go.to(boostButton.transform, 1.0f, new GoTweenConfig().position(nitroDestination.transform.position, false).setEaseType(GoEaseType.CubicInOut));
            tweenBoost2 = Go.to(boostButton.transform, 0.5f, new GoTweenConfig().scale(new Vector3(2.0f, 2.0f, 1.0f), false).onComplete(NowScaleDown));
        }

        boostButton.SetActive(activate);
        requirementsContainer.SetActive(!activate);
        UpdateCompletionText();
    }

    public bool IsBoostActive()
    {
        return boostButton.activeSelf;
    }
}
