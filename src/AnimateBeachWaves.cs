/*
 * Each frame bobs every wave's texture on a sine wave whose phase is shifted per index, and shifts
 * the texture sideways by a third per index.
 */
using UnityEngine;

public class AnimateBeachWaves : MonoBehaviour
{
	public RageSpline[] ragesplineWaves;
	
	public float wavesOffset = 2f;
	
	public float movementMultiplier = 0.75f;	
	
	
	private void Update()
	{
		for (int ii=0; ii<ragesplineWaves.Length; ++ii)
		{
			float mult = Mathf.Sin((Time.time + ii*wavesOffset));
			// Rescales the sine from -1..1 to 0..1, so movementMultiplier sets the full height of
			// the bob.
			mult = (mult+1)/2f;
			mult *= movementMultiplier;
			ragesplineWaves[ii].renderer.materials[0].SetTextureOffset("_MainTex", new Vector2(ii*0.33f, mult));
			ragesplineWaves[ii].renderer.materials[0].color = new Color(1,0,0,1);
		}
	}
}
