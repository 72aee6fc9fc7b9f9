/*
 * Crashes the rider when the object named ScooterSteve enters this trigger or hits this collider,
 * as onTrigger and onCollision allow, and only while the rider has not crashed. It can also add an
 * explosion force, play a sound, and start fire particles when the same object has a
 * TFRingOfFireHoopCollider.
 */
using UnityEngine;

public class SteveKillTrigger : MonoBehaviour {
	
	public bool onTrigger = false;
	public bool onCollision = false;
	public bool isExplosive = false;
	public bool setSteveOnFire = false;
	public string collisionTriggerSound = null;
	private TFRagdollFireParticles fireParticles;
	private TFRider rider;
	
	void Start () 
	{
		fireParticles = UtilsMonoSceneSingleton<TFGameMgr>.Instance.FireParticles;
		
		rider = UtilsMonoSceneSingleton<TFGameMgr>.Instance.Rider;
		
	}
	
	void OnTriggerEnter(Collider other)
	{

		if(onTrigger && other)
		{

			// Fetched again on each hit, so it is the rider the game manager holds now.
			rider = UtilsMonoSceneSingleton<TFGameMgr>.Instance.Rider;

			if (other.rigidbody && other.name == "ScooterSteve" && rider.HasRiderCrashed() == false)
			{
				if(isExplosive)
				{
					// The force grows with speed: 4 units/s gives 2000, applied with radius 0 and
					// an upward modifier of 2.
					other.rigidbody.AddExplosionForce(other.rigidbody.velocity.magnitude*500, transform.position, 0f, 2f);
				}

				rider.CollisionTriggered("colliderCrash", gameObject);

				if(collisionTriggerSound != null)
				{
					UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound(collisionTriggerSound, transform,true, 1f,1f);
				}

				TFRingOfFireHoopCollider fireHoop = gameObject.GetComponent<TFRingOfFireHoopCollider>();

				if(fireHoop != null)
				{
					fireParticles.PlayParticles();
				}
			}
			
		}
		
	}

	void OnCollisionEnter(Collision collision)
	{
		if(onCollision)
		{
			rider = UtilsMonoSceneSingleton<TFGameMgr>.Instance.Rider;

			if (collision.rigidbody && collision.gameObject.name == "ScooterSteve" && rider.HasRiderCrashed() == false)
			{
				
				
				if(isExplosive)
				{
					// The collision path uses a fixed force of 50 with radius 8 instead.
					collision.rigidbody.AddExplosionForce(50.0f, transform.position, 8.0f);
				}
				
				GameObject.Find("Steve").GetComponent<TFRider>().CollisionTriggered("colliderCrash", gameObject);

				if(collisionTriggerSound != null)
				{
					UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound(collisionTriggerSound, transform,true, 1f,1f);
				}
			}
			
		}
	}
}
