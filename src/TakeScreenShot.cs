using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Takes a picture of the screen at the end of the frame and hands its PNG bytes to the caller.
/// The caption (such as the distance jumped) is not drawn on it here.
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
		if (onDone != null)
		{
			onDone(png);
		}
	}
}
