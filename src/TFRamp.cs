/*
 * Tilts this object about its local z axis while AdjustEnter has switched it on and until
 * AdjustExit switches it off: holding the mouse or touching raises the angle toward 45 degrees,
 * and releasing lowers it back toward 0.
 */
using UnityEngine;

public class TFRamp : MonoBehaviour
{
	private const float minAngle = 0;
	private const float maxAngle = 45;
	private const float angleChange = 25f;
	private bool adjustRamp;

	// Use this for initialization
	void Start () {
	
		adjustRamp = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( adjustRamp )
		{
			Vector3 t = transform.localRotation.eulerAngles;
			if (Input.GetMouseButton(0) || Input.touchCount > 0 )
			{
				if( t.z < maxAngle )
				{
	
					// The angle rises at 25 degrees per second, so at 60 fps each frame adds about
					// 0.42 degrees before the clamp to 45.
					t.z += Time.deltaTime * angleChange;
					if( t.z > maxAngle )
						t.z = maxAngle;

					transform.localRotation  = Quaternion.Euler(t);					
				}
			}
			else
			{
				if( t.z > minAngle )
				{
		
					t.z -= Time.deltaTime * angleChange;
					if( t.z < minAngle )
						t.z = minAngle;

					transform.localRotation  = Quaternion.Euler(t);				
				}

			}
		}
	}
	
	public void AdjustEnter()
	{
		adjustRamp = true;
	}
	
	public void AdjustExit()
	{
		adjustRamp = false;
	}
	
}
