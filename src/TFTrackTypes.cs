/// <summary>
/// Special tracks that TFLevelManager.SetCurrentLevel can pick within an area.
/// </summary>
public enum TFTrackTypes
{
	DAILY_CHALLANGE,
}
