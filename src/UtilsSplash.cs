using UnityEngine;

/// <summary>
/// The device's own splash, shown by the platform while the first scene loads; Close takes it down.
/// </summary>
public class UtilsSplash
{
	static bool closed;

	public static void Close()
	{
		if (!closed)
		{
			closed = true;
			Debug.Log("UtilsSplash.Close");
		}
	}
}
