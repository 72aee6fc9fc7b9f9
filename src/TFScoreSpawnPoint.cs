using UnityEngine;

/// <summary>
/// Marker component with no behaviour; only its presence and transform on the GameObject matter.
/// </summary>
public class TFScoreSpawnPoint : MonoBehaviour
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
