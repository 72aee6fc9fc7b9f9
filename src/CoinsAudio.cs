/*
 * Plays the coin sound repeatedly while the coin particles are emitting, at most once per 0.14
 * seconds, and turns itself off when emission stops after a sound was scheduled.
 */
using UnityEngine;

public class CoinsAudio : MonoBehaviour 
{
	public ParticleSystem coinsGainedParticles;

	private float timeToCoinPlay;

	private const float coinSoundTime = 0.14f;

	private const string coinSound = "CoinAccent";

	// Use this for initialization
	void Start () 
	{
		timeToCoinPlay=0;
	}

	// Update is called once per frame
	void Update () 
	{

		// A playing system whose emission rate is zero counts as finished, so no sound plays while
		// the last particles fade.
		if(coinsGainedParticles.isPlaying && coinsGainedParticles.emissionRate>0)
		{
			if(timeToCoinPlay>0)
			{
				timeToCoinPlay-=Time.deltaTime;

				if(timeToCoinPlay<=0 && UtilsMonoSceneSingleton<TFSoundMgr>.Exists())
				{
					UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound(coinSound, 1,1);
					timeToCoinPlay=coinSoundTime;
				}
			}
			else
			{
				if(UtilsMonoSceneSingleton<TFSoundMgr>.Exists())
				{
					UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound(coinSound, 1,1);
					timeToCoinPlay=coinSoundTime;
				}
			}
		}
		else if(timeToCoinPlay!=0)
		{
			// This branch runs only when the timer is non-zero, so a component that never played a
			// sound stays enabled.
			timeToCoinPlay=0;
			enabled = false;
		}
	}	



}
