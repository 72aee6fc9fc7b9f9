/*
 * Shows or hides a background by scaling it and turning a set of triangles. The up and down keys
 * set the target state and restart the timer, and Update eases scale and rotations toward that
 * target each frame.
 */
using UnityEngine;

public class CommonBackground : MonoBehaviour 
{
	public Transform[] triangles = null;
	private float[] initialRotations;
	public float startTime;
	public float duration = 2.0f;
	public bool displayBackground = false;

	void Start()
	{					
		// Each triangle's authored z rotation is kept as its shown pose, then all are zeroed so
		// the background starts collapsed.
		initialRotations = new float[triangles.Length];

		for(int i = 0; i < triangles.Length; i++)
		{
			initialRotations[i] = triangles[i].localEulerAngles.z;
		}


		foreach(Transform child in triangles)
		{                        
			child.transform.localEulerAngles = Vector3.zero;
		}
	}

	void Update()
	{
		if(Input.GetKeyDown("up"))
		{
			startTime = Time.time;
			displayBackground = true;
		}

		if(Input.GetKeyDown("down"))
		{
			startTime = Time.time;
			displayBackground = false;
		}


		// on
		if(displayBackground)
		{
			// t = elapsed / duration, and Mathf/Vector3.Lerp clamp it to 0–1. With duration 2, one
			// second after a key press t is 0.5, so each frame moves halfway from the current
			// value. At two seconds the value is pinned to the target.
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one, (Time.time - startTime) / duration);

			for(int i = 0; i < triangles.Length; i++)
			{
				float newRotation = Mathf.Lerp(triangles[i].localEulerAngles.z, initialRotations[i], (Time.time - startTime) / duration);
				triangles[i].localEulerAngles = new Vector3(0, 0, newRotation);
			}
		}

		// off
		else if (!displayBackground)
		{
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, (Time.time - startTime) / duration);

			for(int i = 0; i < triangles.Length; i++)
			{
				float newRotation = Mathf.Lerp(triangles[i].localEulerAngles.z, 0, (Time.time - startTime) / duration);
				triangles[i].localEulerAngles = new Vector3(0, 0, newRotation);
			}
		}
	}
}
