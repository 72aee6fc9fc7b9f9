using UnityEngine;

/// <summary>
/// Logs lifecycle events by object name to trace when an object starts, is enabled or is disabled.
/// </summary>
public class UtilsEmptyEvents : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		Debug.Log("UtilsEmptyEvents: Start "  + this.name);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnEnable()
	{
		Debug.Log("UtilsEmptyEvents: OnEnable " + this.name);
	}
	
	void OnDisable()
	{
		Debug.Log("UtilsEmptyEvents: OnDisable " + this.name);
	}
}
