/*
 * Chooses up to three leaderboard entries to show around a stadium, at most one per medal tier
 * from gold down. It then shows them in the slot set built for that count. Init runs lazily from
 * Setup and groups the three inspector arrays so that friends[n-1] is the layout for n entries.
 */
using UnityEngine;

public class FEMapStadiumFriends : MonoBehaviour
{
    public FEMapStadiumFriend[] friends1;
    public FEMapStadiumFriend[] friends2;
    public FEMapStadiumFriend[] friends3;

    FEMapStadiumFriend[][] friends;
    bool initialized;

    void Init()
    {
        if (!initialized)
        {
            initialized = true;
            // Layout n must hold at least n slots, since Setup hides the first n slots of each
            // layout.
            friends = new FEMapStadiumFriend[3][];
            friends[0] = friends1;
            friends[1] = friends2;
            friends[2] = friends3;
        }
    }

    public void Setup(DLeaderboard leaderboard)
    {
        // mainMedal -1 for none
        int mainMedal = -1;

        Init();

        int[] medals = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetMedalScores(leaderboard);

        int entryId = leaderboard.entries.Count - 1;

        int[] medalFriends = new int[3];
        DLeaderboard.Entry[] friendEntries = new DLeaderboard.Entry[3];
        int friendEntryCount = 0;

        int medalId = 2;
        while ((entryId >= 0 || mainMedal > 0) && friendEntryCount < 3)
        {
            int medalCheck = 0;
            if (medalId >= 0)
            {
                // Once all three tiers are used, the threshold is 0 and further picks carry a
                // negative medal id, so no trophy is shown for them.
                medalCheck = medals[medalId];
            }

            // Each pass tests one tier; && binds before ||, so the entry part needs entryId in
            // range. An entry below the tier ends the pass unconsumed, and hidden or zero-score
            // entries are skipped.
            while (entryId >= 0 && medalCheck <= leaderboard.entries.Keys[entryId].Score || mainMedal >= medalCheck)
            {
                bool validEntry =
                    ((entryId >= 0 && !  leaderboard.entries.Keys[entryId].hidden
                    && medalCheck <= leaderboard.entries.Keys[entryId].Score
                      && leaderboard.entries.Keys[entryId].Score > 0)
                     || (mainMedal >= medalCheck && mainMedal > 0));
                if (validEntry)
                {
                    int entryScore = 0;
                    if (entryId >= 0  && !leaderboard.entries.Keys[entryId].hidden)
                    {
                        entryScore = leaderboard.entries.Keys[entryId].Score;
                    }

                    if (mainMedal >= medalCheck && mainMedal > entryScore)
                    {
                        friendEntries[friendEntryCount] = new DLeaderboard.Entry(User.MainUser, mainMedal, 0);
                        mainMedal = -1;
                    }
                    else
                    {
                        friendEntries[friendEntryCount] = leaderboard.entries.Keys[entryId];
                        entryId--;
                    }

                    // With medals 100, 200, 300 and scores 250 then 90 from the top: 300 takes
                    // nobody, 250 gets silver, 90 misses bronze, then is taken with id -1.
                    medalFriends[friendEntryCount] = medalId;

                    friendEntryCount++;
                    break;
                }

                entryId--;
            }

            medalId--;
        }

        // Every slot of every layout is hidden first, so zero picks leave nothing shown.
        for (int setupId = 1; setupId <= 3; setupId++)
        {
            for (int resetId = 0; resetId < setupId; resetId++)
            {
                friends[setupId - 1][resetId].gameObject.SetActive(false);
            }
        }


        for (int setupBitmapId = 0; setupBitmapId < friendEntryCount; setupBitmapId++)
        {
            friends[friendEntryCount - 1][setupBitmapId].gameObject.SetActive(true);
            friends[friendEntryCount - 1][setupBitmapId].Setup(medalFriends[setupBitmapId], friendEntries[setupBitmapId]);
        }
    }
}
