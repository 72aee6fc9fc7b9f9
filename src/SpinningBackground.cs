using UnityEngine;

/// <summary>
/// While enabled, spins its object about its z axis at speed degrees a second.
/// </summary>
public class SpinningBackground : MonoBehaviour
{
	public float speed = 45f;

	void Update()
	{
		transform.Rotate(0, 0, speed * Time.deltaTime);
	}
}
