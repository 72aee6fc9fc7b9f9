/*
 * Copies every point position and both control handles from the RageSpline on targetObj into this
 * object's own RageSpline at startup, then rebuilds the mesh. A point-count mismatch is only
 * logged, and copying still runs over this object's own count.
 */
using UnityEngine;

public class AutoGrass : MonoBehaviour
{
	public GameObject targetObj;
	private RageSpline targetSpline = null;
	private RageSpline splineComponent = null;
	private int maxPoints;
	private RageSplinePoint[] splinePoints;

    private void Start()
    {	
		targetSpline = targetObj.GetComponent<RageSpline>();
		splineComponent = GetComponent<RageSpline>();
		maxPoints = splineComponent.spline.points.Length;
		splinePoints = new RageSplinePoint[maxPoints];
		
		if (maxPoints != targetSpline.spline.points.Length)
		{
			Debug.LogError(this.gameObject.name + " doesn't have the same number of spline points as " + targetSpline.name);
		}
		
		for (int i = 0; i < maxPoints; i++)
		{
			splinePoints[i] = targetSpline.spline.GetRageSplinePoint(i);
		}
		
		for (int i = 0; i < maxPoints; i++)
		{
			splineComponent.SetPoint(i, splinePoints[i].point);
			splineComponent.SetInControlPositionPointSpace(i, splinePoints[i].inCtrl);
			splineComponent.SetOutControlPositionPointSpace(i, splinePoints[i].outCtrl);
		}
		
		// The mesh is rebuilt once, after every point is set.
		splineComponent.RefreshMesh();
		
    }
}
