/*
 * At scene start, initializes metrics and ensures the TFHeyZap and TFGameCircleManager singletons
 * are initialized.
 */
using UnityEngine;

public class TFStartup : MonoBehaviour 
{
    // Use this for initialization
    void Start () 
    {
        TFMetrics.Initialize();
        UtilsMonoSingleton<TFHeyZap>.Instance.EnsureInitialized();
        UtilsMonoSingleton<TFGameCircleManager>.Instance.EnsureInitialized();
	}
}
