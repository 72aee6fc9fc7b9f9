using System.Collections.Generic;

/// <summary>
/// The signed-in Facebook player: creating it makes it the main user.
/// </summary>
public class FBUser : FBUserBasic
{
	int bestScore;

	public FBUser(Dictionary<string, object> dict, string prefix) : base(dict, prefix)
	{
		User.MainUser = this;
	}

	public new static FBUser MainUser
	{
		get { return User.MainUser as FBUser; }
	}

	/// <summary>
	/// Keeps the best score submitted for the player.
	/// </summary>
	public void UpdateScore(int score)
	{
		if (score > bestScore)
		{
			bestScore = score;
		}
	}
}
