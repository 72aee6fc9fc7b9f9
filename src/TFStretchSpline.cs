/*
 * Stretches the parent RageSpline. Every control point lying behind this object is shifted by
 * distance along this object's world X axis, expressed in the spline's local space. Then the
 * spline's mesh and physics are rebuilt.
 */
using UnityEngine;

public class TFStretchSpline : MonoBehaviour {
    // ==========================
    // Stretch the spline
    
    public void DoStretch(float distance)
    {
        RageSpline              spline;
        
        // Does nothing if the parent has no RageSpline, but the object must have a parent.
        spline = this.transform.parent.GetComponent<RageSpline>();
        if (spline)
        {
            Vector3             localPos;
            Vector3             objectForward;
            Vector3             backwardStretch;
            
            // find position of ourselves
            
            localPos = spline.transform.InverseTransformPoint(this.transform.position);
            
            // get a vector pointing away
            
            objectForward = spline.transform.InverseTransformDirection(new Vector3(1.0f, 0.0f, 0.0f));
            
            backwardStretch = objectForward * distance;
            
            foreach (RageSplinePoint bezPoint in spline.spline.points)
            {
                // calc offset between us and the point
                
                Vector3             n;
                float               dot;
                
                n = bezPoint.point - localPos;
                
                // A negative dot product means the point lies opposite the object's X axis; points
                // level with it or ahead of it stay put.
                dot = Vector3.Dot(objectForward, n);
                
                
                // if its behind us, move it back
                if (dot < 0)
                {
                    Vector3         newPos;
                    
                    newPos = bezPoint.point + backwardStretch;
                    
                    bezPoint.point = newPos;
                }
            }
            
            spline.RefreshMesh();
            spline.RefreshPhysics();
        }
    }
}
