/*
 * Holds one stunt school lesson's settings. SetUpStuntSchool passes them to the scene's
 * TFStuntTutorial: a rotation tutorial if showRotation is set, otherwise a stunt tutorial.
 */
using UnityEngine;

public class TFStuntSchool : MonoBehaviour 
{
    public TFStunts.Stunts  stunt;
    public bool             showStage2;
    public bool             showRotation;
    public float            rampHeight;
    public float            throttlePercentage;
    public TFBikeRotation.RotationType  rotationType;

    // Use this for initialization
    void Start () 
    {
        
    }
    
    // Update is called once per frame
    void Update () {
    
    }
    
    public void	SetUpStuntSchool()
    {
        if (showRotation)
        {
            UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.ShowRotationTutorial(rotationType);
        }
        else
        {
            UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.ShowStuntTutorial(stunt, showStage2);
        }
        // Ramp height and throttle are set in both cases.
        UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.SetDefaultRampHeight(rampHeight);
        UtilsMonoSceneSingleton<TFStuntTutorial>.Instance.SetDefaultThrottlePercentage(throttlePercentage);
    }
}
