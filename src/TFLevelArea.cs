/*
 * Indexes the level-definition components among this object's children by their level numbers,
 * then answers questions about them: the last level unlocked in order, and totals of challenges,
 * stars and completed levels. Init must run before any other member, because it looks up the
 * parent series and fills the level array that every other method reads.
 */
using System;
using UnityEngine;

public class TFLevelArea : MonoBehaviour
{
    public int[] seriesTargets; // Target for the area
    public int[] seriesRewards; // Award for the area
    public TFLevelManager.AreaType areaType; //movement type of the area

    private TFLevelSeries series; // The series this area is a part of
    private TFLevelDefinition[] levels;

    // Member access
    public int SeriesNum { get { return series.seriesNum; } }
    public TFLevelDefinition[] Levels { get { return levels; } }

    /// <summary>
    /// Walks up from level 1 and stops at the first locked level, so an unlocked level after a gap
    /// is ignored; gives null when level 1 is locked or there are no levels.
    /// </summary>
    public TFLevelDefinition GetLastUnlockedLevel()
    {
        TFLevelDefinition lastUnlocked = null;
        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i].GetUnlocked())
            {
                lastUnlocked = levels[i];
                continue;
            }

            break;
        }
        return lastUnlocked;
    }

    public TFLevelDefinition GetLevel(int levelNumber)
    {
        // Level numbers are 1-based; an out-of-range number is only logged, and the indexing below
        // still runs.
        if (levelNumber < 1 || levelNumber > levels.Length)
        {
            Debug.LogError("Level number " + levelNumber + " is not within range (1-" + levels.Length + ")");
        }
        return levels[levelNumber - 1];
    }

    public void Init()
    {
        series = transform.parent.GetComponent<TFLevelSeries>();

        TFLevelDefinition[] lvls = gameObject.GetComponentsInChildren<TFLevelDefinition>();

        // The array length is the highest level number seen, so levels numbered 1, 2 and 5 give a
        // length of 5, with slots 3 and 4 left null and reported as missing below.
        int maxLevelID = System.Int32.MinValue;
        foreach (TFLevelDefinition ld in lvls)
        {
            if (ld.LevelNumber > maxLevelID)
                maxLevelID = ld.LevelNumber;

            ld.Init();
        }

        // Initialize the level definitions
        levels = new TFLevelDefinition[maxLevelID];

        foreach (TFLevelDefinition ld in lvls)
        {
            if (ld.LevelNumber <= 0)
            {
                Debug.LogError("Level ID should start at 1" + ld.LevelNumber + " - MUST FIX THIS!");
                continue;
            }

            // When two definitions share a number, the first one found keeps the slot and the
            // other is skipped.
            if (levels[ld.LevelNumber - 1] != null)
            {
                Debug.LogError("Duplicate Level ID " + ld.LevelNumber + " - MUST FIX THIS!");
                continue;
            }

            levels[ld.LevelNumber - 1] = ld;
        }

        // Make sure we have a level for each one
        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i] == null)
            {
                Debug.LogError("Missing level ID " + (i + 1) + " - MUST FIX THIS!");
                continue;
            }
        }
    }

    public int GetNumChallenges()
    {
        int count = 0;

        foreach (TFLevelDefinition ld in levels)
            count += ld.challenges.Count;

        return count;
    }

    public int GetNumLevelStars()
    {
        int count = 0;

        foreach (TFLevelDefinition ld in levels)
            count += ld.GetNumStars();

        return count;
    }

    public int GetMinNumLevelStars()
    {
        // With no levels the loop never runs and 10000 is returned.
        int min = 10000;

        foreach (TFLevelDefinition ld in levels)
        {
            int stars = ld.GetNumStars();
            if (stars < min)
                min = stars;
        }

        return min;
    }

    public int GetNumLevelsCompleted()
    {
        int count = 0;

        foreach (TFLevelDefinition ld in levels)
        {
            // A level counts as completed once its score reaches its target score.
            if (ld.GetScore() >= ld.GetTargetScore())
                count++;
        }

        return count;
    }

    public int GetNumLevels() { return levels.Length; }
}
