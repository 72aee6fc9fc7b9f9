using UnityEngine;

/// <summary>
/// The crowd's camera flashes: while the bike is in the air the flash particles fire at random
/// intervals. Reset clears them for the next attempt.
/// </summary>
public class CameraFlashes : MonoBehaviour
{
	public ParticleSystem flashes;
	public float minInterval = 0.05f;
	public float maxInterval = 0.3f;

	private float timeToFlash = 0.0f;

	void Update()
	{
		if (flashes == null || !UtilsMonoSceneSingleton<TFGameMgr>.Exists())
			return;

		TFBikeJump bikeJump = UtilsMonoSceneSingleton<TFGameMgr>.Instance.BikeJump;
		if (bikeJump == null || !bikeJump.HasJumpStarted() || !bikeJump.IsBikeAirborne() || bikeJump.HasBikeCrashed())
			return;

		timeToFlash -= Time.deltaTime;
		if (timeToFlash <= 0.0f)
		{
			flashes.Emit(1);
			timeToFlash = Random.Range(minInterval, maxInterval);
		}
	}

	public void Reset()
	{
		timeToFlash = 0.0f;
		if (flashes != null)
		{
			flashes.Clear();
		}
	}
}
