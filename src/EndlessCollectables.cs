using UnityEngine;

/// <summary>
/// The "Collectables" group of an endless terrain piece: when the piece is placed again every
/// collectable under it is shown again.
/// </summary>
public class EndlessCollectables : MonoBehaviour
{
	public void ResetCollectables()
	{
		foreach (EndlessCollectableBase collectable in GetComponentsInChildren<EndlessCollectableBase>(true))
		{
			collectable.gameObject.SetActive(true);
			collectable.Reset();
		}
	}
}
