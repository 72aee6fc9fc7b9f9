/*
 * Fills and toggles the stunt school popup. ShowPopUp opens the shared FEPopUp at popUpHeight,
 * turns on the continue button and the text fields for the chosen kind, and fills them from the
 * TFStuntTutorial singleton. HidePopUp closes the FEPopUp and turns every text field off again.
 * ShowPopUp only switches fields on, so it relies on HidePopUp having cleared the previous layout.
 */
using UnityEngine;

public class TFStuntSchoolPopUps : MonoBehaviour
{
	public GameObject continueButton;
	
	public CCText title;
	public CCText description;
	public CCText pointsInfo;
	public CCText dragInfo;
	public CCText fullInfo;
	
	public GameObject mentor;
	public GameObject background;
	
	public TDQStretch confirmIcon;
	public CCText confirmText;
	public GameObject popupContents;
	
	public float popUpHeight = 700.0f;
	public float confirmPopUpHeight = 700.0f;

	public enum StuntSchoolPopUp
	{
		introduction,
		summary,
		needStageOne
	}
	
	public void ShowPopUp(StuntSchoolPopUp popUpType)
	{
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Show(popUpHeight, this.gameObject, null, null);
		
		continueButton.SetActiveRecursively(true);
		
		if (popUpType == StuntSchoolPopUp.introduction)
		{
			title.gameObject.SetActiveRecursively(true);			 
			description.gameObject.SetActiveRecursively(true);
			pointsInfo.gameObject.SetActiveRecursively(true);
			
			// Any rotation tutorial of forward, backward or either makes one of these checks true,
			// so drag info appears only for a stunt tutorial, even when GetDragText returns an
			// empty string.
			if(!UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.IsRotationTutorial(TFBikeRotation.RotationType.forward)
			&& !UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.IsRotationTutorial(TFBikeRotation.RotationType.backward))
			{
				dragInfo.gameObject.SetActiveRecursively(true);
			}
			
			title.Text = Language.Get("Stunt_School_Intro_Title");
			
			description.Text = UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.GetIntroText();
			
			pointsInfo.Text = UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.GetScoreText();				

			dragInfo.Text = UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.GetDragText();				
		}
		else if (popUpType == StuntSchoolPopUp.summary)
		{	
			title.gameObject.SetActiveRecursively(true);
			fullInfo.gameObject.SetActiveRecursively(true);
			
			title.Text = Language.Get("Stunt_School_Summary_Title");
			
			fullInfo.Text = UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.GetSummaryText(popUpType);
		}
		else if (popUpType == StuntSchoolPopUp.needStageOne)
		{	
			title.gameObject.SetActiveRecursively(true);
			fullInfo.gameObject.SetActiveRecursively(true);
			
			title.Text = Language.Get("Stunt_School_Summary_Title");
			
			fullInfo.Text = UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.GetSummaryText(popUpType);
		}

		mentor.SetActive(true);
		background.SetActive(true);
	}		
		
	 /// <summary>
	 /// Every text field is deactivated whatever kind was shown, so the next ShowPopUp starts from
	 /// a blank layout; mentor and background are left as they are.
	 /// </summary>
	 public void HidePopUp(FEPopUp.HideCompleted callback)
	{
		// TFStuntTutorial passes its PopupClosed here, which sets the flag its Continue reports
		// once the hide completes.
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Hide(callback, null);
		
		continueButton.SetActiveRecursively(false);
		
		title.gameObject.SetActiveRecursively(false);			 
		description.gameObject.SetActiveRecursively(false);
		pointsInfo.gameObject.SetActiveRecursively(false);
		dragInfo.gameObject.SetActiveRecursively(false);
		fullInfo.gameObject.SetActiveRecursively(false);
	}
	
	//This is only done because the GameObject will be inactive and therefore a monobehaviour won't work.
	public void HideIntro()
	{
		UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.HideIntro();
	}
}
