using UnityEngine;

public class LockRigidbody : MonoBehaviour 
{
	public bool					lockRotateX;
	public bool					lockRotateY;
	public bool					lockRotateZ;
	public bool					lockPositionX;
	public bool					lockPositionY;
	public bool					lockPositionZ;

	void Start () 
	{
		if (rigidbody)
		{
			// Each flag below adds to the constraint mask; with no flags set, Z position and
			// X and Y rotation stay frozen.
			rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;

			if (lockRotateX)
			{
				rigidbody.constraints |= RigidbodyConstraints.FreezeRotationX;
			}

			if (lockRotateY)
			{
				rigidbody.constraints |= RigidbodyConstraints.FreezeRotationY;
			}

			if (lockRotateZ)
			{
				rigidbody.constraints |= RigidbodyConstraints.FreezeRotationZ;
			}

			if (lockPositionX)
			{
				rigidbody.constraints |= RigidbodyConstraints.FreezePositionX;
			}

			if (lockPositionY)
			{
				rigidbody.constraints |= RigidbodyConstraints.FreezePositionY;
			}

			if (lockPositionZ)
			{
				rigidbody.constraints |= RigidbodyConstraints.FreezePositionZ;
			}
		}
	}
}
