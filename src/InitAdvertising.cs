using UnityEngine;

/// <summary>
/// Touching Advertising.Instance in Awake creates the advertising singleton as soon as this object
/// loads.
/// </summary>
public class InitAdvertising : MonoBehaviour 
{
	public Advertising initialized;
		
	// Use this for initialization
	void Awake () 
	{
		initialized = Advertising.Instance;
	}
}
