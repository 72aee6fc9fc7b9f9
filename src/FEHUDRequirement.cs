/*
 * Shows one challenge goal on the HUD. SetGoal swaps in the goal's help icon, hides the tick and
 * cross, and subscribes to the goal's completion callback, which OnDisable removes. On completion
 * the tick bounces in, the panel shakes, particles play and the frame glows. SetRamainingTime
 * fills the time bar relative to the largest remaining time seen since the time last rose.
 */
using UnityEngine;

public class FEHUDRequirement : MonoBehaviour 
{
	// Need one per challenge type
	public GameObject tick;
	public GameObject cross;
	
	
	TFChallengeBase goal;
	
	GameObject goalSpecifics;
	
	/// <summary>
	/// Lets OnDisable unsubscribe only when a subscription was made.
	/// </summary>
	bool addedCallBack;
	
	public TFChallengeBase Goal
	{
		get
		{
			return goal;
		}
	}
	
	public CCText remainingTime;
	
	public FESliderBar timeBar;
	
	float lastTime;
	float maxTime;
	
	public TDQStretch timeBarTDQ;
	
	public Color timeNormalColor;
	public Color timeDangerColor;
	
	public ParticleSystem payoffEmitter;
	
	public TDQMaterial frameGlow;

	public void OnDisable()
	{
		if (addedCallBack)
		{
			goal.challengeCompletedCallback -= OnCompleted;
			addedCallBack = false;
		}
	}
	
	public void SetGoal(TFChallengeBase goal)
	{
		this.goal = goal;
		
		if (goalSpecifics)
		{
			Object.Destroy(goalSpecifics);
		}
		
		goalSpecifics = goal.CreateHelpIcon();
		
		goalSpecifics.transform.parent = transform;
		goalSpecifics.transform.localPosition = Vector3.zero;
		
		// Zero scale is the starting point for the tweens: OnFailed grows the cross to 1, and
		// OnCompleted first sets the tick to 10 and bounces it down to 1.
		tick.transform.localScale = Vector3.zero;
		tick.active = false;
		
		cross.transform.localScale = Vector3.zero;
		cross.active = false;
		
		goal.challengeCompletedCallback += OnCompleted;
		addedCallBack = true;
		
		frameGlow.enabled = false;
		timeBar.gameObject.SetActive(true);		
	}
	
	AbstractGoTween shakeTween;
	
	Vector3 defaultLocalPos;
	
	void Awake()
	{
		defaultLocalPos = transform.localPosition;	
	}
	
	public void AbortShake()
	{
		if (shakeTween != null)
		{
			shakeTween.destroy();
			transform.localPosition = defaultLocalPos;
			shakeTween = null;
		}
	}
	
	public void OnCompleted(TFChallengeBase goal)
	{
		// An active tick means completion was already shown, so repeated callbacks are ignored.
		if (tick.active)
		{
			return;
		}
		
		tick.active = true;
		
		tick.transform.localScale = Vector3.one*10;
		
		Go.to(tick.transform, 0.5f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BounceOut));
		
		Vector3 offset1 = Vector3.one*32f;
		int vibrato = 2;
		// The shake is delayed 0.5 s so it follows the tick bounce. The tween is kept so
		// AbortShake can stop it and restore defaultLocalPos.
		shakeTween = Go.to(transform, 0.25f, new GoTweenConfig().shake(offset1, GoShakeType.Vector3Add, vibrato,true).setDelay(0.5f));
		
		payoffEmitter.Play(true);
		frameGlow.enabled = true;
	}
	
	public void OnFailed()
	{
		cross.active = true;
		Go.to(cross.transform, 0.5f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.Linear));
	}
	
	public void SetRamainingTime(float timeRemaining)
	{
		if (timeBar)
		{
			// maxTime resets whenever the time rises. For example, after 30 the value 8 gives 0.27
			// and keeps the normal color, while 7 gives 0.23; being both under 0.25 and under 10
			// s, that switches to the danger color.
			if (timeRemaining > lastTime)
			{
				maxTime = timeRemaining;
			}
			
			lastTime = timeRemaining;
			
			float normal = timeRemaining / maxTime;
			
			timeBar.CurrentValue = normal;
			
			if ( timeRemaining < 10f && normal < 0.25f)
			{
				timeBarTDQ.Color = timeDangerColor;
			}
			else
			{
				timeBarTDQ.Color = timeNormalColor;
			}
		}
	}
}
