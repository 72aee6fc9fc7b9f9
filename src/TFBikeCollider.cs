/*
 * Spawns a particle effect where the bike hits something, at most once per collision, and only at
 * a contact point inside the bike's box collider bounds.
 */
using UnityEngine;

public class TFBikeCollider : MonoBehaviour {
	
	public GameObject particlePrefab;

	BoxCollider bikeCollider;	
	CarControl bike;
	
	// Use this for initialization
	void Start () {
		bike = gameObject.GetComponent<CarControl>();
		bikeCollider = gameObject.GetComponent<BoxCollider>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnCollisionEnter(Collision collision) {
		// No effects are spawned during a wall crash or against the named start and trigger
		// objects.
		if(bike.GetBikeState() == BikeState.crashingIntoWall)
		{
			return;
		}
		
		if(collision.collider.name.Equals("MPHTrigger") || collision.collider.name.Equals("StartingBlock") || collision.collider.name.Equals("Ramp Starting"))
			return;
				
		foreach(ContactPoint contact in collision.contacts) {
			if(bikeCollider.bounds.Contains(contact.point)) {
				Instantiate(particlePrefab, contact.point, transform.localRotation);
				return;
			}
		}
	}
}
