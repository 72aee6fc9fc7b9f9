/*
 * Each late frame it shifts an object by how far the current game camera sits across the
 * cameraMinMax and cameraMinMaxHeight ranges. It also scales the object up as the camera's
 * orthographic size grows.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {
	
	public Vector2 cameraMinMax = new Vector2(-1,1);
	
	float parallaxAmt = 1f;
	
	public float objPos;
	
	Vector3 screenPoint;
	
	float maxDistance;
	
	float camDistance;
	
	public float heightPos;
	
	float heightAmt;
	
	public Vector2 cameraMinMaxHeight = new Vector2(-1,1);
	
	float maxHeight;
	
	float camHeight;
	
	float camOrthoMod = 17;
	
	// Use this for initialization
	void Start () {
		maxDistance = Mathf.Abs(cameraMinMax.x) + Mathf.Abs(cameraMinMax.y);
		
		maxHeight = Mathf.Abs(cameraMinMaxHeight.x) + Mathf.Abs(cameraMinMaxHeight.y);
	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		maxDistance = Mathf.Abs(cameraMinMax.x) + Mathf.Abs(cameraMinMax.y);
		
		maxHeight = Mathf.Abs(cameraMinMaxHeight.x) + Mathf.Abs(cameraMinMaxHeight.y);
		
		Camera tdqCam = UtilsMonoSceneSingleton<TFGameMgr>.Instance.currentGameCamera;
		if (tdqCam) 
		{
			camDistance = Vector2.Distance(new Vector2(cameraMinMax.x,0),new Vector2(tdqCam.transform.position.x,0));
		
			camHeight = Vector2.Distance(new Vector2(cameraMinMaxHeight.x,0),new Vector2(tdqCam.transform.position.y,0));
		
			// Example: with range -1 to 1 and the camera at x 0, the distance is 1 of 2, so
			// parallaxAmt is 0.5 and local x becomes 0. At x -1 it stays objPos; at x 1 it becomes
			// -objPos.
			parallaxAmt = (1f / maxDistance) * camDistance;
		
			heightAmt = Mathf.Pow((1f / maxHeight) * camHeight, 2) * heightPos;
		
			screenPoint = tdqCam.ScreenToWorldPoint(new Vector3(0f,heightAmt));
		
			transform.localPosition = new Vector3(objPos - (objPos * 2f)*parallaxAmt,transform.localPosition.y,transform.localPosition.z);
		
			transform.position = new Vector3(transform.position.x,screenPoint.y,transform.position.z);
		
			// Scale is 1 plus orthographicSize over 17, so a size of 17 doubles it.
			transform.localScale = new Vector3(1 + tdqCam.orthographicSize / camOrthoMod,1 + tdqCam.orthographicSize / camOrthoMod,1);
		}
	}
}
