using UnityEngine;

/// <summary>
/// Has no behaviour; both callbacks are empty.
/// </summary>
public class SuggestPurchase : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	void Update () {
		
	}
}
