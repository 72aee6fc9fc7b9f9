/*
 * Stops a named sound through the scene's TFSoundMgr instance, either at once or with a fade, then
 * finishes in the same frame.
 */
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Tactile Fusion")]
    public class StopEnvAudio : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The name of the sound.")]
        public string soundID;
        public float fadeOutTime = 0;

        public override void Reset()
        {
            soundID = string.Empty;
            fadeOutTime = 0;
        }

        public override void OnEnter()
        {
            // Only an exact zero picks the no-fade overload; any other value, including a negative
            // one, is passed on as a fade time.
            if(fadeOutTime==0)
                UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopSound(soundID, false);
            else
                UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopSound(soundID, fadeOutTime);
            Finish();
        }
    }
}
