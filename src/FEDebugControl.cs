/*
 * On release, toggles the CarTelemetry component on the "ScooterSteve" object; if that object is
 * not found at Start, this component disables itself instead.
 */
using UnityEngine;

public class FEDebugControl : MonoBehaviour
{
	CarTelemetry carDebug;

    void Start()
    {
        if (GameObject.Find("ScooterSteve") != null)
        {
            carDebug = GameObject.Find("ScooterSteve").GetComponent<CarTelemetry>();
        }
        else
        {
            Debug.LogWarning("Could not find 'Scooter Steve', Debug Toggle button will not work.");
            enabled = false;
        }
    }

    void OnRelease(UIUser user)
    {
    	// Does nothing if no telemetry component was found on the object.
    	if (carDebug)
    	{
			carDebug.ToggleEnabled();
		}
    }
}
