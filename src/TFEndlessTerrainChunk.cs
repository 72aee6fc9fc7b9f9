/*
 * Decides whether this terrain chunk may be used at the current jump distance.
 */
using UnityEngine;

public class TFEndlessTerrainChunk : MonoBehaviour
{
	public enum Packs
	{
		Normal,
		Purchased1,
		Purchased2
	};

	public int minDistance;
	public int maxDistance;

	public Packs pack;

	public bool CanUse()
	{
		int dist = (int)UtilsMonoSceneSingleton<TFJumpStats>.Instance.GetCurrentDistance();
		// The distance must lie strictly between the bounds, and a maxDistance of zero or less
		// means there is no upper limit. Packs other than Normal also need a nonzero preference
		// such as TerrainPackPurchased1.
		if (dist > minDistance && (maxDistance <= 0 || dist < maxDistance) && (pack == Packs.Normal || TDPlayerPrefs.GetInt("TerrainPack"+pack.ToString(), 0) != 0))
			return true;
		return false;
	}
}
