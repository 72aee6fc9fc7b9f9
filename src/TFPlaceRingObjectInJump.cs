/*
 * Places one ring prefab a fraction positionAlong across the available width and creates it only
 * once. The prefab's TFPlaceRingObjectInJumpApply then resizes itself from these settings.
 */
using UnityEngine;

public class TFPlaceRingObjectInJump : TFLevelObject 
{
	public GameObject		objectPrefab;
	public float			height = 12.0f;
	public float			hoopHeight = 4.55f;
	public float			positionAlong = 0.5f;

	void Awake()
	{
		if (height == 0.0f)
		{
			height = 12.0f;
		}
	}
	
	public override void CreateAndSetUpGameObjects(Transform parentTransform, float widthAvailable, Vector3 startPosition )
	{
		Vector3 pos;
		
		// Example: width 40 at 0.5 puts the ring 20 units right of the start position.
		pos.x = startPosition.x + (widthAvailable * positionAlong);
		pos.y = startPosition.y;
		pos.z = startPosition.z;
		
		// create an object
		if (obstacles == null)
		{
			obstacles = new GameObject[1];
			obstacles[0] = Instantiate(objectPrefab, pos, Quaternion.identity) as GameObject;
			obstacles[0].name = obstacles[0].name + componentIdx;
			obstacles[0].transform.parent = parentTransform;
		}

		TFPlaceRingObjectInJumpApply	ring = obstacles[0].GetComponent<TFPlaceRingObjectInJumpApply>();
		
		ring.Apply(this);
	}
}
