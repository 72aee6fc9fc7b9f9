using UnityEngine;

/// <summary>
/// Has no behaviour of its own; it only tags the hoop object.
/// </summary>
public class TFRingOfFireHoopCollider : MonoBehaviour
{	
	// Use this for initialization
	void Start ()
	{	
	}
	
	
	void Update()
	{	
	}
}
