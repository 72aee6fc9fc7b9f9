using UnityEngine;

public class EndlessHazardChild : MonoBehaviour
{
    private bool useGravity;
    private bool isKinematic;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void ResetChild()
    {
        // Current flags are saved first, so whatever state the body is in at reset is the state it
        // returns to.
        useGravity = rigidbody.useGravity;
        isKinematic = rigidbody.isKinematic;
        ResetVelocity(gameObject);
        EnableRigidBodies(transform, false);
        EnableRigidBodies(transform, true);
    }

    private void EnableRigidBodies(Transform go, bool enable)
    {
        Rigidbody rb = go.GetComponent<Rigidbody>();
        if (rb)
        {
            // This hack is to ensure any SpringJoints connected on the character is in sync wrt position and velocity
            if (enable)
            {
                // Deactivate then activate the object so joints and physics resync.
                rb.gameObject.SetActive(false);
                rb.gameObject.SetActive(true);
                rb.useGravity = useGravity;
                // The saved flags are applied to every body in the subtree, not only this one.
                rb.isKinematic = isKinematic;
            }
            else
            {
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
