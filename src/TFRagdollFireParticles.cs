/*
 * Drives a ragdoll's fire and smoke effects through four optional particle systems that share one
 * playing flag. PlayParticles starts them, with a fire sound and an announcer call, only while the
 * flag is false. StopParticles halts them and clears the flag. While the component is enabled,
 * Reset is hooked to the game manager's level-restart callback; it stops the effects, then
 * deactivates and empties every emitter.
 */
using UnityEngine;

public class TFRagdollFireParticles : MonoBehaviour
{
	public ParticleSystem innerFire;
	public ParticleSystem outerFire;
	public ParticleSystem smoke;
	public ParticleSystem localFire;

	
	/// <summary>
	/// Start sets this to true, so PlayParticles does nothing until a Reset clears it. It also
	/// keeps StopParticles from stopping the effects twice.
	/// </summary>
	private bool 			playing = false;
	private TFGameMgr 		gameMgrInstance = null;
	
	// ----------------------------------------------------------------------------

	// Use this for initialization
	void Start () 
	{
		playing = true;
	}
	
	// ----------------------------------------------------------------------------

	void OnEnable()
	{
		gameMgrInstance = TFGameMgr.Instance;

		if (gameMgrInstance) 
		{
			// OnDisable unsubscribes through the same cached instance, so a disabled object is not
			// reset when the level restarts.
			gameMgrInstance.restartLevelCallBack += this.Reset;
		}
	}
	// ----------------------------------------------------------------------------

	void OnDisable()
	{
		if (gameMgrInstance) 
		{
			gameMgrInstance.restartLevelCallBack -= this.Reset;
		}
	}

	// ----------------------------------------------------------------------------

	public void Reset ()
	{
		StopParticles();
		ClearParticles();
	}
	
	// ----------------------------------------------------------------------------
	
	public void PlayParticles ()
	{
		if (!playing)
		{
			TFSoundMgr.Instance.PlayFireSound(transform);
			
			// Deactivates and empties any leftover particles before the emitters are reactivated
			// below.
			ClearParticles();
			
			if (innerFire)
			{
				EnableEmitter(innerFire);					
			}

			if (outerFire)
			{
				EnableEmitter(outerFire);					
			}

			if (smoke)
			{
				EnableEmitter(smoke);	
			}

			if (localFire)
			{
				EnableEmitter(localFire);	
			}
			
			TFLevelAnnouncer.Instance.OnFire();
			
			playing = true;
		}
	}
	
	// ----------------------------------------------------------------------------

	void StopParticles ()
	{
		if (playing)
		{
			TFSoundMgr.Instance.StopFireSound();
			
			if (innerFire)
				innerFire.Stop();
		
			if (outerFire)
				outerFire.Stop();	
			
			if (smoke)
				smoke.Stop();
		
			if (localFire)
				localFire.Stop();
			
			playing = false;
		}
	}
	
	// ----------------------------------------------------------------------------

	public bool FirePlaying()
	{
		return playing;
	}

	// ----------------------------------------------------------------------------

	void ClearParticles ()
	{
		ClearEmitter(innerFire);			
		ClearEmitter(outerFire);			
		ClearEmitter(smoke);	
		ClearEmitter(localFire);	
	}
	
	// ----------------------------------------------------------------------------

	void EnableEmitter (ParticleSystem particles)
	{
		// This has no null check, so callers test each system first. The loop activates only
		// direct children.
		particles.gameObject.active = true;
			
		foreach( Transform t in particles.transform )
		{
			t.gameObject.active = true;
		}
		
		particles.Play(true);
	}
	
	// ----------------------------------------------------------------------------

	void ClearEmitter (ParticleSystem particles)
	{
		if (particles)
		{
			particles.gameObject.active = false;
			
			foreach( Transform t in particles.transform )
			{
				t.gameObject.active = false;
			}

			// Clear(true) also removes particles from child systems.
			particles.Clear(true);				
		}
	}
}
