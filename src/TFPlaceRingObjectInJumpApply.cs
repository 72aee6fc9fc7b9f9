/*
 * Resizes a fire ring from TFPlaceRingObjectInJump settings. Height sets the hoop's raised
 * position and the post's stretch and box collider. HoopHeight scales the ring colliders and the
 * hoop stretch. The ratio of hoopHeight to the collider's original height is kept, and later
 * frames stretch particle lifetimes by it, one system per frame.
 */
using UnityEngine;

public class TFPlaceRingObjectInJumpApply : MonoBehaviour 
{
	public GameObject	fireRingHoop;
	public GameObject	fireRingPost;
	public GameObject	colliders;
	public GameObject	innerFire;
	public GameObject	outerFire;
	public GameObject	smoke;
	
	ParticleSystem		innerParticle;
	ParticleSystem		outerParticle;
	ParticleSystem		smokeParticle;
	float				ringMultiplier;
	float				defaultInnerParticleLifetime;
	float				defaultOuterParticleLifetime;
	float				defaultSmokeParticleLifetime;
	int					frameNo;
	
	/// <summary>
	/// Shared by every instance; only the first 1000 particles of a system are read.
	/// </summary>
	static ParticleSystem.Particle[] 	newParticles = new ParticleSystem.Particle[1000];
	
	void LateUpdate()
	{
		// Handles one system per frame in the order inner, outer, smoke, and keeps each returned
		// default lifetime for the next pass.
		if (frameNo == 0)
		{
			defaultInnerParticleLifetime = ChangeParticleDuration(innerParticle, ringMultiplier, defaultInnerParticleLifetime);
		}
		if (frameNo == 1)
		{
			defaultOuterParticleLifetime = ChangeParticleDuration(outerParticle, ringMultiplier, defaultOuterParticleLifetime);
		}
		if (frameNo == 2)
		{
			defaultSmokeParticleLifetime = ChangeParticleDuration(smokeParticle, ringMultiplier, defaultSmokeParticleLifetime);
		}
		frameNo++;
		if (frameNo > 2)
		{
			frameNo = 0;
		}
	}
	
	public void Apply(TFPlaceRingObjectInJump settings)
	{
		// change the height
		Vector3		scale;

		if (fireRingHoop)
		{
			scale = fireRingHoop.transform.localPosition;
			
			scale.y = settings.height;
			
			fireRingHoop.transform.localPosition = scale;
		}
		
		if (fireRingPost)
		{
			TDQStretch	stretch;
			BoxCollider	boxCollider;
			
			stretch = fireRingPost.GetComponent<TDQStretch>();
			if (stretch)
			{
				stretch.SizeY = settings.height;
			}			
			
			boxCollider = fireRingPost.GetComponent<BoxCollider>();
			if (boxCollider)
			{
				Vector3		extents;
				
				extents = boxCollider.extents;
				// Half extents of height/2, centred at -height/2, make the post collider span from
				// its pivot down to -height.
				extents.y = settings.height / 2;
				boxCollider.extents = extents;
								
				extents = boxCollider.center;
				extents.y = -settings.height /2;
				boxCollider.center = extents;
			}
		}
		
		// change the colliders height
		innerParticle = innerFire.GetComponent<ParticleSystem>();
		outerParticle = outerFire.GetComponent<ParticleSystem>();
		smokeParticle = smoke.GetComponent<ParticleSystem>();
		
		float		originalSizeY;
		float		test;
		float		sizeYMod;
		float		newSizeY;
		BoxCollider	boxCol;
		
		boxCol = colliders.GetComponent<BoxCollider>();
		
		originalSizeY = boxCol.size.y;
		// Example: hoopHeight 4.55 on a collider 3.5 tall gives a ratio of 1.3, newSizeY 4.55 and
		// test 0.525. The box centre rises 0.525, and the capsule centre and hoop stretch grow by
		// 1.05.
		sizeYMod = settings.hoopHeight / originalSizeY;
		
		newSizeY = originalSizeY * sizeYMod;
		
		test = settings.hoopHeight - originalSizeY;
		
		test /= 2;
		
		ringMultiplier = sizeYMod;
				
		CapsuleCollider		capsuleCollider;

		capsuleCollider = colliders.GetComponent<CapsuleCollider>();
		if (capsuleCollider)
		{
			Vector3 	center;
			
			center = capsuleCollider.center;

			center.y += test * 2;
			capsuleCollider.center = center;
		}
		if (boxCol)
		{
			Vector3 	extents;
			
			extents = boxCol.size;
			extents.y = newSizeY;
			boxCol.size = extents;

			extents = boxCol.center;
			extents.y += test;
			boxCol.center = extents;
		}
		
		TDQStretch	hoopStretch;
		// change the firehoop strech
		hoopStretch = fireRingHoop.GetComponent<TDQStretch>();
		if (hoopStretch)
		{
			hoopStretch.SizeY = hoopStretch.SizeY + (test * 2);
		}
		
		frameNo = 0;
	}

	float ChangeParticleDuration(ParticleSystem particleSys, float multiplier, float defaultParticleLifetime)
	{
		int				numNewParticles;

		if (particleSys && multiplier != 1.0f)
		{
			numNewParticles = particleSys.GetParticles(newParticles);
			for (int i = 0; i < numNewParticles; i++)
			{
				// The first particle read sets the default lifetime. Only particles still at that
				// start lifetime are changed, so ones already scaled are not scaled again.
				if (defaultParticleLifetime == 0.0f)
				{
					defaultParticleLifetime = newParticles[i].startLifetime;
				}
				if (newParticles[i].startLifetime == defaultParticleLifetime)
				{
					float	oldStartLifetime = newParticles[i].startLifetime;

					newParticles[i].startLifetime *= multiplier;
					// Remaining lifetime grows by the same amount as the start lifetime, so each
					// particle's age stays the same.
					newParticles[i].lifetime += newParticles[i].startLifetime - oldStartLifetime;
				}
			}
			particleSys.SetParticles(newParticles, numNewParticles);
		}
		return defaultParticleLifetime;
	}
}
