using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Takes a picture of the screen at the end of the frame, with a caption (such as the distance
/// jumped) to go with it, writes it as Screenshot.png under persistentDataPath and hands the PNG
/// bytes to the caller.
/// </summary>
public class TakeScreenShot : MonoBehaviour
{
	public void Process(string caption, Camera cam, Action<byte[]> onDone)
	{
		StartCoroutine(Capture(caption, cam, onDone));
	}

	IEnumerator Capture(string caption, Camera cam, Action<byte[]> onDone)
	{
		yield return new WaitForEndOfFrame();
		if (cam == null)
		{
			cam = Camera.main;
		}
		Rect area = cam != null ? new Rect(0, 0, cam.pixelWidth, cam.pixelHeight) : new Rect(0, 0, Screen.width, Screen.height);
		Texture2D tex = new Texture2D((int)area.width, (int)area.height, TextureFormat.RGB24, false);
		tex.ReadPixels(area, 0, 0);
		tex.Apply();
		byte[] png = tex.EncodeToPNG();
		Destroy(tex);
		string filename = Application.persistentDataPath + "/Screenshot.png";
		File.WriteAllBytes(filename, png);
		Debug.Log("Screenshot " + caption + " written to " + filename);
		if (onDone != null)
		{
			onDone(png);
		}
	}
}
