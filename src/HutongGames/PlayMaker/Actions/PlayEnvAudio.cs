/*
 * Plays an environment sound through the scene's sound manager after an optional delay, choosing
 * between a first and a second sound. With no target object it falls back to a front-end sound;
 * otherwise the sound is attached to the object's transform with the configured volume, pitch and
 * Doppler setting. OnEnter plays at once when delay is zero, and OnUpdate adds up elapsed time
 * toward a positive delay; either way PlaySound finishes the action.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Tactile Fusion")]
    public class PlayEnvAudio : FsmStateAction
    {
        public FsmOwnerDefault gameObject;

        /// <summary>
        /// The name of the sound.
        /// </summary>
        [RequiredField]
        [Tooltip("The name of the sound.")]
        public string soundID;
		public string secondSoundID;
		public bool disableDoppler;
		public bool alternateSecondIfBikeInProximity;
		public bool alternateSecondRandomly;
		
		public float volume;
		public float pitch;
		public float delay;
		
		
		public FsmGameObject bike;
		public bool dontPlayIfPlaying;
        private float timeExpired;
			
        void Start()
        {
        }

        public override void Reset()
        {
            soundID = string.Empty;
			secondSoundID = string.Empty;
			disableDoppler = false;
			volume = 1.0f;
            pitch = 1.0f;
            delay = 0.0f;
			
			alternateSecondIfBikeInProximity = false;
			alternateSecondRandomly = false;
			dontPlayIfPlaying = false;
        }
			

        public override void OnEnter()
        {
			timeExpired = 0;
			if (delay == 0.0f)
			{
				PlaySound();
			}
        }
			
        public override void OnUpdate()
        {
			if (delay > 0.0f)
			{
				timeExpired += Time.deltaTime;
				
				if (timeExpired >= delay)
				{
					PlaySound();
				}
			}
		}

        void PlaySound()
        {
			// Skipping because the sound is already playing still finishes the action; only
			// soundID is checked here, not secondSoundID.
			if (dontPlayIfPlaying && UtilsMonoSceneSingleton<TFSoundMgr>.Instance.IsSoundPlaying(soundID))
			{
				Finish();
				return;
			}
			
			GameObject go = base.Fsm.GetOwnerDefaultTarget(gameObject);
			
			if (go == null)
			{
				// The volume and pitch settings are not applied on this path.
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound(soundID, 1.0f, 1.0f);
			}
			else
			{
				
				if (alternateSecondIfBikeInProximity && bike != null && bike.Value != null)
				{
					Vector3 diff = bike.Value.transform.position - go.transform.position;
					// Within 15 units of the bike the second sound is always used, whatever
					// alternateSecondRandomly says.
					if (diff.magnitude < 15f)
					{
						UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound(secondSoundID, go.transform, disableDoppler, volume, pitch);
					}
					else if(alternateSecondRandomly)
					{
						// Range(0, 100) yields 0 to 99, so 21 to 99 (79 of 100) pick the first
						// sound and 0 to 20 (21 of 100) pick the second.
						int rnd = Random.Range(0, 100);
						if (rnd > 20)
						{
							UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound(soundID, go.transform, disableDoppler, volume, pitch);
						}
						else
						{
							UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound(secondSoundID, go.transform, disableDoppler, volume, pitch);
						}
					}
					else
					{
						UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound(soundID, go.transform, disableDoppler, volume, pitch);
					}
				}
				else if (alternateSecondRandomly)
				{
					int rnd = Random.Range(0, 100);
					if (rnd > 20)
					{
						UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound(soundID, go.transform, disableDoppler, volume, pitch);
					}
					else
					{
						UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound(secondSoundID, go.transform, disableDoppler, volume, pitch);
					}
				}
				else
				{
					UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound(soundID, go.transform, disableDoppler, volume, pitch);
				}
				
			}
			
			Finish();
			
        }
    }
}
