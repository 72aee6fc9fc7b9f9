/*
 * Singleton that relays near-miss notifications from TFNearMissTrigger objects to listeners on the
 * static NearMissEvent, and whose Reset re-arms every such trigger found in the scene.
 */
using UnityEngine;

public class TFNearMissMgr : UtilsMonoSingleton<TFNearMissMgr>
{
    public enum NearMissObject
    {
	    shark,
	    helicopter,
	    max
    }

    public delegate void NearMiss(NearMissObject missObject);
    public static NearMiss NearMissEvent = null;

    void Start()
    {
    }


    public override void Init()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Listeners are optional; with none subscribed the call does nothing.
    /// </summary>
    public void NearMissTriggered(NearMissObject missObject)
    {
        if (NearMissEvent != null)
        {
            NearMissEvent(missObject);
        }
    }

    public void Reset()
    {
        Object[] components = FindObjectsOfType(typeof(TFNearMissTrigger));
        foreach (Object comp in components)
        {
            TFNearMissTrigger nearMiss = comp as TFNearMissTrigger;
            nearMiss.Reset();
        }
    }
}
