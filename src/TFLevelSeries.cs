/*
 * Indexes the TFLevelArea components under this object by areaType and sums their star counts.
 * Init must run first; before it, the dictionary is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFLevelSeries : MonoBehaviour
{
	public int seriesNum;
	
	public Dictionary<TFLevelManager.AreaType, TFLevelArea> areas = new Dictionary<TFLevelManager.AreaType, TFLevelArea>();
	
	public void Init()
	{
		TFLevelArea[] areaArray = gameObject.GetComponentsInChildren<TFLevelArea>();
		foreach ( TFLevelArea area in areaArray )
		{
			// Add throws if two child areas share an areaType.
			areas.Add( area.areaType, area );
			area.Init();
		}
	}
	
	public TFLevelArea GetArea( TFLevelManager.AreaType areaType )
	{
		if ( !areas.ContainsKey( areaType ) )
		{
			Debug.LogError( "Can't find area " + areaType + " in series " + seriesNum + " from " + gameObject.name );
		}
		// A missing key is logged, then the indexer still throws KeyNotFoundException.
		return areas[areaType];
	}
	
	public int GetNumLevelStars()
	{
		int count = 0;
		foreach ( TFLevelArea area in areas.Values )
		{
			count += area.GetNumLevelStars();
		}
		return count;
	}
}
