/*
 * A breakable ice block. Any collision hides its renderer and disables its collider, emitting 6 to
 * 8 particles when a particle system is assigned, and Reset shows and re-enables it.
 */
using UnityEngine;

public class EndlessIce : MonoBehaviour
{
    public ParticleSystem iceParticles;

	// Use this for initialization
	void Start ()
    {
        Reset();
	}

    void OnCollisionEnter(Collision collision)
    {
        DestroyIce();
    }

    void DestroyIce()
    {
        if (iceParticles)
        {
            iceParticles.Emit(Random.Range(6, 9));
        }
        renderer.enabled = false;
        collider.enabled = false;
    }

    public void Reset()
    {
        renderer.enabled = true;
        collider.enabled = true;
    }

    
}
