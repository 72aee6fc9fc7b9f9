/*
 * Drives one area button on the level-select screen. Once the LevelDefinitions scene has loaded,
 * it fills in the area's image and name. UpdateStatus then shows the area only when it is
 * unlocked, fills the progress slider and checks the button when it is the current area. SetSeries
 * changes the series and refreshes. Releasing selects the next level in the area and asks the
 * summary FSM to redraw.
 */
using UnityEngine;

public class FEAreaButton : MonoBehaviour
{
    public TFLevelManager.AreaType area;
    public TDQStretch areaQuad;
    public FESliderBar slider;
    public CCText areaNameTextField;

    public GameObject showHideObject;
    public PlayMakerFSM summaryFSM;
    public int series = 1;

    private UIButtonCheck uiButtonCheck;

    // Use this for initialization
    void Start()
    {
        uiButtonCheck = gameObject.GetComponent<UIButtonCheck>();
        // Level data is not assumed to be ready at Start, so all level queries wait for this
        // callback.
        UtilsScene.CallWhenLoaded("LevelDefinitions", LevelDefinitionsLoaded);
    }

    private void LevelDefinitionsLoaded(object userData)
    {
        TFLevelManager levelManager = UtilsMonoSceneSingleton <TFLevelManager>.Instance;

        areaQuad.Bitmap = levelManager.GetAreaBitmap(area);

        if (areaNameTextField)
        {
            areaNameTextField.Text = levelManager.GetUserReadableAreaName(area);            
        }

		UpdateStatus();
    }

    public void SetSeries(int series)
    {
        this.series = series;
        UpdateStatus();
    }

    public void UpdateStatus()
    {
		TFLevelManager levelManager = UtilsMonoSceneSingleton <TFLevelManager>.Instance;
		
		int numLevels = levelManager.GetNumLevels(series, area);
		// An area counts as unlocked only if the series has levels in it and its first level is
		// unlocked.
		bool unlockArea = (numLevels > 0) && levelManager.IsLevelUnLocked(series, area, 1);

		// SetActiveRecursively is called only when the visibility actually changes.
		if(unlockArea != showHideObject.active)
		{
			showHideObject.SetActiveRecursively(unlockArea);
		}		

		if (unlockArea && slider)
		{	
		
			slider.Max = numLevels;
			slider.CurrentValue = levelManager.GetNumLevelsCompleted(series, area);
		}
		
		// Also runs for locked areas, so the check mark always tracks the manager's current area.
		uiButtonCheck.IsChecked = levelManager.CurrentArea == area;
    }

    void OnRelease(UIUser user)
    {    
		TFLevelManager levelManager = UtilsMonoSceneSingleton <TFLevelManager>.Instance;
		levelManager.SetLevelToNextInArea(series, area);
		summaryFSM.SendEvent("UpdateSummary");
    }

    void OnPress(UIUser user)
    {
		// The pulse runs on unscaled time, so it plays whatever the game's time scale.
		Go.to(showHideObject.transform, .5f, new GoTweenConfig().setEaseType(GoEaseType.LinearPingPong).scale(new Vector3(0.25f,0.25f,0),true).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
	}
}
