/*
 * Slides this object horizontally with the camera's progress between two x markers, from
 * maxMovement left of its start to maxMovement right of it. Example: with markers 100 apart, the
 * camera 25 past minX and maxMovement 5, the fraction is 0.25 and moveAmt is 2.5, so x ends 2.5
 * left of its original local x.
 */
using UnityEngine;

public class StaticParallax : MonoBehaviour {
	
	public Transform minX;
	public Transform maxX;	
	public float maxMovement = 5;
	private float pointsDistance;
	private Vector3 startPos;
	private float camDistance;
	public float distanceMultiplier;
	private float moveAmt;
	
	void Start () 
	{
		pointsDistance = Vector2.Distance(new Vector2(minX.position.x,0),new Vector2(maxX.position.x,0));
		startPos = new Vector3(transform.localPosition.x - maxMovement, transform.localPosition.y, transform.localPosition.z);
	}
	
	void Update () 
	{
		Camera cam = UtilsMonoSceneSingleton<TFGameMgr>.Instance.currentGameCamera;
		if(cam == null)
			return;
		
		// At or left of minX, the object stays at its leftmost position.
		if(cam.transform.position.x > minX.position.x)
		{
			camDistance = Vector2.Distance(new Vector2(minX.position.x,0),new Vector2(cam.transform.position.x,0));
			
			distanceMultiplier = camDistance / pointsDistance;			
			
			if(distanceMultiplier > 0f)
			{
				if(distanceMultiplier >= 1f)
					moveAmt = maxMovement*2;
				else
					moveAmt = (maxMovement*2) * distanceMultiplier;
			}
			else
				moveAmt = 0f;
		}
		else
			moveAmt = 0f;
		
		transform.localPosition = new Vector3(startPos.x + moveAmt, startPos.y, startPos.z);
	}
}
