/*
 * Builds one stadium challenge per day and tracks the player's results across days, storing
 * everything through TDPlayerPrefs. A challenge day is identified by the string form of its start
 * time. GetGeneratedChallange compares that string with the stored one and either returns the
 * saved obstacle counts and target score or runs GenerateChallange, which scores obstacle mixes
 * with TFLevelManager.GetArenaScore and keeps the best. ChallangeCompleted and ChallangeFailed
 * update streaks and totals, and the failure streak feeds back into later target scores. Named
 * counters record how often the player jumps, returns to the map or was reminded today, and
 * ConsiderTakingUserToStadium reads them to decide whether to show a reminder prompt.
 */
using UnityEngine;
using System;

// This class generates and keeps track of the player's daily challenges
public class TFPlayerChallengeMgr : UtilsMonoSingleton<TFPlayerChallengeMgr>
{
    /// <summary>
    /// Hour of the day at which a new challenge starts; at 0 every challenge day begins at local
    /// midnight.
    /// </summary>
    const int challengeHour = 0;
    /// <summary>
    /// Points per bus when a score is estimated from a bus count: the first challenge target is
    /// buses × 312, and CalculateScoreBasedOnLevelChange adds 312 per extra bus.
    /// </summary>
    const int scorePerBus = 312;
    const int scorePerObstacle = 1000;
    /// <summary>
    /// Flat amount added to the generated score while the consecutive-failure count is above zero.
    /// </summary>
    const int minScore = 500;
    /// <summary>
    /// Per-extra-obstacle factor in CalculateScoreBasedOnLevelChange, compounded: two extra
    /// obstacles multiply the score by 1.2 × 1.2 = 1.44.
    /// </summary>
    const float multiplierPerExtraObstacle = 1.2f;
    /// <summary>
    /// Factor used when no obstacle count changes, or in GenerateChallange when there are no
    /// current failures; 4000 becomes 4200.
    /// </summary>
    const float multiplierForHigherScore = 1.05f;
    /// <summary>
    /// Scores are rounded up to a multiple of this: 2496 has remainder 246 and becomes 2500.
    /// </summary>
    const int scoreMod = 250;

    /// <summary>
    /// When true, ChallangeCompleted rewinds the stored generation date to yesterday, so the next
    /// request on the same day generates a new challenge.
    /// </summary>
    bool debugChallenges = false;
        
    public override void Init()
	{
    }

    static public void SetupNotifications()
    {
    }

    /// <summary>
    /// Counts whole seconds from now until the next challenge start. With challengeHour at 0 the
    /// hour test passes for every hour, so the target is always tomorrow at 00:00 local time; at
    /// 22:30:00 the result is 5400.
    /// </summary>
    public int GetSecondsToNextDailyChallenge()
    {
        System.DateTime nowTime = System.DateTime.Now;
        System.DateTime nextChallengeTime = nowTime;

        if (System.DateTime.Now.Hour >= challengeHour)
        {
            nextChallengeTime = nextChallengeTime.Date.AddDays(1);
            nextChallengeTime = nextChallengeTime.Date.AddHours(challengeHour);
        }
        else
        {
            nextChallengeTime = nextChallengeTime.Date.AddHours(challengeHour);
        }

        System.TimeSpan seconds = nextChallengeTime - nowTime;
        // The cast truncates any fraction of a second.
        int secondsToChallenge = (int)seconds.TotalSeconds;
        return secondsToChallenge;
    }

    /// <summary>
    /// Writes the start of the challenge period that contains now. With challengeHour at 0 the
    /// first branch is taken for every hour, giving today's midnight; the else branch steps back a
    /// day for hours before a nonzero challengeHour.
    /// </summary>
    public void GetCurrentChallengeStartTime(out System.DateTime startTime)
    {
        System.DateTime nowTime = System.DateTime.Now;
        System.TimeSpan oneDay = new System.TimeSpan(1, 0, 0, 0);
        startTime = nowTime;

        if (System.DateTime.Now.Hour >= challengeHour)
        {
            // Just use todays date
            startTime = startTime.Date.AddHours(challengeHour);
        }
        else
        {
            startTime = startTime.Date.Subtract(oneDay);
            startTime = startTime.Date.AddHours(challengeHour);
        }
    }

    public int GetTimeToChallengeNotification()
    {
        return(60 * 60 * 24); // One day
    }

    /// <summary>
    /// The start time's default ToString form is the identity of a challenge day. It is stored and
    /// compared as text, so every comparison depends on the current culture formatting the date the
    /// same way each time.
    /// </summary>
    public string GetCurrentChallengeString()
    {
        System.DateTime startTime;

        GetCurrentChallengeStartTime(out startTime);

        return startTime.ToString();
    }

    /// <summary>
    /// Gives the same identity string for the day before the current challenge; ChallangeCompleted
    /// stores it in debug mode so that today no longer counts as generated.
    /// </summary>
    public string GetYesterdayChallengeStringForDebug()
    {
        System.DateTime startTime;
        System.TimeSpan oneDay = new System.TimeSpan(1, 0, 0, 0);
        GetCurrentChallengeStartTime(out startTime);
        startTime = startTime.Subtract(oneDay);

        return startTime.ToString();
    }

    /// <summary>
    /// Scales linearly from 100 coins at zero days to 1000 at seven days and stays at 1000 beyond
    /// that; 3.5 days gives 100 + 900 × 0.5 = 550.
    /// </summary>
    public int GetNumCoins(float numDays)
    {
        float daysForMax = 7.0f;
        float maxCoins = 1000.0f;
        float minCoins = 100.0f;

        float numMinutes = Mathf.Min(1.0f, numDays / daysForMax);
        return Mathf.RoundToInt(minCoins + (maxCoins - minCoins) * numMinutes);
    }

    public bool IsDailyChallangeAvaiable()
    {
        return false;
    }


    /// <summary>
    /// True when the stored generation date equals today's challenge string. The default "none"
    /// cannot match a formatted date, so a player with nothing stored gets false.
    /// </summary>
    public bool IsChallengeGenerated()
    {
        string currentChallengeDate = GetCurrentChallengeString();
        string lastGeneratedDate = TDPlayerPrefs.GetString(GetLastGeneratedChallangeKey(), "none");

        if (currentChallengeDate.Equals(lastGeneratedDate))
            return true;

        return false;
    }

    /// <summary>
    /// Returns today's obstacle counts and writes the target score to challengeScore. Repeated
    /// calls on one day return the saved result, so the random and player-dependent parts of
    /// GenerateChallange run once per day unless the stored date changes in between.
    /// </summary>
    public int[] GetGeneratedChallange(out int challengeScore)
    {
        string currentChallengeDate = GetCurrentChallengeString();
        string lastGeneratedDate = TDPlayerPrefs.GetString(GetLastGeneratedChallangeKey(), "none");

        if (currentChallengeDate.Equals(lastGeneratedDate))
        {
            // The score key is read only when the date matches, so a score saved on an earlier day
            // is not returned.
            challengeScore = TDPlayerPrefs.GetInt(GetGeneratedChallangeScoreKey(), 0);
            // use the last generated one
            return StringToObstacles(TDPlayerPrefs.GetString(GetGeneratedChallangeKey(), "none"));
        }

        // Our last generated one is not for today, generate a new one
        int[] obstacles = GenerateChallange(out challengeScore);
        
        // The obstacles and score are saved together with the date, so the next call on the same
        // day takes the branch above.
        TDPlayerPrefs.SetString(GetGeneratedChallangeKey(), ObstaclesToString(obstacles));
        TDPlayerPrefs.SetString(GetLastGeneratedChallangeKey(), currentChallengeDate);
        TDPlayerPrefs.SetInt(GetGeneratedChallangeScoreKey(), challengeScore);
        return obstacles;
    }

    /// <summary>
    /// Reads the saved counts without checking their date; with nothing saved it returns all zeros.
    /// </summary>
    public int[] GetLastGeneratedChallengeObstacles()
    {
        return StringToObstacles(TDPlayerPrefs.GetString(GetGeneratedChallangeKey(), "none"));
    }

    /// <summary>
    /// Searches obstacle mixes for the one TFLevelManager scores highest, then derives the target
    /// score from it. The outer loop picks a primary obstacle index from 1 up to Stats.Max, where
    /// Max means buses only. The inner loop picks a secondary index the same way, where Max means
    /// none, and the innermost loops try each bus count and obstacle count. For a first-time player
    /// only buses are searched, and the result is replaced by the owned-bike minimum.
    /// </summary>
    int[] GenerateChallange(out int challengeScore)
    {
        bool justUseBiggestScore = ServerStats.GetInt("DailyJustUseBiggestScore", 1) != 0;

        int numBusses = 3;
        int buses;
        int currentMatchScore = 0;
        int bestMatchScore = 0;

        // If this is the users first challenge, we need to at least let them upgrade one bike
        int userHasCompletedChallenge = (int)TFPlayerStats.GetStat(TFPlayerStats.StatType.dailyChallenges, -1);
        bool varientObstaclesAvailable;

        // Only an exact stat value of 0 selects the first-challenge path.
        if (userHasCompletedChallenge == 0)
        {
            buses = 3;
            varientObstaclesAvailable = false;
        }
        else
        {
            buses = UnityEngine.Random.Range(1, numBusses - 1);
            varientObstaclesAvailable = true;
        }

        // Default to no parameters
        int[] bestMatch = new int[(int)FEStadiumParam.Stats.Max];
        int[] currentMatch = new int[(int)FEStadiumParam.Stats.Max];

        int jj;
        for (jj = 0; jj < (int)FEStadiumParam.Stats.Max; jj++)
        {
            bestMatch[jj] = 0;
        }
               
        buses = 1;

        // The primary obstacle type, Max means busses only
        for (; buses <= (int)FEStadiumParam.Stats.Max; buses++)
        {            
            int minBuses = 0;
            if (userHasCompletedChallenge == 0)
            {
                // For a first challenge, jumping straight to Max runs only the buses-only pass,
                // with bus counts starting at the owned-bike minimum; after that pass the
                // increment takes buses past Max and the loop ends.
                buses = (int)FEStadiumParam.Stats.Max;
                minBuses = GetMinBusesForBestBike();
            }

            // False only for the buses-only pass, which forces the inner loop down to a single
            // pass with no secondary obstacle.
            bool splitBetweenItems = ((int)FEStadiumParam.Stats.Max == buses) ? false : true;

            // The secondary obstacle type, Max means no secondary obstacle
            int currentObstacle = 1;
            for (; currentObstacle <= (int)FEStadiumParam.Stats.Max; currentObstacle++)
            {
                // Skipping the primary index cannot overrun: a split pass has buses below Max, so
                // the increment lands at most on Max.
                if (splitBetweenItems == false)
                    currentObstacle = (int)FEStadiumParam.Stats.Max; // no other obstacles
                else if (currentObstacle == buses)
                    currentObstacle++; // don't pair an obstacle with itself

                // Reset the current match
                for (jj = 0; jj < (int)FEStadiumParam.Stats.Max; jj++)
                {
                    // Clearing here keeps counts from the previous primary/secondary pair out of
                    // this pair's candidates.
                    currentMatch[jj] = 0;                    
                }

                // Bus counts run from minBuses up to one below GetMaxObstacles(Busses). The
                // obstacle counts below start at 1, so every candidate in a split pass contains
                // the obstacles it pairs.
                for (int busCount = minBuses; busCount < FEStadiumParam.GetMaxObstacles(FEStadiumParam.Stats.Busses); busCount++)
                {
                    // Looking for only busses
                    if (buses == (int)FEStadiumParam.Stats.Max &&
                        currentObstacle == (int)FEStadiumParam.Stats.Max)
                    {
                        currentMatch[(int)FEStadiumParam.Stats.Busses] = busCount;

                        currentMatchScore = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetArenaScore(currentMatch);
                                              
                        // The comparison is strictly greater, so on equal scores the earlier
                        // candidate is kept.
                        if (currentMatchScore > bestMatchScore)
                        {
                            for (jj = 0; jj < (int)FEStadiumParam.Stats.Max; jj++)
                            {
                                bestMatch[jj] = currentMatch[jj];
                            }

                            bestMatchScore = currentMatchScore;
                        }
                    }
                    else
                    {  
                        // Looking for busses and another big obstacle
                        for (int primaryCount = 1; primaryCount < FEStadiumParam.GetMaxObstacles((FEStadiumParam.Stats)buses); primaryCount++)
                        {
                            // A secondary of Max here means the primary obstacle alone, plus
                            // buses.
                            if (currentObstacle == (int)FEStadiumParam.Stats.Max)
                            {
                                currentMatch[(int)FEStadiumParam.Stats.Busses] = busCount;
                                currentMatch[buses] = primaryCount;

                                currentMatchScore = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetArenaScore(currentMatch);

                                if (currentMatchScore > bestMatchScore)
                                {
                                    for (jj = 0; jj < (int)FEStadiumParam.Stats.Max; jj++)
                                    {
                                        bestMatch[jj] = currentMatch[jj];
                                    }

                                    bestMatchScore = currentMatchScore;
                                }
                            }
                            else
                            {
                                // 3 different obstacles
                                for (int secondObstacle = 1; secondObstacle < FEStadiumParam.GetMaxObstacles((FEStadiumParam.Stats)currentObstacle); secondObstacle++)
                                {
                                    currentMatch[(int)FEStadiumParam.Stats.Busses] = busCount;
                                    currentMatch[buses] = primaryCount;
                                    currentMatch[currentObstacle] = secondObstacle;

                                    currentMatchScore = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetArenaScore(currentMatch);
                                
                                    if (currentMatchScore > bestMatchScore)
                                    {
                                        for (jj = 0; jj < (int)FEStadiumParam.Stats.Max; jj++)
                                        {
                                            bestMatch[jj] = currentMatch[jj];
                                        }

                                        bestMatchScore = currentMatchScore;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // For a first challenge the target is the minimum bus count times 312; 8 buses give 2496,
        // which the rounding below raises to 2500.
        if (userHasCompletedChallenge == 0)
        {
            bestMatch[0] = GetMinBusesForBestBike();
            bestMatchScore = bestMatch[0] * scorePerBus;
        }
        else if (TDPlayerPrefs.GetInt(GetConsecutiveDailyChallangesFailedKey(), 0) > 0)
        {
            // If the user has failed the last challenge, lets give them a small boost to the score        
            bestMatchScore = bestMatchScore + minScore;
        }
        else
        {
            // we want a slightly bigger challenge than before, give them a small increase to their score
            bestMatchScore = (int)(bestMatchScore * multiplierForHigherScore);
        }

        // The returned array is a separate copy of bestMatch.
        int[] modifiedBestMatch = new int[(int)FEStadiumParam.Stats.Max];
        for (jj = 0; jj < (int)FEStadiumParam.Stats.Max; jj++)
        {
            modifiedBestMatch[jj] = bestMatch[jj];
        }

        // Round the score to the nearest points         
        int r = bestMatchScore % scoreMod;
        // Rounds up, never down: 4200 has remainder 200 and becomes 4250; an exact multiple is
        // left as it is.
        if (r > 0)
        {
            bestMatchScore = bestMatchScore + (scoreMod - r);
        }

        challengeScore = bestMatchScore;

        // Return this as the new challenge
        return modifiedBestMatch;
    }

    /// <summary>
    /// Decides whether a candidate beats the current best by counts alone, treating index 0 as the
    /// bus count. With no primary and no secondary it compares only index 0. Otherwise the
    /// candidate must contain the primary, and the secondary if one is named. With more at index 0
    /// it wins on more primary, or on equal primary with no secondary or at least as much
    /// secondary. Without more at index 0 it wins only on more primary, or on equal primary with
    /// more secondary.
    /// </summary>
    bool IsBestMatch(int[] currentMatch, int[] currentBestMatch, FEStadiumParam.Stats primaryObstacle, FEStadiumParam.Stats secondaryObstacle)
    {
        if (primaryObstacle == FEStadiumParam.Stats.Max && secondaryObstacle == FEStadiumParam.Stats.Max)
            return currentMatch[0] > currentBestMatch[0];


        if (currentMatch[(int)primaryObstacle] > 0)
        {
            if (secondaryObstacle == FEStadiumParam.Stats.Max ||
                currentMatch[(int)secondaryObstacle] > 0)
            {
                // Have a best match? (score)
                if (currentMatch[0] > currentBestMatch[0])
                {
                    if (currentMatch[(int)primaryObstacle] > currentBestMatch[(int)primaryObstacle])
                    {
                        return true;
                    }
                    else if (currentMatch[(int)primaryObstacle] == currentBestMatch[(int)primaryObstacle])
                    {
                        if (secondaryObstacle == FEStadiumParam.Stats.Max)
                        {
                            return true;
                        }

                        // If the secondary obstacle is more or the same we can assume
                        // since
                        return currentMatch[(int)secondaryObstacle] >= currentBestMatch[(int)secondaryObstacle];
                    }
                }
                else
                {
                    if (currentMatch[(int)primaryObstacle] > currentBestMatch[(int)primaryObstacle] ||
                        (secondaryObstacle != FEStadiumParam.Stats.Max && 
                        currentMatch[(int)primaryObstacle] == currentBestMatch[(int)primaryObstacle] &&
                        currentMatch[(int)secondaryObstacle] > currentBestMatch[(int)secondaryObstacle]))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Estimates a score for newObstacles from its change against currentBestMatch. The difference
    /// at index 0 counts as buses, and the differences at all other indices are summed into one
    /// obstacle difference.
    /// </summary>
    int CalculateScoreBasedOnLevelChange(int[] currentBestMatch, int score, int[] newObstacles)
    {
        int buses = 0;
        int numPrimaryDiff = 0;
        int result = 0;
        for (int count = 0; count < (int)FEStadiumParam.Stats.Max; count++)
        {
            if (count == 0)
                buses = newObstacles[count] - currentBestMatch[count];
            else
            {
                numPrimaryDiff = numPrimaryDiff + newObstacles[count] - currentBestMatch[count];
            }
        }

        // If we have no score with the current best match we can assume that there is no 
        // other level longer than the last or to upgrade the level to give the same score, 
        // as such we can estimate what the new level score should be
        if (score == 0)
        {
            // With no base score the estimate is built from unit values: 2 more buses and 1 more
            // obstacle give 624 + 1000 = 1624, rounded up to 1750.
            result = buses * scorePerBus;
            result = result + (numPrimaryDiff * scorePerObstacle);
        }
        else
        {
            // With a base score the factor compounds per extra obstacle and the bus difference is
            // added unscaled: 2000 with 2 more obstacles and 1 more bus gives 2880 + 312 = 3192,
            // rounded up to 3250. A negative obstacle difference runs the loop zero times and
            // leaves the score unscaled.
            float temp = score;

            // how many more obstacles now?
            if (numPrimaryDiff == 0)
            {
                temp = temp * multiplierForHigherScore;
            }
            else
            {
                // Put the score up 20% for every extra obstacle
                for (int jj = 0; jj < numPrimaryDiff; jj++)
                {
                    temp = temp * multiplierPerExtraObstacle;
                }
            }

            result = (int)temp + (buses * scorePerBus);            
        }

        {
            // Make the score whole number
            int r = result % scoreMod;
            // Rounds up to the next multiple of 250, as in GenerateChallange.
            if (r > 0)
            {
                result = result + (scoreMod - r);
            }
        }

        return result;
    }

    /// <summary>
    /// Builds a new level from the previous best match. It settles the bus count first, then varies
    /// the primary and secondary counts, restoring a previous count when the new one would need
    /// more buses than planned. Every entry not set below stays 0.
    /// </summary>
    int[] GenerateLevelFromBestMatch(int[] currentBestMatch, FEStadiumParam.Stats primaryObstacle, FEStadiumParam.Stats secondaryObstacle, int bestMatchScore)
    {
        int[] result = new int[(int)FEStadiumParam.Stats.Max];
        for (int jj = 0; jj < (int)FEStadiumParam.Stats.Max; jj++)
        {
            result[jj] = 0;
        }

        // Index 0 is read here as the bus count and is written as the bus count further down.
        int currentBusses = currentBestMatch[0];

        // The level must have this many busses
        int neededBusses = GetNumberOfBusesRequired(0, 0, primaryObstacle, secondaryObstacle);
        
        // With both counts 0, the call above returns GetMinObstacles(Busses). If the previous
        // level had more buses than that, the count is instead varied randomly around the previous
        // count.
        if (neededBusses < currentBusses)
        {
            neededBusses = GetNumberOfObjectsToPlace(FEStadiumParam.Stats.Busses, currentBusses);
        }

        // The owned-bike minimum is applied last, so it overrides both cases above.
        int minBusses = GetMinBusesForBestBike();
        if (minBusses > neededBusses)
            neededBusses = minBusses;

        result[0] = neededBusses;

        if (primaryObstacle == FEStadiumParam.Stats.Max)
        {
            if (secondaryObstacle != FEStadiumParam.Stats.Max)
            {
                Debug.LogError("We have a secondary item without a primary!");
            }
        }
        else
        {
            // Counts are varied only when the previous level already had the primary, and the
            // secondary if one is named; otherwise both start at 1 in the else branch.
            if (currentBestMatch[(int)primaryObstacle] > 0 && (secondaryObstacle == FEStadiumParam.Stats.Max ||
                currentBestMatch[(int)secondaryObstacle] > 0))
            {
                // change the ramps and bikes
                result[(int)primaryObstacle] = GetNumberOfObjectsToPlace(primaryObstacle, currentBestMatch[(int)primaryObstacle]);

                // now make sure there are enough busses
                int currentSecondary = secondaryObstacle == FEStadiumParam.Stats.Max ? 0 : currentBestMatch[(int)secondaryObstacle];
                int requiredBusses = GetNumberOfBusesRequired(result[(int)primaryObstacle], currentSecondary, primaryObstacle, secondaryObstacle);
                // A change that would need more buses than planned is undone, restoring the
                // previous primary count; the bus count itself is not raised in this branch.
                if (requiredBusses > neededBusses)
                {
                    // recalculate
                    result[(int)primaryObstacle] = currentBestMatch[(int)primaryObstacle];
                }

                if (secondaryObstacle != FEStadiumParam.Stats.Max)
                {
                    result[(int)secondaryObstacle] = GetNumberOfObjectsToPlace(secondaryObstacle, currentBestMatch[(int)secondaryObstacle]);

                    // now make sure there are enough busses
                    requiredBusses = GetNumberOfBusesRequired(result[(int)primaryObstacle], result[(int)secondaryObstacle], primaryObstacle, secondaryObstacle);
                    // The secondary check uses the already settled primary count, so the primary
                    // must be handled before the secondary.
                    if (requiredBusses > neededBusses)
                    {
                        result[(int)secondaryObstacle] = currentBestMatch[(int)secondaryObstacle];
                    }
                }
            }
            else
            {
                int requiredBusses;

                // no ramps and bikes, just add them to the level
                result[(int)primaryObstacle] = 1;

                if (secondaryObstacle != FEStadiumParam.Stats.Max)
                {
                    result[(int)secondaryObstacle] = 1;
                    requiredBusses = GetNumberOfBusesRequired(result[(int)primaryObstacle], result[(int)secondaryObstacle], primaryObstacle, secondaryObstacle);
                }
                else
                {
                    requiredBusses = GetNumberOfBusesRequired(result[(int)primaryObstacle], primaryObstacle);
                }

                // just want to make sure we have enough busses for the level
                if (requiredBusses > neededBusses)
                {
                    // In the new-obstacle case the bus count grows to fit, instead of the
                    // obstacles shrinking.
                    neededBusses = requiredBusses;
                }

                result[0] = neededBusses;
            }            
        }
        return result;
    }

    /// <summary>
    /// Returns the largest minDailyChallengeBuses among owned bikes, with 8 as the floor. Owned
    /// bikes needing 6 and 10 give 10; if none needs more than 8 the result is 8.
    /// </summary>
    int GetMinBusesForBestBike()
    {
        int busses = 8;

        TFBikeManager bikeManager = UtilsMonoSceneSingleton<TFBikeManager>.Instance;

        for (int count = 0, maxBikes = bikeManager.GetNumBikes(); count < maxBikes; count++)
        {
            TFBikeDefinition bike = bikeManager.GetBikeByID(count);
            if (bike.IsOwned)
            {
                if (bike.minDailyChallengeBuses > busses)
                {
                    busses = bike.minDailyChallengeBuses;
                }
            }
        }

        return busses;
    }

    /// <summary>
    /// Varies a count using a random roll and the consecutive-failure count. A roll of 0–100 (101
    /// of the 300 values) adds one, unless the count is already at the obstacle maximum, but only
    /// with fewer than 2 failures. Otherwise a roll up to 200 keeps the count, with fewer than 4
    /// failures. Every other case lowers the count, but only while it is above 1. With 2 or 3
    /// failures, rolls of 0–200 keep the count; with 4 or more, every roll takes the lowering path.
    /// </summary>
    int GetNumberOfObjectsToPlace(FEStadiumParam.Stats obstacle, int currentNumber)
    {
        int failed = TDPlayerPrefs.GetInt(GetConsecutiveDailyChallangesFailedKey(), 0);

        int rand = UnityEngine.Random.Range(0, 300);
        if (rand <= 100 && failed < 2) // 1 in 3 - more ramps, dimond or corkscrew
        {
            if (currentNumber < FEStadiumParam.GetMaxObstacles(obstacle))
                return currentNumber + 1;
            else
                return currentNumber;
        }
        if (rand <= 200 && failed < 4) // 1 in 3 - same as last time
        {
            return currentNumber;
        }
        else // 1 in 3 - less items
        {
            if (currentNumber > 1)
                return currentNumber - 1;
            else
                return currentNumber;
        }
    }

    /// <summary>
    /// Writes every entry followed by a comma, so [8, 2, 0] becomes "8,2,0,". The trailing comma is
    /// what lets StringToObstacles read the last value.
    /// </summary>
    string ObstaclesToString(int[] obstacles)
    {
        string returnString = string.Empty;
        for (int count = 0; count < (int)FEStadiumParam.Stats.Max; count++)
        {
            returnString += obstacles[count];
            returnString += ",";
        }

        return returnString;
    }

    /// <summary>
    /// Parses that form back: digits accumulate until a comma and then become the next entry. With
    /// "none", every entry stays 0, as does any entry the text does not reach. Characters after the
    /// final comma are ignored, and an empty field such as ",," makes int.Parse throw.
    /// </summary>
    int[] StringToObstacles(string obstacles)
    {
        int[] returnArray = new int[(int)FEStadiumParam.Stats.Max];
        string temp = string.Empty;
        int count2 = 0;

        for (int count = 0; count < (int)FEStadiumParam.Stats.Max; count++)
        {
            returnArray[count] = 0;
        }

        if (obstacles.Equals("none"))
            return returnArray;

        for (int count = 0; count < obstacles.Length; count++)
        {
            if (obstacles[count] == ',')
            {
                returnArray[count2] = int.Parse(temp);
                temp = string.Empty;
                count2++;
            }
            else
            {
                temp += obstacles[count];
            }
        }

        return returnArray;
    }

    /// <summary>
    /// Returns the buses needed for the given counts. Each named obstacle with a nonzero count
    /// needs its per-obstacle bus count times its count, and the larger of the two results is
    /// returned, not their sum. For example, 2 × 3 = 6 and 4 × 1 = 4 give 6. With neither obstacle
    /// present it falls back to the bus minimum.
    /// </summary>
    int GetNumberOfBusesRequired(int numPrimary, int numSecondary, FEStadiumParam.Stats primaryObstacle, FEStadiumParam.Stats secondaryObstacle)
    {
        int numForPrimary = 0;
        int numForSecondary = 0;

        if (primaryObstacle == FEStadiumParam.Stats.Max || numPrimary == 0)
        {
            numForPrimary = 0;
        }
        else
        {
            numForPrimary = FEStadiumParam.GetBusesPerObstacle(primaryObstacle);
            numForPrimary = numForPrimary * numPrimary;
        }

        if (secondaryObstacle == FEStadiumParam.Stats.Max || numSecondary == 0)
        {
            numForSecondary = 0;
        }
        else
        {
            numForSecondary = FEStadiumParam.GetBusesPerObstacle(secondaryObstacle);
            numForSecondary = numForSecondary * numSecondary;
        }

        if (numForPrimary == 0 && numForSecondary == 0)
            return FEStadiumParam.GetMinObstacles(FEStadiumParam.Stats.Busses);

        if (numForPrimary > numForSecondary)
            return numForPrimary;

        return numForSecondary;
    }

    /// <summary>
    /// Applies the same rule to a single obstacle.
    /// </summary>
    int GetNumberOfBusesRequired(int numPrimary, FEStadiumParam.Stats primaryObstacle)
    {       
        if (primaryObstacle == FEStadiumParam.Stats.Max || numPrimary == 0)
        {
            return FEStadiumParam.GetMinObstacles(FEStadiumParam.Stats.Busses);
        }

        int numForPrimary = FEStadiumParam.GetBusesPerObstacle(primaryObstacle);
        numForPrimary = numForPrimary * numPrimary;

        return numForPrimary;
    }

    /// <summary>
    /// Keys for TDPlayerPrefs. The date strings, obstacle list and counters are stored under these
    /// fixed names, so values saved under an old name are no longer read after a rename.
    /// </summary>
    string GetLastCompletedChallangeKey()
    {
        return "lastCompletedChallange";
    }

    string GetLastFailedChallangeKey()
    {
        return "lastFailedChallange";
    }
    
    string GetLastGeneratedChallangeKey()
    {
        return "lastGeneratedChallange";
    }

    string GetGeneratedChallangeKey()
    {
        return "generatedChallange";
    }

    string GetGeneratedChallangeScoreKey()
    {
        return "generatedChallengeScore";
    }

    static string GetNumChallangesCompletedKey()
    {
        return "numChallengesCompleted";
    }

    static string GetNumChallangesFailedKey()
    {
        return "numChallengesFailed";
    }

    /// <summary>
    /// Lifetime count of completed challenges, raised once per ChallangeCompleted call.
    /// </summary>
    static public int GetNumChallengesCompleted()
    {
        return TDPlayerPrefs.GetInt(GetNumChallangesCompletedKey(), 0);
    }

    /// <summary>
    /// Records a completed challenge. The streak check reads the last completed date before this
    /// method overwrites it, so that read must stay first. A gap of 0 or 1 days extends the streak;
    /// a first completion and a repeat on the same day both count as 0. A longer gap restarts the
    /// streak at 1. Completing also clears the consecutive-failure count.
    /// </summary>
    public void ChallangeCompleted()
    {
        int daysSinceLast = GetDaysSinceLastCompletedChallange();
        int consCompleted = TDPlayerPrefs.GetInt(GetConsecutiveDailyChallangesCompletedKey(), 0);
        
        // If they completed it yesterday, keep the streak going
        if (daysSinceLast <= 1)
        {
            consCompleted++;
        }
        else if (daysSinceLast > 1)
        {
            // The streak was broken, start again
            consCompleted = 1;
        }

        // Streaks of 7 and 30 unlock achievements 27 and 28; Unlock is called again on every later
        // completion while the streak stays at or above the threshold.
        if (consCompleted >= 7)
        {
            TFAchievementManager.Unlock(27);
        }

        if (consCompleted >= 30)
        {
            TFAchievementManager.Unlock(28);
        }

        TDPlayerPrefs.SetInt(GetConsecutiveDailyChallangesCompletedKey(), consCompleted);

        // Reset the daily challenges failed
        TDPlayerPrefs.SetInt(GetConsecutiveDailyChallangesFailedKey(), 0);

        // Just set it to yesterday when debugging to always be able to compete on the same day
        if (debugChallenges)
        {
            string yesterdayString = GetYesterdayChallengeStringForDebug();
            TDPlayerPrefs.SetString(GetLastGeneratedChallangeKey(), yesterdayString);
        }

        // The completed date is copied from the generation date, so in debug mode it is
        // yesterday's string.
        string todaysChallenge = TDPlayerPrefs.GetString(GetLastGeneratedChallangeKey(), "none");
        TDPlayerPrefs.SetString(GetLastCompletedChallangeKey(), todaysChallenge);

        int totalCompleted = GetNumChallengesCompleted() + 1;
        TDPlayerPrefs.SetInt(GetNumChallangesCompletedKey(), totalCompleted);

        // The metrics call receives the saved obstacle list as its string form.
        TFMetrics.DailyChallangeCompleted(consCompleted, TDPlayerPrefs.GetString(GetGeneratedChallangeKey(), "none"));
    }

    /// <summary>
    /// Records a failed attempt. The consecutive-failure count rises at most once per generated
    /// challenge, because the failed date is set to the generation date the first time. The
    /// lifetime failure total rises on every call. Only ChallangeCompleted sets the consecutive
    /// count back to 0.
    /// </summary>
    public void ChallangeFailed()
    {
        string lastFailed = TDPlayerPrefs.GetString(GetLastFailedChallangeKey(), "none");
        string lastGenerated = TDPlayerPrefs.GetString(GetLastGeneratedChallangeKey(), "none");

        // A user can fail the same challenge multiple times
        if (!lastFailed.Equals(lastGenerated))
        {
            int numFailedChallenges = TDPlayerPrefs.GetInt(GetConsecutiveDailyChallangesFailedKey(), 0);
            numFailedChallenges++;
            TDPlayerPrefs.SetInt(GetConsecutiveDailyChallangesFailedKey(), numFailedChallenges);
            TDPlayerPrefs.SetString(GetLastFailedChallangeKey(), lastGenerated);
        }

        int totalFailed = TDPlayerPrefs.GetInt(GetNumChallangesFailedKey(), 0) + 1;
        TDPlayerPrefs.SetInt(GetNumChallangesFailedKey(), totalFailed);

        TFMetrics.DailyChallangeFailed(TDPlayerPrefs.GetString(GetGeneratedChallangeKey(), "none"));
    }

    string GetConsecutiveDailyChallangesCompletedKey()
    {
        return "ConsecutiveDailyChallangesCompleted";        
    }

    string GetConsecutiveDailyChallangesFailedKey()
    {
        return "ConsecutiveDailyChallangesFailed";
    }

    /// <summary>
    /// Gives the days between the stored completion date and the current challenge start, using
    /// TimeSpan.Days, which drops partial days. A completion stored as yesterday's midnight, with
    /// today's start at midnight, gives 1.
    /// </summary>
    public int GetDaysSinceLastCompletedChallange()
    {
        string lastCompletedChallange = TDPlayerPrefs.GetString(GetLastCompletedChallangeKey(), "none");
        if (!lastCompletedChallange.Equals("none"))
        {
            // The text is parsed with the current culture, then with the invariant culture. Text
            // that neither can read is treated as no earlier completion.
            System.DateTime lastCompleted;
            if (!System.DateTime.TryParse(lastCompletedChallange, out lastCompleted) &&
                !System.DateTime.TryParse(lastCompletedChallange, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out lastCompleted))
            {
                return 0;
            }
            System.DateTime thisChallengeStartTime;
            GetCurrentChallengeStartTime(out thisChallengeStartTime);

            System.TimeSpan timeSince = thisChallengeStartTime - lastCompleted;
            return timeSince.Days;
        }

        // First time, hurray
        return 0;
    }

    /// <summary>
    /// Compares the saved timestamp of a named counter with the current challenge start. The result
    /// is the stored time minus the start, so a save made today gives 0 or more and one from before
    /// today gives a negative value. A save at 09:00 today gives 0.375, and one at 18:00 yesterday
    /// gives -0.25. A counter that was never saved gives 0.
    /// </summary>
    static float GetDaysSinceLast(string name)
    {
        string param = TDPlayerPrefs.GetString("DateLast" + name, "none");
        if (!param.Equals("none"))
        {
            // Text that neither culture can read counts as an earlier day.
            System.DateTime param2;
            if (!System.DateTime.TryParse(param, out param2) &&
                !System.DateTime.TryParse(param, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out param2))
            {
                return -1.0f;
            }
            System.DateTime thisChallengeStartTime;
            UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.GetCurrentChallengeStartTime(out thisChallengeStartTime);

            System.TimeSpan timeSince = param2 - thisChallengeStartTime;
            return (float)timeSince.TotalDays;
        }

        // First time, hurray
        return 0.0f;
    }

    /// <summary>
    /// Moves a stored date string back one day under the exact key given, with no prefix added.
    /// Convert.ToDateTime throws a FormatException on text the current culture cannot read.
    /// </summary>
    void DebugMoveBackADay(string name)
    {
        string param = TDPlayerPrefs.GetString(name, "none");
        if (!param.Equals("none"))
        {
            System.DateTime time = Convert.ToDateTime(param);

            System.TimeSpan sub = new System.TimeSpan(1, 0, 0, 0);
            time = time.Subtract(sub);

            TDPlayerPrefs.SetString(name, time.ToString());
            Debug.Log(name + " moved back a day to " + time);
        }
        else
        {
            Debug.Log(name + " does not exist");
        }
    }

    /// <summary>
    /// Adds one to today's count for name and saves it with the current time under the "ValueLast"
    /// and "DateLast" prefixes. A count last saved before the current challenge start is dropped,
    /// so the first increment on a new day returns 1: a stored 3 from yesterday becomes 1, and a
    /// stored 3 from today becomes 4.
    /// </summary>
    static int IncTimedParam(string name)
    {
        int param = 0; // start from 0 every save

        // Don't let this go on forever, save every 24 hours        
        if (GetDaysSinceLast(name) >= 0.0f)
            param = TDPlayerPrefs.GetInt("ValueLast" + name, 0);

        param++;

        TDPlayerPrefs.SetInt("ValueLast" + name, param);
        // The time is written in the current culture's format, which is the first format
        // GetDaysSinceLast tries when reading it back.
        TDPlayerPrefs.SetString("DateLast" + name, System.DateTime.Now.ToString());

        return param;
    }

    /// <summary>
    /// Returns today's count for name, or 0 when it was last saved before the current challenge
    /// start. Reading does not reset the stored value.
    /// </summary>
    static int GetTimedParam(string name)
    {
        if (GetDaysSinceLast(name) >= 0.0f)
            return TDPlayerPrefs.GetInt("ValueLast" + name, 0);

        return 0;
    }

    /// <summary>
    /// Increments the times back to map param, used to collate data on daily challenges
    /// to see when a user should be reminded about 
    /// </summary>
    static public void IncTimesBackToMap()
    {
        IncTimedParam("BackToMapToday");
    }

    /// <summary>
    /// Increments the times fuel used param, used to collate data on daily challenges
    /// to see when a user should be reminded about 
    /// </summary>
    static public void IncTimesFuelUsed()
    {
        IncTimedParam("FuelUsedToday");
    }

    public int GetConsecutiveDailyChallangesCompleted()
    {
        return TDPlayerPrefs.GetInt(GetConsecutiveDailyChallangesCompletedKey(), 0);
    }

    /// <summary>
    /// Shows a reminder prompt that leads to the stadium, and returns true when it does. The checks
    /// run in order: at least one completed challenge, availability, no challenge generated yet
    /// today, and no reminder shown today. After that, the day's activity must reach a level set on
    /// the server.
    /// </summary>
    public bool ConsiderTakingUserToStadium()
    {
        // Don't pester a new player about it, see how they get on!
        if (GetNumChallengesCompleted() <= 0)
            return false;

        if (!IsDailyChallangeAvaiable())
            return false;

        if (IsChallengeGenerated())
            return false;

        // Don't show up more than once a day
        int remindersToday = GetTimedParam("Reminder");
        if (remindersToday > 0)
            return false;

        int jumpsToday = GetTimedParam("FuelUsedToday");
        // One is subtracted from the back-to-map count before the comparison. With the default
        // server values the prompt needs either 4 jumps or 3 map returns today, since either count
        // reaching its limit passes the check.
        int mapsToday = GetTimedParam("BackToMapToday") - 1;

        // Show these timed params how often they like to jump and go back to map and see when is a good time to remind them
        if (jumpsToday < ServerStats.GetInt("DCReminderJumps", 4) && mapsToday < ServerStats.GetInt("DCReminderBackToMap", 2))
            return false;
        
        // Create a random message       
        string message = GetPrompt(GetConsecutiveDailyChallangesCompleted() > 1); 
        
        message = SpecialChars.MakeRed(Language.Get("DailyJumpTitle")) + "\n\n" + message;
        UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(message, Language.Get("ButtonOk"), string.Empty, GoToStadium, null, true, FEQuestion.Characters.Announcer_MicDown);
        // Recording the reminder makes GetTimedParam("Reminder") positive, which blocks further
        // prompts until the next challenge day.
        IncTimedParam("Reminder");

        return true;
    }

    static string GetPrompt(bool completedLastChallenge)
    {
        string str = "DailyChallengePrompt";
        if (completedLastChallenge)
            str = "DailyChallengePromptConsec";

        // Random.Range with int arguments excludes the upper bound, so the key ends in 1 to 4; a
        // streak above 1 selects the Consec set.
        int testRand = UnityEngine.Random.Range(1, 5);
        return Language.Get(str + testRand);
    }

    /// <summary>
    /// Callback for the prompt's button; it ignores both answer and userData.
    /// </summary>
    void GoToStadium(int answer, object userData)
    {
        FELevelSelectMapScreen.GoToStadium();
    }
}
