/*
 * Mirrors one player stat onto the TFAchievement on the same object. While enabled it listens to
 * TFPlayerStats.StatChangedEvent, and for the configured stat and object type it reports progress
 * as a percent: 30 of 120 gives 25, and the value is capped at 100.
 */
using UnityEngine;

public class TFPlayerStatAchievement : MonoBehaviour {

	public TFPlayerStats.StatType stat;
    public float amountRequired;
    public int specifiedType = -1;

    TFAchievement achievement;

    void Start()
    {
        achievement = GetComponent<TFAchievement>();
    }

    void OnEnable()
    {
        TFPlayerStats.StatChangedEvent += StatChanged;
    }

    void OnDisable()
    {
        TFPlayerStats.StatChangedEvent -= StatChanged;
    }

    void StatChanged(TFPlayerStats.StatType changedStat, float newAmount, int objectType = -1)
    {
        if (achievement != null && stat == changedStat && objectType == specifiedType)
        {
            if (newAmount >= amountRequired) // Unlock if weve already got it
            {
                achievement.UpdatePercent(100.0f);                
            }
            else
            {
                achievement.UpdatePercent((newAmount / amountRequired) * 100);
            }
        }
    }
}
