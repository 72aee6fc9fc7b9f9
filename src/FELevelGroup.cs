using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The levels of the map group being looked at: one FELevelIcon per level, laid out in a row over
/// the group, shown while the map is zoomed in.
/// </summary>
public class FELevelGroup : UtilsMonoSceneSingleton<FELevelGroup>
{
	public GameObject levelIconPrefab;
	public float iconSpacing = 2.0f;

	public FEMapGroup currentGroup;
	public Camera mapCamera;
	public FEScrollMap scrollMap;

	List<FELevelIcon> icons = new List<FELevelIcon>();

	/// <summary>
	/// Called every frame with the highlighted group; the icons are rebuilt when the group changes
	/// or when forced (after an unlock), and are visible only while zoomed in.
	/// </summary>
	public void Show(FEMapGroup group, bool force = false)
	{
		if (group != currentGroup || force)
		{
			currentGroup = group;
			foreach (FELevelIcon icon in icons)
			{
				Destroy(icon.gameObject);
			}
			icons.Clear();
			if (group != null && !group.singleLevel && !group.wholeSeries)
			{
				TFLevelManager levelManager = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
				int numLevels = levelManager.GetNumLevels(group.series, group.area);
				Vector3 center = group.GetCenter();
				for (int level = 1; level <= numLevels; ++level)
				{
					GameObject iconObject = levelIconPrefab != null ? Instantiate(levelIconPrefab) as GameObject : new GameObject("Level", typeof(FELevelIcon), typeof(BoxCollider));
					iconObject.name = "Level" + level;
					iconObject.transform.parent = transform;
					iconObject.transform.position = center + new Vector3((level - (numLevels + 1) * 0.5f) * iconSpacing, 0, 0);
					FELevelIcon icon = iconObject.GetComponent<FELevelIcon>();
					icon.level = levelManager.GetLevel(group.series, group.area, level);
					icons.Add(icon);
					icon.UpdateStatus();
				}
			}
		}
		bool visible = scrollMap != null && scrollMap.CurrentZoomInState;
		foreach (FELevelIcon icon in icons)
		{
			icon.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// Clicks a level of the current group as the player would, or the daily challenge.
	/// </summary>
	public void AutoClick(TFLevelDefinition level, bool dailyChallenge)
	{
		UIUser user = FindObjectOfType(typeof(UIUser)) as UIUser;
		if (dailyChallenge)
		{
			FEDailyChallenge daily = FindObjectOfType(typeof(FEDailyChallenge)) as FEDailyChallenge;
			daily.SendMessage("OnRelease", user);
			return;
		}
		foreach (FELevelIcon icon in icons)
		{
			if (icon.level == level)
			{
				icon.SendMessage("OnRelease", user);
			}
		}
	}
}
