/*
 * Fills a gap with a row of obstacles taken in turn from objectPrefab. CreateObstacles lays them
 * left to right until the next one would not fit in widthAvailable. CreateAndSetUpGameObjects then
 * spreads the leftover width evenly between them and passes the start position and the obstacle
 * parent to a TFLevelCreatorBase through MoveBikeTo. SizeNeededForNumObjects predicts the width
 * needed for a given count from overrideObstacleWidths without creating anything.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFFillGapWithObjects : MonoBehaviour {
    public List<GameObject> objectPrefab;
    
    public float height;
    
	public float minGapBetweenObjects = -1.5f;
	public float minEdgeGap = 3.1f;
    
    public float[] overrideObstacleWidths;
	
	private List<GameObject> obstacleObjects = new List<GameObject>();
	
	private GameObject obstacleParent;
	
	private float objectHeight;
	private float objectsOffset;
    
    

    //public gaps has one extra element at the end, which is the end of the last gap
    public float SizeNeededForNumObjects(int numObjects, out float[] gaps) {
        
        // The sum is two edge gaps, n-1 between gaps and the widths cycled through the prefabs.
        // Example: edge 3.1, gap -1.5, widths 2 and 4, n 2 gives 6.2 - 1.5 + 6 = 10.7, and gaps
        // holds 3.1, 4.35 and 7.6, with half of the single between gap after each object.
        gaps = new float[numObjects+1];

        if (overrideObstacleWidths == null || overrideObstacleWidths.Length < objectPrefab.Count) {
            Debug.LogError("SizeNeededForNumObjects should only be called for components that have overrideObstacleWidths set");
            return 0;
        }

        float retVal = minEdgeGap * 2 + ((numObjects - 1)*minGapBetweenObjects);
        
        int idx = 0;
        int gapsIdx = 0;
        
        float prevTurd = minEdgeGap;
        
        while(numObjects > 0) {
            retVal += overrideObstacleWidths[idx];

            gaps[gapsIdx] = prevTurd;

            prevTurd += overrideObstacleWidths[idx];
            
            if (numObjects > 1) {
                if (gapsIdx == 0) {
                    prevTurd += minGapBetweenObjects/2; // centering effect
                } else {
                    prevTurd += minGapBetweenObjects;
                }
            } else {
                if (gapsIdx!= 0) {
                    prevTurd += minGapBetweenObjects/2;
                }
            }
            
            ++idx;
            ++gapsIdx;
            if (idx >= objectPrefab.Count) {
                idx = 0;
            }
            
            --numObjects;
        }

        gaps[gapsIdx] = prevTurd;
        
        return retVal;
    }
	
	private float CreateObstacles(Transform parentTransform, float widthAvailable) {
		float widthUsed = minEdgeGap;
		
		bool done = true;
		
		objectsOffset = 0;
        
        // The row is built under a new parent at the world origin inside parentTransform, so
        // object x values count from 0.
        obstacleParent = new GameObject("ObstacleParent");
        obstacleParent.transform.parent = parentTransform;
        
        obstacleParent.transform.position = Vector3.zero;
        
        
		
		while(done == true) {
            int idx = 0;
            bool foundSpline = false;
            
			foreach (GameObject obj in objectPrefab) {
				Vector3 position = new Vector3();
				position.x = widthUsed;
				position.y = height;
				position.z = 0;
				
				GameObject newInstance = Instantiate(obj, position, Quaternion.identity) as GameObject;
				
				newInstance.transform.parent = obstacleParent.transform;
				
				newInstance.transform.position = position;
				
				
				RageSpline spline = newInstance.GetComponentInChildren<RageSpline>();
				
				if (spline) {
					foundSpline = true;
					Rect bounds = spline.GetBounds();
					
                    float objectWidth = bounds.width;
                    
                    // An override of 0 for a prefab falls back to its measured spline width.
                    if (overrideObstacleWidths != null && overrideObstacleWidths.Length > idx) {
                        objectWidth = overrideObstacleWidths[idx];
                        if (objectWidth == 0) {
                            objectWidth = bounds.width;
                        }
                    }
                    
					// The bike offset comes from the first object that has a spline.
					if (objectsOffset == 0) {
						objectsOffset = objectWidth/2;
					}
					
					if (objectHeight == 0 || objectHeight < bounds.height) {
						objectHeight = bounds.height;
					}
					
					// The object that does not fit is destroyed, and its trailing between gap is
					// swapped for an edge gap, so the result is the edge gap, plus the widths and
					// gaps, plus another edge gap.
					if (widthUsed + objectWidth + minEdgeGap > widthAvailable) {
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
                
                ++idx;
			}
			
			// If no prefab has a RageSpline, the loop stops after one pass; instances without one
			// stay parented but are neither counted nor spaced.
			if (!foundSpline) {
				done = false;
			}
		}
		
		return widthUsed;
	}

	
	
    public void CreateAndSetUpGameObjects(Transform parentTransform, float widthAvailable, Vector3 startPosition, int componentIdx)
    {
        objectHeight = 0;
        
		obstacleObjects.Clear();
		
		float totalWidthRequired = CreateObstacles(parentTransform, widthAvailable);
		
        
		float numObjects = obstacleObjects.Count;
        
		float numGaps = numObjects + 1; // 1 extra either side of 'gateway', so -1 space + 2
		
		float extraSpace = (widthAvailable - totalWidthRequired) ;
		
		// Example: 20 available, 14 used and 2 objects give 3 gaps of 2, so the objects shift
		// right by 2 and 4.
		float gap = extraSpace/numGaps;
		
		for (int i = 0; i < obstacleObjects.Count; ++i) {
			Vector3 pos = obstacleObjects[i].transform.position;
			pos.x += gap * (i+1);
			obstacleObjects[i].transform.position = pos;
		}
		
		if (obstacleParent) {
			Vector3 newPos = startPosition;
            newPos.x += objectsOffset;
            
            TFLevelCreatorBase levelCreator = FindObjectOfType(typeof(TFLevelCreatorBase)) as TFLevelCreatorBase;
            if (levelCreator) {
                levelCreator.MoveBikeTo(newPos, obstacleParent);
            }
        }
    }
}
