// Stands in for the RageSpline vector-shape component (RageSpline, RageSplinePoint, RageSplineStyle).
// It keeps its points (positions in the object's local space, with in/out control points relative to
// each point) and answers the geometry queries from them; it draws nothing and builds no mesh or
// collider. The curve between points is the cubic Bezier of each point, its out control, the next
// point's in control and the next point, closing from the last point back to the first.
using System.Collections.Generic;
using UnityEngine;

public class RageSplinePoint
{
	public Vector3 point;
	public Vector3 inCtrl;
	public Vector3 outCtrl;
	public float widthMultiplier = 1f;
	public bool natural;

	public RageSplinePoint(Vector3 point, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural)
	{
		this.point = point; this.inCtrl = inCtrl; this.outCtrl = outCtrl; widthMultiplier = width; this.natural = natural;
	}
}

/// <summary>The point list of a RageSpline (its "spline" member).</summary>
public class RageSplineCurve
{
	public RageSplinePoint[] points = new RageSplinePoint[0];
	public RageSplinePoint GetRageSplinePoint(int index) { return points[index]; }
}

public class RageSplineStyle : ScriptableObject
{
}

public class RageSpline : MonoBehaviour
{
	public RageSplineCurve spline = new RageSplineCurve();
	public Color fillColor1 = Color.white;
	public Color fillColor2 = Color.white;
	public Color outlineColor1 = Color.black;
	public float outlineTexturingScale = 1f;
	public Vector2 textureOffset;
	RageSplineStyle style;
	float outlineWidth = 1f;

	public float OutlineWidth { get { return outlineWidth; } set { outlineWidth = value; } }

	List<RageSplinePoint> Points { get { return new List<RageSplinePoint>(spline.points); } }

	public int GetPointCount() { return spline.points.Length; }
	public int GetLastIndex() { return spline.points.Length - 1; }

	public void AddPoint(int index, Vector3 position, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural)
	{
		List<RageSplinePoint> list = Points;
		list.Insert(index, new RageSplinePoint(position, inCtrl, outCtrl, width, natural));
		spline.points = list.ToArray();
	}

	public void RemovePoint(int index)
	{
		List<RageSplinePoint> list = Points;
		list.RemoveAt(index);
		spline.points = list.ToArray();
	}

	public void ClearPoints() { spline.points = new RageSplinePoint[0]; }

	public void SetPoint(int index, Vector3 position) { spline.points[index].point = position; }

	public void SetPoint(int index, Vector3 position, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural)
	{
		spline.points[index] = new RageSplinePoint(position, inCtrl, outCtrl, width, natural);
	}

	public void SetPointWorldSpace(int index, Vector3 position) { SetPoint(index, transform.InverseTransformPoint(position)); }

	public Vector3 GetPosition(int index) { return spline.points[index].point; }
	public Vector3 GetPositionWorldSpace(int index) { return transform.TransformPoint(spline.points[index].point); }

	public Vector3 GetInControlPositionPointSpace(int index) { return spline.points[index].inCtrl; }
	public Vector3 GetOutControlPositionPointSpace(int index) { return spline.points[index].outCtrl; }
	public void SetInControlPositionPointSpace(int index, Vector3 position) { spline.points[index].inCtrl = position; }
	public void SetOutControlPositionPointSpace(int index, Vector3 position) { spline.points[index].outCtrl = position; }

	/// <summary>The index of the point nearest to a world-space position (-1 with no points).</summary>
	public int GetNearestPointIndex(Vector3 worldPosition)
	{
		Vector3 local = transform.InverseTransformPoint(worldPosition);
		int best = -1;
		float bestDist = float.MaxValue;
		for (int i = 0; i < spline.points.Length; i++)
		{
			float d = (spline.points[i].point - local).sqrMagnitude;
			if (d < bestDist) { bestDist = d; best = i; }
		}
		return best;
	}

	/// <summary>The point of the curve nearest to a world-space position, in world space (sampled).</summary>
	public Vector3 GetNearestPositionWorldSpace(Vector3 worldPosition)
	{
		Vector3 local = transform.InverseTransformPoint(worldPosition);
		Vector3 best = local;
		float bestDist = float.MaxValue;
		foreach (Vector3 p in Samples())
		{
			float d = (p - local).sqrMagnitude;
			if (d < bestDist) { bestDist = d; best = p; }
		}
		return transform.TransformPoint(best);
	}

	/// <summary>The local-space rectangle that holds the curve (sampled).</summary>
	public Rect GetBounds()
	{
		List<Vector3> s = Samples();
		if (s.Count == 0) return new Rect(0f, 0f, 0f, 0f);
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (Vector3 p in s)
		{
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
		}
		return new Rect(minX, minY, maxX - minX, maxY - minY);
	}

	List<Vector3> Samples()
	{
		const int steps = 32;
		List<Vector3> result = new List<Vector3>();
		RageSplinePoint[] pts = spline.points;
		for (int i = 0; i < pts.Length; i++)
		{
			RageSplinePoint a = pts[i], b = pts[(i + 1) % pts.Length];
			Vector3 p0 = a.point, p1 = a.point + a.outCtrl, p2 = b.point + b.inCtrl, p3 = b.point;
			for (int k = 0; k < steps; k++)
			{
				float t = k / (float)steps, u = 1f - t;
				result.Add(p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t));
			}
		}
		return result;
	}

	public RageSplineStyle GetStyle() { return style; }
	public void SetStyle(RageSplineStyle newStyle) { style = newStyle; }
	public void SetTextureOffset(Vector2 offset) { textureOffset = offset; }

	// Nothing is drawn and no collider is built: the points are the whole state.
	public void RefreshMesh() { }
	public void RefreshPhysics() { }
}
