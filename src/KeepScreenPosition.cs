/*
 * Keeps the object at a fixed fraction of the GUI camera's screen, searching for that camera each
 * frame until it is found.
 */
using UnityEngine;

public class KeepScreenPosition : MonoBehaviour 
{
	private Camera cam;
	public float xPosition = 1.0f;
	public float yPosition = 1.0f;
	public float zDepth = 8.0f;
	
	// Update is called once per frame
	void Update () 
	{
		if (!cam)
		{
			cam = GameObject.Find("GUI_Camera").camera;
		}
		
		if (cam)
		{
			// The positions are fractions of the pixel size, so 0.5 and 0.5 give the centre and
			// the defaults give the top-right corner, 8 units deep.
			this.gameObject.transform.position = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth * xPosition, cam.pixelHeight * yPosition, zDepth));
		}
	}
}
