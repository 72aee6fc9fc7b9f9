/*
 * Pushes up, each physics step, any rigidbody staying inside this trigger.
 */
using UnityEngine;

public class BigFan : MonoBehaviour
{
    public float fanPower = 10;

    private void OnTriggerStay(Collider other)
    {
        if (other.attachedRigidbody)
		{
            other.attachedRigidbody.AddForce(Vector3.up * fanPower);
		}
    }
}
