/*
 * Plays an announcer sound after an optional delay, but only while the level manager reports the
 * tutorial area.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Tactile Fusion")]
	public class PlayAnnouncerAudio : FsmStateAction
	{
		public FsmOwnerDefault gameObject;

		/// <summary>
		/// The name of the sound.
		/// </summary>
		[RequiredField]
		[Tooltip("The name of the sound.")]
		public string soundID;


		public float delay;
		
		private float timeExpired;
			
		void Start()
		{
		}

		public override void Reset()
		{
			soundID = string.Empty;
			delay = 0.0f;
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
			// A delay of zero was already handled in OnEnter; timing counts from entry because
			// OnEnter resets timeExpired.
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
			if(UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentArea == AreaName.TutorialArea)
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound(soundID);
			}
			
			
			// Finishes even outside the tutorial, so the state never waits on a sound that was
			// skipped.
			Finish();
			
		}
	}
}
