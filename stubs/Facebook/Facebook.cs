// Stands in for the Prime31 Facebook plug-in's graph client (Prime31.Facebook, HTTPVerb, P31Error).
// There is no network here: a request answers on the next frame from the account that a test set
// on FacebookAndroid, and only while its session is open ("me", "me/friends", "me/achievements";
// a post is kept in Posts). The handler gets (error, null) on failure and (null, result) on success.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public enum HTTPVerb
	{
		GET,
		POST
	}

	public class P31Error
	{
		public string message { get; set; }

		public P31Error(string message)
		{
			this.message = message;
		}

		public override string ToString()
		{
			return message;
		}
	}

	public class Facebook
	{
		static Facebook instanceField;
		static readonly List<string> achievements = new List<string>();
		static int nextId = 1;

		/// <summary>Posts made (path and parameters; postImage is "me/photos"), for tests to read.</summary>
		public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Posts = new List<KeyValuePair<string, Dictionary<string, object>>>();

		public string accessToken;
		public string appAccessToken;

		public static Facebook instance
		{
			get
			{
				if (instanceField == null)
					instanceField = new Facebook();
				return instanceField;
			}
		}

		internal static void Reset()
		{
			instanceField = null;
			achievements.Clear();
			Posts.Clear();
		}

		public void get(string path, Action<string, object> completionHandler)
		{
			graphRequest(path, HTTPVerb.GET, null, completionHandler);
		}

		public void get(string path, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			graphRequest(path, HTTPVerb.GET, parameters, completionHandler);
		}

		public void post(string path, Action<string, object> completionHandler)
		{
			graphRequest(path, HTTPVerb.POST, null, completionHandler);
		}

		public void post(string path, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			graphRequest(path, HTTPVerb.POST, parameters, completionHandler);
		}

		public void postImage(byte[] image, string message, Action<string, object> completionHandler)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("message", message);
			parameters.Add("image", image);
			graphRequest("me/photos", HTTPVerb.POST, parameters, completionHandler);
		}

		public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
		{
			graphRequest(path, verb, null, completionHandler);
		}

		public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			string error = null;
			object result = null;
			Dictionary<string, object> all = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
			path = path.Trim('/');
			int q = path.IndexOf('?');
			if (q >= 0)
			{
				foreach (string field in path.Substring(q + 1).Split('&'))
				{
					string[] kv = field.Split(new char[] { '=' }, 2);
					all[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty;
				}
				path = path.Substring(0, q);
			}

			if (!FacebookAndroid.isSessionValid())
				error = "An active access token must be used to query information about the current user.";
			else if (verb == HTTPVerb.GET)
				result = Get(path, out error);
			else if (path != "me/apprequests" && !FacebookAndroid.getSessionPermissions().Contains("publish_actions"))
				error = "(#200) The user hasn't authorized the application to perform this action";
			else
			{
				Posts.Add(new KeyValuePair<string, Dictionary<string, object>>(path, all));
				if (path == "me/achievements" && all.ContainsKey("achievement") && !achievements.Contains(all["achievement"].ToString()))
					achievements.Add(all["achievement"].ToString());
				result = new Dictionary<string, object> { { "id", (nextId++).ToString() } };
			}

			if (completionHandler != null)
				SdkCallbacks.Later(() => completionHandler(error, result));
		}

		static object Get(string path, out string error)
		{
			error = null;
			// Only these three paths are answered here; the Graph API serves many more, but any
			// other path gives an error in this stub.
			switch (path)
			{
			case "me":
				return Copy(FacebookAndroid.account);
			case "me/friends":
				return new Dictionary<string, object> { { "data", Copy(FacebookAndroid.friends) } };
			case "me/achievements":
				List<object> data = new List<object>();
				foreach (string a in achievements)
					data.Add(new Dictionary<string, object> { { "achievement", new Dictionary<string, object> { { "id", a }, { "url", a } } } });
				return new Dictionary<string, object> { { "data", data } };
			}
			error = "Unknown path components: /" + path;
			return null;
		}

		/// <summary>A fresh copy of JSON-like data, so the game never holds the test's own objects.</summary>
		static object Copy(object o)
		{
			if (o is Dictionary<string, object> d)
			{
				Dictionary<string, object> c = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> kv in d)
					c.Add(kv.Key, Copy(kv.Value));
				return c;
			}
			if (o is System.Collections.IEnumerable e && !(o is string))
			{
				List<object> l = new List<object>();
				foreach (object x in e)
					l.Add(Copy(x));
				return l;
			}
			return o;
		}
	}
}
