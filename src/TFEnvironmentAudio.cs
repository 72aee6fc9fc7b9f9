/*
 * Ties one sound to this object's enabled state. Enabling requests the sound from the sound
 * manager or replays the held one. Disabling stops it and drops the reference, so the next enable
 * asks the manager again.
 */
using UnityEngine;

public class TFEnvironmentAudio : MonoBehaviour {
	
	public string soundID;
	public bool disableDoppler;
	private AudioObject sound;
	
	// Use this for initialization
	void Start () {
	
	}
	
	void OnEnable()
	{
		StartSound();
	}
	
	void OnDisable()
	{
		StopSound();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	

	public void StartSound()
	{
		if(sound == null)
		{
			sound = UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound(soundID,transform,disableDoppler);
		}
		else 
		{
			if(!sound.IsPlaying())
			{
				sound.Play(0);
			}
		}
	}
	
	public void StopSound(float fadeOutLength = 0f)
	{
		if(sound != null && sound.IsPlaying())
		{
			sound.Stop(fadeOutLength);
		}
		sound = null;
	}
}
