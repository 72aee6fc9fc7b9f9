/*
 * Met once the level numbered one below this object's level, in the same series and area, has at
 * least one star. Level 1 and below, series 5, challenges and freestyle have no predecessor, so
 * CanBeUnlocked returns false for them.
 */
using UnityEngine;

public class TFLevelUnlockNewLevel : TFLevelUnlockBase
{
	protected override bool CanBeUnlocked()
	{
		TFLevelDefinition prevLevel = GetUnlockLevel();
		if ( prevLevel != null && prevLevel.GetNumStars() > 0 )
		{
			return true;
		}
		return false;
	}
	
	public TFLevelDefinition GetUnlockLevel()
	{
		TFLevelDefinition prevLevel = GetComponent<TFLevelDefinition>();
		if ( prevLevel != null )
		{
			if ( prevLevel.LevelNumber <= 1 || prevLevel.LevelSeries == 5 || prevLevel.LevelArea == TFLevelManager.AreaType.challenges || prevLevel.LevelArea == TFLevelManager.AreaType.freestyle )
			{
				return null;
			}
			
			TFLevelSeries series = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetSeries( prevLevel.LevelSeries );
			TFLevelArea area = series.GetArea( prevLevel.LevelArea );
			// For level 4 this fetches level 3 of the same area.
			TFLevelDefinition newPrevLevel = area.GetLevel( prevLevel.LevelNumber - 1 );
			return newPrevLevel;
		}
		
		return null;
	}
}
