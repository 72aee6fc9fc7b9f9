/*
 * Steers up to 20 particles toward a target. Each particle first bursts out in a random direction
 * and slows down. Once it is older than initialLife, it is pulled toward the target and removed
 * when the next step would reach it. The object deactivates itself when the system has no live
 * particles.
 */
using UnityEngine;

public class ParticlesTarget : MonoBehaviour 
{
	public Transform target;
	public float speed = 3f;
	public float accel = 1f;
	
	public float initialLife = 0.1f;
	public float initialSpeed = 200f;
	public float initialDampen = 2.0f;
	public float dampen = 2.0f;
	
	private ParticleSystem.Particle[] particles = new ParticleSystem.Particle[20];
	
	void Update() 
	{
		int i = 0;
		int n = particleSystem.GetParticles(particles);
		
		Vector3 tapos = (target.position - transform.position);
		float totalDist = tapos.magnitude;
		
		float acceltime = accel * Time.deltaTime;

		for (; i < n; i++) 
		{
			if (particles[i].lifetime < (particles[i].startLifetime - initialLife)) 
			{
				Vector3 apos = target.position - particles[i].position;
				float dist = apos.magnitude;
				
				// The pull adds accel per second along the unit direction to the target.
				Vector3 vnew = apos * (acceltime / dist);
				vnew += particles[i].velocity * ( 1.0f - (Time.deltaTime * dampen) );
				vnew.z = 0.0f; // particles dont have a z vector particle system doesn work bad!! :<
				
				float mutation = 0.0f;
				if (vnew.magnitude * Time.deltaTime < dist)
				{
					// Remaining lifetime is reset from the share of the starting distance still
					// left. Example: halfway gives 0.5 × (1 - initialLife), so lifetime shrinks as
					// the particle nears the target.
					mutation = Mathf.Min(0.999f, (dist / totalDist));
					mutation =  (1.0f - initialLife) * mutation;
					particles[i].lifetime =  mutation;
					particles[i].velocity = vnew;
				}
				else // kill the package before they cross the target or rest there for some time (overkill and easier debug)
				{
					particles[i].lifetime =  -1.0f;
					particles[i].velocity = Vector3.zero;
					particles[i].position = target.position;
				}
			}
			else if (particles[i].velocity == Vector3.zero) 
			{
				particles[i].velocity = Random.insideUnitCircle * initialSpeed;
			} 
			else 
			{
				particles[i].velocity = particles[i].velocity * ( 1.0f - (Time.deltaTime * initialDampen) );
			} 

		} 

		particleSystem.SetParticles(particles, n);

		if (particleSystem.IsAlive() == false) 
		{
			gameObject.SetActive(false);
		}
	}
}
