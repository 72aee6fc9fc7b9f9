/*
 * Slides the background linearly from (1536, 768) to (-1536, -768) in local space, then jumps back
 * to the start each cycle.
 */
using UnityEngine;

public class EndlessTilingBackground : MonoBehaviour
{
    private Vector3 cornerPos;
    public float moveSpeedMultiplier = 1.0f;

	void Start()
    {
        cornerPos = new Vector3(1536 /* 512 x 3 */, 768, transform.localPosition.z);
	}
	
	// Update is called once per frame
	void Update()
    {
        // One sweep takes 1 / moveSpeedMultiplier seconds of real time, which ignores timeScale;
        // with a multiplier of 0.5, a sweep lasts 2 seconds.
        float time = (Time.realtimeSinceStartup * moveSpeedMultiplier) % 1.0f;
        Vector3 newPos = Vector3.Lerp(new Vector3(cornerPos.x, cornerPos.y, cornerPos.z), new Vector3(-cornerPos.x, -cornerPos.y, cornerPos.z), time);
        transform.localPosition = newPos;
    }
}
