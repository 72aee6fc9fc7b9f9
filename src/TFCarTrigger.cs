/*
 * Sets off a car alarm once: the first collision spawns the alarm prefab as a child, and a level
 * reset destroys it and rearms the trigger.
 */
using UnityEngine;

public class TFCarTrigger : MonoBehaviour
{
	bool alarmTriggered = false;
	GameObject alarmInstance;
	
	public GameObject alarmPrefab;
	
	// Use this for initialization
	void Start()
	{
		Reset();
	}
	
	void OnEnable()
	{
		// Subscribed only while enabled, so a disabled car ignores level resets.
		TFGameMgr.ResetLevelEvent += Reset;
	}
	
	void OnDisable()
	{
		TFGameMgr.ResetLevelEvent -= Reset;
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (!alarmTriggered)
		{
			alarmTriggered = true;
			if (alarmPrefab)
			{
				// Placed one unit lower on z than the car, with the car's rotation.
				alarmInstance = Instantiate(alarmPrefab, new Vector3(transform.position.x, transform.position.y, transform.position.z - 1), transform.rotation) as GameObject;
				alarmInstance.transform.parent = transform;
			}
		}
	}
	
	void Reset()
	{
		alarmTriggered = false;
		if (alarmInstance)
		{
			Destroy(alarmInstance);
		}
	}
}
