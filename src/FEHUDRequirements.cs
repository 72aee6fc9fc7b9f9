/*
 * Builds and manages the row of HUD goal icons for the current level. AddRequirements destroys the
 * old icons, copies the level's goals and, when the level has neither a
 * TFChallengeHideMinimumScore nor a TFChallengeScore, adds this object's own minimum score goal.
 * It then sorts the goals and instantiates one prefab per goal in a centred row. The show and hide
 * methods move the row between layers, broadcast named tween positions and turn the icons' box
 * colliders on or off. AnimateFail keeps a static per-goal fail count that HaveFailedGoalMoreThan
 * reads, and tapping an icon goes through OnReleased to show or swap that goal's help popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FEHUDRequirements : UtilsMonoSceneSingleton<FEHUDRequirements> {
	public FEHUDRequirement previewDeleteOnStart;
	public FEHUDRequirement HUDRequirementPreFab;
	public float spacing = 100;
	/// <summary>
	/// Found among the children in Start; ShowRequirements uses it to still show an empty row while
	/// a goals boost is active.
	/// </summary>
	private EndlessGoalsBoost goalsBoost=null;
	
	/// <summary>
	/// Score goal owned by this object, fetched or added in Awake, so AddRequirements can insert a
	/// minimum score goal the level does not define itself.
	/// </summary>
	private TFChallengeScore minimumScore;

	/// <summary>
	/// Icon tapped most recently; PauseAndShowHelp reads it after the open popup closes, so it must
	/// stay set until that callback runs.
	/// </summary>
	private FEHUDRequirement requirement = null;

	/// <summary>
	/// Cleared on every tap in OnReleased, then handed to the popup's Close by both hide callbacks.
	/// </summary>
	public System.Action onCloseAction;

	private List<FEHUDRequirement> requirements = new List<FEHUDRequirement>();

	
	
	public override void Init(){
	}
	
	public void Awake() {
		minimumScore = GetComponent<TFChallengeScore>();
		// Guarantees a TFChallengeScore exists even when the object was built without one.
		if(!minimumScore) {
			minimumScore = gameObject.AddComponent(typeof(TFChallengeScore)) as TFChallengeScore;
		}
	}
	
	public void Start(){
		goalsBoost = GetComponentInChildren<EndlessGoalsBoost>();

		if( previewDeleteOnStart ) {
			// Removes the placeholder icon immediately and drops the reference, so it is neither
			// laid out with nor counted among the real icons.
			DestroyImmediate(previewDeleteOnStart.gameObject);
			previewDeleteOnStart = null;
		}
	}


	public void AbortShake() {
		foreach( FEHUDRequirement req in requirements ) {
			if( req ) {
				req.AbortShake();
			}
		}
	}
	
	public void AddRequirements(){
        // Instantly snaps broadcast listeners to their OffTop position before the row is rebuilt.
        UtilsMultiTransform.BroadcastMoveTo("OffTop", true);

        foreach( FEHUDRequirement req in requirements ) {
            Destroy( req.gameObject );
        }
		requirements.Clear();

		// A fresh list, so adding the minimum score goal and sorting leave whatever GetGoals
		// returned untouched.
		List<TFChallengeBase> goals = new List<TFChallengeBase>(UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetGoals());

		// The fallback score goal is used only when the level supplies neither component;
		// otherwise it is disabled so it does not run alongside the level's own goals.
		if( UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetComponent<TFChallengeHideMinimumScore>() == null
		   && UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetComponent<TFChallengeScore>() == null ) {
			minimumScore.enabled = true;
			goals.Add(minimumScore);
				
			// int.MinValue is the smallest possible displayOrder.
			minimumScore.displayOrder = int.MinValue;
			minimumScore.targetScore = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetTargetScore();
			minimumScore.isLevelChallenge = true;
		}
		else {
			minimumScore.enabled = false;
		}

		// Uses TFChallengeBase's own default comparison.
		goals.Sort();

		// Centres the row on x = 0: three goals with spacing 100 start at x = -100 and sit at
		// -100, 0 and 100; z stays at 100.
		Vector3 currentPos = new Vector3( -((goals.Count-1)*spacing)/2.0f, 0.0f, 100 );
		foreach( TFChallengeBase goal in goals ) {
			if( goal ) {
				GameObject HUDRequirementGO = Instantiate(HUDRequirementPreFab.gameObject) as GameObject;
				HUDRequirementGO.transform.parent = this.transform;
				HUDRequirementGO.transform.localPosition = currentPos;
				currentPos.x += spacing;
				FEHUDRequirement HUDRequirement = HUDRequirementGO.GetComponent<FEHUDRequirement>();
				HUDRequirement.SetGoal(goal);
				requirements.Add(HUDRequirement);
				
				// Sends the icon's release messages to this object, which is how OnReleased
				// receives taps.
				HUDRequirementGO.GetComponent<FESendMessageOnRelease>().receiver = gameObject;
			}
		}
	}
	
	public void ShowRequirements(){
		ShowRequirements(false);
	}
	public void ShowRequirements(bool showInPopUp){
		// The popup mode always shows, on the unmaskedPopUp layer; the normal mode returns early
		// with no icons unless a goals boost is active.
		if(showInPopUp){
			UtilsShowHide.MoveToLayer(this.transform, LayerMask.NameToLayer("unmaskedPopUp"));
		}else{
            if( requirements.Count == 0) {
				if(goalsBoost==null || !goalsBoost.IsBoostActive()){
					return;
				}
			}
			UtilsShowHide.MoveToLayer(this.transform, LayerMask.NameToLayer("GUI2"));
		}
		// Tweens with no delay over 0.5 seconds, easing out.
		UtilsMultiTransform.BroadcastTweenTo("GoalsStart", null, null, 0, GoEaseType.easeOutCubic, 0.5f);

		EnableBoxColliders(true);
	}
	/// <summary>
	/// Restores the GUI2 layer after a ShowRequirements(true) call.
	/// </summary>
	public void PopUpClosed(){
		UtilsShowHide.MoveToLayer(this.transform, LayerMask.NameToLayer("GUI2"));
	}
	public void HideRequirements (float delay, float time) {
		UtilsMultiTransform.BroadcastTweenTo("OffTop", null, null, delay, GoEaseType.pow2, time);
	}

	/// <summary>
	/// Instant hides snap to OffTop; otherwise the tween waits 0.75 seconds and then runs for 0.5.
	/// Colliders are disabled at once in both cases.
	/// </summary>
	public void HideRequirements(bool instant = false) {
		if(instant)
		{	
			UtilsMultiTransform.BroadcastMoveTo("OffTop", true);
		}
		else
		{	
			UtilsMultiTransform.BroadcastTweenTo("OffTop", null, null, 0.75f, GoEaseType.pow2, 0.5f);
		}
        EnableBoxColliders(false);
    }

	public void EnableBoxColliders(bool enable) {
		foreach( FEHUDRequirement req in requirements ) {
			BoxCollider collider = req.GetComponent<BoxCollider>();
			if( collider ) {
				collider.enabled = enable;
			}
		}
	}
	
	/// <summary>
	/// Static and keyed by goal object, so counts outlive a single call. AnimateFail replaces it
	/// wholesale, so a goal completed on a later fail drops out and its count restarts: two fails
	/// give 2, and a completion on the third removes the entry.
	/// </summary>
	private static Dictionary<TFChallengeBase,int> failedGoalCount = new Dictionary<TFChallengeBase,int>();
	public void AnimateFail() {
		EnableBoxColliders(false);
		Dictionary<TFChallengeBase,int> newFailedGoalCount = new Dictionary<TFChallengeBase,int>();
		foreach( FEHUDRequirement req in requirements ) {
			if( !req.Goal.HasBeenCompleted() ) {
				int newCount = 1;
				if( failedGoalCount.ContainsKey( req.Goal ) ) {
					newCount += failedGoalCount[req.Goal];
				}
				// Only goals not yet completed are carried into the new dictionary.
				newFailedGoalCount.Add( req.Goal, newCount );
				req.OnFailed();
			}
		}
		failedGoalCount = newFailedGoalCount;
	}
	
	/// <summary>
	/// Returns the goal with the highest fail count if that count exceeds times, or else null. Ties
	/// keep the earlier icon because the test is strict. With counts A = 2 and B = 3, times = 2
	/// returns B and times = 3 returns null. It also returns null when InstantiateIfSceneExists is
	/// false.
	/// </summary>
	public static TFChallengeBase HaveFailedGoalMoreThan( int times ) {
		int count = 0;
		TFChallengeBase theGoal = null;
		if( UtilsMonoSceneSingleton<FEHUDRequirements>.InstantiateIfSceneExists() ) {
			foreach( FEHUDRequirement req in UtilsMonoSceneSingleton<FEHUDRequirements>.Instance.requirements ) {
				if( failedGoalCount.ContainsKey(req.Goal) ) {
					int failedCount = failedGoalCount[req.Goal];
					if( failedCount > count ) {
						count = failedCount;
						theGoal = req.Goal;
					}
				}
			}
		}
		
		if( count > times ) {
			return theGoal;
		}
		return null;
	}
	
	public void OnReleased( UIUser user ) {
		// Cleared so a close callback left from an earlier popup does not fire for this one.
		onCloseAction = null;
		requirement = user.Pressed.GetComponent<FEHUDRequirement>();
		if( requirement ) {
			FEHUDPopUps.PopUpDef popupDef = requirement.Goal.GetPopUpDef();
			
			if( popupDef != null ) {
				popupDef.requirement = requirement;
				TutorialSlowMo.FlagAsSetupRequired();
				// A CurrentType of Max is taken to mean that no popup is open.
				if( UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.CurrentType == FEHUDPopUps.PopUpTypes.Max ) { //show
					UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.ShowPopUp(popupDef, new System.Action(HideHelp), false);
				}
				else { //hide
					// Closes the open popup first; PauseAndShowHelp then shows the tapped goal's
					// help once the close completes.
					UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.Close(new System.Action(PauseAndShowHelp));
				}	
			}
		}
	}
	
	private void PauseAndShowHelp() {
		// Fetches the popup def again from the stored requirement, because the def built in
		// OnReleased is not kept.
		FEHUDPopUps.PopUpDef popupDef = requirement.Goal.GetPopUpDef();
		popupDef.requirement = requirement;
		
		// Shows with the last argument true, unlike the direct show path, and uses
		// HideHelpAndUnPause as the close callback.
		UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.ShowPopUp(popupDef, new System.Action(HideHelpAndUnPause), true);
	}
	
	/// <summary>
	/// Besides closing, tells TFGameMgr that popups are closed; HideHelpAndUnPause only closes.
	/// </summary>
	private void HideHelp() {
		UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.Close(onCloseAction);
		UtilsMonoSceneSingleton<TFGameMgr>.Instance.PopUpsClosed();
	}
	
	private void HideHelpAndUnPause() {
		UtilsMonoSceneSingleton<FEHUDPopUps>.Instance.Close(onCloseAction);
	}
	
	/// <summary>
	/// Forwards the remaining time to every live icon, skipping any destroyed ones.
	/// </summary>
	public void SetRemainingTime(float timeRemaining) {
		foreach( FEHUDRequirement req in requirements ) {
			if( req ) {
				req.SetRamainingTime(timeRemaining);
			}
		}
	}

	public bool IsRequirement( GameObject go ) {
		if( requirements != null ) {
			foreach( FEHUDRequirement req in requirements ) {
				if( req && go == req.gameObject ) {
					return true;
				}
			}
		}
		return false;
	}	
}
