using UnityEngine;

/// <summary>
/// Shows the world units per inch of two cameras every frame, to compare how each camera scales on
/// the current device.
/// </summary>
public class DebugDisplayScreenSize : MonoBehaviour
{
	private TextMesh tMesh;
	public Camera cam1;
	public Camera cam2;
		
	// Use this for initialization
	void Start ()
	{
		// Needs a TextMesh on the same object; without one, Update throws every frame.
		tMesh = GetComponent< TextMesh>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		tMesh.text = UtilsGameWindow.GetWorldUnitsPerInch(cam1) + "," +
					 UtilsGameWindow.GetWorldUnitsPerInch(cam2);
	}
}
