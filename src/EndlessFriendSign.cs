/*
 * Holds a friend's icon and distance label, plus two flags. SetFriend fills the icon and label
 * (for example 250 becomes "250m"), marks a score as set and clears the height flag, which a
 * caller raises again with HeightSet once the sign has been placed.
 */
using UnityEngine;

public class EndlessFriendSign : MonoBehaviour
{
    public TDQStretch friendIcon;
    public CCText distanceText;

    private bool signHeightSet = false;
    private bool scoreSet = false;

    public void SetFriend(TDBitmap friendImg, int distance)
    {
        friendIcon.Bitmap = friendImg;
        distanceText.Text = distance.ToString() + "m";
        signHeightSet = false;
        scoreSet = true;
    }

    public bool IsHeightSet()
    {
        return signHeightSet;
    }

    public void HeightSet()
    {
        signHeightSet = true;
    }

    public bool ScoreSet()
    {
        return scoreSet;
    }

    public void Reset()
    {
        scoreSet = false;
        friendIcon.Bitmap = null;
    }
}
