using UnityEngine;

/// <summary>
/// The button fields are unused in the shown code.
/// </summary>
public class FEOptionsScreen : MonoBehaviour 
{
	public GameObject rotationToggleBtn;
	public GameObject tutorialBtn;

	// Use this for initialization
	void Start () 
    {

	}
}
