using UnityEngine;

namespace TDLib.Bitmaps
{
	/// <summary>
	/// A bitmap of the TD library: a region of an atlas texture. It knows its size in texels, the part
	/// left after trimming its empty border, and its slice guides, and computes the quad geometry that
	/// TDQStretch, TDQMaterial and FESliderBar draw it with, turned by a TransformModes.
	/// Without an atlas it draws from a blank one.
	/// </summary>
	public class TDBitmap : ScriptableObject
	{
		/// <summary>
		/// None draws the bitmap as it is. FlippedX and FlippedY lay it on its side (x and y swap):
		/// FlippedX mirrors it about the top-left to bottom-right diagonal, FlippedY about the other one.
		/// </summary>
		public enum TransformModes { None, FlippedX, FlippedY }

		[SerializeField] TDAtlas atlas;
		/// <summary>The texels of the bitmap in the atlas texture, in UV space.</summary>
		public Rect uvRect = new Rect(0, 0, 1, 1);
		/// <summary>Untrimmed size in texels.</summary>
		public Vector2 sizeInTexels = Vector2.one;
		/// <summary>What is left after trimming, in texels from the top-left of the untrimmed frame; zero size = untrimmed.</summary>
		public Rect trimRect;
		/// <summary>Slice borders in texels: x left, y top, width right, height bottom.</summary>
		public Rect guides;

		public TDAtlas Atlas
		{
			get
			{
				if (atlas == null)
				{
					atlas = ScriptableObject.CreateInstance<TDAtlas>();
					atlas.name = "blank";
				}
				if (atlas.material == null)
				{
					atlas.material = new Material(Shader.Find("Unlit/Transparent"));
				}
				return atlas;
			}
		}

		public Vector2 SizeInTexels { get { return sizeInTexels; } }
		public bool isTrimmedX { get { return trimRect.width > 0 && trimRect.width < sizeInTexels.x; } }
		public bool isTrimmedY { get { return trimRect.height > 0 && trimRect.height < sizeInTexels.y; } }

		/// <summary>Four vertices as a triangle strip: top-left, top-right, bottom-left, bottom-right.</summary>
		public int[] Indices { get { return new int[] { 0, 1, 2, 3 }; } }

		public Vector2 SizeInPixelsTransformed(TransformModes mode)
		{
			return mode >= TransformModes.FlippedX ? new Vector2(sizeInTexels.y, sizeInTexels.x) : sizeInTexels;
		}

		/// <summary>
		/// A rect given in texels of the untrimmed frame, as it lies once the bitmap is transformed.
		/// </summary>
		Rect TransformRect(Rect r, TransformModes mode)
		{
			if (mode == TransformModes.FlippedX)
				return new Rect(r.y, r.x, r.height, r.width);
			if (mode == TransformModes.FlippedY)
				return new Rect(sizeInTexels.y - r.y - r.height, sizeInTexels.x - r.x - r.width, r.height, r.width);
			return r;
		}

		/// <summary>
		/// The quad of the bitmap at scale (world units per texel), placed so that anchor (0..1 from the
		/// top-left) sits at the origin; a trimmed bitmap covers only its trimmed part of the frame.
		/// </summary>
		public void TransfomedVerts(Vector2 scale, TransformModes mode, Vector2 anchor, out Vector3[] verts, out Vector2[] uvs)
		{
			Vector2 frame = SizeInPixelsTransformed(mode);
			Rect part = (trimRect.width > 0 && trimRect.height > 0) ? trimRect : new Rect(0, 0, sizeInTexels.x, sizeInTexels.y);
			part = TransformRect(part, mode);
			Vector3 topLeft = new Vector3((part.x - anchor.x * frame.x) * scale.x, (anchor.y * frame.y - part.y) * scale.y, 0);
			Vector3 right = new Vector3(part.width * scale.x, 0, 0);
			Vector3 down = new Vector3(0, -part.height * scale.y, 0);
			verts = new Vector3[] { topLeft, topLeft + right, topLeft + down, topLeft + down + right };

			Vector2 tl = new Vector2(uvRect.xMin, uvRect.yMax);
			Vector2 tr = new Vector2(uvRect.xMax, uvRect.yMax);
			Vector2 bl = new Vector2(uvRect.xMin, uvRect.yMin);
			Vector2 br = new Vector2(uvRect.xMax, uvRect.yMin);
			if (mode == TransformModes.FlippedX)
				uvs = new Vector2[] { tl, bl, tr, br };
			else if (mode == TransformModes.FlippedY)
				uvs = new Vector2[] { br, tr, bl, tl };
			else
				uvs = new Vector2[] { tl, tr, bl, br };
		}

		/// <summary>
		/// The slice guides once transformed, at scaleDefault (borders keep their size however the quad
		/// is stretched): sz holds the left, top, right and bottom borders as x, y, width and height;
		/// extents the whole frame; worldTile the UV length per world unit along x and y; uvTile the UV
		/// gap between slice pieces (none: the pieces are packed edge to edge).
		/// </summary>
		public void TransformedGuides(Vector2 scale, TransformModes mode, Vector2 scaleDefault, out Rect sz, out Vector2 extents, out Vector2 worldTile, out Vector2 uvTile)
		{
			// The borders are a rect of the four border widths, not a region, so they turn as sizes.
			Rect g = guides;
			if (mode == TransformModes.FlippedX)
				g = new Rect(guides.y, guides.x, guides.height, guides.width);
			else if (mode == TransformModes.FlippedY)
				g = new Rect(guides.height, guides.width, guides.y, guides.x);
			sz = new Rect(g.x * scaleDefault.x, g.y * scaleDefault.y, g.width * scaleDefault.x, g.height * scaleDefault.y);
			extents = Vector2.Scale(SizeInPixelsTransformed(mode), scaleDefault);
			bool sideways = mode >= TransformModes.FlippedX;
			worldTile = new Vector2((sideways ? uvRect.height : uvRect.width) / extents.x, (sideways ? uvRect.width : uvRect.height) / extents.y);
			uvTile = Vector2.zero;
		}
	}
}
