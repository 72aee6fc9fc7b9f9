using UnityEngine;

/// <summary>
/// Maps texture names to the GUIDs that SmoothMoves sprites are switched by. The table (entry n
/// of textureNames has the GUID at entry n of textureGUIDs) is set on the prefab.
/// </summary>
public class TFTextureManager : UtilsMonoSingleton<TFTextureManager>
{
	public string[] textureNames = new string[0];
	public string[] textureGUIDs = new string[0];

	public string GetGUID(string textureName)
	{
		for (int i = 0; i < textureNames.Length && i < textureGUIDs.Length; i++)
		{
			if (textureNames[i] == textureName)
			{
				return textureGUIDs[i];
			}
		}
		Debug.LogError("No texture GUID for " + textureName);
		return null;
	}
}
