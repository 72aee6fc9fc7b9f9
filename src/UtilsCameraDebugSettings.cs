using UnityEngine;

/// <summary>
/// Set the clear flags on a camera to be different while 
/// in editor mode and run mode
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class UtilsCameraDebugSettings : MonoBehaviour
{
	/// <summary>
	/// Only the run mode value is applied, and only once in Awake.
	/// </summary>
	public CameraClearFlags editorModeClearFlags;
	public CameraClearFlags runModeClearFlags;
	
	
	private Camera cam;

	// Use this for initialization
	void Awake () {
		cam = this.GetComponent<Camera>();
		// Awake also runs in edit mode because of ExecuteInEditMode, so run mode flags are used
		// there as well.
		cam.clearFlags = runModeClearFlags;
	}
}
