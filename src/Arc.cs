using System;
using UnityEngine;

// Procedurally creates a spline mesh shaped like an arc (ie like a "C")
[ExecuteInEditMode]
[RequireComponent(typeof(RageSpline))]
public class Arc : MonoBehaviour
{
	public float radius = 1.0f;
	public float angle = 90.0f;
	public float width = 0.01f;

	public float startAngle = 0.0f;

	// Bezier control point distance factor for approximating a quarter circle
	private float kappa = 0.55228474983079339840087396122804f;

	private float splineRadius;
	private float splineAngle;
	private float splineStartAngle;

	private RageSpline spline;

	private bool initialized;
	
	// Use this for initialization
	void Start()
	{
		spline = GetComponent<RageSpline>();

		// Starting with radius - 1 guarantees the first Update sees a mismatch and rebuilds the
		// arc.
		splineRadius = radius - 1;

		// Create the initial (full circle) spline points
		InitSpline();
	}
	
	// Update is called once per frame
	void Update()
	{
		if (spline.spline == null)
		{
			return;
		}

		if (!initialized)
		{
			InitSpline();
		}

		// Update whenever any parameter changes
		if (splineRadius != radius || splineAngle != angle || splineStartAngle != startAngle)
		{
			int startPoint = 0;
			// One point per full 90 degrees plus two ends, e.g. 200 degrees gives 2 + 2 = 4
			// points, 3 segments.
			int endPoint = Math.Abs( (int)angle / 90 ) + 2;
			int lastPoint = endPoint - 1;

			float radianAngle = angle * 2f * Mathf.PI / 360.0f;
			// Each segment spans the sweep divided by the segment count, e.g. 200 degrees over 3
			// segments is about 66.7 degrees.
			radianAngle /= endPoint - 1;

			// if the angle was 360, this will be the same as doing 0
			if (angle >= 360.0f || angle <= -360.0f)
			{
				// A full turn uses four smooth quarter-circle points; startPoint -1 and lastPoint
				// 5 mean no corner is ever marked.
				startPoint = -1;
				lastPoint = 5;
				endPoint = 4;
				radianAngle = Mathf.PI/2;
				if (angle < 0.0f)
				{
					radianAngle = -radianAngle;
				}
			}
			else if (angle == 0.0f)
			{
				endPoint = 1;
				lastPoint = 0;
			}

			int currentPointCount = spline.GetPointCount();

			// Generate points
			float currentAngle = startAngle * 2f * Mathf.PI / 360.0f;
			int i;
			Vector3 lastOut = Vector3.zero;
			Vector3 firstIn = Vector3.zero;
			for (i = 0; i < endPoint; ++i)
			{
				float sinAngle = Mathf.Sin(currentAngle);
				float cosAngle = Mathf.Cos(currentAngle);

				Vector3 pos = new Vector3(cosAngle * radius, sinAngle * radius, 0);	// position

				Vector3 vIn = new Vector3(sinAngle, -cosAngle, 0.0f);			// tangent in
				// Scaling kappa by the segment's share of a quarter turn keeps handles in
				// proportion when segments are shorter than 90 degrees.
				vIn *= kappa * radius * (radianAngle / (Mathf.PI/2));
				Vector3 vOut = -vIn;											// tangent out

				bool smooth = true;

				// Always include a point at origin, otherwise the arc won't fill space when wound
				if (i == startPoint)
				{
					smooth = false;
					// End tangents aim a third of the way toward the origin so the edges to the
					// centre point are straight.
					vIn = -pos / 3;
					lastOut = -vIn;
				}
				else if (i == lastPoint)
				{
					smooth = false;
					vOut = -pos / 3;
					firstIn = -vOut;
				}
				

				if (i < currentPointCount)
				{
					spline.SetPoint(i, pos, vIn, vOut, width, smooth);
				}
				else
				{
					spline.AddPoint(i, pos, vIn, vOut, width, smooth);
				}
				
				currentAngle += radianAngle;
			}

			// Either add an extra point at the origin or join the ends together for a continuous arc
			if (angle < 360.0f && angle > -360.0f)
			{
				// Reuse an existing point slot when there is one, else append, so the point count
				// only grows as needed.
				if (i < currentPointCount)
				{
					spline.SetPoint(i, Vector3.zero, firstIn, lastOut, width, false);
				}
				else
				{
					spline.AddPoint(i, Vector3.zero, firstIn, lastOut, width, false);
				}
				++i;
			}


			// Remove any excess points
			for (; i < currentPointCount; --currentPointCount)
			{
				spline.RemovePoint(i);
			}

			// Caching the drawn values stops the rebuild from repeating every frame.
			splineRadius = radius;
			splineAngle = angle;
			splineStartAngle = startAngle;

			spline.RefreshMesh();
		}
	}

	void InitSpline()
	{
		if (spline.spline == null)
		{
			return;
		}

		spline.ClearPoints();

		spline.AddPoint(0, new Vector3(-radius, 0				,0), new Vector3(0, -kappa * radius, 0), new Vector3(0, kappa * radius	,0), width, true);
		spline.AddPoint(1, new Vector3(0, radius				,0), new Vector3(-kappa * radius, 0, 0), new Vector3(kappa * radius	,0,0), width, true);
		spline.AddPoint(2, new Vector3(radius, 0				,0), new Vector3(0, kappa * radius, 0),	 new Vector3(0, -kappa * radius	,0), width, true);
		spline.AddPoint(3, new Vector3(0, -radius				,0), new Vector3(kappa * radius, 0, 0),  new Vector3(-kappa * radius,0,0), width, true);

		initialized = true;

		// splineAngle holds degrees but is compared here against 2π radians.
		if (splineAngle < 2f * Mathf.PI)
		{
			Update();
		}
	}
}
