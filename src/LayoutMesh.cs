/*
 * Sizes a mesh to its layout rect. RequestSize reads the renderer's bounds with the transform's
 * scale divided out, and SetRect scales the transform so those bounds fill the rect. UpdateVisible
 * toggles the MeshRenderer that Start looks up.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LayoutMesh : LayoutSize {
	public bool scaleZ = false;
	
	public MeshRenderer meshRenderer;
	public Mesh mesh;
	
	Vector2 meshSize = Vector2.one;
	
	Bounds previousBounds;
	
	public override Vector2 RequestSize (Vector2 availiableSize)
	{
		Vector2 requestSize;
		if(renderer != null)
		{
			// A near-zero scale cannot be divided out, so the bounds are read with the local scale
			// temporarily set to 1.
			if(transform.lossyScale.x <= 0.0001f || transform.lossyScale.y <= 0.0001f)
			{
				Vector3 prevscale = transform.localScale;
				transform.localScale = Vector3.one;
				meshSize.x = Mathf.Abs(renderer.bounds.size.x);
				meshSize.y = Mathf.Abs(renderer.bounds.size.y);
				transform.localScale = prevscale;
			}
			else
			{
				meshSize.x = Mathf.Abs(renderer.bounds.size.x / transform.lossyScale.x);
				meshSize.y = Mathf.Abs(renderer.bounds.size.y / transform.lossyScale.y);
			}
			// A zero extent is replaced by a tiny value so that SetRect's division stays finite.
			if(meshSize.x == 0.0f)
			{
				meshSize.x = 1e-16f;
			}
			if(meshSize.y == 0.0f)
			{
				meshSize.y = 1e-16f;
			}
			requestSize.x = Mathf.Min(availiableSize.x, meshSize.x);
			requestSize.y = Mathf.Min(availiableSize.y, meshSize.y);
		}
		else
		{
			requestSize = new Vector2(1.0f, 1.0f);
		}
		return requestSize;
		
	}
	
	public override void SetRect (Rect rectangle)
	{
		
		// Example: mesh 2 wide and rect 5 wide gives scaleX 2.5; a zero scale is nudged above
		// zero.
		float scaleX = rectangle.width / meshSize.x;
		float scaleY = rectangle.height / meshSize.y;
		
		if(scaleX == 0.0f)
		{
			scaleX = 0.000001f;
		}
		if(scaleY == 0.0f)
		{
			scaleY = 0.000001f;
		}
		// Depth scales by the average of the other two axes only when scaleZ is set.
		float scaleZ = (this.scaleZ) ? (scaleX + scaleY) / 2.0f : 1.0f;

		transform.localScale = new Vector3(scaleX, scaleY, scaleZ);

		base.SetRect (rectangle);
	}
	
	void UpdateComponentLinks()
	{
		meshRenderer = gameObject.GetComponent<MeshRenderer>();
		MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
		if(meshFilter != null)
		{
			mesh = meshFilter.sharedMesh;
		}
		else 
		{
			mesh = null;
		}
	}
	
	void Start()
	{
		UpdateComponentLinks();
	}
	
	protected override void UpdateVisible (bool visible)
	{
		if(meshRenderer)
		{
			meshRenderer.enabled = visible;
		}
	}
}
