/*
 * Each late frame, sets this object's scale to its configured scale times the shared factor capped
 * at 1, so the factor can shrink it but never grow it.
 */
using UnityEngine;

public class FERemoveScale : MonoBehaviour
{
	public Vector3 localScale = Vector3.one;
	
	public static float scale = 1f;
	
	void LateUpdate()
	{
		Vector3 desiredScale = Mathf.Min(1f, scale) * localScale;
				
		if (transform.localScale != desiredScale)
		{
			transform.localScale = desiredScale; 
		}
	}
}
