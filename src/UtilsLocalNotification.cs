using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A notification for the device to show at fireDate while the game is not running. A new one waits
/// until Submit moves every waiting one to scheduled, the device's list (no device shows them here).
/// </summary>
public class UtilsLocalNotification
{
	public DateTime fireDate;
	public string alertBody;
	public string alertAction;
	public bool hasAction;
	public int applicationIconBadgeNumber;
	public string title;

	static List<UtilsLocalNotification> waiting = new List<UtilsLocalNotification>();
	public static List<UtilsLocalNotification> scheduled = new List<UtilsLocalNotification>();

	public UtilsLocalNotification()
	{
		waiting.Add(this);
	}

	public static void Submit(string title)
	{
		foreach (UtilsLocalNotification note in waiting)
		{
			note.title = title;
			scheduled.Add(note);
			Debug.Log("Local notification at " + note.fireDate + ": " + note.alertBody);
		}
		waiting.Clear();
	}

	/// <summary>
	/// Cancels every scheduled notification, and with includeWaiting those not yet submitted too.
	/// </summary>
	public static void CancelAllLocalNotifications(bool includeWaiting)
	{
		scheduled.Clear();
		if (includeWaiting)
		{
			waiting.Clear();
		}
	}
}
