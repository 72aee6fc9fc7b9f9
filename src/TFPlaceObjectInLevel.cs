/*
 * Places one prefab instance under the given parent at a set position and rotation. When
 * worldSpace is false, the position is offset by startPosition.
 */
using UnityEngine;

public class TFPlaceObjectInLevel : TFLevelObject
{
	public GameObject objectPrefab;
	public Vector3 position;
	public Vector3 rotation;
	public string overrideName;
	
	public bool worldSpace = true;
	
	public override void CreateAndSetUpGameObjects( Transform parentTransform, float widthAvailable, Vector3 startPosition )
	{
		Vector3 posn = position;
		// Builds only when no instance exists; Reset clears the array first so the object is
		// rebuilt.
		if ( obstacles == null )
		{
			obstacles = new GameObject[1];
			if ( !worldSpace )
			{
				posn += startPosition;
			}
			// Setting position after parenting makes posn a world position.
			obstacles[0] = Instantiate( objectPrefab, Vector3.zero, Quaternion.Euler( rotation ) ) as GameObject;
			obstacles[0].transform.parent = parentTransform;
			obstacles[0].transform.position = posn;
			if ( overrideName != null && overrideName.Length > 0)
			{
				obstacles[0].name = overrideName;
			}
			else
			{
				// Without overrideName, the component index is appended to the instance's name.
				obstacles[0].name += componentIdx.ToString();
			}
		}
	}
}
