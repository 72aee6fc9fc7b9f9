/// <summary>
/// The kinds of Notification; the game's code names none yet.
/// </summary>
public enum NotificationType
{
}
