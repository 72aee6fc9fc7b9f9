/*
 * Writes one entry's name, score, position and avatar into whichever of the four display fields
 * are assigned; unassigned fields are skipped.
 */
using UnityEngine;

public class FELeaderboardRow : MonoBehaviour
{
	public CCText						name;
	public CCText						score;
	public CCText						position;
	public TDQStretch					avatar;
	
	public void Populate(int position, User user, int score)
	{
		if (name)
		{
			name.Text = user.GetUsernameLimited(16);
		}

		if (this.score)
		{
			this.score.Text = score.ToString();
		}

		if (this.position)
		{
			this.position.Text = position.ToString();
		}
		
		if (avatar)
		{
			avatar.Bitmap = user.GetPicture();
		}
	}
}
