/// <summary>
/// Named areas compared with TFLevelManager.CurrentArea. The tutorial is the first level played,
/// series 1 group7, ridden on the loaned bike.
/// </summary>
public static class AreaName
{
	public const TFLevelManager.AreaType TutorialArea = TFLevelManager.AreaType.group7;
}
