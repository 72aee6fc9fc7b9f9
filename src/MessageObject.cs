/*
 * Drives a score popup. It parks itself under the first empty TFGameMgr score spawn point and pops
 * in with a shrinking tween. It ends either interrupted, turning red and shrinking away, or
 * completed. On completion it multiplies its score by the score FSM's currentMultiplier, sends the
 * result to that FSM and flashes a multiplier label. The visible flag stops a show or an ending
 * from running twice in a row. Both ending tweens and Reset put the object back under its
 * Start-time parent and pull the multiplier label back under it.
 */
using UnityEngine;

public class MessageObject : MonoBehaviour {
	
	public CCText textMesh;
	public CCText multiplierText;
    public float messageObjectScore;
	public int multiplier;
	
	public Transform star;
	public ParticleSystem pulse;
	public Transform messageIcon;
	
	ScoreGUIFlash scoreGUIColor;

	bool visible;
	
	Transform defaultParent;
	
	// Use this for initialization
	void Start () {
		defaultParent = transform.parent;
		Reset();
	}
	
	
	/// <summary>
	/// Takes the first spawn point that has no children. If none is free, the object keeps its
	/// current parent and position.
	/// </summary>
	public void FindASpawnPoint(){
		int spawnPoints = UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetNumScoreSpawnPoints();
		for (int i = 0; i < spawnPoints; i++){
			if(UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetScoreSpawnPoint(i)){
				GameObject newParent = UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetScoreSpawnPoint(i);
				if(newParent.transform.childCount == 0){
					transform.parent= newParent.transform;
					transform.localPosition = Vector3.zero;
					break;
				}
			}
			
		}
	}
	
	public void ShowScore() {
		if(!visible) {
			
			FindASpawnPoint();
			
			textMesh.Color = Color.white;
			transform.localScale = new Vector3(2.5f,2.5f,1);
			// Starts at 2.5 times its size and tweens down to normal over half a second.
			Go.to(transform,0.5f,new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BackInOut));
			visible = true;
		}
	}
	
	public void InstantScore() {
		if(!visible) {
			FindASpawnPoint();
			transform.localScale = new Vector3(2.5f,2.5f,1);
			// Same pop-in as ShowScore, but it does not whiten the text, and it completes the
			// score as soon as the tween ends.
			Go.to(transform,0.5f,new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BackInOut).onComplete(CompleteInstantScore));
			visible = true;
		}
	}
	
	public void CompleteInstantScore(AbstractGoTween tween){
		CompleteScore();
	}
	
	public void InterruptScore () {
		if(visible) {
			textMesh.Color = Color.red;
			Go.to(transform,1.0f,new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.BounceIn).onComplete(DetachFromScoreBar));
			visible = false;
		}
	}
	
	public void CompleteScore () {
		if(visible) {
			if(pulse != null){
				pulse.Emit(1);
			}
			
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.SetScoreGUIColour(Color.white);
			
			textMesh.Color = new Color(0.1f,0.8f,0.2f);
			transform.localScale = new Vector3(1,1,1);
			Go.to(transform,0.75f,new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.BounceIn).onComplete(DetachFromScoreBar));
			
			// Example: a score of 150 with currentMultiplier 3 becomes 450 before it is sent as
			// scoreToAdd.
			messageObjectScore = messageObjectScore * UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetScoreFSM().FsmVariables.GetFsmInt("currentMultiplier").Value;
			
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetScoreFSM().FsmVariables.GetFsmFloat("scoreToAdd").Value = messageObjectScore;
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetScoreFSM().SendEvent("GameMgraddNewScore");
			
			
			// over the top effects
			multiplierText.transform.parent = null;
			multiplierText.Text = "x" + UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetScoreFSM().FsmVariables.GetFsmInt("currentMultiplier").Value;
			
			// show multiplier
			Go.to(multiplierText.transform, 0.2f,new GoTweenConfig().scale(Vector3.one * 72).setEaseType(GoEaseType.BackOut));
			
			visible = false;
		}
	}
	
	public void Reset () {
		DetachFromScoreBar();
		if(star != null){
			star.GetComponent<SpinningBackground>().enabled = false;
			
			star.GetComponent<TDQStretch>().Colors.SetColor(Color.white);
			star.GetComponent<TDQStretch>().UpdateColors();
			
			star.localScale = new Vector3(0.005f,0.005f,1);
		}
		textMesh.Color = Color.white;
		transform.localScale = Vector3.zero;
		transform.eulerAngles = Vector3.zero;
		
		visible = false;
	}
	
	public void SetScoreText(int score) {
		// This stored value is what CompleteScore later multiplies.
		messageObjectScore = score;
		
		if(textMesh) {
			textMesh.Text = score.ToString();
		}
	}
	
	public void ShowStar () {
		if(star != null){
			star.GetComponent<SpinningBackground>().enabled = true;
			
			star.GetComponent<TDQStretch>().Colors.SetColor(new Color(1f,0.75f,0,1f));
			star.GetComponent<TDQStretch>().UpdateColors();
			
			star.scaleTo(0.2f,new Vector3(0.005f,0.005f,1f),false);
		}
		
		if(pulse != null){
			pulse.Emit(1);
		}
	}
	
	void DetachFromScoreBar (AbstractGoTween tween){
		DetachFromScoreBar();
	}
	/// <summary>
	/// Restores the Start-time parent, puts the multiplier label back just in front of the popup
	/// and tweens the label to zero size.
	/// </summary>
	void DetachFromScoreBar () {
		transform.parent = defaultParent;
		
		multiplierText.transform.parent = transform;
		multiplierText.transform.localPosition = Vector3.back * 0.2f;
		Go.to(multiplierText.transform,0.1f,new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.BounceIn));
	}
	
}
