/*
 * Scales and tilts this flare by how far it is from the game camera along x only. It is full size
 * when level with the camera, shrinks and rotates away as the camera moves off, and is hidden once
 * the scaled distance reaches 1.
 */
using UnityEngine;

public class ArenaLensFlare : MonoBehaviour 
{

	public float distanceMultiplier = 0.05f;
	
	Transform mainCamera;
	float distance = 0f;
	
	// Use this for initialization
	void Start() 
	{
		this.mainCamera = UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetCurrentGameCamera().transform;
		transform.localScale = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update() 
	{
		if(!mainCamera)
		{
			Debug.LogError("mainCamera in ArenaLensFlare component of "+this.name+" is null!");
			return;
		}
		
		distance = Vector2.Distance(new Vector2(transform.position.x,0f),new Vector2(mainCamera.position.x,0f));
		
		// With the default multiplier of 0.05, a 10-unit gap gives scale 0.5 and a 50-degree tilt.
		// The tilt is positive when the camera is to the left. A gap of 20 or more hides the
		// flare.
		if(distance*distanceMultiplier < 1f)
		{
			if(mainCamera.position.x < transform.position.x)
				transform.rotation=Quaternion.Euler(0f,0f,distance*(distanceMultiplier*100f));
			else
				transform.rotation=Quaternion.Euler(0f,0f,-distance*(distanceMultiplier*100f));
			
			distance *= distanceMultiplier;
	
			transform.localScale = new Vector3(1f-distance,1f-distance,1f);
			if(transform.localScale.x < 0f)
				transform.localScale = new Vector3(0f,0f,1f);
		}
		else
		{
			transform.localScale = new Vector3(0f,0f,1f);
		}
	}
}
