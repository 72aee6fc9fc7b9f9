/*
 * Obstacle trigger that reports a near miss. When a collider carrying TFTrigger enters, it waits
 * timeToTrigger, then shows the near-miss score message and notifies TFNearMissMgr. A bike crash
 * cancels any pending wait and sets triggered, which blocks further entries until Reset.
 */
using UnityEngine;

public class TFNearMissTrigger : TFObstacleTriggerBase
{
    const float timeToTrigger = 0.1f;
    public TFNearMissMgr.NearMissObject objectType;
    float remainingTimeToTrigger = 0.0f;
    bool countdown = false;

    void Start()
    {
        InitialiseInstance();
    }

    public override void InitialiseInstance()
    {
        // Maps the near-miss kind to its obstacle type for the score message; max sets no message
        // up.
        switch (objectType)
        {
            case TFNearMissMgr.NearMissObject.helicopter:
                InitialiseScoreMessage(ObstacleType.helicopter);
                break;
            case TFNearMissMgr.NearMissObject.shark:
                InitialiseScoreMessage(ObstacleType.shark);
                break;
            default:
                break;
        }
    }

    void Update()
    {
        if (countdown)
        {
            remainingTimeToTrigger -= Time.deltaTime;

            if (remainingTimeToTrigger <= 0.0f)
            {
                countdown = false;
                TriggerScoreMessageAndEvent(Language.Get("Title_Near_Miss"));
                UtilsMonoSingleton<TFNearMissMgr>.Instance.NearMissTriggered(objectType);
            }
        }

        UpdateScoreMessage();
    }

    void OnEnable()
    {
        TFRider.BikeCrashedEvent += BikeCrashed;
    }

    void OnDisable()
    {
        TFRider.BikeCrashedEvent -= BikeCrashed;
    }

    void BikeCrashed()
    {
        if (countdown)
        {
            countdown = false;
        }
        triggered = true;
    }

    void OnTriggerEnter(Collider collider)
    {
        if (!triggered)
        {
            TFTrigger col = collider.GetComponent<TFTrigger>();
            if (col != null)
            {
                // Each entry restarts the 0.1 second wait, and the report fires only if no crash
                // clears countdown first.
                remainingTimeToTrigger = timeToTrigger;
                countdown = true;
            }
        }
    }

    public void Reset()
    {
        countdown = false;
        triggered = false;
    }
}
