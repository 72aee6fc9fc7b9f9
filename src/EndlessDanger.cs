using UnityEngine;

/// <summary>
/// The "Danger Ahead" sign of endless mode. Each time terrain is added it is moved to stand
/// distanceBefore in front of the nearest active hazard still ahead of the bike.
/// </summary>
public class EndlessDanger : MonoBehaviour
{
	public float distanceBefore = 20.0f;

	public void SetDangerObject()
	{
		GameObject steve = GameObject.Find("ScooterSteve");
		if (steve == null)
			return;
		float bikeX = steve.transform.position.x;

		EndlessHazard nearest = null;
		foreach (EndlessHazard hazard in FindObjectsOfType(typeof(EndlessHazard)))
		{
			float x = hazard.transform.position.x;
			if (x > bikeX && (nearest == null || x < nearest.transform.position.x))
			{
				nearest = hazard;
			}
		}

		if (nearest != null)
		{
			Vector3 pos = transform.position;
			pos.x = nearest.transform.position.x - distanceBefore;
			transform.position = pos;
		}
	}
}
