// Stands in for the Everyplay gameplay-recording SDK (Everyplay.SharedInstance). Plain: records
// nothing; it keeps the recording state, the metadata and the device flags set on it, and counts the
// playback requests.
using System.Collections.Generic;
using UnityEngine;

public class Everyplay : MonoBehaviour
{
	static Everyplay shared;

	public bool IsRecording;
	public bool DisableSingleCoreDevices;
	public bool LowMemoryDevice;
	public int PlaybackRequests;
	public Dictionary<string, object> Metadata = new Dictionary<string, object>();

	/// <summary>The one instance; created (kept across loads) on first use.</summary>
	public static Everyplay SharedInstance
	{
		get
		{
			if (shared == null)
			{
				GameObject go = new GameObject("Everyplay");
				DontDestroyOnLoad(go);
				shared = go.AddComponent<Everyplay>();
			}
			return shared;
		}
	}

	public void StartRecording() { IsRecording = true; }
	public void StopRecording() { IsRecording = false; }
	public void SetMetadata(string key, object value) { Metadata[key] = value; }
	public void SetDisableSingleCoreDevices(bool disable) { DisableSingleCoreDevices = disable; }
	public void SetLowMemoryDevice(bool lowMemory) { LowMemoryDevice = lowMemory; }
	public void PlayLastRecording() { PlaybackRequests++; }
}
