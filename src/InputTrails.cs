/*
 * Draws a touch trail while stunts are allowed and neither the tutorial nor the stunt help is
 * showing. When a press starts it spawns a trail object under this transform, then moves it every
 * frame to the pointer's world position one unit in front of this object's camera. The mouse
 * button is checked before touches, and only the first touch is followed.
 */
using UnityEngine;

public class InputTrails : MonoBehaviour
{
	public GameObject trailsPrefab;
	
	private bool isDrawing;
	
	private GameObject trailsClone;
	
	private TFRider rider;
	private TFStuntTutorial stuntTutorial;
	private TFStuntInput stuntInput;
	
	void Start()
	{
		// Found once here; Update uses all three without null checks, so the scene must contain
		// them.
		rider = FindObjectOfType( typeof(TFRider) ) as TFRider;
		stuntTutorial = FindObjectOfType( typeof(TFStuntTutorial) ) as TFStuntTutorial;
		stuntInput = FindObjectOfType( typeof(TFStuntInput) ) as TFStuntInput;
	}
	
	private void Update()
	{
		if (rider.AreStuntsAllowed() &&
			!stuntTutorial.IsInTutorial() &&
			!stuntInput.DisplayingStuntHelp())
		{
			if ( Input.GetMouseButton( 0 ) )
			{
				if ( !isDrawing )
				{
					trailsClone = Instantiate( trailsPrefab, new Vector3( Input.mousePosition.x, Input.mousePosition.y, transform.position.z ), Quaternion.identity ) as GameObject;
					trailsClone.transform.parent = transform;
				}
	
				isDrawing = true;
				
				if (trailsClone)
				{
					trailsClone.transform.position = camera.ScreenToWorldPoint( new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 1f));
				}
			}
			else if ( Input.touchCount > 0 )
			{
				if ( !isDrawing )
				{
					trailsClone = Instantiate( trailsPrefab, new Vector3( Input.GetTouch( 0 ).position.x, Input.GetTouch( 0 ).position.y, transform.position.z ), Quaternion.identity ) as GameObject;
					trailsClone.transform.parent = transform;
				}
		
				isDrawing = true;
				
				if (trailsClone)
				{
					trailsClone.transform.position = camera.ScreenToWorldPoint( new Vector3 (Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 1f));
				}
			}
			else
			{
				// isDrawing is cleared only here, inside the gate, so frames where stunts are
				// blocked leave it unchanged.
				isDrawing = false;
			}
		}
	}
}
