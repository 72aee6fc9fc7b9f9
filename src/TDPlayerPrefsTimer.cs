/*
 * Autosaves TDPlayerPrefs: while enabled, it saves each frame once a change is over half a second
 * old, and it also saves pending changes when the app pauses or loses focus.
 */
using UnityEngine;

public class TDPlayerPrefsTimer : UtilsMonoSingleton<TDPlayerPrefsTimer>
{
    public static bool Paused
    {
        get { return !Instance.enabled; }
        set { Instance.enabled = !value; }
    }

    public override void Init() { }

    void Update()
    {
        if (TDPlayerPrefs.SecondsSinceLastUnsavedChange > 0.5f)
        {
            TDPlayerPrefs.DoSave();
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause && TDPlayerPrefs.ContainsUnsavedChanges) TDPlayerPrefs.DoSave();
    }

    void OnApplicationFocus(bool focus)
    {
        OnApplicationPause(!focus);
    }
}
