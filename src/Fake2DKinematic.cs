using UnityEngine;

public class Fake2DKinematic : MonoBehaviour 
{
	// Use this for initialization
  // kill off child forces, no rotation or position can be done
  // its just for getting placed in random spots in intro level
	void Start () 
  {
    // Zero gravity with velocity and position reset every frame keeps the body pinned at its
    // parent's origin.
    rigidbody2D.gravityScale = 0;
    
	}
	
	// Update is called once per frame
	void Update () 
  {
    rigidbody2D.velocity = Vector3.zero;
    rigidbody2D.angularVelocity = 0;
	  // The local position is forced to zero each frame, which overrides any physics movement.
	  transform.localPosition = Vector3.zero;
	
	}
}
