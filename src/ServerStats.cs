using UnityEngine;

/// <summary>
/// Settings that the game's server may override by name. Nothing in the game fetches them, so every
/// reader gets the default it gives, and serverStatsReceivedEvent, which readers subscribe to, is
/// never raised.
/// </summary>
public class ServerStats : UtilsMonoSingleton<ServerStats>
{
	public delegate void ServerStatsReceived();

	public event ServerStatsReceived serverStatsReceivedEvent;

	public static int GetInt(string key, int defaultValue)
	{
		return defaultValue;
	}

	public static float GetFloat(string key, float defaultValue)
	{
		return defaultValue;
	}

	public static string GetString(string key, string defaultValue)
	{
		return defaultValue;
	}
}
