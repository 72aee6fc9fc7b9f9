/*
 * Routes game audio through AudioController. Per-category volume options are stored as 0–100
 * integers in player prefs and applied after scaling by a shared reduction, a fade-driven global
 * volume and a halving while the distorted effect is on. Update runs each frame: it moves the
 * listener to the chosen or main camera, adjusts level ambience by bike height or jump state,
 * ramps the pitch of a timed score loop and advances fades. StartInGameSounds records the vehicle
 * and ambience mode that Update relies on, and StopInGameSounds tears in-game audio down,
 * including objects recorded while pausing. Distortion adds filters to playing effects and
 * ambience, and removing it strips filters from every audio object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TFSoundMgr : UtilsMonoSceneSingleton<TFSoundMgr>
{
	/// <summary>
	/// PlayCrowdReaction maps each value to a sound ID, and any other value falls back to the gasp
	/// sound.
	/// </summary>
	public enum CrowdReactionType
	{
		good,
		bad,
		gasp
	}
	
	public AudioListener audioListener;
	
	/// <summary>
	/// UpdateEngineSound lerps the engine distortion level between these two bounds by audioRatio.
	/// </summary>
	private const float minEngineDistortion = 0.0f;
	private const float maxEngineDistortion = 0.4f;
	/// <summary>
	/// At this height above the ground object, height-based ambience reaches its floor of half
	/// volume.
	/// </summary>
	private const float maxAmbienceHight = 100;
	/// <summary>
	/// At this impact speed PlayImpactSound reaches full volume, and faster impacts are clamped to
	/// it.
	/// </summary>
	private const float maxImpactVelocity = 25;
	
	/// <summary>
	/// Shared multiplier for the music, ambience, effects and front-end categories; the announcer
	/// category does not get it.
	/// </summary>
	private const float volumeReduction = 0.75f;
	
	/// <summary>
	/// The score loop starts at the minimum pitch and rises toward the maximum as its time runs
	/// out.
	/// </summary>
	private const float minScoreLoopPitch = 0.8f;
	private const float maxScoreLoopPitch = 1.3f;
	
	/// <summary>
	/// Fade multiplier in 0..1, folded into every category volume and moved by fadeVelocity in
	/// Update.
	/// </summary>
	private float globalVolume = 1.0f;
	
	private bool gamePaused = false;
	
	/// <summary>
	/// Filled when pausing, so StopInGameSounds can stop and destroy these objects even while they
	/// are paused.
	/// </summary>
	private List<AudioObject> pausedObjects = new List<AudioObject>();
	
	private AudioObject engineSound;
	private AudioObject tyreSound;
	private AudioObject levelAmbience;
	private bool bikeSoundsReduced = false;
	/// <summary>
	/// Distortion filter on the engine sound's object; StartEngineSound creates it and
	/// UpdateEngineSound drives it.
	/// </summary>
	private AudioDistortionFilter distortionFilter;
	
	private CarControl bike;
	
	private bool alterAmbienceVolWithHeight = false;
	private bool reduceAmbienceInJump = false;
	private TFGroundLevelObject groundLevelObject = null;
	
	/// <summary>
	/// Camera the listener follows; when null, Update falls back to the main camera.
	/// </summary>
	private Camera audioListemerCamera = null;
	
	private string lastAnnouncer = null;
	
	/// <summary>
	/// While true, new impact sounds get filters and the ambience and effects volumes are halved.
	/// </summary>
	private bool audioDistorted = false;
	
	private AudioObject scoreLoop = null;
	/// <summary>
	/// Seconds left on the score loop; UpdateFEScoreLoop stops the loop when this reaches zero.
	/// </summary>
	private float remainingScoreLoopTime = 0;
	
	private bool inJump = false;
	
	private float currentScoreLoopPitch = 0;
	
	/// <summary>
	/// Change in globalVolume per real second: positive fades in, negative fades out, zero leaves
	/// the volume alone.
	/// </summary>
	private float fadeVelocity = 0;
	/// <summary>
	/// Real time of the previous Update, so fades use unscaled elapsed time and keep running when
	/// the time scale is zero.
	/// </summary>
	private float lastTime = 0;
	
	private string loopSoundID;
	
	
	/// <summary>
	/// Clears the pause, jump, distortion and ambience-mode flags; volumes and music are set up in
	/// Init instead.
	/// </summary>
	void Start()
	{
		gamePaused = false;
		bikeSoundsReduced = false;
		alterAmbienceVolWithHeight = false;
		groundLevelObject = null;
		audioDistorted = false;
		inJump = false;
		reduceAmbienceInJump = false;
	}
	
	public override void Init()
	{
		// Stops the score loop whenever the back button is released.
		UtilsHistoryBackButton.onRelease += ChangeScreen;
		
		// Current volume gets set from the preferences data
		UpdateAllVolumes();

		// Because PlayMusic skips a track that is already playing, the main theme is not restarted
		// if it is already on.
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayMusic( "MainTheme", false );
	}
	
	/// <summary>
	/// Reapplies the stored options; it must also run whenever globalVolume or the distortion state
	/// changes, since both are folded into each category volume.
	/// </summary>
	public void UpdateAllVolumes()
	{
		SetCategoryVolume("Music", GetVolumeAsScalar("Music"));
		SetCategoryVolume("SoundEffects", GetVolumeAsScalar("SoundEffects"));
		SetCategoryVolume("Ambience", GetVolumeAsScalar("Ambience"));		
	}
	
	/// <summary>
	/// Sets the rate so a full 0-to-1 change takes duration seconds; 0.25 gives 4 per second. The
	/// rate stays set until changed, and Update clamps the result.
	/// </summary>
	public void Fade(bool fadeIn, float duration = 0.25f)
	{
		if(fadeIn)
		{
			fadeVelocity = 1/duration;
		}
		else
		{
			fadeVelocity = -1/duration;
		}
	}
	
	public int GetVolume(string volumeID)
	{
		// The value is an integer percent under the key "Option_" plus the ID, and defaults to 100
		// when absent.
		return TDPlayerPrefs.GetInt("Option_" + volumeID, 100);
	}
	
	public float GetVolumeAsScalar(string volumeID)
	{
		float volume = this.GetVolume(volumeID);
		// Float division, so a stored 75 becomes 0.75.
		volume = volume / 100;
		
		return volume;
	}
	
	/// <summary>
	/// Persists the integer and applies it at once; raising music above zero restarts the main
	/// theme if it has stopped.
	/// </summary>
	public void SetVolume(string volumeID, int volume)
	{
		float fVolume = volume;
		fVolume = fVolume / 100;
	
		TDPlayerPrefs.SetInt("Option_" + volumeID, volume);
		
		SetCategoryVolume(volumeID, fVolume);
		
		// Only "Music" restarts anything; other IDs are just stored and applied.
		if (volume > 0 && volumeID.Equals("Music") && AudioController.IsPlaying("MainTheme") == false)
		{
			PlayMusic("MainTheme");
		}
	}
	
	public void SetCamera(Camera currentCamera)
	{
		this.audioListemerCamera = currentCamera;
	}
	
	void Update()
	{
		// The listener follows the camera given to SetCamera, else the main camera; if neither
		// exists it stays where it is.
		if (audioListemerCamera != null)
		{
			Vector3 position = this.audioListemerCamera.transform.position;
			SetAudioListenerPosition(position);
		}
		else
		{
			if (Camera.mainCamera != null)
			{
				Vector3 position = Camera.mainCamera.transform.position;
				SetAudioListenerPosition(position);
			}
		}
		
		// Height-based ambience takes priority over jump-based reduction when both are enabled,
		// but only while the ambience is playing; StartInGameSounds sets bike together with these
		// flags.
		if (alterAmbienceVolWithHeight && groundLevelObject != null &&
		    levelAmbience != null && levelAmbience.IsPlaying() == true)
		{
			float bikeHeight = bike.transform.position.y;
			float groundHeight = groundLevelObject.transform.position.y;
			float height = bikeHeight - groundHeight;
			CalulateVolume(height);
		}
		else if(reduceAmbienceInJump && levelAmbience != null)
		{
			UpdateInJumpAmbience();
		}
		
		// The score loop is advanced every frame, whatever the ambience mode.
		UpdateFEScoreLoop();
		
		//fading
		float time = Time.realtimeSinceStartup;
		if(fadeVelocity != 0)
		{
			float oldVolume = globalVolume;
			// Fading out over 0.25 s from 1 with a 0.05 s frame gives 1 + (-4 × 0.05) = 0.8.
			globalVolume += fadeVelocity * (time - lastTime);

			// Once an end of 0..1 is reached the volume stops changing and UpdateAllVolumes is
			// skipped, though fadeVelocity stays set.
			globalVolume = Mathf.Max(0, globalVolume);
			globalVolume = Mathf.Min(1, globalVolume);
			
			if(globalVolume != oldVolume)
			{
				UpdateAllVolumes();
			}
		}
		// Updated every frame even without a fade, so a fade that starts later does not count the
		// idle time.
		lastTime = time;
	}
	
	/// <summary>
	/// Maps height to a factor from 1 on the ground down to 0.5 at maxAmbienceHight or above.
	/// Height 50 gives 1 - 0.5 = 0.5, halved to 0.25, plus 0.5 = 0.75; a negative height clamps to
	/// 0 and gives 1.
	/// </summary>
	private void CalulateVolume(float height)
	{
		if(height > maxAmbienceHight)
		{
			height = maxAmbienceHight;
		}
		else if(height < 0)
		{
			height = 0;
		}
		float volume = height/maxAmbienceHight;
		volume = 1 - volume;
		
		//now that the ground level is the same where the bike is most of the time, we're adjusting the volume of the audio using this formula
		volume = volume / 2.0f;
		volume = 0.5f + volume;
		if(volume > 1.0f)
			volume = 1.0f;

		// The factor scales the ambience category volume and is written to this object's own
		// volume.
		levelAmbience.volume = levelAmbience.category.Volume * volume;
	}
	
	/// <summary>
	/// Sets the position of the audio listener component.
	/// </summary>
	/// <param name="position">Where the audio listener should be located.</param>
	public void SetAudioListenerPosition(Vector3 position)
	{
		audioListener.transform.position = position;
	}
	
	/// <summary>
	/// Switches between this manager's listener and the main camera's listener so only one is
	/// enabled at a time.
	/// </summary>
	public void AttachListenerToCamera(bool attach)
	{
		AudioListener cameraAudioListener = Camera.mainCamera.gameObject.GetComponent<AudioListener>();
		
		if (attach == true)
		{
			audioListener.enabled = false;
			cameraAudioListener.enabled = true;
			
		}
		else
		{
			cameraAudioListener.enabled = false;
			audioListener.enabled = true;
		}
	}
	
	/// <summary>
	/// Does nothing if the track is already playing; startImmediate stops the current music first.
	/// </summary>
	public void PlayMusic(string audioID, bool startImmediate = false)
	{
		if (AudioController.IsPlaying(audioID) == false)
		{
			if (startImmediate == true)
			{
				AudioController.StopMusic();
				AudioController.PlayMusic(audioID);
			}
			else
			{
				AudioController.PlayMusic(audioID);
			}
		}
	}
	
	/// <summary>
	/// Plays a positional sound at the transform; doppler and pitch are changed only when requested
	/// and only if the play call returned an object.
	/// </summary>
	public AudioObject PlaySound(string soundID, Transform goTransform, bool disableDoppler = false, float volume = 1, float pitch = 1)
	{
		AudioObject audioObject = AudioController.Play(soundID, goTransform, volume, 0, 0);
		
		if (audioObject != null && disableDoppler == true)
		{
			audioObject.audio.dopplerLevel = 0.0f;
		}
		
		if (audioObject != null && pitch != 1)
		{
			audioObject.audio.pitch = pitch;
		}
		
		return audioObject;	
	}
	
	public AudioObject PlayMapAbience(string soundID, Transform goTransform, float volume = 1)
	{
		// Refuses while paused, so ambience cannot be started during a pause; doppler is always
		// turned off for map ambience.
		if (gamePaused == true)
		{
			return null;
		}
		
		AudioObject audioObject = AudioController.Play(soundID, goTransform, volume, 0, 0);
		
		if (audioObject != null)
		{
			audioObject.audio.dopplerLevel = 0.0f;
		}
		
		return audioObject;	
	}
	
	/// <summary>
	/// Non-positional, with no filter or pitch handling.
	/// </summary>
	public AudioObject Play2DSound(string soundID, float volume = 1)
	{
		AudioObject audioObject = AudioController.Play(soundID, volume, 0, 0);
		return audioObject;	
	}
	
	public void PlayBtnClick()
	{
		PlayFESound("General_ButtonClick");
	}
	
	public void PlayBtnPoloroid()
	{
		PlayFESound("PolaroidShort");
	}
	
	public void PlayBtnAccept()
	{
		PlayFESound("General_ButtonAccept");
	}
	
	public void PlayBtnBack()
	{
		PlayFESound("General_ButtonBack");
	}
	
	public void PlayBtnError()
	{
		PlayFESound("General_Error");
	}
	
	public AudioObject PlayFESound(string soundID, float volume = 1, float pitch = 1)
	{
		AudioObject audioObject = AudioController.Play(soundID, volume, 0, 0);
		
		// While the distorted effect is on, filters are removed from the returned object so it
		// plays without them.
		if (audioDistorted == true)
		{
			RemoveAudioFilters(audioObject);
		}
		
		if (audioObject != null && pitch != 1)
		{
			audioObject.audio.pitch = pitch;
		}
		
		return audioObject;	
	}
	
	/// <summary>
	/// Starts or extends a timed loop. The same ID only resets the countdown and keeps the current
	/// pitch, a different ID stops the old loop first, and a zero or negative duration is ignored.
	/// </summary>
	public void PlayFEScoreLoop(string soundID, float duration)
	{
		if (duration <= 0)
		{
			return;
		}
		
		if (scoreLoop != null)
		{
			if (String.Compare(scoreLoop.audioID, soundID) == 0)
			{
				remainingScoreLoopTime = duration;
				return;
			}
			else
			{
				StopFEScoreLoop();	
			}
		}
		
		scoreLoop = AudioController.Play(soundID);
		remainingScoreLoopTime = duration;
		// The pitch resets to the minimum so the rise starts over.
		currentScoreLoopPitch = minScoreLoopPitch;
		
		scoreLoop.audio.pitch = currentScoreLoopPitch;
	}
	
	public void ChangeScreen()
	{
		StopFEScoreLoop();
	}
	
	/// <summary>
	/// The reference and timer are cleared only when the loop is still playing.
	/// </summary>
	public void StopFEScoreLoop()
	{
		if (scoreLoop != null && scoreLoop.IsPlaying())
		{
			scoreLoop.Stop();
			scoreLoop = null;
			remainingScoreLoopTime = 0;
		}
	}
	
	/// <summary>
	/// Each frame the pitch closes a share of the gap to the maximum equal to deltaTime over the
	/// time left, so it nears the maximum as time ends. At pitch 0.8 with 1 s left and a 0.1 s
	/// frame, 0.9 s remain and the gap is 0.5, so the pitch gains 0.5 × 0.1 / 0.9 ≈ 0.056 and
	/// becomes 0.856.
	/// </summary>
	public void UpdateFEScoreLoop()
	{
		if (scoreLoop != null && remainingScoreLoopTime > 0)
		{
			float deltaTime = Time.deltaTime;
			
			remainingScoreLoopTime -= deltaTime;
			
			if (remainingScoreLoopTime <= 0)
			{
				StopFEScoreLoop();
			}
			else
			{
				float pitchRange = maxScoreLoopPitch - currentScoreLoopPitch;
				
				currentScoreLoopPitch += (pitchRange * (deltaTime / remainingScoreLoopTime));
				if (currentScoreLoopPitch > maxScoreLoopPitch)
				{
					currentScoreLoopPitch = maxScoreLoopPitch;	
				}
				
				scoreLoop.audio.pitch = currentScoreLoopPitch;
			}
		}
	}
	
	public void ScorePassedPlayer()
	{
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayOneShotAmbientSound("CheerAccent_SeriesSuccess");
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayOneShotAmbientSound("Player_Triumphant");
	}
	
	/// <summary>
	/// Trophy 2 adds the jump-success accent; any other value adds the ramp sound. Both play the
	/// cheer.
	/// </summary>
	public void ScorePassedTrophy(int trophy)
	{
		if (trophy == 2)
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayOneShotAmbientSound("CheerAccent_SeriesSuccess");
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayOneShotAmbientSound("JumpSuccess");
		}
		else
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayOneShotAmbientSound("CheerAccent_SeriesSuccess");
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayOneShotAmbientSound("HitRamp");
		}	
	}
	
	//To play one-shot sounds, Ex: Crash sounds and other one-shot GAMEEFFECTS
	public void PlayImpactSound(string soundID, Transform goTransform, Vector3 relativeVelocity)
	{
		float velocity = relativeVelocity.magnitude;
		float volume = 1;
		if (velocity > maxImpactVelocity)
		{
			velocity = maxImpactVelocity;
		}
		
		float fVolume = velocity / maxImpactVelocity;
		volume = volume * fVolume;
		
		AudioObject audioObject = AudioController.Play(soundID, goTransform, volume, 0, 0);

		// While distorted, new impacts get the same filters as the effects already playing.
		if (audioDistorted == true)
		{
			AddAudioFilters(audioObject);
		}
	}
	
	public void PlayCrowdReaction(CrowdReactionType reactionType)
	{
		string soundID;
		
		switch (reactionType)
		{
		case CrowdReactionType.good:
			soundID = "CrowdReaction_Good";
			break;
		
		case CrowdReactionType.bad:
			soundID = "CrowdReaction_Bad";
			break;
			
		case CrowdReactionType.gasp:
			soundID = "CrowdReaction_Gasp";
			break;
		
		default:
			soundID = "CrowdReaction_Gasp";
			break;
		}
		
		// A reaction that is already playing is not started again, so reactions do not stack.
		if (AudioController.IsPlaying(soundID) == false)
		{
			AudioController.Play(soundID);
		}
	}
	
	public void PlayFireSound(Transform goTransform)
	{
	}
	
	public void StopFireSound()
	{
	}
	
	/// <summary>
	/// Starts the engine sound, or adopts the first playing instance when the ID is playing but
	/// untracked. It then strips any filters and attaches a distortion filter at the minimum level.
	/// </summary>
	public void StartEngineSound(string soundID, Transform goTransform)
	{
		if (AudioController.IsPlaying(soundID) == false)
		{
			engineSound = AudioController.Play(soundID, goTransform, 1, 0, 0);
		}
		else
		{
			if (engineSound == null)
			{
				AudioObject[] audioObjects = AudioController.GetPlayingAudioObjects(soundID, true);
				if (audioObjects.Length > 0)
				{
					engineSound = audioObjects[0];
				}
			}
		}
		
		// Leftover filters are removed before the engine's own distortion filter is set up.
		RemoveAudioFilters(engineSound);
		
		// RemoveAudioFilters destroys the distortion filter immediately, so this lookup normally
		// finds none and a new filter is added.
		if (engineSound != null)
		{
			distortionFilter = engineSound.gameObject.GetComponent<AudioDistortionFilter>();
			
			if (distortionFilter == null)
			{
				distortionFilter = engineSound.gameObject.AddComponent<AudioDistortionFilter>();
			}
			
			distortionFilter.distortionLevel = minEngineDistortion;
		}
	}
	
	public void StartTyreSound(string soundID, Transform goTransform)
	{
	}
	
	/// <summary>
	/// engineSound is cleared only when the ID was playing.
	/// </summary>
	public void StopEngineSound(string soundID)
	{
		if (AudioController.IsPlaying(soundID) == true)
		{
			AudioController.Stop(soundID);
			engineSound = null;
		}
	}
	
	public void StopTyreSound(string soundID)
	{
		if (AudioController.IsPlaying(soundID) == true)
		{
			AudioController.Stop(soundID);
			tyreSound = null;
		}
	}
	
	/// <summary>
	/// Runs per frame for the engine. It restarts the sound if it has stopped, sets volume and
	/// pitch, and maps audioRatio onto distortion, so 0.5 gives 0.2. With the engine off or the
	/// game paused nothing changes and the last settings remain.
	/// </summary>
	public void UpdateEngineSound(string soundID, Transform goTransform, float volume, float pitch, bool engineOn, float audioRatio)
	{
		if (engineOn == true && gamePaused == false)
		{
			bool slightlyMoving = UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsSleighMovingAtSpeed();
			bool bikeGrounded = UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsEitherBikeWheelGrounded();
			
			if (engineSound == null || engineSound.IsPlaying() == false)
			{
				this.StartEngineSound(soundID, goTransform);
			}
			
			if (engineSound != null)
			{
				// The engine is muted unless the sleigh moves at speed and a wheel is grounded;
				// muting happens before the reduction halving.
				if (slightlyMoving == false || bikeGrounded == false)
				{
					volume = 0;
				}
				
				if (bikeSoundsReduced == true && volume > 0)
				{
					volume = volume / 2.0f;
				}
				
				engineSound.volume = volume;
				engineSound.audio.pitch = pitch;
				engineSound.audio.dopplerLevel = 0.0f;
			
				if (distortionFilter != null)
				{
					distortionFilter.distortionLevel = Mathf.Lerp(minEngineDistortion, maxEngineDistortion, audioRatio);
				}
			}
		}
	}
	
	/// <summary>
	/// Works like the engine update but without the movement muting or distortion; volume is halved
	/// while bike sounds are reduced.
	/// </summary>
	public void UpdateTyreSound(string soundID, Transform goTransform, float volume, float pitch, bool engineOn)
	{
		if (engineOn == true && gamePaused == false)
		{
			if (tyreSound == null)
			{
				this.StartTyreSound(soundID, goTransform);
			}
			else
			{
				if (tyreSound.IsPlaying() == false)
				{
					tyreSound.Play();										
				}
			}
			
			if (tyreSound != null)
			{
				if (bikeSoundsReduced == true)
				{
					volume = volume / 2.0f;
				}
				
				tyreSound.volume = volume;
				tyreSound.audio.pitch = pitch;
				tyreSound.audio.dopplerLevel = 0.0f;
			}
		}
	}
	
	public bool IsSoundPlaying(string soundID)
	{
		return AudioController.IsPlaying(soundID);
	}
	
	/// <summary>
	/// fadeOut uses a fixed one-second fade; returns false when the sound is not playing.
	/// </summary>
	public bool StopSound(string soundID, bool fadeOut = false)
	{	
		if (AudioController.IsPlaying(soundID) == true)
		{
			if (fadeOut == true)
			{
				return AudioController.Stop(soundID, 1.0f);
			}
			else
			{
				return AudioController.Stop(soundID);
			}
		}
		
		return false;
	}
	
	public bool StopSound(string soundID, float fadeOutTime)
	{	
		if (AudioController.IsPlaying(soundID) == true)
		{
			return AudioController.Stop(soundID, fadeOutTime);
		}
		
		return false;
	}
	
	/// <summary>
	/// If the ID is not playing, resumes a paused ambience or starts a new one. It then restarts
	/// environment sounds, clears the pause flag and records the vehicle and ambience modes.
	/// GoToPause passes resetJump false so a mid-air pause keeps the jump state.
	/// </summary>
	public void StartInGameSounds(string ambienceSoundID, bool alterAmbienceWithHeight, CarControl vehicle, bool reduceAmbienceInAir, bool resetJump = true)
	{
		if (AudioController.IsPlaying(ambienceSoundID) == false)
		{
			if (levelAmbience != null && levelAmbience.IsPaused(true))
			{
				levelAmbience.Play();
			}
			else if (levelAmbience == null || levelAmbience.IsPlaying() == false)
			{
				levelAmbience = AudioController.Play(ambienceSoundID);
			}
		}
		
		RestartEnvironmentSounds();
		gamePaused = false;
		bike = vehicle;
		alterAmbienceVolWithHeight = alterAmbienceWithHeight;
		reduceAmbienceInJump = reduceAmbienceInAir;
		
		if(resetJump)
			inJump = false;
		if (alterAmbienceVolWithHeight == true)
		{
			if (groundLevelObject == null)
			{
				// The ground object is searched for once and kept; it is cleared when height mode
				// is off, so a later level searches again.
				groundLevelObject = FindObjectOfType(typeof(TFGroundLevelObject)) as TFGroundLevelObject;
			}
		}
		else
		{
			groundLevelObject = null;
		}
	}
	
	/// <summary>
	/// Null IDs are ignored, and a sound that is already playing is not restarted.
	/// </summary>
	public void PlayOneShotAmbientSound(string ambientSoundID)
	{
		if (ambientSoundID != null)
		{
			if (AudioController.IsPlaying(ambientSoundID) == false)
			{
				AudioController.Play(ambientSoundID);
			}
		}
	}
	
	/// <summary>
	/// Pausing records and pauses ambience, effects and announcer, but not music. Unpausing resumes
	/// them and rebuilds in-game state from the current level when that level has an ambience.
	/// </summary>
	public void GoToPause(bool pause)
	{
		Debug.Log("GoToPause " + pause);
		
		if (pause == true)
		{
			PauseAndStoreCategory("Ambience");
			PauseAndStoreCategory("SoundEffects");
			PauseAndStoreCategory("Announcer");
			
			gamePaused = true;
		}
		else
		{
			AudioController.UnpauseCategory("Ambience");
			AudioController.UnpauseCategory("SoundEffects");
			AudioController.UnpauseCategory("Announcer");
			
			if (UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel != null && 
			    UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetAmbience() != null)
			{
				StartInGameSounds(UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetAmbience(), UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.alterAmbienceWithHeight, bike, UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetReduceAmbienceInAir(), false);
			}
		}
	}
	
	/// <summary>
	/// Each object is added once; the list grows across pauses until StopInGameSounds clears it.
	/// </summary>
	private void PauseAndStoreCategory(string categoryID)
	{
		AudioObject[] categoryObjects = AudioController.GetPlayingAudioObjectsInCategory(categoryID);
		foreach (AudioObject audioObject in categoryObjects)
		{
			if (pausedObjects.Contains(audioObject) == false)
			{
				pausedObjects.Add(audioObject);
			}
		}
	
		AudioController.PauseCategory(categoryID);
	}
	
	/// <summary>
	/// Same as GoToPause, plus pausing or resuming music.
	/// </summary>
	public void StopAllSound(bool stop)
	{	
		GoToPause(stop);
			
		if (stop == true)
		{
			AudioController.PauseCategory("Music");
		}
		else
		{
			AudioController.UnpauseCategory("Music");
		}
	}	
	
	public void UpdateRampSound(string soundID, Transform goTransform, bool onRamp, float bikeSpeed)
	{
		// While on the ramp the sound is started if it is not already playing; off the ramp it is
		// stopped.
		if (onRamp)
		{
			if (AudioController.IsPlaying(soundID) == false)
			{
				AudioController.Play(soundID, goTransform, 1, 0, 0);
			}
		}
		else
		{
			//stop playing ramp sound
			if (AudioController.IsPlaying(soundID) == true)
			{
				AudioController.Stop(soundID);
			}
		}
	}
	
	public AudioObject PlayAnnouncerSound(string soundID)
	{
		return null;
	}
	
	/// <summary>
	/// Stops everything playing in three categories, then stops and destroys recorded paused
	/// objects and clears the references. Setting gamePaused makes the engine, tyre and
	/// map-ambience calls do nothing until StartInGameSounds or RestartLevel.
	/// </summary>
	public void StopInGameSounds()
	{
		StopAllSoundsInCategory("Ambience");
		StopAllSoundsInCategory("SoundEffects");
		StopAllSoundsInCategory("Announcer");
		
		foreach (AudioObject audioObject in pausedObjects)
		{
			if (audioObject != null)
			{
				// Only recorded objects that are still playing or paused are stopped and
				// destroyed.
				if (audioObject.IsPlaying() == true || audioObject.IsPaused() == true)
				{
					audioObject.Stop();	
					audioObject.DestroyAudioObject();
				}
			}
		}
		
		pausedObjects.Clear();
		gamePaused = true;
		engineSound = null;
		tyreSound = null;
		levelAmbience = null;
		lastAnnouncer = null;
		
		StopEnvironmentSounds();
	}
	
	/// <summary>
	/// Engine and tyre volumes are halved in their updates until RestoreBikeSounds is called.
	/// </summary>
	public void ReduceBikeSounds()
	{
		bikeSoundsReduced = true;
	}
	
	public void RestoreBikeSounds()
	{
		bikeSoundsReduced = false;
	}

	
	private void StopAllSoundsInCategory(string categoryID)
	{
		AudioObject[] categoryObjects = AudioController.GetPlayingAudioObjectsInCategory(categoryID);
		
		foreach (AudioObject audioObject in categoryObjects)
		{
			audioObject.Stop();
		}
	}
	
	/// <summary>
	/// Ambience and effects play at half volume while distorted.
	/// </summary>
	public float GetDistortVolumeAdjustment()
	{
		if(audioDistorted)
		{
			return 0.5f;
		}
		else
		{
			return 1f;
		}
	}
	
	/// <summary>
	/// The applied volume is option × reduction × global × distortion factor. For Ambience at 0.8
	/// while distorted with global 1: 0.8 × 0.75 × 1 × 0.5 = 0.3. SoundEffects also sets Announcer
	/// with neither reduction nor distortion, and FrontEnd without distortion. Unknown IDs are
	/// ignored.
	/// </summary>
	public void SetCategoryVolume(string categoryID, float volume)
	{
		float distortVolumeAdjustment = GetDistortVolumeAdjustment();
		
		switch (categoryID)
		{
			case "Music":
			{
				AudioController.SetCategoryVolume("Music", volume*volumeReduction*globalVolume);
			}
			break;
			
			case "Ambience":
				AudioController.SetCategoryVolume("Ambience", volume*volumeReduction*globalVolume*distortVolumeAdjustment);        
			break;
		
			case "SoundEffects":
			{
				AudioController.SetCategoryVolume("SoundEffects", volume*volumeReduction*globalVolume*distortVolumeAdjustment);        
				AudioController.SetCategoryVolume("Announcer", volume*globalVolume);        
				AudioController.SetCategoryVolume("FrontEnd", volume*volumeReduction*globalVolume);        
			}
			break;
		}		
	}
	
	/// <summary>
	/// Re-enables in-game updates without restarting any sound.
	/// </summary>
	public void RestartLevel()
	{
		gamePaused = false;
	}
	
	private void StopEnvironmentSounds()
	{
		// Environment objects are found by a scene search on each call.
		UnityEngine.Object[] objects = UnityEngine.Object.FindObjectsOfType(typeof(TFEnvironmentAudio));
		
		foreach (UnityEngine.Object obj in objects)
		{
			TFEnvironmentAudio environmentObj = obj as TFEnvironmentAudio;
			
			environmentObj.StopSound();
		}
	}
	
	private void RestartEnvironmentSounds()
	{
		UnityEngine.Object[] objects = UnityEngine.Object.FindObjectsOfType(typeof(TFEnvironmentAudio));
		
		foreach (UnityEngine.Object obj in objects)
		{
			TFEnvironmentAudio environmentObj = obj as TFEnvironmentAudio;
			
			environmentObj.StartSound();
		}
	}
	
	private void AddDistortionFilterToCategory(string category)
	{
		AudioObject[] audioObjects = AudioController.GetPlayingAudioObjectsInCategory(category);
		
		foreach (AudioObject audioObject in audioObjects)
		{
			AddAudioFilters(audioObject);
		}
	}
	
	/// <summary>
	/// Enabling adds or reuses a low-pass filter at a 3000 Hz cutoff and Q 1.5; disabling only
	/// turns an existing filter off, leaving it on the object.
	/// </summary>
	private void EnableLowPassFilter(AudioObject audioObject, bool enable)
	{
		AudioLowPassFilter lowPass = audioObject.GetComponent<AudioLowPassFilter>();
		
		if(enable)
		{
			if (lowPass == null)
			{
				audioObject.gameObject.AddComponent<AudioLowPassFilter>();
				lowPass = audioObject.GetComponent<AudioLowPassFilter>();
			}
			
			if (lowPass != null)
			{
				if (lowPass.enabled == false)
				{
					lowPass.enabled = true;
				}
				lowPass.cutoffFrequency = 3000;
				lowPass.lowpassResonaceQ = 1.5f;
			}
		}
		else if(lowPass != null)
		{
			lowPass.enabled = false;
		}
	}
	
	/// <summary>
	/// Adds or reuses a distortion filter at 0.3, a low-pass at 3000 Hz and a high-pass at 600 Hz,
	/// both at Q 1.5, and sets spread to 180. Objects without a gameObject are skipped.
	/// </summary>
	private void AddAudioFilters(AudioObject audioObject)
	{
 		if (audioObject != null && audioObject.gameObject != null)
		{
			AudioDistortionFilter distortionFilter = audioObject.GetComponent<AudioDistortionFilter>();
			
			if (distortionFilter == null)
			{
				audioObject.gameObject.AddComponent<AudioDistortionFilter>();
				distortionFilter = audioObject.GetComponent<AudioDistortionFilter>();
			}
			
			if (distortionFilter != null)
			{
				distortionFilter.distortionLevel = 0.3f;
			}
			
			AudioLowPassFilter lowPass = audioObject.GetComponent<AudioLowPassFilter>();
			
			if (lowPass == null)
			{
				audioObject.gameObject.AddComponent<AudioLowPassFilter>();
				lowPass = audioObject.GetComponent<AudioLowPassFilter>();
			}
			
			if (lowPass != null)
			{
				lowPass.cutoffFrequency = 3000;
				lowPass.lowpassResonaceQ = 1.5f;
			}

			AudioHighPassFilter highPass = audioObject.GetComponent<AudioHighPassFilter>();

			if (highPass == null)
			{
			    audioObject.gameObject.AddComponent<AudioHighPassFilter>();
			    highPass = audioObject.GetComponent<AudioHighPassFilter>();
			}

			if (highPass)
			{
			    highPass.cutoffFrequency = 600;
			    highPass.highpassResonaceQ = 1.5f;
			}
	
			audioObject.audio.spread = 180;
		}			
	}
	
	/// <summary>
	/// Runs only once per distortion period; it affects effects and ambience playing now, while
	/// later impacts get filters in PlayImpactSound. Volumes are then recomputed with the halving.
	/// </summary>
	public void AddDistortTVAudio()
	{
		if (audioDistorted == false)
		{
			AddDistortionFilterToCategory("SoundEffects");
			AddDistortionFilterToCategory("Ambience");
			audioDistorted = true;
			
			UpdateAllVolumes();
		}
	}
	
	private void RemoveDistortionFilterToCategory(string category)
	{
		AudioObject[] audioObjects = AudioController.GetPlayingAudioObjectsInCategory(category);
		
		foreach (AudioObject audioObject in audioObjects)
		{
			RemoveAudioFilters(audioObject);
		}
	}
	
	/// <summary>
	/// The distortion filter is destroyed immediately, so a lookup in the same frame, as in
	/// StartEngineSound, cannot find it; the pass filters are destroyed at frame end. Spread
	/// returns to 0.
	/// </summary>
	private void RemoveAudioFilters(AudioObject audioObject)
	{
		if (audioObject != null)
		{
			AudioDistortionFilter distortionFilter = audioObject.GetComponent<AudioDistortionFilter>();
			
			if (distortionFilter != null)
			{
				DestroyImmediate(distortionFilter);
			}
			
			AudioLowPassFilter lowPass = audioObject.GetComponent<AudioLowPassFilter>();
			
			if (lowPass)
			{
				Destroy(lowPass);
			}
			
			AudioHighPassFilter highPass = audioObject.GetComponent<AudioHighPassFilter>();

			if (highPass != null)
			{
			    Destroy(highPass);
			}
			
			audioObject.audio.spread = 0;
		}	
	}
	
	/// <summary>
	/// Removal covers every loaded AudioObject, not only playing ones, so filters on stopped or
	/// paused objects go too.
	/// </summary>
	public void RemoveDistortTVAudio()
	{
		if (audioDistorted == true)
		{
			RemoveAudioFiltersFromAllObjects();
			audioDistorted = false;
			
			UpdateAllVolumes();
		}
	}
	
	public void RemoveAudioFiltersFromAllObjects()
	{
		// FindObjectsOfTypeAll also returns inactive objects.
		object[] audiobjects = Resources.FindObjectsOfTypeAll(typeof(AudioObject));
		
		foreach (object obj in audiobjects)
		{
			AudioObject audioObject = obj as AudioObject;
			RemoveAudioFilters(audioObject);
		}
	}	
	
	public void LeftRamp()
	{
		inJump = true;
	}
	
	public void Landed()
	{
		inJump = false;
	}
	
	/// <summary>
	/// Moves ambience toward 60% of the maximum while in a jump and 100% otherwise, at one volume
	/// unit per second, snapping to the target on overshoot. With a maximum of 0.5 in a jump the
	/// target is 0.3, and from 0.5 a 0.1 s frame gives 0.4.
	/// </summary>
	void UpdateInJumpAmbience()
	{
		if (levelAmbience != null)
		{
			float volume = levelAmbience.volume;
			// The maximum combines the ambience category volume with the reduction, global and
			// distortion factors.
			float maxVolume = AudioController.GetCategoryVolume("Ambience")*volumeReduction*globalVolume*this.GetDistortVolumeAdjustment();
			float targetVolume;
			
			if(inJump)
			{
				targetVolume = 0.6f*maxVolume;
				if(volume > targetVolume)
				{
					volume -= Time.deltaTime;
					levelAmbience.volume = volume;
					if(volume < targetVolume)
					{
						levelAmbience.volume = targetVolume;
					}
				}
			}
			else
			{
				targetVolume = 1.0f*maxVolume;
				if(volume < targetVolume)
				{
					volume += Time.deltaTime;
					levelAmbience.volume = volume;
					if(volume > targetVolume)
					{
						levelAmbience.volume = targetVolume;
					}
				}
			}
		}
	}
}
