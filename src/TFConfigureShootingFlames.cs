/*
 * Gives every ShootingFlames component under a level object the same firing schedule, speed and
 * lifetime.
 */
using UnityEngine;

public class TFConfigureShootingFlames : TFLevelConfig {
	public float[] timings = new float[]{ 1.0f, 2.0f };
	public float speed = 1.0f;
	public float lifeTime = 1.2f;
	public float initialDelay;
	
	public override void Apply(GameObject o)
	{
		// Timings
		var flames = o.GetComponentsInChildren<ShootingFlames>();
		foreach (var flame in flames)
		{
			// Every flame gets the same array instance, so editing its elements later changes them
			// for all flames.
			flame.timings = timings;
			flame.lifeTime = lifeTime;
			flame.initialDelay = initialDelay;
			flame.speed = speed;
		}
	}
}
