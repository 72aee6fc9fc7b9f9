/*
 * Plays a front-end sound after an optional delay, only when the owner or chosen object exists and
 * is active, and finishes whether or not it played.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Tactile Fusion")]
    public class PlayFESndIfEnabled : FsmStateAction
    {
        public FsmOwnerDefault gameObject;

        /// <summary>
        /// The name of the sound.
        /// </summary>
        [RequiredField]
        [Tooltip("The name of the sound.")]
        public string soundID;

		
		public float volume;
		public float pitch;
		public float delay;
		public bool dontPlayIfPlaying;
		
        private float timeExpired;
			
        void Start()
        {
        }

        public override void Reset()
        {
            soundID = string.Empty;
			volume = 1.0f;
            pitch = 1.0f;
            delay = 0.0f;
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
			
        /// <summary>
        /// Counts from entry, since OnEnter resets timeExpired, and the sound fires on the first
        /// update where the total reaches delay.
        /// </summary>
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
			if (dontPlayIfPlaying && UtilsMonoSceneSingleton<TFSoundMgr>.Instance.IsSoundPlaying(soundID))
			{
				Finish();
				return;
			}
			
			GameObject go = base.Fsm.GetOwnerDefaultTarget(gameObject);

			// The object's own active flag gates playback; the volume and pitch fields are not
			// passed, because the call always uses 1 and 1.
			if (go != null && go.active)
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound(soundID, 1.0f, 1.0f);
			}
			Finish();
        }
    }
}
