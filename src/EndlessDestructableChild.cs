using UnityEngine;

/// <summary>
/// One rammable piece of an obstacle; it flies off when the bike's layer enters its trigger and
/// Reset puts it back.
/// </summary>
public class EndlessDestructableChild : MonoBehaviour
{
    public delegate void ObjectRammed();
    /// <summary>
    /// Static, so every piece in the scene reports to the same listeners.
    /// </summary>
    public static ObjectRammed ObjectRammedEvent = null;
    public Collider[] physicsColliders;
    public Collider triggerCollider;

    public enum AudioChoice { Rocks, Body, Metal };
    public AudioChoice audioType;
    public bool startKinematic;

    private string audioTypeStr;

    private bool hasInitialised = false;
    private Vector3 startPos;
    private Quaternion startRot;
    private float magnitude;

    void Start()
    {
        InitialisePosition();

        switch (audioType) {
            case AudioChoice.Rocks:
                audioTypeStr = "Crash_RockFall";
                break;
            case AudioChoice.Body:
                audioTypeStr = "Crash_BodyFall";
                break;
            case AudioChoice.Metal:
                // Metal uses the rock crash sound, as the shown mapping stands.
                audioTypeStr = "Crash_RockFall";
                break;
        }
    }

    void InitialisePosition()
    {
        // Pose is stored in local space, so Reset restores it relative to the parent wherever the
        // parent has moved.
        startPos = transform.localPosition;
        startRot = transform.localRotation;
        hasInitialised = true;
    }

    void PlaySound()
    {
        TFSoundMgr sndMgr = TFSoundMgr.Instance;
        sndMgr.PlaySound(audioTypeStr, transform, true, 1f, 1f);
    }

    void OnTriggerEnter(Collider other)
    {
        // Layer 30 is the layer this code treats as the bike.
        if (other.gameObject.layer == 30)
        {
            if (ObjectRammedEvent != null)
            {
                ObjectRammedEvent();
            }

            PlaySound();

            // This barrel is attached to the bike now
            // Therefore, to create the ragdoll effect we must detach it (but NOT remove from scene)
            // However, if have rigidbodies enabled from the start, the object will float in mid-air
            // Therefore, only swap it from kinematic to physics-driven
            if (startKinematic)
            {
                collider.rigidbody.isKinematic = false;
            }

            if (other.rigidbody)
            {
                magnitude = other.rigidbody.velocity.magnitude;
            }
            else
            {
                // Without a rigidbody on the other collider, a speed of 15 is assumed.
                magnitude = 15;
            }

            // Force grows with impact speed: at speed 15 it lies between 4000+750*15=15250 and
            // 5000+1500*15=27500. The explosion origin sits below and slightly behind the piece,
            // pushing it up and away.
            rigidbody.AddExplosionForce(Random.Range(4000f, 5000f) + Random.Range(750f, 1500f) * magnitude, new Vector3(Random.Range(-0.1f, -0.3f), -1, 0), 0, 50);

            foreach (Collider col in physicsColliders)
            {
                col.enabled = false;
            }
            // Disabling the trigger stops a second ram on the same piece until Reset.
            triggerCollider.enabled = false;
        }
    }

    public void Reset()
    {
        // Reset may run before Start, e.g. from the pool setup on a fresh instance, so the start
        // pose is captured here first.
        if (!hasInitialised)
        {
            InitialisePosition();
        }

        ResetVelocity(gameObject);
        // Bodies go kinematic before the pose is written so physics does not fight the teleport,
        // then are re-enabled at the new pose.
        EnableAllRigidBodies(false);
        transform.localPosition = startPos;
        transform.localRotation = startRot;
        EnableAllRigidBodies(true);

        foreach (Collider col in physicsColliders)
        {
            // Pieces that start kinematic keep physics colliders off until rammed.
            col.enabled = !startKinematic;
        }
        triggerCollider.enabled = true;
    }

    public void EnableAllRigidBodies(bool enable)
    {
        EnableRigidBodies(transform, enable);
    }

    private void EnableRigidBodies(Transform go, bool enable)
    {
        Rigidbody rb = go.GetComponent<Rigidbody>();
        if (rb)
        {
            // This hack is to ensure any SpringJoints connected on the character is in sync wrt position and velocity
            if (enable)
            {
                // Deactivate then activate the object so joints and physics resync to the new
                // pose.
                rb.gameObject.SetActive(false);
                rb.gameObject.SetActive(true);
                rb.useGravity = true;    // So it's not floating about
                // Start-kinematic pieces stay kinematic until rammed; OnTriggerEnter releases
                // them.
                if (!startKinematic)
                {
                    rb.isKinematic = false;
                }
            }
            else
            {
                // Already-kinematic bodies are left as they are.
                if (!rb.isKinematic)
                {
                    rb.velocity = Vector3.zero;
                    rb.angularVelocity = Vector3.zero; 
                    rb.useGravity = false;  // Don't want this pulling the barrel back down to earth too fast
                    rb.isKinematic = true;
                }
            }
        }

        for (int i = 0; i < go.childCount; i++)
        {
            EnableRigidBodies(go.GetChild(i), enable);
        }
    }

    private void ResetVelocity(GameObject go)
    {
        if (go.rigidbody != null)
        {
            // Allow velocities etc... which were altered to be reset
            go.rigidbody.isKinematic = false;
            go.rigidbody.velocity = Vector3.zero;
            go.rigidbody.angularVelocity = Vector3.zero;
            go.rigidbody.useGravity = false;
            go.rigidbody.isKinematic = true;
        }
    }
}
