/*
 * Builds a friend record from a Facebook graph dictionary and keeps it in a static map keyed by
 * ID; Remove drops that entry only while it still points to this object, so a later friend with
 * the same ID stays listed.
 */
using System.Collections.Generic;

/// <summary>
/// A Facebook friend, built from a graph dictionary (id, name, devices, picture). Its ID is the
/// prefix followed by the Facebook id.
/// </summary>
public class FBUserBasic : User
{
	public static Dictionary<string, FBUserBasic> allFBUsers = new Dictionary<string, FBUserBasic>();

	public string FaceBookID;

	bool capableDevice;
	bool silhouette = true;

	public FBUserBasic(Dictionary<string, object> dict, string prefix)
	{
		// A missing "id" key throws KeyNotFoundException.
		FaceBookID = dict["id"].ToString();
		ID = prefix + FaceBookID;
		object value;
		if (dict.TryGetValue("name", out value) && value != null)
		{
			name = value.ToString();
		}
		// Any device listed by Facebook runs the game.
		List<object> devices = (dict.TryGetValue("devices", out value) ? value : null) as List<object>;
		// An empty devices list counts as no capable device.
		capableDevice = devices != null && devices.Count > 0;
		Dictionary<string, object> pictureData = (dict.TryGetValue("picture", out value) ? value : null) as Dictionary<string, object>;
		if (pictureData != null && pictureData.TryGetValue("data", out value))
		{
			Dictionary<string, object> data = value as Dictionary<string, object>;
			if (data != null && data.TryGetValue("is_silhouette", out value) && value is bool)
			{
				// Silhouette stays true unless picture.data.is_silhouette is a bool.
				silhouette = (bool)value;
			}
		}
		Register();
		// Indexer assignment lets a later friend with the same ID replace the earlier entry
		// instead of throwing.
		allFBUsers[ID] = this;
	}

	public static void Initialize()
	{
		allFBUsers.Clear();
	}

	public static User GetSafeUser(string id)
	{
		User user;
		// A null id gives null here; TryGetValue would throw on it.
		return id != null && allUsers.TryGetValue(id, out user) ? user : null;
	}

	public override void Remove()
	{
		base.Remove();
		FBUserBasic registered;
		if (allFBUsers.TryGetValue(ID, out registered) && registered == this)
		{
			allFBUsers.Remove(ID);
		}
	}

	public override bool HasCapableDevice()
	{
		return capableDevice;
	}

	public override bool IsDefaultPicture()
	{
		return silhouette && picture == null;
	}
}
