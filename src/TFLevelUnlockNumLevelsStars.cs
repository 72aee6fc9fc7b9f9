/*
 * Met when a star total reaches numLevelStarsNeeded. The total comes from one area if
 * restrictToArea is set, else one series if restrictToSeries is set, else the whole level manager.
 * PercentComplete follows the same precedence.
 */
using UnityEngine;

public class TFLevelUnlockNumLevelsStars : TFLevelUnlockBase
{
	public TFLevelArea restrictToArea;
	public TFLevelSeries restrictToSeries;
	public int numLevelStarsNeeded;
	
	protected override bool CanBeUnlocked()
	{
		TFLevelArea levelArea;
		TFLevelSeries levelSeries;
		
		if( restrictToArea != null )
		{
			// The area is fetched through the level manager by series number and area type, so the
			// count comes from the manager's area for that pair.
			levelArea = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetArea( restrictToArea.SeriesNum, restrictToArea.areaType );
			return levelArea.GetNumLevelStars() >= numLevelStarsNeeded;
		}
		else if (restrictToSeries != null)
		{
			levelSeries = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetSeries( restrictToSeries.seriesNum );
			return levelSeries.GetNumLevelStars() >= numLevelStarsNeeded;
		}
		else
		{
			return UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetNumLevelStars() >= numLevelStarsNeeded;
		}
	}
	
	void Awake()
	{
		// This Awake hides the base one; calling it keeps levelDef and the Shown flag initialised.
		base.Awake();
	}
	
	protected override float PercentComplete()
	{
		float value;
		float target;
		
		if( restrictToArea != null )
		{
			TFLevelArea area = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetArea( restrictToArea.SeriesNum, restrictToArea.areaType );
			value = area.GetNumLevelStars();
			target = numLevelStarsNeeded;
			// Float division, e.g. 9 of 12 stars gives 75; totals above the target give more than
			// 100.
			return (value / target) * 100f;
		}
		else if ( restrictToSeries != null )
		{
			TFLevelSeries series = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetSeries( restrictToSeries.seriesNum );
			value = series.GetNumLevelStars();
			target = numLevelStarsNeeded;
			return (value / target) * 100f;
		}
		value = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetNumLevelStars();
		target = numLevelStarsNeeded;

		return (value / target) * 100f;
	}
}
