/*
 * Plays map ambience whose volume follows how close the map camera is to a set of circles. On each
 * frame the camera has moved, the loudest circle value scales the sound, starting or restarting it
 * as needed. The sound stops once the camera is outside every outer radius.
 */
using UnityEngine;

public class TFMapAreaAudio : MonoBehaviour {
	
	public SoundCircle[] soundPositions;
	public string soundID;
	public FEScrollMap scrollMap;
	public float abienceVolume;
	private AudioObject sound;
	private Camera mapCamera;
	private Vector3 prevCameraPos;
	
	// Use this for initialization
	void Start () {
		mapCamera = scrollMap.GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () {
		// Volume is recomputed only when the camera moves. So edits to circles or the volume
		// setting take effect at the camera's next move.
		if(prevCameraPos != mapCamera.transform.position)
		{
			prevCameraPos = mapCamera.transform.position;
			float volume = GetHighestSpherePosition();
			
			if(volume > 0f)
				StartSound(volume);
			else
				StopSound();
		}
	}
	
	public void StartSound(float volume)
	{
		if(soundID == null || soundID.Length == 0)
			return;

		volume *= abienceVolume;
		
		// A held sound whose object has been deactivated is dropped so that a new one is
		// requested.
		if(sound != null && sound.gameObject.active == false)
		{
			sound = null;
		}
		
		if(sound == null)
		{
			sound = UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayMapAbience(soundID,transform, volume);
		}
		else 
		{
			if(!sound.IsPlaying())
			{
				sound = null;
				sound = UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayMapAbience(soundID,transform, volume);
			}
			else
			{
				// Scaling by the category volume keeps this ambience relative to its category's
				// level.
				sound.volume = sound.category.Volume * volume;
			}
		}
	}
	
	public void StopSound()
	{
		if(sound != null && sound.IsPlaying())
		{
			sound.Stop();
		}
		sound = null;
	}
	
	
	void OnDrawGizmosSelected()
	{
		foreach (SoundCircle circle in soundPositions)
		{
			Vector3 pos = new Vector3(circle.x,circle.y,0);
			Gizmos.DrawWireSphere(pos,circle.innerRadius);
			Gizmos.DrawWireSphere(pos,circle.outerRadius);
		}
	}
	
	float GetHighestSpherePosition()
	{
		float highestVolume = 0.0f;
		
		foreach (SoundCircle circle in soundPositions)
		{
			Vector2 spherePos = new Vector2(circle.x,circle.y);
			Vector2 cameraPos = new Vector2(mapCamera.transform.position.x,mapCamera.transform.position.y);
			
			Vector2 deltaPos = spherePos - cameraPos;
			
			// Being inside any inner radius ends the search at full volume.
			if(deltaPos.magnitude < circle.innerRadius)
			{
				highestVolume = 1.0f;
				break;
			}
			else if(deltaPos.magnitude < circle.outerRadius)
			{
				// Volume falls off linearly between the two radii. For example, inner 2, outer 6
				// and distance 4 give 1 - 2/4 = 0.5.
				float newVolume =  1.0f - ((deltaPos.magnitude - circle.innerRadius)/(circle.outerRadius - circle.innerRadius));
				
				if(newVolume > highestVolume)
					highestVolume = newVolume;
			}
		}
		
		return highestVolume;
	}
	
	
	[System.Serializable]
	public class SoundCircle
	{
		public float x;
		public float y;
		public float innerRadius;
		public float outerRadius;
	}
}
