/*
 * Message object with a type and an optional userInfo payload.
 */
using UnityEngine;

public class Notification  {
	public NotificationType type;
	public object userInfo;
	
	public Notification( NotificationType type ) {
		this.type = type;
	}
	public Notification( NotificationType type, object userInfo ) {
		this.type = type;
		this.userInfo = userInfo;
	}
	
}

/// <summary>
/// Adds a float and an int payload. Its constructor leaves userInfo null.
/// </summary>
public class SuperNotification : Notification {
	public float varFloat;
	public int varInt;
	
	public SuperNotification( NotificationType type, float varFloat, int varInt )
	:base( type ) {
		this.varFloat = varFloat;
		this.varInt   = varInt;
	}
	
}
