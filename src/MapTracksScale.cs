/*
 * Shrinks a RageSpline's outline width and texturing scale as an orthographic camera zooms in, and
 * never grows them past their starting values.
 */
using UnityEngine;

public class MapTracksScale : MonoBehaviour {
	
	public Camera scaleCamera;
	
	RageSpline rageComponent;
	
	float startingOutlineWidth;
	float startingOutlineScale;
	public float defaultOrthoSize = 768f;
	
	// Use this for initialization
	void Start () {
		rageComponent = GetComponent<RageSpline>();
		
		startingOutlineWidth = rageComponent.OutlineWidth;
		startingOutlineScale = rageComponent.outlineTexturingScale;
	}
	
	void LateUpdate() {
		// Example: orthographicSize 384 over the default 768 gives 0.5, which halves both; any
		// size of 768 or more restores the starting values.
		float newOutlineScale = scaleCamera.orthographicSize / defaultOrthoSize;
		
		if(newOutlineScale < 1f) {
			rageComponent.OutlineWidth = startingOutlineWidth * newOutlineScale;
			rageComponent.outlineTexturingScale = startingOutlineScale * newOutlineScale;
		}else {
			rageComponent.OutlineWidth = startingOutlineWidth;
			rageComponent.outlineTexturingScale = startingOutlineScale;
		}
		
		rageComponent.RefreshMesh();
	}
}
