/*
 * Shows the stunt input hint: a mirrored finger graphic for rotation stunts, or the FEStuntHelp
 * popup for other stunts. SetUp stores the stunt and configures whichever hint applies. SetAlpha
 * activates only the hint that matches stunt.rotation, moves FEStuntHelp between the GUI2 and
 * hidden layers, and applies the alpha to the whole hierarchy.
 */
using UnityEngine;

public class FEInputAreas : MonoBehaviour {
	public GameObject parentStuntVisibility, rotation;
	public Transform finger;

	private Vector3 defaultRotation;
	private bool tapToExit;
	
	private float alpha;
	
	private TFStunts.StuntDef stunt = new TFStunts.StuntDef(TFBikeRotation.RotationType.none);

	// Use this for initialization
	void Start () {
		// Captured once, so each backward setup mirrors from the original angles rather than from
		// an already mirrored one.
		defaultRotation = finger.localEulerAngles;
	}
	
	public void SetRotation( TFBikeRotation.RotationType rotationType ){
		stunt.rotation = rotationType;
		
		Vector3 rotation = defaultRotation;
		Vector3 scale = Vector3.one;
		// Backward rotations negate the finger's z angle and flip this object on x, so an angle of
		// 30 becomes -30 and the hint is mirrored.
		if( rotationType == TFBikeRotation.RotationType.backward ) {
			rotation.z = -rotation.z;
			scale.x = -1.0f;
		}
		finger.localEulerAngles = rotation;
		transform.localScale = scale;
		
		// Reapplies the stored alpha so the new graphic matches the current fade.
		SetAlpha(alpha);
	}
	
	public void SetUp(TFStunts.StuntDef stunt, bool tapToExit) {
		bool isOnPopUp = false;
		
		this.stunt = stunt;
		this.tapToExit = tapToExit;
		if(stunt.rotation != TFBikeRotation.RotationType.none){
			SetRotation(stunt.rotation);
			// Returns early because SetRotation has already applied the alpha.
			return;
		}
		else {
			UtilsMonoSceneSingleton<FEStuntHelp>.Instance.IsOnPopUp = false;
			
			if(tapToExit) {
				UtilsMonoSceneSingleton<FEStuntHelp>.Instance.SetUpTapToExit();
			}else{
				UtilsMonoSceneSingleton<FEStuntHelp>.Instance.SetUpStuntHelpPopUp(stunt.stunt, stunt.Stage2, out isOnPopUp);
			}
		}
				
		SetAlpha(alpha);
	}
	
	public void SetAlpha(float alpha) {
		this.alpha = alpha;
        // Alphas at or below 0.001 count as hidden.
        bool showRotation = alpha > 0.001 && stunt.rotation != TFBikeRotation.RotationType.none;
        rotation.SetActive(showRotation);	
		if(showRotation) {
			UtilsColor.SetAlphaRecurse(rotation.transform, alpha);
		}
		
		bool showStunt = alpha > 0.001 && stunt.rotation==TFBikeRotation.RotationType.none;
		(UtilsMonoSceneSingleton<FEStuntHelp>.Instance).gameObject.SetActive(showStunt);
		int desiredLayer = LayerMask.NameToLayer( showStunt ? "GUI2" : "hidden" );
		// The recursive layer move runs only when the layer differs, so it is not repeated on
		// every call.
		if( UtilsMonoSceneSingleton<FEStuntHelp>.Instance.gameObject.layer != desiredLayer ) {
			UtilsLayer.MoveToLayer( UtilsMonoSceneSingleton<FEStuntHelp>.Instance.transform, desiredLayer);
		}
        parentStuntVisibility.SetActive(showStunt);
		if(showStunt) {
			UtilsColor.SetAlphaRecurse(UtilsMonoSceneSingleton<FEStuntHelp>.Instance.transform, alpha);
		}
	}
}
