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
	/// The value matching the current mode is applied once in Awake.
	/// </summary>
	public CameraClearFlags editorModeClearFlags;
	public CameraClearFlags runModeClearFlags;
	
	
	private Camera cam;

	// Use this for initialization
	void Awake () {
		cam = this.GetComponent<Camera>();
		// Awake also runs in edit mode because of ExecuteInEditMode, so editor mode flags are used
		// there.
		cam.clearFlags = Application.isPlaying ? runModeClearFlags : editorModeClearFlags;
	}
}
