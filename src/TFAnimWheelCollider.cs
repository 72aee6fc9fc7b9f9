using UnityEngine;

public class TFAnimWheelCollider : MonoBehaviour {

	private TFRider rider;
	private TFRiderAnims riderAnims;
	
	// Use this for initialization
	void Start () 
	{
		rider = FindObjectOfType(typeof( TFRider)) as TFRider;
		riderAnims = FindObjectOfType( typeof(TFRiderAnims)) as TFRiderAnims;
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	void OnTriggerEnter(Collider collider)
	{
		// Any wheel trigger contact crashes the rider unless the landing animation counts as safe.
		if(rider && !riderAnims.IsLandingSafe())
		{
			rider.CollisionTriggered("stuntCrash", collider.gameObject);
		}
	}
}
