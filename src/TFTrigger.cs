using UnityEngine;

/// <summary>
/// Marks a trigger collider on one of the rider's bones. Near-miss triggers look for it, and a hit
/// on a solid collider outside the bike and its rider is reported to the rider as a crash on that
/// bone.
/// </summary>
public class TFTrigger : MonoBehaviour
{
	private TFRider rider;
	private CarControl bike;

	void Start()
	{
		rider = FindObjectOfType(typeof(TFRider)) as TFRider;
		bike = FindObjectOfType(typeof(CarControl)) as CarControl;
	}

	void OnTriggerEnter(Collider other)
	{
		if (rider == null || other.isTrigger || IsPartOf(other.transform, rider.transform) || (bike != null && IsPartOf(other.transform, bike.transform)))
			return;

		rider.CollisionTriggered(gameObject.name, other.gameObject);
	}

	private static bool IsPartOf(Transform t, Transform root)
	{
		for (; t != null; t = t.parent)
		{
			if (t == root)
				return true;
		}
		return false;
	}
}
