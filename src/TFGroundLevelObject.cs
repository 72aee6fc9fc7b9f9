using UnityEngine;

/// <summary>
/// Has no behaviour; it appears to serve only as a marker component that other code can find.
/// </summary>
public class TFGroundLevelObject : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
}
