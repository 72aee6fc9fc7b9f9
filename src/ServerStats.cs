using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings that the game's server can override by name; every reader gives its own default, used
/// while no value is held for the name. serverStatsReceivedEvent is raised when new values arrive.
/// </summary>
public class ServerStats : UtilsMonoSingleton<ServerStats>
{
	public delegate void ServerStatsReceived();

	public event ServerStatsReceived serverStatsReceivedEvent;

	Dictionary<string, string> stats = new Dictionary<string, string>();

	static string Get(string key)
	{
		string value;
		return Instance.stats.TryGetValue(key, out value) ? value : null;
	}

	public static int GetInt(string key, int defaultValue)
	{
		int value;
		return int.TryParse(Get(key), out value) ? value : defaultValue;
	}

	public static float GetFloat(string key, float defaultValue)
	{
		float value;
		return float.TryParse(Get(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static string GetString(string key, string defaultValue)
	{
		string value = Get(key);
		return value != null ? value : defaultValue;
	}
}
