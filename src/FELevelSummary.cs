/*
 * Fills an area summary panel from the level manager's current area, series and level: the bitmap,
 * name, description, a completed-levels progress bar, the reward and the jump distance.
 * IsUpdateRequired lets a caller rerun UpdateState only when the manager's current level differs
 * from the one last shown.
 */
using UnityEngine;

public class FELevelSummary : MonoBehaviour
{
	public TDQStretch tdqStretchArea;
	public CCText areaNameTextBox;
	public CCText areaDescTextBox;
	public CCText distanceTextBox;
	public CCText rewardTextBox;
	public FESliderBar progressSlider;
	
	private TFLevelDefinition showingLevel;
	
	public void UpdateState()
	{
		TFLevelManager LevelManager = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
		
		TFLevelManager.AreaType area = LevelManager.CurrentArea;
		
		tdqStretchArea.Bitmap = LevelManager.GetAreaBitmap(area);
		
		areaNameTextBox.Text = LevelManager.GetUserReadableAreaName(area);
		
		areaDescTextBox.Text = LevelManager.GetUserReadableAreaDescription(LevelManager.CurrentSeriesNum, area);
		
		progressSlider.Max = LevelManager.GetNumLevels(LevelManager.CurrentSeriesNum, area);
		progressSlider.CurrentValue = LevelManager.GetNumLevelsCompleted(LevelManager.CurrentSeriesNum, area);
		
		// Remembered so that IsUpdateRequired can detect a change of level.
		showingLevel = LevelManager.CurrentLevel;
		
		rewardTextBox.Text = showingLevel.reward.ToString();
		
		// The "0.#" format shows at most one decimal, e.g. 12.34 gives "12.3m" and 12 gives "12m".
		distanceTextBox.Text = string.Format("{0:0.#}m", showingLevel.GetJumpDistance());
	}
	
	public bool IsUpdateRequired
	{
		get { return showingLevel != UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel; }
	}
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
