/*
 * On each collision, plays a rock-fall sound whose volume grows with impact speed and whose pitch
 * comes from the rigidbody's mass.
 */
using UnityEngine;

public class TFRockAudio : MonoBehaviour {
	
	const float minRockVolume = 0.1f;
	const float maxRockVolume = 1.0f;
	const float maxCollisionMagitude = 20.0f;

	const float smallRockPitch = 1.2f;
	const float largeRockPitch = 0.8f;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	
	void OnCollisionEnter (Collision collisiion)
	{
		float pitch = 1.0f;
		float magnitude = collisiion.relativeVelocity.magnitude;
		// Speed is capped at 20, so volume lerps from 0.1 to 1.0; for example, an impact at 10
		// gives 0.55.
		if (magnitude > maxCollisionMagitude)
		{
			magnitude = maxCollisionMagitude;
		}
		
		// Mass over 200 lowers pitch and mass under 150 raises it. Masses from 150 to 200, or no
		// rigidbody, keep pitch at 1.0.
		if (rigidbody != null)
		{
			if (rigidbody.mass > 200.0f)
			{
				pitch = largeRockPitch;
			}
			else if (rigidbody.mass < 150.0f)
			{
				pitch = smallRockPitch;
			}
		}
		
		
		float volume = Mathf.Lerp(minRockVolume, maxRockVolume, magnitude/maxCollisionMagitude); 
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound("Crash_RockFall", transform, true, volume, pitch);
		
	}
}
