using UnityEngine;

/// <summary>
/// The crowd's camera flashes: while the bike is in the air the flash particles (on this object)
/// fire at random intervals. Reset clears them for the next attempt.
/// </summary>
public class CameraFlashes : MonoBehaviour
{
	private const float minInterval = 0.05f;
	private const float maxInterval = 0.3f;

	private float timeToFlash = 0.0f;

	void Update()
	{
		if (particleSystem == null || !UtilsMonoSceneSingleton<TFGameMgr>.Exists())
			return;

		TFBikeJump bikeJump = UtilsMonoSceneSingleton<TFGameMgr>.Instance.BikeJump;
		if (bikeJump == null || !bikeJump.HasJumpStarted() || !bikeJump.IsBikeAirborne() || bikeJump.HasBikeCrashed())
			return;

		timeToFlash -= Time.deltaTime;
		if (timeToFlash <= 0.0f)
		{
			particleSystem.Emit(1);
			timeToFlash = Random.Range(minInterval, maxInterval);
		}
	}

	public void Reset()
	{
		timeToFlash = 0.0f;
		if (particleSystem != null)
		{
			particleSystem.Clear();
		}
	}
}
