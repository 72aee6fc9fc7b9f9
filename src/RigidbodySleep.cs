using UnityEngine;

/// <summary>
/// Keeps a loose object (a rock) asleep where the level placed it until something hits it; the
/// "Reset" message puts it back there and to sleep again.
/// </summary>
public class RigidbodySleep : MonoBehaviour
{
	private Vector3 startPosition;
	private Quaternion startRotation;

	void Start()
	{
		startPosition = transform.position;
		startRotation = transform.rotation;
		Sleep();
	}

	public void Reset()
	{
		transform.position = startPosition;
		transform.rotation = startRotation;
		Sleep();
	}

	private void Sleep()
	{
		if (rigidbody != null)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.Sleep();
		}
	}
}
