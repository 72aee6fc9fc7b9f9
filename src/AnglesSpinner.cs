/*
 * Each frame maps degrees onto a horizontal texture offset of the material and onto the Y rotation
 * of every pivot; for example, 10 degrees turns each pivot to 45°.
 */
using UnityEngine;

public class AnglesSpinner : MonoBehaviour
{
	public float degrees;
	
	public Material anglesMaterial;
	
	public Transform[] anglesPivots;


	void Update ()
	{
		if(anglesMaterial)
		{
			anglesMaterial.mainTextureOffset = new Vector2(GetXOffset(), 0);
		}
		if( anglesPivots.Length > 0)
		{
			foreach( Transform angleTransform in anglesPivots )
			{
				angleTransform.eulerAngles = new Vector3(0,degrees*4.5f,0);
			}
		}
	}

	/// <summary>
	/// Clamps degrees/45 to 0..1 and then halves it, so 22.5 gives 0.25 and anything past 45 gives
	/// 0.5.
	/// </summary>
	public float GetXOffset()
	{
		float result = degrees/45f;
		if(result > 1)
		{
			result = 1;
		}
		else if(result < 0)
		{
			result = 0;
		}
		return result/2f;
	}

	public float GetXOffset(float forDegrees)
	{
		float result = forDegrees/45f;
		if(result > 1)
		{
			result = 1;
		}
		else if(result < 0)
		{
			result = 0;
		}
		return result/2f;
	}
}
