using UnityEngine;

/// <summary>
/// Base of the endless-mode collectables (coins, fuel cans). The "Reset" message, sent when the
/// terrain places or re-uses the collectable, shows it again; the optional argument is the time
/// (a float) it may take to appear.
/// </summary>
public class EndlessCollectableBase : MonoBehaviour
{
	public void Reset(object timeObj = null)
	{
		DoReset(timeObj);
	}

	protected virtual void DoReset(object timeObj = null)
	{
	}
}
