// Stands in for the Prime31 Facebook plug-in's Android side (FacebookAndroid,
// FacebookSessionDefaultAudience). There is no Facebook here: the device has no account, so a login
// fails, unless a test has called SetAccountForTest; then a login opens a session for that user,
// and the graph requests of Prime31.Facebook answer from that user and friends.
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public enum FacebookSessionDefaultAudience
{
	Everyone
}

public static class FacebookAndroid
{
	internal static Dictionary<string, object> account;
	internal static List<Dictionary<string, object>> friends = new List<Dictionary<string, object>>();
	static bool sessionOpen;
	static string accessToken = string.Empty;
	static readonly List<string> permissions = new List<string>();
	static int nextRequestId = 1;

	/// <summary>Dialogs shown (name and parameters), for tests to read.</summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> ShownDialogs = new List<KeyValuePair<string, Dictionary<string, string>>>();

	/// <summary>Test only: the account on the device, which the game's next login signs in with.
	/// "me" answers with a copy of the user, "me/friends" with the friends; each needs an "id".</summary>
	public static void SetAccountForTest(Dictionary<string, object> user, params Dictionary<string, object>[] userFriends)
	{
		account = user;
		friends = new List<Dictionary<string, object>>(userFriends);
	}

	/// <summary>Test only: as above, from an id, a name and friends given as id to name.</summary>
	public static void SetAccountForTest(string id, string name, Dictionary<string, string> friendNames = null)
	{
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		if (friendNames != null)
			foreach (KeyValuePair<string, string> f in friendNames)
				list.Add(new Dictionary<string, object> { { "id", f.Key }, { "name", f.Value } });
		SetAccountForTest(new Dictionary<string, object> { { "id", id }, { "name", name } }, list.ToArray());
	}

	internal static void Reset()
	{
		account = null;
		friends = new List<Dictionary<string, object>>();
		sessionOpen = false;
		accessToken = string.Empty;
		permissions.Clear();
		ShownDialogs.Clear();
		Facebook.Reset();
	}

	public static void init(bool printDebugOutput)
	{
	}

	public static bool isSessionValid()
	{
		return sessionOpen;
	}

	public static string getAccessToken()
	{
		return accessToken;
	}

	public static List<object> getSessionPermissions()
	{
		return new List<object>(permissions);
	}

	public static void loginWithReadPermissions(string[] asked)
	{
		if (account == null)
		{
			SdkCallbacks.Later(() => FacebookManager.LoginFailed("No Facebook account on this device"));
			return;
		}
		sessionOpen = true;
		accessToken = Guid.NewGuid().ToString("N");
		Grant(asked);
		SdkCallbacks.Later(FacebookManager.SessionOpened);
	}

	public static void reauthorizeWithReadPermissions(string[] asked)
	{
		Reauthorize(asked);
	}

	public static void reauthorizeWithPublishPermissions(string[] asked, FacebookSessionDefaultAudience audience)
	{
		Reauthorize(asked);
	}

	static void Reauthorize(string[] asked)
	{
		if (!sessionOpen)
		{
			SdkCallbacks.Later(() => FacebookManager.ReauthorizationFailed("No open session"));
			return;
		}
		Grant(asked);
		SdkCallbacks.Later(FacebookManager.ReauthorizationSucceeded);
	}

	static void Grant(string[] asked)
	{
		if (asked == null)
			return;
		foreach (string p in asked)
			if (!permissions.Contains(p))
				permissions.Add(p);
	}

	public static void logout()
	{
		sessionOpen = false;
		accessToken = string.Empty;
		permissions.Clear();
	}

	/// <summary>Only the "apprequests" dialog is known: with an open session it sends the request to
	/// the ids in the "to" parameter (comma-separated) and completes with the request id and them.</summary>
	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
		ShownDialogs.Add(new KeyValuePair<string, Dictionary<string, string>>(dialogType, parameters));
		if (!sessionOpen || dialogType != "apprequests")
		{
			SdkCallbacks.Later(() => FacebookManager.DialogFailed(sessionOpen ? "Unknown dialog " + dialogType : "No open session"));
			return;
		}
		string url = "fbconnect://success?request=" + nextRequestId++;
		string to;
		if (parameters != null && parameters.TryGetValue("to", out to) && to != null)
		{
			int i = 0;
			foreach (string id in to.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				url += "&to[" + i++ + "]=" + id.Trim();
		}
		SdkCallbacks.Later(() => FacebookManager.DialogCompleted(url));
	}
}
