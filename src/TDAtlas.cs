using UnityEngine;

/// <summary>
/// A texture atlas of the TD library: the material that draws it and the bitmaps cut from it.
/// </summary>
public class TDAtlas : ScriptableObject
{
	public Material material;
	public TDBitmap[] bitmaps = new TDBitmap[0];

	/// <summary>
	/// The bitmap of that name, or null when the atlas has none.
	/// </summary>
	public TDBitmap Find(string bitmapName)
	{
		foreach (TDBitmap bitmap in bitmaps)
		{
			if (bitmap != null && bitmap.name == bitmapName)
			{
				return bitmap;
			}
		}
		return null;
	}
}
