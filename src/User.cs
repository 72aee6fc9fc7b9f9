using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player known to the social layer, keyed by ID in allUsers. MainUser is the signed-in player;
/// dummyUser stands for the local player while nobody is signed in.
/// </summary>
public class User
{
	public static Dictionary<string, User> allUsers = new Dictionary<string, User>();
	public static User dummyUser = new User();
	public static event System.Action UserListChangedEvent;

	public string ID = string.Empty;
	public string name = string.Empty;
	public bool valid;

	protected TDBitmap picture;

	public static User MainUser { get; protected set; }

	public static void Init()
	{
		allUsers.Clear();
		MainUser = null;
		dummyUser = new User();
	}

	public static void SendUserListChangedEvent()
	{
		if (UserListChangedEvent != null)
		{
			UserListChangedEvent();
		}
	}

	/// <summary>
	/// Registers the user under its ID, replacing an older entry with the same ID.
	/// </summary>
	protected void Register()
	{
		valid = true;
		allUsers[ID] = this;
	}

	public virtual void Remove()
	{
		valid = false;
		User registered;
		if (allUsers.TryGetValue(ID, out registered) && registered == this)
		{
			allUsers.Remove(ID);
		}
		if (MainUser == this)
		{
			MainUser = null;
		}
	}

	public bool IsMainUser()
	{
		return MainUser != null ? this == MainUser : this == dummyUser;
	}

	/// <summary>
	/// The user's picture once one is held; null leaves the avatar's own default art.
	/// </summary>
	public TDBitmap GetPicture()
	{
		return picture;
	}

	public virtual bool IsDefaultPicture()
	{
		return picture == null;
	}

	public string GetUsernameLimited(int maxLength)
	{
		if (name.Length <= maxLength)
		{
			return name;
		}
		return name.Substring(0, Mathf.Max(0, maxLength - 3)) + "...";
	}

	public virtual bool HasCapableDevice()
	{
		return false;
	}

	public bool HasChallengedBefore()
	{
		return TDPlayerPrefs.GetInt("ChallengedBefore" + ID, 0) != 0;
	}

	public void SetHasChallengedBefore()
	{
		TDPlayerPrefs.SetInt("ChallengedBefore" + ID, 1);
	}
}
