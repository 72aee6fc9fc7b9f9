/*
 * Slows global game time as the object named ScooterSteve closes in on this object, then eases
 * time back to normal speed. GameMgrWakeScenes must run first to find that object; until then
 * Update does nothing. Restart runs at Start and on each level restart through the game manager's
 * callback. Time.timeScale is written only after slow motion has begun.
 */
using UnityEngine;

public class TFSlowMo : MonoBehaviour 
{
    public float timeScale = 1;
    public float maxDist = 15; // is max distance between bike and bomb when slow motion starts

    private GameObject steve;
    private float distance;
    private bool hasCrashed;
    private float lastDistance;
    private bool started;
    
    // Use this for initialization
    void Start () 
    {
        UtilsMonoSceneSingleton<TFGameMgr>.Instance.restartLevelCallBack += Restart;
        Restart();
    }

    void OnDestroy()
    {
        if (UtilsMonoSceneSingleton<TFGameMgr>.Exists())
        {
            UtilsMonoSceneSingleton<TFGameMgr>.Instance.restartLevelCallBack -= Restart;
        }
    }

    void Restart()
    {
        timeScale = 1;
        started = false;
    }
    
    public void GameMgrWakeScenes()
    {
        steve = GameObject.Find("ScooterSteve");
    }
    
    // Update is called once per frame
    void Update() 
    {
        // steve may not be present
        if (steve == null || UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsPaused())
        {
            return;
        }
        
        if (UtilsMonoSceneSingleton<TFGameMgr>.Instance.doSimulation)
        {
            return;
        }
        
        distance = Vector3.Distance(transform.position, steve.transform.position);
        
        // Slows only while within maxDist, closer than last frame and not crashed; lastDistance
        // starts at 0, so the first measured frame never qualifies.
        if (distance < maxDist && distance < lastDistance && !hasCrashed)
        {
            if (!started)
            {
                timeScale = Time.timeScale; // start from the current time scale to avoid an initial jitter
                started = true;
            }
        
            // Time scale falls linearly with distance: 6 of 15 gives 0.4, and anything under 1.5
            // is clamped to 0.1; while approaching, the value only ever drops.
            float newTimeScale = distance / maxDist;

            // never 'freeze frame'
            if (newTimeScale < 0.1f)
            {
                newTimeScale = 0.1f;
            }
            
            if (newTimeScale < timeScale)
            {
                timeScale = newTimeScale;
            }
        }
        else if (started)
        {
            // Once the object is moving away or has crashed, time eases back toward 1 by a
            // fraction of the remaining gap each frame.
            timeScale = Mathf.Lerp(timeScale, 1, Time.deltaTime * 5.0f);
        }
        
        lastDistance = distance;
    
        if (started)
        {
            Time.timeScale = timeScale;
        }
    }
    
    public void SetHasCrashed(bool crashed)
    {
        hasCrashed = crashed;
    }
}
