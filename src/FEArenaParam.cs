using UnityEngine;

/// <summary>
/// Front-end parameters of the arena (stadium) levels.
/// </summary>
public class FEArenaParam : MonoBehaviour
{
	/// <summary>
	/// The level areas that are arenas; Arena_0 is the stadium.
	/// </summary>
	public static class Area
	{
		public const TFLevelManager.AreaType Arena_0 = TFLevelManager.AreaType.arena;
	}
}
