// Stands in for the ClockStone audio toolkit (AudioController, AudioObject, AudioCategory, AudioItem).
// Plain: it plays nothing. The categories and their audio items are what the scene's AudioController
// would hold (declare them with AudioController.AddAudioItem); playing an ID no category holds gives
// null, as the toolkit does. Each Play request is recorded in PlayedAudioIDs. A played item becomes
// an AudioObject (on its own GameObject with an AudioSource, under the given parent) that plays until
// stopped, or for its item's length when one is set. Volumes are kept per category.
using System.Collections.Generic;
using UnityEngine;

public class AudioItem
{
	public string Name;
	public float Length; // seconds; 0 plays until stopped
}

public class AudioCategory
{
	public string Name;
	public float Volume = 1f;
	public bool Paused;
	public List<AudioItem> AudioItems = new List<AudioItem>();
}

public class AudioController : MonoBehaviour
{
	static AudioController instance;

	public List<AudioCategory> AudioCategories = new List<AudioCategory>();
	/// <summary>Every audio ID asked to play, in order (music included).</summary>
	public List<string> PlayedAudioIDs = new List<string>();
	internal readonly List<AudioObject> objects = new List<AudioObject>();
	AudioObject music;

	/// <summary>The scene's controller; created (kept across loads) on first use.</summary>
	public static AudioController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (AudioController)FindObjectOfType(typeof(AudioController));
				if (instance == null)
				{
					GameObject go = new GameObject("AudioController");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<AudioController>();
				}
			}
			return instance;
		}
	}

	public static AudioCategory GetCategory(string name)
	{
		AudioCategory c = Instance.AudioCategories.Find(x => x.Name == name);
		if (c == null) { c = new AudioCategory { Name = name }; Instance.AudioCategories.Add(c); }
		return c;
	}

	public static AudioItem AddAudioItem(string category, string audioID, float length = 0f)
	{
		AudioItem item = new AudioItem { Name = audioID, Length = length };
		GetCategory(category).AudioItems.Add(item);
		return item;
	}

	public static AudioObject Play(string audioID) { return Play(audioID, null, 1f, 0f, 0f); }
	public static AudioObject Play(string audioID, float volume, float delay = 0f, float startTime = 0f) { return Play(audioID, null, volume, delay, startTime); }

	public static AudioObject Play(string audioID, Transform parentObj, float volume = 1f, float delay = 0f, float startTime = 0f)
	{
		AudioController c = Instance;
		c.PlayedAudioIDs.Add(audioID);
		foreach (AudioCategory cat in c.AudioCategories)
		{
			AudioItem item = cat.AudioItems.Find(x => x.Name == audioID);
			if (item == null) continue;
			GameObject go = new GameObject("AudioObject:" + audioID);
			if (parentObj != null) { go.transform.parent = parentObj; go.transform.localPosition = Vector3.zero; }
			go.AddComponent<AudioSource>();
			AudioObject ao = go.AddComponent<AudioObject>();
			ao.audioID = audioID;
			ao.category = cat;
			ao.item = item;
			ao.volume = volume;
			ao.Play(delay);
			c.objects.Add(ao);
			return ao;
		}
		Debug.LogWarning("Audio item not found: " + audioID);
		return null;
	}

	public static AudioObject PlayMusic(string audioID)
	{
		StopMusic();
		return Instance.music = Play(audioID);
	}

	public static void StopMusic()
	{
		if (Instance.music != null) Instance.music.Stop();
		Instance.music = null;
	}

	static List<AudioObject> Live()
	{
		AudioController c = Instance;
		c.objects.RemoveAll(o => o == null);
		return new List<AudioObject>(c.objects);
	}

	public static bool IsPlaying(string audioID) { return GetPlayingAudioObjects(audioID, false).Length > 0; }

	public static AudioObject[] GetPlayingAudioObjects(string audioID, bool includePausedAudio = false)
	{
		return Live().FindAll(o => o.audioID == audioID && (o.IsPlaying() || (includePausedAudio && o.IsPaused()))).ToArray();
	}

	/// <summary>The playing (not paused) objects of a category.</summary>
	public static AudioObject[] GetPlayingAudioObjectsInCategory(string categoryName)
	{
		return Live().FindAll(o => o.category.Name == categoryName && o.IsPlaying()).ToArray();
	}

	public static bool Stop(string audioID) { return Stop(audioID, 0f); }

	public static bool Stop(string audioID, float fadeOutLength)
	{
		AudioObject[] found = GetPlayingAudioObjects(audioID, true);
		foreach (AudioObject o in found) o.Stop(fadeOutLength);
		return found.Length > 0;
	}

	public static void PauseCategory(string categoryName) { SetPaused(categoryName, true); }
	public static void UnpauseCategory(string categoryName) { SetPaused(categoryName, false); }

	static void SetPaused(string categoryName, bool paused)
	{
		GetCategory(categoryName).Paused = paused;
		foreach (AudioObject o in Live()) if (o.category.Name == categoryName) o.paused = paused;
	}

	public static void SetCategoryVolume(string categoryName, float volume) { GetCategory(categoryName).Volume = volume; }
	public static float GetCategoryVolume(string categoryName) { return GetCategory(categoryName).Volume; }
}

public class AudioObject : MonoBehaviour
{
	public string audioID;
	public AudioCategory category;
	public float volume = 1f;
	internal AudioItem item;
	internal bool paused;
	bool playing;
	float startAt, stopAt;

	void Update()
	{
		if (!playing || paused) return;
		if (stopAt > 0f && Time.time >= stopAt) Stop();
		else if (item != null && item.Length > 0f && Time.time >= startAt + item.Length) Stop();
	}

	public void Play(float delay = 0f)
	{
		playing = true;
		paused = false;
		stopAt = 0f;
		startAt = Time.time + delay;
	}

	public bool IsPlaying() { return playing && !paused; }
	public bool IsPaused(bool returnTrueIfStillFadingOut = true) { return playing && paused; }

	public void Stop() { playing = false; paused = false; DestroyAudioObject(); }

	/// <summary>With a fade the object stops once the fade time has passed.</summary>
	public void Stop(float fadeOutLength)
	{
		if (fadeOutLength <= 0f) Stop();
		else stopAt = Time.time + fadeOutLength;
	}

	public void DestroyAudioObject()
	{
		playing = false;
		if (gameObject != null) Destroy(gameObject);
	}
}
