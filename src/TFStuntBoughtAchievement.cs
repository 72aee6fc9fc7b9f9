/*
 * Each instance registers itself in a static list while alive; Award finds the first one whose
 * stunt and stage both match and sets its TFAchievement to 100 percent, and does nothing when none
 * match.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFStuntBoughtAchievement : MonoBehaviour
{
    public TFStunts.StuntDef stunt;

    static List<TFStuntBoughtAchievement> list = new List<TFStuntBoughtAchievement>();
    void Awake()
    {
        list.Add(this);
    }

    void OnDestroy()
    {
        list.Remove(this);
    }

    // static function that awards the first achievement matching the given stunt
    public static void Award(TFStunts.StuntDef stunt)
    {
        foreach (TFStuntBoughtAchievement ach in list)
        {
            if (ach.stunt.stunt == stunt.stunt && ach.stunt.stage == stunt.stage)
            {
                TFAchievement theAch = ach.GetComponent<TFAchievement>();
                theAch.UpdatePercent(100.0f);
                return;
            }
        }
    }
}
