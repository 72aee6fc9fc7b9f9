using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// A TDQuad with a Material
/// Size can be specified in local world units and uses
/// a scale multiplier on the material, or scale can be
/// multiplied on a pixel basis
/// </summary>

[ExecuteInEditMode]
public class TDQMaterial : TDQuad
{
	
	[SerializeField][HideInInspector]
	private TDBitmap.TransformModes transformMode;
	
	public enum SizeModes {
		Scale,
		Absolute
	}
   	
	[HideInInspector][SerializeField]
	private SizeModes sizeMode;
	
	[ExposeProperty]
	public SizeModes SizeMode
	{
		get {  return sizeMode;  }
		set
		{
			if (value != sizeMode)
			{
				// Read the scale under the old mode before switching, so SetScale can convert it
				// into the new mode's size units.
				Vector2 scale = GetScale();
				
				sizeMode = value;
				
				// preserve previous scale when switching modes
				SetScale(scale);
			}
		}
	}
	
	/**
	 * This is the size of the quad in pixels
	 */
	private Vector2 SizeInPixelsTransformed(TDBitmap.TransformModes transfromMode)
	{
		// if flipped or rotated, perpendicular axes must also be
		// swapped for pixel perfect math
		if (transfromMode >= TDBitmap.TransformModes.FlippedX)
			return new Vector2(sizeInPixels.y, sizeInPixels.x);
		else return sizeInPixels;
	}
	
	public override Vector2 DefaultSize {
		get
		{
			return SizeInPixelsTransformed(transformMode);
		}
	}
		
	/**
	* WorldSize is defined here as the current actual world
	* resulting size of the sprite. This includes scaling in 
	* local units. So if anchor is upper left,
	* - (size.x, 0)... = (x + size.x, y) = at all points, x or y
	* are not less than quad x or y. findBestFrame works similarly in that 
	* frame.x + frame.w > quad.x + size.x, frame.y + frame.h > quad.y + size.y
	* 
	* This keeps our conventions for Center and BottomLeft anchors
	*/
	public override Vector2 WorldSize {
		get {
			
			if (sizeMode == SizeModes.Absolute) 
				return this.size;
			else
			{
				// Scale mode: size is a multiplier on texture pixels, e.g. a 64x32 texture with
				// size (2,1) gives a world size of 128x32.
				Vector2 worldSize = SizeInPixelsTransformed(transformMode);
				worldSize.x *= size.x;
				worldSize.y *= size.y;
				return worldSize;
			}
				
		}
		set
		{
			if (sizeMode == SizeModes.Absolute)
			{
				// absolute sizing
				// size was determined by WORLD width and height, we can directly set the size
				if (value != size)
				{
					this.size = value;
					this.UpdateVerts();
				}
			}
			else
			{
				// scale mode
				Vector2 scale = SizeInPixelsTransformed(transformMode);
				// Inverse of the getter: world 128x32 on a 64x32 texture gives size (2,1). A zero
				// pixel dimension gives infinity or NaN.
				scale.x = value.x / scale.x;
				scale.y = value.y / scale.y;
				
				// Goes through the Size property rather than the field, unlike absolute mode,
				// which sets the field and calls UpdateVerts directly.
				if (scale != size)
					this.Size = scale;
			}
		}
	}
	
	/**
	 * Gets "size" in terms of pixel multiplier, or scale
	 * based on sizemode
	 */
	public Vector2 GetScale()
	{
		Vector2 scale;
		switch(sizeMode)
		{
			case SizeModes.Scale:
			{
				scale = size;
				break;
			}
			
			// Absolute mode: divide world size by pixel size, e.g. size 128 over 64 pixels is
			// scale 2.
			default:
			{
				Vector2 pixelsTransformed = SizeInPixelsTransformed(transformMode);
				scale.x = size.x / pixelsTransformed.x;
				scale.y = size.y / pixelsTransformed.y;
				break;
			}
		}
		
		return scale;
	}
	
	/**
	 * Sets "size" in terms of pixel multiplier, or scale
	 * based on sizemode
	 */
	private void SetScale(Vector2 scale)
	{
		// sizemode can only be absolute or scale according
		// to the enum
		if (sizeMode == SizeModes.Scale)
		{
			size = scale;
		}
		else
		{
			Vector2 sizePixelsTransformed = SizeInPixelsTransformed(transformMode);
			size.x = scale.x * sizePixelsTransformed.x;
			size.y = scale.y * sizePixelsTransformed.y;
		}
	}
	
	// material needed to initialize
	[SerializeField][HideInInspector]
	private Material material;
	
	[ExposeProperty]
	public Material Material
	{
		get {  return material;  }
		set
		{
			if (material != value)
			{
				material = value;
				
				// Pixel size must be refreshed before the mesh is rebuilt, since sizing in scale
				// mode depends on it.
				UpdateSizeInPixels();
			
				UpdateFromMaterial();
			}
		}
	}
	
	// Keep track of how large this material's texture is in
	// pixels
    private Vector2 sizeInPixels = Vector2.one;
   
	/**
	 * Check if material is loaded, update sizeInPixel
	 */
	void UpdateSizeInPixels()
	{
		if (material != null && material.mainTexture != null)
		{
            // Texture tiling scales the pixel size, e.g. a 256-wide texture with
            // mainTextureScale.x 0.5 gives 128.
            sizeInPixels.x = material.mainTexture.width * material.mainTextureScale.x;
            sizeInPixels.y = material.mainTexture.height * material.mainTextureScale.y;
		} 
		else
		{
            // Without a texture, one pixel per unit keeps the scale math finite.
            sizeInPixels = Vector2.one;
		}
	}
	
	[NonSerialized]
	protected Vector2[] uvs;
	
	private Vector3 width, height;
	    
	public override void Awake()
	{
		vertices = new Vector3[4];
		
		// UV order matches the vertex order: upper left, upper right, lower left, lower right.
		uvs = new Vector2[] {
            new Vector2(0, 1), Vector2.one,
            Vector2.zero, new Vector2(1, 0)
    	};
		
		// Four indices drawn as a triangle strip give the two triangles of the quad.
		indices = new int[] { 0, 1, 2, 3 };
		
		SetupLinkToMesh();
	}
	
	// Use this for initialization
	public override void Start () {
		
		UpdateSizeInPixels();
		
		if (material != null)
		{
			UpdateFromMaterial();
		}
		
		Started = true;
	}
	
	[NonSerialized]
	bool showDebugLogging = true;
	
	void DebugLog(string message)
	{
		if (showDebugLogging)
			Debug.Log(message);
	}
	
	public override void UpdateAfterEdit()
	{
		UpdateFromMaterial();	
	}
    
	public void UpdateFromMaterial()
	{
        if (material != null)
		{
			UpdateVerts();
			
	        // Mesh may not be linked yet; checked before each use.
	        if (mesh) mesh.RecalculateNormals();
			
			meshRenderer.enabled = true;
			meshRenderer.material = material;
		}
		else
		{
			// Without a material the quad is hidden instead of drawn with a stale material.
			meshRenderer.enabled = false;
		}
			
	}
	
	public override void UpdateVerts()
	{
		if (material == null || vertices == null)
			return;
		
		// The anchor is scaled by the size so the anchor point sits at the local origin; x is
		// negated to move left of it.
		Vector3 newCenter = anchorVector;
		
		newCenter.z = 1f; // patch for material holding weird layers how abbout z adjustment
		newCenter.x *= -size.x;
		newCenter.y *= size.y;
		
		// bitmap unit all at local 0 uses no sizing or scale
		width.Set(size.x, 0, 0);
		// Height is negative because vertices extend downward from the upper-left corner.
		height.Set(0, -size.y, 0);
		
		// in order from upper left, counterclockwise, to match findBestFrame
		vertices[0] = newCenter;
		vertices[1] = newCenter + width;
		vertices[2] = newCenter + height;
		vertices[3] = newCenter + height + width;
		
        if (mesh)
		{
			mesh.Clear();
			
	        mesh.vertices = vertices;
	        mesh.uv = uvs;
	        mesh.colors = Colors.colors;
	        mesh.SetTriangleStrip(indices, 0);
			
			// Extents come from size; height.y is negative, so it is negated for a positive y extent.
			bounds.extents = new Vector3(width.x / 2f, -height.y / 2f, depth * TDQuad.depthScale * .5f);
			bounds.center = new Vector3( (vertices[3].x + vertices[0].x) / 2f,
			(vertices[3].y + vertices[0].y) / 2f, depth * TDQuad.depthScale * .5f);
			mesh.bounds = bounds;
		}
    }
}
