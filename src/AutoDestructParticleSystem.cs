using UnityEngine;

//This is a component for particle systems. Once the particles are dead, the object is deleted

public class AutoDestructParticleSystem : MonoBehaviour
{
    public ParticleSystem childParticleSystem;

    void LateUpdate()
    {
        // With no child assigned, the particle system on this object decides when to delete.
        if (!childParticleSystem)
        {
            if (!particleSystem.IsAlive())
			{
                Destroy(gameObject);
			}
        }
        else
        {
            if (childParticleSystem && !childParticleSystem.particleSystem.IsAlive())
			{
                Destroy(gameObject);
			}
        }
    }
}
