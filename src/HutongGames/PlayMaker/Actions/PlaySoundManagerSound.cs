using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Plays a sound through the sound manager at the position of a game object.
    /// </summary>
    [ActionCategory("Tactile Fusion")]
    public class PlaySoundManagerSound : FsmStateAction
    {
        public FsmOwnerDefault gameObject;

        /// <summary>
        /// The name of the sound.
        /// </summary>
        [RequiredField]
        public FsmString soundID;

        /// <summary>
        /// The optional volume multiplier.
        /// </summary>
        [HasFloatSlider(0f, 1f)]
        public FsmFloat volume = 1f;

        /// <summary>
        /// The optional pitch multiplier.
        /// </summary>
        [HasFloatSlider(0f, 8f)]
        public FsmFloat pitch = 1f;
		
        public FsmBool disableDoppler = false;
        /// <summary>
        /// Reset our variables.
        /// </summary>
        public override void Reset()
        {
            gameObject = null;
            volume = 1f;
            pitch = 1f;
            disableDoppler = false;
            soundID = string.Empty;
        }


        /// <summary>
        /// Play the sound
        /// </summary>
        public override void OnEnter()
        {
            DoPlaySound();
            Finish();
        }


        void DoPlaySound()
        {
            GameObject go = base.Fsm.GetOwnerDefaultTarget(gameObject);

            // A missing target or empty sound name skips playback, yet OnEnter still finishes.
            if (go == null || soundID.Value.Length == 0)
            {
                return;
            }

            // The sound is placed at the target's transform, with doppler switched by
            // disableDoppler.
            UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound(soundID.Value, go.transform, disableDoppler.Value, volume.Value, pitch.Value);
		}
    }
}
