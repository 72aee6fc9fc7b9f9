using UnityEngine;

/// <summary>
/// Empty behaviour with no fields or logic; it only marks or occupies the object it is attached to.
/// </summary>
public class TFStuntSchoolOkayBtn : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
