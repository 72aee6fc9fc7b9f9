/*
 * Replays a rev hint through a PlayMaker FSM every four idle seconds while a hint is requested.
 * Once the request ends and any playing hint finishes, it turns the FSM object and itself off.
 */
using UnityEngine;

public class FERevHint : MonoBehaviour
{
	public PlayMakerFSM revHintStateMachine;

	private const float timeToRepeatHint = 4.0f;
	private const float timeToFirstHint = 2.0f;

	private bool  showHint ;
	private float timeSinceLastHint ;
	
	// Use this for initialization
	void Start()
	{
		showHint = false;
		timeSinceLastHint = 0;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (showHint)
		{
			if (!PlayingHint())				
			{
				timeSinceLastHint += Time.deltaTime;
			}
			else
			{
				timeSinceLastHint = 0;
			}
			if (timeSinceLastHint > timeToRepeatHint )
			{
				if(revHintStateMachine)
				{
					revHintStateMachine.SendEvent("ShowRevHint");
				}
				timeSinceLastHint = 0;
			}
		}
		else if(!PlayingHint())
		{
			// A hide request waits here until the playing hint reaches an idle state.
			enabled = false;
			revHintStateMachine.gameObject.SetActive(false);
		}
	}

	public void PlayPressRequirementHint(bool show)
	{
		showHint = show;
		if(revHintStateMachine)
		{
			if (show)
			{
				revHintStateMachine.gameObject.SetActive(true);
				// Starting the timer at 2 seconds makes the first hint fire when it passes 4,
				// about 2 seconds after the request.
				timeSinceLastHint = timeToFirstHint;
				enabled = true;
			}
			else if (PlayingHint())
			{
				revHintStateMachine.SendEvent("HideRevHint");
			}		
			else
			{
				this.enabled = false;
				revHintStateMachine.gameObject.SetActive(false);
			}
		}
	}
	
	public void ResetToHintTime()
	{ 
		if (PlayingHint()) 
		{	
			revHintStateMachine.SendEvent("HideRevHint");
			timeSinceLastHint = 0;
		}		                                                          
	}
	
	/// <summary>
	/// A state counts as playing when its name is longer than four characters and doesn't start
	/// with Idle, so a state named exactly Idle counts as not playing.
	/// </summary>
	private bool PlayingHint()
	{
		return  (revHintStateMachine && revHintStateMachine.ActiveStateName!= null && revHintStateMachine.ActiveStateName.Length > 4 && !(revHintStateMachine.ActiveStateName.Substring(0,4).CompareTo("Idle")==0) );                                                             
	}
}
