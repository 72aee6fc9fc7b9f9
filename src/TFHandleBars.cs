using UnityEngine;

/// <summary>
/// The bike's handlebars. SetupHandleBars puts them back in the pose they started in, held still
/// on the bike, for a new attempt.
/// </summary>
public class TFHandleBars : MonoBehaviour
{
	private Vector3 startLocalPosition;
	private Quaternion startLocalRotation;

	void Awake()
	{
		startLocalPosition = transform.localPosition;
		startLocalRotation = transform.localRotation;
	}

	public void SetupHandleBars()
	{
		transform.localPosition = startLocalPosition;
		transform.localRotation = startLocalRotation;
		if (rigidbody != null)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.isKinematic = true;
		}
	}
}
