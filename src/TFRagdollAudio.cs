using UnityEngine;

/// <summary>
/// Impact sounds of the ragdoll hitting things, louder for harder hits, at most one every
/// minInterval seconds.
/// </summary>
public class TFRagdollAudio : MonoBehaviour
{
	private const string impactSound = "Crash_Standard";
	private const float minImpactSpeed = 2.0f;
	private const float minInterval = 0.2f;

	private float lastImpactTime = float.MinValue;

	void OnCollisionEnter(Collision collision)
	{
		if (collision.relativeVelocity.magnitude < minImpactSpeed || Time.time - lastImpactTime < minInterval)
			return;

		lastImpactTime = Time.time;
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayImpactSound(impactSound, transform, collision.relativeVelocity);
	}

	public void Reset()
	{
		lastImpactTime = float.MinValue;
	}
}
