/*
 * Fills one friend slot on a stadium map with a medal trophy, avatar, name and score from a
 * leaderboard entry.
 */
using UnityEngine;

public class FEMapStadiumFriend : MonoBehaviour
{
    public TDQStretch trophy;
    public TDQStretch avatar;
    public CCText name;
    public CCText score;

    // bronze,silver,gold...
    // medal = -1 for none
    public void Setup(int medal, DLeaderboard.Entry entry)
    {
        trophy.enabled = medal >= 0;

        if (medal >= 0)
        {
            string[] trophyNames = {"TrophyBronze", "TrophySilver", "TrophyGold"};
            TDBitmap trophyBitmap = trophy.Bitmap;
            // The medal sprite is looked up in the atlas of the trophy's current bitmap. If it is
            // missing, the old sprite stays and an error is logged.
            trophyBitmap = trophyBitmap.Atlas.Find(trophyNames[medal]);

            if (trophyBitmap != null)
            {
                trophy.Bitmap = trophyBitmap;
            }
            else
            {
                Debug.LogError("Failed to find " + trophyNames[medal] + " in " + trophy.Bitmap.Atlas.name);
            }
        }

        // Avatar, name and score are optional and skipped when unassigned.
        if (avatar)
        {
            avatar.Bitmap = entry.user.GetPicture();
        }

        if (name)
        {
            name.Text = entry.user.name;
        }

        if (score)
        {
            score.Text = entry.Score.ToString();
        }
    }
}
