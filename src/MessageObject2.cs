/*
 * A simpler score popup that tweens its text in and out. Once interrupted, it turns red, drops and
 * stays tilted 15 degrees until Reset.
 */
using UnityEngine;

public class MessageObject2 : MonoBehaviour {
	
	public CCText textMesh;
	
	bool broken;
	
	// Use this for initialization
	void Start () {
		Reset();
	}
	
	/// <summary>
	/// Set every frame so the text ignores any parent rotation and holds either level or the broken
	/// tilt.
	/// </summary>
	void Update(){
		if(!broken){
			textMesh.transform.eulerAngles = Vector3.zero;
		}else{
			textMesh.transform.eulerAngles = new Vector3(0,0,-15);
		}
	}
	
	public void ShowScore() {
		Go.to(textMesh.transform, 1.0f,new GoTweenConfig().scale(new Vector3(1.5f,1.5f,1.5f)).setEaseType(GoEaseType.BackOut));
	}
	
	public void InterruptScore () {
		broken = true;
		textMesh.Color = Color.red;
		// Both tweens run together for one second, so the text falls 10 units while it shrinks to
		// nothing.
		Go.to(textMesh.transform, 1.0f,new GoTweenConfig().localPosition(new Vector3(0,-10,0)).setEaseType(GoEaseType.BounceIn));
		Go.to(textMesh.transform,1.0f,new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.BounceIn));
	}
	
	public void CompleteScore () {
		
		Go.to(textMesh.transform,1.0f,new GoTweenConfig().scale(Vector3.zero).setEaseType(GoEaseType.BounceIn));
	}
	
	public void Reset () {
		broken = false;
		textMesh.Color = Color.white;
		textMesh.transform.localScale = Vector3.zero;
		textMesh.transform.eulerAngles = Vector3.zero;
		textMesh.transform.localPosition = new Vector3(0,0,-8);
	}
}
