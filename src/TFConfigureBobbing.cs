/*
 * Copies one set of bobbing settings onto every ObjectBobbing component under a level object.
 */
using UnityEngine;

public class TFConfigureBobbing : TFLevelConfig
{
	public bool randomOffset = false;
	public float offset = 0;
	public Vector2 bobAmount = new Vector2(1,1);
	public Vector2 bobDuration = new Vector2(3,6);
	public float rotateAmount = 5;
	public float rotateDuration = 9.0f;
	
	public override void Apply(GameObject o)
	{
		// Bob
		var bobs = o.GetComponentsInChildren<ObjectBobbing>();
		foreach (var bob in bobs)
		{
			bob.randomOffset = randomOffset;
			bob.offset = offset;
			bob.bobAmount = bobAmount;
			// Durations are periods turned into angular speeds, so a duration of 3 gives 2π/3 ≈
			// 2.09. A zero duration gives float infinity.
			bob.bobSpeed = new Vector2(2*Mathf.PI/bobDuration.x,2*Mathf.PI/bobDuration.y);
			bob.rotateAmount = rotateAmount;
			bob.rotateSpeed = 2*Mathf.PI/rotateDuration;
		}
	}
}
