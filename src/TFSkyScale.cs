/*
 * Keeps this object's x and y scale proportional to the camera's orthographic size over a base of
 * 9, leaving z untouched.
 */
using UnityEngine;

public class TFSkyScale : MonoBehaviour
{
 	public Camera camera;
	private float cameraSize;
	private float cameraOriginalSize = 9;
	private Vector3 scale;
 
	// Use this for initialization
	void Start ()
    {
        }
 
	void LateUpdate()
	{
            // cameraSize starts at 0, so the first frame with a camera applies the scale; an
            // orthographic size of 18 gives ratio 2, so x and y become 2.
            if (camera && cameraSize != camera.orthographicSize)
            {
                cameraSize = camera.orthographicSize;
                float ratio = cameraSize / cameraOriginalSize;
                scale.Set(1.0f * ratio, 1.0f * ratio, transform.localScale.z);
		transform.localScale = scale;
            }
        }
 
 	public void SetCamera(Camera newCamera)
 	{
 		camera = newCamera;
 	}
}
