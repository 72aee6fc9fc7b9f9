/*
 * Builds a Unity mesh that draws a TDBitmap from its atlas as a stretched or cropped quad, as a
 * tiled grid, or as border and corner pieces around an optional centre, chosen by the fill mode.
 * Each exposed property stores its serialized field only when the value changes, then reruns
 * UpdateFromBitmap. UpdateFromBitmap regenerates geometry through UpdateVerts, reassigns the atlas
 * material when its texture differs, and shows or hides the renderer. UpdateVerts fills the
 * vertices, uvs, colors and indices buffers sized by ClaimBuffers, using TileStrip and TileArea to
 * emit repeated quads, then uploads them and calls UpdateColors for per-vertex shading. Size is
 * read either as a multiplier on the bitmap's pixel size or as an absolute world size.
 */
#region

using System;
using UnityEngine;

#endregion

[ExecuteInEditMode]
public class TDQStretch : TDQuad {
	public enum FillModes {
		Stretch,
		Slice,
		Border,
		BorderFilled,
		CornerSlice,
		CornerBorder,
		CornerBorderFilled,
		Crop
	}

	public enum SizeModes {
		Scale,
		Absolute
	}

	#region EXPOSED MEMBERS

	/// <summary>
	/// These fields are changed through the matching properties below, which rebuild the mesh on
	/// change; assigning a field directly leaves the mesh as it was until the next rebuild.
	/// </summary>
	[SerializeField] [HideInInspector] private FillModes fillMode;
	[HideInInspector] [SerializeField] private TDBitmap.TransformModes transformMode;
	[HideInInspector] [SerializeField] private bool distributeTileErrorX;
	[HideInInspector] [SerializeField] private bool distributeTileErrorY;
	[HideInInspector] [SerializeField] private bool flipX;
	[HideInInspector] [SerializeField] private bool flipY;
	[HideInInspector] [SerializeField] private bool tileX;
	[SerializeField] [HideInInspector] private bool tileY;
	[SerializeField] [HideInInspector] private SizeModes sizeMode;
	[SerializeField] [HideInInspector] private TDBitmap bitmap;

	[ExposeProperty]
	public FillModes FillMode {
		get { return fillMode; }
		// Assigning the value the field already holds does nothing, so it causes no regeneration.
		set {
			if (value != fillMode) {
				fillMode = value;
				UpdateFromBitmap();
			}
		}
	}

	[ExposeProperty]
	public TDBitmap.TransformModes TransformMode {
		get { return transformMode; }
		set {
			if (value != transformMode) {
				transformMode = value;
				UpdateFromBitmap();
			}
		}
	}

	/// <summary>
	/// when tiling is enabled, always uniformly distribute error (TDBitmap.TilingError) along all instances
	/// </summary>
	[ExposeProperty]
	public bool DistributeTileErrorX {
		get { return distributeTileErrorX; }
		set {
			if (value != distributeTileErrorX) {
				distributeTileErrorX = value;
				UpdateFromBitmap();
			}
		}
	}

	/// <summary>
	/// when tiling is enabled, always uniformly distribute error (TDBitmap.TilingError) along all instances
	/// </summary>
	[ExposeProperty]
	public bool DistributeTileErrorY {
		get { return distributeTileErrorY; }
		set {
			if (value != distributeTileErrorY) {
				distributeTileErrorY = value;
				UpdateFromBitmap();
			}
		}
	}

	[ExposeProperty]
	public bool FlipX {
		get { return flipX; }
		set {
			if (value != flipX) {
				flipX = value;
				UpdateFromBitmap();
			}
		}
	}

	[ExposeProperty]
	public bool FlipY {
		get { return flipY; }
		set {
			if (value != flipY) {
				flipY = value;
				UpdateFromBitmap();
			}
		}
	}

	/// <summary>
	/// Axis 0 checks horizontal trimming and any other value checks vertical trimming. With no
	/// bitmap assigned it returns true, so tiling can be enabled before a bitmap exists;
	/// UpdateVerts clears it again later if the bitmap turns out to be trimmed.
	/// </summary>
	private bool CheckCanTile(int Axis) {
		if (bitmap != null) {
			bool istrimmed = false;
			if (Axis == 0)
				istrimmed = bitmap.isTrimmedX;
			else
				istrimmed = bitmap.isTrimmedY;
			if (istrimmed) {
				Debug.LogError("You can not tile a trimmed bitmap - setting tile to false on '" + name + "'");
				return false;
			}
		}
		return true;
	}

	[ExposeProperty]
	public bool TileX {
		get { return tileX; }
		set {
			if (tileX != value) {
				// Enabling tiling on a trimmed axis is refused and the field keeps its old false
				// value; disabling is always accepted.
				if (value && !CheckCanTile(0)) return;
				tileX = value;
				UpdateFromBitmap();
			}
		}
	}

	[ExposeProperty]
	public bool TileY {
		get { return tileY; }
		set {
			if (tileY != value) {
				if (value && !CheckCanTile(1)) return;
				tileY = value;
				UpdateFromBitmap();
			}
		}
	}

	[ExposeProperty]
	public SizeModes SizeMode {
		get { return sizeMode; }
		set {
			if (value != sizeMode) {
				// The current effective scale is read under the old mode and written back under
				// the new one, so the visible size is kept. Example: Scale mode, size (2,1),
				// scaleDefault (1,1) and a 64x32 pixel bitmap give GetScale (2,1); after switching
				// to Absolute, SetScale makes size (128,32). Without a bitmap the size is left as
				// it was.
				Vector2 currentScale = bitmap != null ? GetScale() : size;
				sizeMode = value;
				if (bitmap != null) SetScale(currentScale); //Scale remains the same if SizeMode changes
			}
		}
	}

	/// <summary>
	/// Pixel size after the transform mode, times scaleDefault; falls back to (1,1) when there is
	/// no bitmap.
	/// </summary>
	public override Vector2 DefaultSize {
		get {
			if (bitmap)
				return Vector2.Scale(bitmap.SizeInPixelsTransformed(transformMode), scaleDefault);
			else return new Vector2(1, 1);
		}
	}

	/// <summary>
	/// In Scale mode the world size is pixel size times size times scaleDefault, e.g. 64x32 pixels,
	/// size (2,1) and scaleDefault (0.01,0.01) give (1.28,0.32). Absolute mode returns size
	/// unchanged, and Scale mode with no bitmap returns (1,1).
	/// </summary>
	public override Vector2 WorldSize {
		get {
			if (sizeMode == SizeModes.Absolute)
				return size;
			else if (bitmap) {
				Vector2 worldSize = bitmap.SizeInPixelsTransformed(transformMode);
				worldSize.x *= size.x * scaleDefault.x;
				worldSize.y *= size.y * scaleDefault.y;
				return worldSize;
			}
			return Vector2.one;
		}
		set {
			// Absolute mode stores the world size directly and rebuilds only the vertices.
			if (sizeMode == SizeModes.Absolute) {
				if (value != size) {
					size = value;
					UpdateVerts();
				}
			} else {
				// Scale mode inverts the getter: the wanted world size is divided by pixel size
				// times scaleDefault, so (1.28,0.32) on the bitmap above gives back size (2,1).
				// Without a bitmap the value itself becomes the size.
				Vector2 newScale;
				if (bitmap) {
					Vector2 bitmapSize = bitmap.SizeInPixelsTransformed(transformMode);
					bitmapSize.x = value.x / (bitmapSize.x * scaleDefault.x);
					bitmapSize.y = value.y / (bitmapSize.y * scaleDefault.y);
					newScale = bitmapSize;
				} else {
					newScale = value;
				}
				// The new size goes through the inherited Size property, and only when it differs
				// from the current one.
				if (newScale != size) Size = newScale;
			}
		}
	}

	/// <summary>
	/// Scale in unity units (not pixels) that multiples TDBitmap when drawn at scale (1,1)
	/// </summary>
	[ExposeProperty]
	public Vector2 ScaleDefault {
		get { return scaleDefault; }
		set {
			if (value != scaleDefault) {
				// Only the geometry is rebuilt here; the material and renderer state are left
				// untouched.
				scaleDefault = value;
				UpdateVerts();
			}
		}
	}

	/// <summary>
	/// In Scale mode this is size times scaleDefault. In Absolute mode it is size divided by the
	/// transformed pixel size, and scaleDefault is not applied, e.g. size (128,32) on a 64x32
	/// bitmap gives (2,1). The Absolute branch reads the bitmap, so it needs one assigned.
	/// </summary>
	public Vector2 GetScale() {
		Vector2 result;
		if (sizeMode == SizeModes.Scale) {
			result = Vector2.Scale(size, scaleDefault);
		} else {
			Vector2 worldSize = bitmap.SizeInPixelsTransformed(transformMode);
			result.x = size.x / worldSize.x;
			result.y = size.y / worldSize.y;
		}
		return result;
	}

	/// <summary>
	/// Inverse of GetScale in the current mode: Scale mode divides by scaleDefault and Absolute
	/// mode multiplies by the pixel size. A GetScale/SetScale round trip in the same mode restores
	/// size when no component of scaleDefault or the pixel size is zero.
	/// </summary>
	private void SetScale(Vector2 scaleCombinedWithScaleDefault) {
		if (sizeMode == SizeModes.Scale) {
			size.x = scaleCombinedWithScaleDefault.x / scaleDefault.x;
			size.y = scaleCombinedWithScaleDefault.y / scaleDefault.y;
		} else {
			Vector2 worldSize = bitmap.SizeInPixelsTransformed(transformMode);
			size.x = scaleCombinedWithScaleDefault.x * worldSize.x;
			size.y = scaleCombinedWithScaleDefault.y * worldSize.y;
		}
	}

	[ExposeProperty]
	public TDBitmap Bitmap {
		get { return bitmap; }
		set {
			if (bitmap != value) {
				bitmap = value;
				UpdateFromBitmap();
			}
		}
	}

	#endregion

	#region MONOBEHAVIOUR

	/// <summary>
	/// Starts with single-quad buffers: 4 vertices and a 4-entry strip index list, taken from the
	/// bitmap if one is set.
	/// </summary>
	public override void Awake() {
		ClaimBuffers(4, 2);
		SetupLinkToMesh();
	}

	/// <summary>
	/// The mesh is only built here when a bitmap is present; otherwise the renderer stays as it is
	/// until a bitmap is assigned.
	/// </summary>
	public override void Start() {
		DebugLog("TestQuad Start.");
		if (bitmap != null) UpdateFromBitmap();
		Started = true;
	}

	#endregion

	private void DebugLog(string message) {
		if (showDebugLogging) Debug.Log(message);
	}

	public override void UpdateAfterEdit() {
		UpdateFromBitmap();
	}

	/// <summary>
	/// Geometry is rebuilt before normals are recalculated, so the normals match the new vertices.
	/// </summary>
	public void UpdateFromBitmap() {
		if (bitmap != null) {
			UpdateVerts();
			if (mesh) mesh.RecalculateNormals();
			if (meshRenderer) {
				// The material is replaced only when none is set or its main texture is not the
				// atlas texture, so a different material using the same texture is kept.
				if (meshRenderer.sharedMaterial == null || bitmap.Atlas.material.mainTexture != meshRenderer.sharedMaterial.mainTexture)
					meshRenderer.sharedMaterial = bitmap.Atlas.material;
				// The renderer follows this component's enabled flag, and is hidden entirely while
				// no bitmap is set.
				meshRenderer.enabled = enabled;
			}
		} else if (meshRenderer) meshRenderer.enabled = false;
	}

	/// <summary>
	/// The renderer can only be switched on while a bitmap is assigned.
	/// </summary>
	protected override void EnableRenderer(bool enabled) {
		base.EnableRenderer(enabled && (bitmap != null));
	}

	/// <summary>
	/// Rebuilt on every UpdateVerts and never serialized; after Crop or untiled Stretch it refers
	/// to the array returned by TransfomedVerts.
	/// </summary>
	[NonSerialized] protected Vector2[] uvs;
	/// <summary>
	/// In Crop and untiled Stretch this refers to Colors.colors itself, and UpdateColors checks for
	/// that case before writing into it.
	/// </summary>
	[NonSerialized] protected Color[] colors;
	/// <summary>
	/// Only written in its declaration, so DebugLog prints nothing unless this is set.
	/// </summary>
	private bool showDebugLogging;

	/// <summary>
	/// Scale in unity units (not pixels) that multiples TDBitmap when drawn at scale (1,1)
	/// </summary>
	[SerializeField] [HideInInspector] private Vector2 scaleDefault = Vector2.one;

	/// <summary>
	/// Vertex, color and UV arrays are reallocated only when the vertex count changes, so repeated
	/// rebuilds of the same shape reuse them.
	/// </summary>
	private void ClaimBuffers(int numVerts, int numTris) {
		if ((vertices == null) || (numVerts != vertices.Length)) {
			vertices = new Vector3[numVerts]; //z not modified in the calls to UpdateVerts(), can leave out of this if
			colors = new Color[numVerts]; //never changes after this - can leave out of if
		}
		if ((uvs == null) || (numVerts != uvs.Length)) {
			uvs = new Vector2[numVerts];
		}
		// A 4-vertex mesh uses a 4-entry triangle strip; any other count gets a plain triangle
		// list with numTris*3 entries.
		int indicesLength = (numVerts == 4) ? 4 : numTris * 3;
		if ((indices == null) || (numTris * 3 != indices.Length)) {
			if (indicesLength == 4) {
				if (bitmap != null)
					indices = bitmap.Indices;
				else
					indices = new int[] {0, 1, 2, 3};
			} else {
				indices = new int[indicesLength];
				// Two triangles per group of four vertices, laid out as (j,j+1,j+2) and
				// (j+2,j+1,j+3); for j=4 that gives 4,5,6,6,5,7. This matches the A,B,A',B' order
				// TileStrip writes, and the loop assumes the list length is a multiple of 6.
				for (int i = 0, j = 0; i < indicesLength; i += 6, j += 4) {
					indices[i] = j;
					indices[i + 1] = j + 1;
					indices[i + 2] = j + 2;
					indices[i + 3] = j + 2;
					indices[i + 4] = j + 1;
					indices[i + 5] = j + 3;
				}
			}
		}
	}

	/// <summary>
	/// Splits the edge from sourceVerts[0]/[1] towards sourceVerts[2] into repeats quads and writes
	/// four vertices per quad at destIndex, advancing it. Example: repeats 2.5 gives two full quads
	/// and one half-length quad, 12 vertices in total, which is 4*ceil(2.5).
	/// </summary>
	private void TileStrip(ref Vector3[] destVerts, ref Vector2[] destUVs, ref int destIndex,
	                       Vector3[] sourceVerts, Vector2[] sourceUVs, float repeats, bool Flip) {
		Vector3 A = sourceVerts[0];
		Vector3 B = sourceVerts[1];
		Vector3 right = sourceVerts[2] - sourceVerts[0];
		// A negative repeat count is treated as its magnitude.
		repeats = Mathf.Abs(repeats);
		right /= repeats;
		int whole = Mathf.FloorToInt(repeats);
		int uvOffset = 0;
		for (int i = 0; i < whole; i++) {
			destVerts[destIndex] = A; destUVs[destIndex] = sourceUVs[0 + uvOffset]; destIndex++;
			destVerts[destIndex] = B; destUVs[destIndex] = sourceUVs[1 + uvOffset]; destIndex++;
			// The UV pair alternates between indices 0,1 and 2,3. Without Flip it switches twice
			// per quad, so every quad runs 0,1 to 2,3; with Flip it switches once, so every second
			// quad runs 2,3 to 0,1 and appears mirrored.
			uvOffset = (uvOffset + 2) & 3;
			A += right;
			B += right;
			destVerts[destIndex] = A; destUVs[destIndex] = sourceUVs[0 + uvOffset]; destIndex++;
			destVerts[destIndex] = B; destUVs[destIndex] = sourceUVs[1 + uvOffset]; destIndex++;
			if (!Flip) uvOffset = (uvOffset + 2) & 3;
		}
		// The remaining fraction is emitted as a shorter quad whose UVs reach only that fraction
		// of the way across the image.
		float fraction = repeats - Mathf.Floor(repeats);
		if (fraction > 0) {
			destVerts[destIndex] = A; destUVs[destIndex] = sourceUVs[0 + uvOffset]; destIndex++;
			destVerts[destIndex] = B; destUVs[destIndex] = sourceUVs[1 + uvOffset]; destIndex++;
			right *= fraction;
			A += right;
			B += right;

			Vector2 uvRight = sourceUVs[2] - sourceUVs[0];
			uvRight *= fraction;
			// When the partial quad starts from the 2,3 end, its UV step points back towards 0,1
			// so the mirrored tile is cut from the correct side.
			if (uvOffset != 0) uvRight = -uvRight;
			destVerts[destIndex] = A; destUVs[destIndex] = sourceUVs[0 + uvOffset] + uvRight; destIndex++;
			destVerts[destIndex] = B; destUVs[destIndex] = sourceUVs[1 + uvOffset] + uvRight; destIndex++;
		}
	}

	/// <summary>
	/// Tiles a rectangle as columns along sourceVerts[0]-to-[1], each column tiled along [0]-to-[2]
	/// by TileStrip. The caller's sourceVerts and sourceUVs arrays are modified in place while the
	/// columns advance.
	/// </summary>
	private void TileArea(ref Vector3[] destVerts, ref Vector2[] destUVs, ref int destIndex,
	                      ref Vector3[] sourceVerts, ref Vector2[] sourceUVs, float sRepeatsf, float tRepeatsf) {
		Vector3 start = sourceVerts[0];
		Vector3 right = (sourceVerts[1] - start) / sRepeatsf;

		Vector2[] UVs = null;
		bool UVsFlipped = false;
		// With flipX, every second column uses the UV set with indices 0 and 1 swapped, and 2 and
		// 3 swapped, mirroring it horizontally.
		if (flipX) {
			UVs = new Vector2[4];
			for (int j = 0; j < 4; j++)
				UVs[j] = sourceUVs[j ^ 1];
		}

		Vector2[] uvs = sourceUVs;
		float whole = Mathf.Floor(sRepeatsf);
		for (int i = 0; i < whole; i++) {
			// Corners 1 and 3 are moved to one column width past 0 and 2, drawn, and then become
			// the next column's 0 and 2.
			sourceVerts[1] = sourceVerts[0] + right;
			sourceVerts[3] = sourceVerts[2] + right;
			TileStrip(ref destVerts, ref destUVs, ref destIndex, sourceVerts, uvs, tRepeatsf, flipY);
			sourceVerts[0] = sourceVerts[1];
			sourceVerts[2] = sourceVerts[3];
			if (flipX) {
				UVsFlipped = !UVsFlipped;
				uvs = UVsFlipped ? UVs : sourceUVs;
			}
		}
		float fraction = sRepeatsf - whole;
		if (fraction > 0) {
			sourceVerts[1] = sourceVerts[0] + (right * fraction);
			sourceVerts[3] = sourceVerts[2] + (right * fraction);
			Vector2 uvright = (sourceUVs[1] - sourceUVs[0]) * fraction;
			// The last partial column trims the caller's UVs in place, and the mirrored set is
			// trimmed from its own starting end.
			sourceUVs[1] = sourceUVs[0] + uvright;
			sourceUVs[3] = sourceUVs[2] + uvright;
			if (UVsFlipped) {
				UVs[1] = UVs[0] - uvright;
				UVs[3] = UVs[2] - uvright;
			}
			TileStrip(ref destVerts, ref destUVs, ref destIndex, sourceVerts, uvs, tRepeatsf, flipY);
		}
	}

	/// <summary>
	/// Does nothing without a bitmap, so the previous mesh stays in place.
	/// </summary>
	public override void UpdateVerts() {
		if (bitmap == null) return;

		if (bitmap != null) {
			// Trimmed axes cannot tile, so tiling is cleared directly here, bypassing the property
			// setters.
			if (bitmap.isTrimmedX) tileX = false;
			if (bitmap.isTrimmedY) tileY = false;
		}


		int numVertices = 4;
		Vector2 scale = GetScale();

		Vector3[] newVerts;
		Vector2[] newUVs;
		// Gives the four corners and UVs of the whole quad after scale, transform mode and anchor;
		// all fill modes derive their pieces from these.
		bitmap.TransfomedVerts(scale, transformMode, anchorVector, out newVerts, out newUVs);
		// Corners 0 and 3 are taken as opposite corners, with 0 left of and above 3 for positive
		// extents; z is half of depth times depthScale.
		Vector3 extents = new Vector3((newVerts[3].x - newVerts[0].x) / 2, (newVerts[0].y - newVerts[3].y) / 2, depth * TDQuad.depthScale * .5f);
		Vector3 center = new Vector3((newVerts[3].x + newVerts[0].x) / 2, (newVerts[3].y + newVerts[0].y) / 2, depth * TDQuad.depthScale * .5f);

		//Crop doesn't support tiling
		if (fillMode == FillModes.Crop) {
			vertices = newVerts;
			colors = Colors.colors;
			uvs = newUVs;
			// Crop keeps the transformed corners but multiplies each UV edge by the same scale, so
			// scale.x 0.5 shows only the first half of the image horizontally instead of squeezing
			// all of it.
			Vector2 Tu = uvs[1] - uvs[0];
			Vector2 Tv = uvs[2] - uvs[0];
			Tu.x *= scale.x; Tu.y *= scale.x;
			Tv.x *= scale.y; Tv.y *= scale.y;
			uvs[1] = uvs[0] + Tu;
			uvs[2] = uvs[0] + Tv;
			uvs[3] = uvs[2] + Tu;
			indices = bitmap.Indices;
		} else if (fillMode == FillModes.Stretch) {
			// An untiled quad, or one at unit scale, is drawn as the single transformed quad with
			// its strip indices.
			if (!tileX && !tileY || scale == Vector2.one) {
				vertices = newVerts;
				colors = Colors.colors;
				uvs = newUVs;
				indices = bitmap.Indices;
			} else {
				int yRepeatsCnt = 1;
				int yIndicesCnt = 2;
				if (tileY) {
					// Distributing the error rounds the repeat count to whole tiles: to an even
					// count of at least 2 when flipping, so mirrored pairs stay complete,
					// otherwise to at least 1. Example: 2.6 with flipY becomes 2, and 3.4 without
					// it becomes 3.
					if (distributeTileErrorY) {
						if (flipY) {
							scale.y = Mathf.Round(scale.y * .5f) * 2;
							if (scale.y < 2) scale.y = 2;
						} else {
							scale.y = Mathf.Round(scale.y);
							if (scale.y == 0) scale.y = 1;
						}
					}
					scale.y = Mathf.Abs(scale.y);
					// Partial tiles need their own quads, so counts round up: scale (2.5,1.5) with
					// no rounding gives ceil 2 rows and ceil 3 columns, 24 vertices and 12
					// triangles.
					yRepeatsCnt = Mathf.CeilToInt(scale.y);
					yIndicesCnt = 2 * yRepeatsCnt;
					numVertices = 4 * yRepeatsCnt;
					yRepeatsCnt = Mathf.FloorToInt(scale.y);
				} else
					scale.y = 1;
				int xRepeatsCnt = 1;
				if (tileX) {
					if (distributeTileErrorX) {
						if (flipX) {
							scale.x = Mathf.Round(scale.x * .5f) * 2;
							if (scale.x < 2) scale.x = 2;
						} else {
							scale.x = Mathf.Round(scale.x);
							if (scale.x == 0) scale.x = 1;
						}
					}
					scale.x = Mathf.Abs(scale.x);
					xRepeatsCnt = Mathf.CeilToInt(scale.x);
					numVertices *= xRepeatsCnt;
					yIndicesCnt *= xRepeatsCnt;
					xRepeatsCnt = Mathf.FloorToInt(scale.x);
				} else
					scale.x = 1;
				// The buffers are sized for the full grid before TileArea writes into them from
				// offset 0.
				ClaimBuffers(numVertices, yIndicesCnt);
				int offset = 0;
				TileArea(ref vertices, ref uvs, ref offset, ref newVerts, ref newUVs, scale.x, scale.y);
			}
		} else {
			// Relies on the enum order: CornerSlice, CornerBorder and CornerBorderFilled come
			// after the other border modes, and Crop was already handled above.
			bool extentsIsPixelsDef = (fillMode >= FillModes.CornerSlice);
			Vector2 extentsPixels;
			Rect szTransformed;
			Vector2 worldTile, uvTile;
			bitmap.TransformedGuides(scale, transformMode, scaleDefault, out szTransformed, out extentsPixels, out worldTile, out uvTile);
			// uvdX and uvdY are unit directions along the image's UV edges, scaled by worldTile;
			// multiplying a guide length by them gives the UV offset the code uses for that
			// length.
			Vector2 uvdX = newUVs[1] - newUVs[0];
			uvdX = uvdX.normalized;
			Vector2 uvDX = uvdX * uvTile.x;
			uvdX *= worldTile.x;
			Vector2 uvdY = newUVs[2] - newUVs[0];
			uvdY = uvdY.normalized;
			Vector2 uvDY = uvdY * uvTile.y;
			uvdY *= worldTile.y;

			Vector2 off = uvdX * szTransformed.xMin;
			Vector2 off2 = uvdY * szTransformed.yMin;
			Vector2 xy, zw;
			// In corner modes the right and bottom UV border is the extent minus the guide size;
			// in the other modes it is the guide's width and height.
			if (extentsIsPixelsDef) {
				xy = uvdX * (extentsPixels.x - szTransformed.width);
				zw = uvdY * (extentsPixels.y - szTransformed.height);
			} else {
				xy = uvdX * szTransformed.width;
				zw = uvdY * szTransformed.height;
			}
			uvDY *= 2;
			uvDX *= 2;

			Vector3 worldYdir = newVerts[2] - newVerts[0];
			float wHeight = worldYdir.magnitude;
			Vector3 worldXdir = newVerts[1] - newVerts[0];
			float wWidth = worldXdir.magnitude;

			float uvWidth, uvHeight;
			float innerWidth, innerHeight;
			// In corner modes the guide's width and height are the size of one repeat of the edge
			// strips, and the inner area is what remains after two corners.
			if (extentsIsPixelsDef) {
				if (szTransformed.width == 0)
					szTransformed.width = extentsPixels.x - szTransformed.x;
				uvWidth = szTransformed.width;
				innerWidth = wWidth - (extentsPixels.x - szTransformed.width) * 2;
				if (szTransformed.height == 0)
					szTransformed.height = extentsPixels.y - szTransformed.y;
				uvHeight = szTransformed.height;
				innerHeight = wHeight - (extentsPixels.y - szTransformed.height) * 2;
				// Except for CornerBorder, the guide is moved so it ends at the extent, and the UV
				// start offsets are recomputed from it.
				if (fillMode != FillModes.CornerBorder) {
					szTransformed.x = extentsPixels.x - szTransformed.width;
					szTransformed.y = extentsPixels.y - szTransformed.height;
					off = uvdX * szTransformed.xMin;
					off2 = uvdY * szTransformed.yMin;
				}
			} else {
				// In the other modes the guide's x and width are the left and right borders, so
				// the middle pixel width is the extent minus both. Example: extent 64, x 8, width
				// 8 give a 48-pixel middle and an inner width of the world width minus 16.
				innerWidth = szTransformed.x + szTransformed.width;
				uvWidth = extentsPixels.x - innerWidth;
				innerHeight = szTransformed.y + szTransformed.height;
				uvHeight = extentsPixels.y - innerHeight;
				innerWidth = wWidth - innerWidth;
				innerHeight = wHeight - innerHeight;
			}
			// When the quad is narrower than its borders, the middle collapses to zero and the
			// borders shrink to fit. Example: world width 10 with borders 8 and 8 gives a ratio of
			// 0.625 and borders of 5 each.
			if (innerWidth < 0) {
				innerWidth = 0;
				float ratio;
				if (extentsIsPixelsDef) {
					ratio = wWidth / ((extentsPixels.x - szTransformed.width) * 2);
					extentsPixels.x *= ratio;
				} else {
					ratio = wWidth / (szTransformed.x + szTransformed.width);
				}
				szTransformed.x *= ratio;
				szTransformed.width *= ratio;
			}
			if (innerHeight < 0) {
				innerHeight = 0;
				float ratio;
				if (extentsIsPixelsDef) {
					ratio = wHeight / ((extentsPixels.y - szTransformed.height) * 2);
					extentsPixels.y *= ratio;
				} else {
					ratio = wHeight / (szTransformed.y + szTransformed.height);
				}
				szTransformed.y *= ratio;
				szTransformed.height *= ratio;
			}

			// After normalising, the world directions turn guide lengths directly into world
			// offsets for the borders.
			worldXdir /= wWidth;
			worldYdir /= wHeight;

			Vector3 offset = worldXdir * szTransformed.x;
			Vector3 offset2 = worldYdir * szTransformed.y;

			Vector3 side, other;
			if (extentsIsPixelsDef) {
				side = worldXdir * (extentsPixels.x - szTransformed.width);
				other = worldYdir * (extentsPixels.y - szTransformed.height);
			} else {
				side = worldXdir * szTransformed.width;
				other = worldYdir * szTransformed.height;
			}
			// Each column needs a top piece, a bottom piece and one 4-vertex quad per vertical
			// repeat of the middle.
			numVertices = 2 * 4;
			int NumYVertices = 1;
			float yRepeats = 1;
			if (tileY) {
				// Vertical repeats are the inner height divided by one tile height, rounded the
				// same way as in Stretch when distributing the error.
				yRepeats = innerHeight / uvHeight;
				if (distributeTileErrorY) {
					if (flipY) {
						yRepeats = Mathf.Round(yRepeats * .5f) * 2;
						if (yRepeats < 2) yRepeats = 2;
					} else {
						yRepeats = Mathf.Round(yRepeats);
						if (yRepeats == 0) yRepeats = 1;
					}
					innerHeight *= uvHeight;
				}
				NumYVertices = Mathf.CeilToInt(yRepeats);
			}
			numVertices += NumYVertices * 4;
			int topBottomStripIndicies = numVertices;

			int NumXVertices = 1;
			float xRepeats = 1;
			if (tileX) {
				xRepeats = innerWidth / uvWidth;
				if (distributeTileErrorX) {
					if (flipX) {
						xRepeats = Mathf.Round(xRepeats * .5f) * 2;
						if (xRepeats < 2) xRepeats = 2;
					} else {
						xRepeats = Mathf.Round(xRepeats);
						if (xRepeats == 0) xRepeats = 1;
					}
				}
				NumXVertices = Mathf.CeilToInt(xRepeats);
			}
			// Border modes add top and bottom strips of horizontal repeats, plus one centre quad
			// when filled, and then keep only a left and a right column. The slice modes keep
			// every middle column instead.
			if (fillMode != FillModes.Slice && fillMode != FillModes.CornerSlice) {
				numVertices += 4 * NumXVertices * 2;
				if ((fillMode == FillModes.BorderFilled) || (fillMode == FillModes.CornerBorderFilled)) {
					numVertices += 4;
				}
				NumXVertices = 0;
			}
			// Slice ends up with columns equal to the horizontal repeats plus two, and border
			// modes with exactly two.
			numVertices += topBottomStripIndicies * (NumXVertices + 1);
			// Half the vertex count is two triangles per 4-vertex quad.
			ClaimBuffers(numVertices, numVertices / 2);
			//Yeah, this switch statement is nasty - mostly because the stupid drawing functions
			//operate in the output buffer vertices and uvs.
			switch (fillMode) {
				case FillModes.Border:
				case FillModes.BorderFilled:
				case FillModes.Slice:
					int i = 0;
					// Column 0 is the left border, the next NumXVertices columns are the middle
					// tiles, and the last column is the right border.
					for (int j = 0, jl = NumXVertices + 2; j < jl; j++) {
						Vector2 uvSepUp = off - uvDX;
						int offset3 = 0;
						Vector3[] vs;
						Vector2[] us;
						// When the middle has more than one piece, its corners go into a temporary
						// array for TileStrip; with exactly one piece they are written straight
						// into the output after the top piece's four vertices.
						if (NumYVertices != 1) {
							vs = new Vector3[4];
							us = new Vector2[4];
						} else {
							offset3 = i + 4;
							vs = vertices;
							us = uvs;
						}
						vs[offset3] = newVerts[0] + offset2; us[offset3] = newUVs[0] + off2; offset3++;
						vs[offset3] = vs[offset3 - 1] + offset; us[offset3] = us[offset3 - 1] + uvSepUp; offset3++;
						vs[offset3] = newVerts[2] - other; us[offset3] = newUVs[2] - zw; offset3++;
						vs[offset3] = vs[offset3 - 1] + offset; us[offset3] = us[offset3 - 1] + uvSepUp; offset3++;

						// The top piece shares its lower edge with the middle piece's upper edge,
						// with a uvDY adjustment applied to the UVs.
						vertices[i] = newVerts[0]; uvs[i] = newUVs[0]; i++;
						vertices[i] = newVerts[0] + offset; uvs[i] = uvs[i - 1] + uvSepUp; i++;
						vertices[i] = vs[offset3 - 4]; uvs[i] = us[offset3 - 4] - uvDY; i++;
						vertices[i] = vs[offset3 - 3]; uvs[i] = uvs[i - 1] + uvSepUp; i++;

						if (NumYVertices != 1) {
							if (NumYVertices > 1)
								TileStrip(ref vertices, ref uvs, ref i, vs, us, yRepeats, flipY);
						} else {
							i = offset3;
						}

						vertices[i] = vs[offset3 - 2]; uvs[i] = us[offset3 - 2] + uvDY; i++;
						vertices[i] = vs[offset3 - 1]; uvs[i] = uvs[i - 1] + uvSepUp; i++;
						vertices[i] = newVerts[2]; uvs[i] = newUVs[2]; i++;
						vertices[i] = vertices[i - 1] + offset; uvs[i] = uvs[i - 1] + uvSepUp; i++;
						// The next column starts where this one ended.
						newVerts[0] += offset; newVerts[2] += offset;
						// After the left border the UV start moves past it, and the step switches
						// to one middle tile's world and UV width.
						if (j == 0) {
							newUVs[0] += off;
							newUVs[2] += off;
							offset = worldXdir * (innerWidth / xRepeats);
							off = uvdX * uvWidth;
						}
						// The last middle column gets only the fractional step, e.g. xRepeats 2.5
						// with 3 columns scales it by 0.5.
						if (j == jl - 3) {
							if (NumXVertices != xRepeats) {
								offset *= (xRepeats + 1 - NumXVertices);
								off *= (xRepeats + 1 - NumXVertices);
							}
						} else if (j == jl - 2) {
							// After the last middle column, border modes emit the tiled top and
							// bottom strips and the optional centre, then the step is set up for
							// the right border.
							if ((fillMode != FillModes.Slice) && (xRepeats > 0)) {
								Vector3[] bvs = new Vector3[4];
								Vector2[] buvs = new Vector2[4];
								bvs[0] = newVerts[0] + offset2; bvs[1] = newVerts[0];
								bvs[3] = newVerts[1] - side; bvs[2] = bvs[3] + offset2;
								buvs[0] = newUVs[0] + off2 - uvDY; buvs[1] = newUVs[0];
								buvs[3] = newUVs[1] - xy; buvs[2] = buvs[3] + off2 - uvDY;
								TileStrip(ref vertices, ref uvs, ref i, bvs, buvs, xRepeats, flipX);
								bvs[0] = newVerts[2]; bvs[1] = newVerts[2] - other;
								bvs[2] = newVerts[3] - side; bvs[3] = bvs[2] - other;
								buvs[0] = newUVs[2]; buvs[1] = newUVs[2] - zw + uvDY;
								buvs[2] = newUVs[3] - xy; buvs[3] = buvs[2] - zw + uvDY;
								TileStrip(ref vertices, ref uvs, ref i, bvs, buvs, xRepeats, flipX);

								if (fillMode == FillModes.BorderFilled) {
									vertices[i] = newVerts[0] + offset2; uvs[i] = newUVs[0] + off2; i++;
									vertices[i] = newVerts[1] - side + offset2; uvs[i] = newUVs[1] - xy + off2; i++;
									vertices[i] = newVerts[2] - other; uvs[i] = newUVs[2] - zw; i++;
									vertices[i] = newVerts[3] - other - side; uvs[i] = newUVs[3] - xy - zw; i++;
								}
							}
							newVerts[0] = newVerts[1] - side;
							newUVs[0] = newUVs[1] - xy + uvDX;
							newVerts[2] = newVerts[3] - side;
							newUVs[2] = newUVs[3] - xy + uvDX;
							offset = side;
							off = xy;
						}
					}
					break;
				case FillModes.CornerBorder:
				case FillModes.CornerSlice:
				case FillModes.CornerBorderFilled:
					// Corner modes draw the left corners, left edge, right corners, right edge,
					// top and bottom strips, then the centre.
					int Offset = 0;
					Vector2 topSepUp = xy - uvDX;
					// Every corner samples the same UV region starting at newUVs[0]; the lower
					// corners swap its top and bottom UVs, and the right corners swap left and
					// right, so one image corner is mirrored into all four.
					vertices[Offset] = newVerts[0]; uvs[Offset] = newUVs[0]; Offset++;
					vertices[Offset] = newVerts[0] + side; uvs[Offset] = uvs[Offset - 1] + topSepUp; Offset++;
					vertices[Offset] = newVerts[0] + other; uvs[Offset] = newUVs[0] + zw - uvDY; Offset++;
					vertices[Offset] = vertices[Offset - 1] + side; uvs[Offset] = uvs[Offset - 1] + topSepUp; Offset++;
					vertices[Offset] = newVerts[2] - other; uvs[Offset] = newUVs[0] + zw - uvDY; Offset++;
					vertices[Offset] = vertices[Offset - 1] + side; uvs[Offset] = uvs[Offset - 1] + topSepUp; Offset++;
					vertices[Offset] = newVerts[2]; uvs[Offset] = newUVs[0]; Offset++;
					vertices[Offset] = vertices[Offset - 1] + side; uvs[Offset] = uvs[Offset - 1] + topSepUp; Offset++;
					int cornerOffset = 0;
					Vector3[] vs2;
					Vector2[] uvs2;
					// The edge between the two corners uses the same choice as the slice columns:
					// a temporary array for TileStrip, or direct writes when it is one piece.
					if (NumYVertices != 1) {
						vs2 = new Vector3[4];
						uvs2 = new Vector2[4];
					} else {
						cornerOffset = Offset;
						vs2 = vertices;
						uvs2 = uvs;
					}
					vs2[cornerOffset] = vertices[Offset - 6]; uvs2[cornerOffset] = uvs[Offset - 6] + uvDY; cornerOffset++;
					vs2[cornerOffset] = vs2[cornerOffset - 1] + offset; uvs2[cornerOffset] = uvs2[cornerOffset - 1] + off - uvDX; cornerOffset++;
					vs2[cornerOffset] = vertices[Offset - 4]; uvs2[cornerOffset] = newUVs[2]; cornerOffset++;
					vs2[cornerOffset] = vs2[cornerOffset - 1] + offset; uvs2[cornerOffset] = uvs2[cornerOffset - 1] + off - uvDX; cornerOffset++;
					if (NumYVertices != 1) {
						if (NumYVertices > 1)
							TileStrip(ref vertices, ref uvs, ref Offset, vs2, uvs2, yRepeats, flipY);
					} else {
						Offset = cornerOffset;
					}

					vertices[Offset] = newVerts[1] - side; uvs[Offset] = newUVs[0] + topSepUp; Offset++;
					vertices[Offset] = newVerts[1]; uvs[Offset] = newUVs[0]; Offset++;
					// Right-side vertices are written second-slot first so the image is mirrored
					// horizontally while the A,B,A',B' winding order is kept.
					vertices[Offset + 1] = newVerts[1] + other; uvs[Offset + 1] = newUVs[0] + zw - uvDY;
					vertices[Offset] = vertices[Offset + 1] - side; uvs[Offset] = uvs[Offset + 1] + topSepUp;
					Offset += 2;
					vertices[Offset + 1] = newVerts[3] - other; uvs[Offset + 1] = newUVs[0] + zw - uvDY;
					vertices[Offset] = vertices[Offset + 1] - side; uvs[Offset] = uvs[Offset + 1] + topSepUp;
					Offset += 2;
					vertices[Offset + 1] = newVerts[3]; uvs[Offset + 1] = newUVs[0];
					vertices[Offset] = vertices[Offset + 1] - side; uvs[Offset] = uvs[Offset + 1] + topSepUp;
					Offset += 2;
					if (NumYVertices != 1) {
						cornerOffset = 0;
					} else {
						cornerOffset = Offset;
						vs2 = vertices;
						uvs2 = uvs;
					}
					// The right edge starts from the vertices just written for the right corners,
					// using the same mirrored order.
					vs2[cornerOffset + 1] = vertices[Offset - 5];
					uvs2[cornerOffset + 1] = uvs[Offset - 5] + uvDY;
					vs2[cornerOffset] = vs2[cornerOffset + 1] - offset;
					uvs2[cornerOffset] = uvs2[cornerOffset + 1] + off - uvDX;
					cornerOffset += 2;
					vs2[cornerOffset + 1] = vertices[Offset - 3];
					uvs2[cornerOffset + 1] = newUVs[2];
					vs2[cornerOffset] = vs2[cornerOffset + 1] - offset;
					uvs2[cornerOffset] = uvs2[cornerOffset + 1] + off - uvDX;
					cornerOffset += 2;
					if (NumYVertices != 1) {
						if (NumYVertices > 1)
							TileStrip(ref vertices, ref uvs, ref Offset, vs2, uvs2, yRepeats, flipY);
					} else {
						Offset = cornerOffset;
					}

					// The top strip runs between the corners and is tiled horizontally.
					Vector3[] bs = new Vector3[4];
					Vector2[] buvs2 = new Vector2[4];
					bs[1] = newVerts[0] + side; bs[0] = bs[1] + offset2; bs[3] = newVerts[1] - side; bs[2] = bs[3] + offset2;
					buvs2[1] = newUVs[0] + xy; buvs2[0] = buvs2[1] + off2 - uvDY;
					buvs2[3] = newUVs[1]; buvs2[2] = buvs2[3] + off2 - uvDY;
					TileStrip(ref vertices, ref uvs, ref Offset, bs, buvs2, xRepeats, flipX);
					// The bottom strip swaps the top strip's vertical UVs, mirroring it
					// vertically.
					bs[0] = newVerts[2] + side; bs[1] = bs[0] - offset2; bs[2] = newVerts[3] - side; bs[3] = bs[2] - offset2;
					buvs2[0] = newUVs[0] + xy; buvs2[1] = buvs2[0] + off2 - uvDY;
					buvs2[2] = newUVs[1]; buvs2[3] = buvs2[2] + off2 - uvDY;
					TileStrip(ref vertices, ref uvs, ref Offset, bs, buvs2, xRepeats, flipX);


					if (fillMode == FillModes.BorderFilled) {
						vertices[Offset] = newVerts[0] + offset2; uvs[Offset] = newUVs[0] + off2; Offset++;
						vertices[Offset] = newVerts[1] - side + offset2; uvs[Offset] = newUVs[1] - xy + off2; Offset++;
						vertices[Offset] = newVerts[2] - other; uvs[Offset] = newUVs[2] - zw; Offset++;
						vertices[Offset] = newVerts[3] - other - side; uvs[Offset] = newUVs[3] - xy - zw; Offset++;
					}
					// CornerSlice tiles the centre across both axes through TileArea;
					// CornerBorderFilled writes one stretched centre quad straight into the
					// output.
					if (fillMode != FillModes.CornerBorder) {
						if (fillMode == FillModes.CornerSlice) {
							cornerOffset = 0;
							vs2 = new Vector3[4];
							uvs2 = new Vector2[4];
						} else {
							cornerOffset = Offset;
							vs2 = vertices;
							uvs2 = uvs;
						}
						vs2[cornerOffset] = newVerts[0] + side + other; uvs2[cornerOffset] = newUVs[0] + xy + zw; cornerOffset++;
						vs2[cornerOffset] = newVerts[1] - side + other; uvs2[cornerOffset] = newUVs[1] + zw; cornerOffset++;
						vs2[cornerOffset] = newVerts[2] + side - other; uvs2[cornerOffset] = newUVs[2] + xy; cornerOffset++;
						vs2[cornerOffset] = newVerts[3] - side - other; uvs2[cornerOffset] = newUVs[3]; cornerOffset++;
						if (fillMode == FillModes.CornerSlice) {
							TileArea(ref vertices, ref uvs, ref Offset, ref vs2, ref uvs2, xRepeats, yRepeats);
						} else {
							Offset = cornerOffset;
						}
					}
					break;
			}
		}
		// Clear comes first so the new vertex count can differ from the old index data without a
		// mismatch.
		if (mesh) {
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.uv = uvs;
			UpdateColors();
			// Four indices always come from the single-quad path and are drawn as a strip; any
			// other count is a triangle list.
			if (indices.Length == 4)
				mesh.SetTriangleStrip(indices, 0);
			else
				mesh.SetTriangles(indices, 0);
			// The bounds come from the untiled corners computed before any tiling.
			bounds.extents = extents;
			bounds.center = center;
			mesh.bounds = bounds;
		}
	}

	/// <summary>
	/// Skipped when colors is the same array as Colors.colors or is null, so in those cases the
	/// assigned colors are sent to the mesh unchanged.
	/// </summary>
	public override void UpdateColors() {
		if (colors != Colors.colors && (colors != null)) {
			switch (Colors.shadingType) {
				case QuadColors.Types.SingleColor:
					// A single color fills every vertex.
					Color color = Colors.colors[0];
					for (int i = 0; i < colors.Length; i++)
						colors[i] = color;
					break;
				case QuadColors.Types.HorizontalGradient:
					Color c0 = Colors.colors[0];
					Color c1 = Colors.colors[1];
					// The blend factor is vertex x over the world width, e.g. x 0.5 on a width of
					// 2 gives 0.25; Color.Lerp clamps it, so vertices left of x 0 get the first
					// color.
					float maxX = 1.0f / WorldSize.x;
					for (int i = 0; i < colors.Length; i++) {
						float lerpValue = vertices[i].x * maxX;
						colors[i] = Color.Lerp(c0, c1, lerpValue);
					}
					break;
				case QuadColors.Types.VerticalGradient:
					Color cTop = Colors.colors[0];
					Color cBottom = Colors.colors[2];
					// The factor is minus y over the height, so y 0 takes colors[0] and y at minus
					// the height takes colors[2].
					float maxY = -1.0f / WorldSize.y;
					for (int i = 0; i < colors.Length; i++) {
						float lerpValue = vertices[i].y * maxY;
						colors[i] = Color.Lerp(cTop, cBottom, lerpValue);
					}
					break;
				case QuadColors.Types.FourColors:
					Color cTopLeft = Colors.colors[0];
					Color cTopRight = Colors.colors[1];
					Color cLowLeft = Colors.colors[2];
					Color cLowRight = Colors.colors[3];
					// Colors 0 and 1, and colors 2 and 3, are each blended by x, and those two
					// results are then blended by y.
					float maxXQuad = 1.0f / WorldSize.x;
					float maxYQuad = -1.0f / WorldSize.y;
					for (int i = 0; i < colors.Length; i++) {
						float xLerpValue = vertices[i].x * maxXQuad;
						Color colorLeft = Color.Lerp(cTopLeft, cTopRight, xLerpValue);
						Color colorRight = Color.Lerp(cLowLeft, cLowRight, xLerpValue);
						float yLerpValue = vertices[i].y * maxYQuad;
						colors[i] = Color.Lerp(colorLeft, colorRight, yLerpValue);
					}
					break;
			}
		}
		// Colors are only assigned once the mesh has vertices.
		if (mesh && mesh.vertexCount > 0)
			mesh.colors = colors;
	}
}
