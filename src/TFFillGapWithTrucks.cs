/*
 * Fills a gap with copies of one truck prefab. Every copy uses the width measured once from
 * objectSpline, and copies are laid left to right until the next would exceed widthAvailable. The
 * leftover width is then spread evenly between them, and the bike is moved to the start plus half
 * a truck width through TFLevelCreatorBase.MoveBikeTo.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFFillGapWithTrucks : MonoBehaviour {
    public GameObject objectPrefab;
    
    public RageSpline objectSpline;
    
	public float minGapBetweenObjects = 2.0f;
	public float minEdgeGap = 3.1f;
	
	private List<GameObject> obstacleObjects = new List<GameObject>();
	
	GameObject obstacleParent;
	
	private float objectWidth;
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private float CreateObstacles(Transform parentTransform, float widthAvailable) {
		bool done = true;
		
		obstacleParent = new GameObject("ObstacleParent");
		obstacleParent.transform.parent = parentTransform;
	
		obstacleParent.transform.position = Vector3.zero;
		
		// The width is read from objectSpline rather than from each instance, so every truck
		// counts the same.
		Rect bounds = objectSpline.GetBounds();
		objectWidth = bounds.width;
		
		float widthUsed = minEdgeGap;
		
		while(done == true) {
			Vector3 position;
			position.x = widthUsed;
			position.y = 0.0f;
			position.z = 0;
			
			GameObject newInstance = Instantiate(objectPrefab, position, Quaternion.identity) as GameObject;
			
			newInstance.transform.parent = obstacleParent.transform;
			
			// A truck fits only if its width plus one between gap still lies within
			// widthAvailable; otherwise it is destroyed and the trailing gap is replaced by an
			// edge gap.
			if (widthUsed + objectWidth + minGapBetweenObjects > widthAvailable) {
				Destroy(newInstance);
				done = false;
				widthUsed -= minGapBetweenObjects;
				widthUsed += minEdgeGap;
				return widthUsed;
			}
			
			widthUsed += objectWidth;
			widthUsed += minGapBetweenObjects;
			
			obstacleObjects.Add(newInstance);
			
			
		}
		
		return widthUsed;
	}
	
	
    public void CreateAndSetUpGameObjects(Transform parentTransform, float widthAvailable, Vector3 startPosition, int componentIdx)
    {
		obstacleObjects.Clear();
		
		float totalWidthRequired = CreateObstacles(parentTransform, widthAvailable);
		
		float numObjects = obstacleObjects.Count;
		
		float numGaps = numObjects + 1; // 1 extra either side of 'gateway', so -1 space + 2
		
		float extraSpace = (widthAvailable - totalWidthRequired) ;
		
		// Example: 30 available, 24 used and 2 trucks give 3 gaps of 2, so the trucks shift right
		// by 2 and 4.
		float gap = extraSpace/numGaps;
		
		for (int i = 0; i < obstacleObjects.Count; ++i) {
			Vector3 pos = obstacleObjects[i].transform.position;
			pos.x += gap * (i+1);
			obstacleObjects[i].transform.position = pos;
		}
		
		if (obstacleParent) {
			Vector3 newPos = startPosition;
			newPos.x += objectWidth/2;
            
            
            TFLevelCreatorBase levelCreator = FindObjectOfType(typeof(TFLevelCreatorBase)) as TFLevelCreatorBase;
            if (levelCreator) {
                levelCreator.MoveBikeTo(newPos, obstacleParent);
            }
        }
	}
}
