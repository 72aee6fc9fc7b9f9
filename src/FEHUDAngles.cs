using UnityEngine;
using HutongGames.PlayMaker;


/// <summary>
/// HUD for adjusting the launch ramp angle. It slides between a hidden local Y of -318 and a shown
/// Y of 28, and stretches an arrow to show how far the current angle is from the personal best
/// angle.
/// </summary>
public class FEHUDAngles :MonoBehaviour {
    //True if we are showing the
    private bool showing;
    //Large collider that makes the set to PB button show
    public BoxCollider largeCollider;
    //Collider that activates when the adjust UI can be activated
    public BoxCollider startCollider;
    //Button pops up if the angle has been adjusted by over 5 degrees
    public Transform fiveDegrees;
    //Back button to return Steve to being seen
    public FEBackToSteve backToSteve;
    //Object that encapsulates the Hidden PB object so it can be shown and hidden
    public GameObject pbHideObject;
    //GameObject with FERevHint script
    public FERevHint revHint;
    //Render Camera for the Ramp being adjust, turned on and off
    public GameObject adjustAngleRenderCamera;
    //Stretch shape for the PB represenation arrow
    public TDQStretch pbArrow;
    //Object holding the center of the stretching arrow
    public Transform pbArrowHeadCenter;
    //Max offset before the arrow will stop expanding
    public float pbMaxAngleOffset;
    //GameObject of the set to default ramp angle button
    public GameObject setToDefaultButton;
    //Starting size of the pb presenting arrow
    private float pbArrowDefaultSize;
    //Button that apears to go to adjust
    public GameObject goToRamp;
    //Where the goToRamp button is visible, as hidden is off screen
    private Vector3 goToRampVisiblePos;
    //True if Steve is standing on a ramp
    private bool adjustmentAllowed;
    //Link the class for soling all the ramp adjust logic and calculations
    private TFRampAdjust rampAdjust;
    //The starting offset for where the pb arrow should be displayed
    private float startOffset;


    /// <summary>
    /// Shows the current angle rounded to whole degrees. Its scale and position are changed in
    /// SetAnglesText.
    /// </summary>
    public CCText anglesButtonText;


    //Tween object for showing and hiding the Button
    private GoTween tween;
    //Last angle we had as a personal best
    private float pbAngle;
    //Are we switching the colours of the set to default button
    private bool switchingToDefaultButtonVisble;
    /// <summary>
    /// Looked up lazily the first time the go to ramp button is pressed, then cached.
    /// </summary>
    private TFScrollZoomWorld scrollWorld;
    /// <summary>
    /// Starts at 1 so the first tween in AngleChanged has a known value to run from. The property
    /// setter decides whether the button is active.
    /// </summary>
    private float setToDefaultVisibility = 1;

    //Setting the AnglesHUD allowed or not will make the go to ramp button be enabled and visible
    public bool AdjustmentAllowed
    {
        get
        {
            // Reports the stored flag only. Reading it never moves the button.
            return adjustmentAllowed;
        }
        set
        {
            // The field is stored before ShowHide runs, because ShowHide reads adjustmentAllowed
            // to decide whether to turn the render camera on.
            adjustmentAllowed = value;
            //Show the button if adjustment is allowed and we are not already showing the HUD
            ShowHide(goToRamp, goToRampVisiblePos, adjustmentAllowed && !showing,false);
        }
    }
    //Locate and gather the require information from the HUD signs supplied in FESceneDescription's HUD signs array
    void Awake()
    {
        //With the current camera settings the HUd objects would just rest above the top of the screen but as we weant the ability to turn the camera the Z is being set to zero to acheive this.
        transform.localPosition = new Vector3(0.0f,-318.0f,0);
        //Disable the adjust UI level marker settings
        startCollider.enabled = false;
        //Show hide settings
        adjustmentAllowed = false;
        // Must be set before ShowHide is called below, because the visibility test reads it.
        showing = false;
        //Grab off screen locations
        goToRampVisiblePos = goToRamp.transform.localPosition;
        //Set Hidden Positions
        ShowHide(goToRamp,goToRampVisiblePos, false,true);
        //save this off so that we can stretch it in accordance to the offset
        pbArrowDefaultSize = pbArrow.SizeX;

    }
    /// <summary>
    /// Stores the adjust logic and refreshes the angle text. The button is shown only when
    /// adjustment is allowed and the HUD is not already showing.
    /// </summary>
    public void SetRampAdjust(TFRampAdjust rAdjust)
    {
        rampAdjust = rAdjust;
        SetAnglesText(goToRamp, goToRampVisiblePos, adjustmentAllowed && !showing, false);
    }
    public TFRampAdjust GetRampAdjust()
    {
        return rampAdjust;
    }
    /// <summary>
    /// Starts a drag on press. The drag callbacks below pass straight to rampAdjust, so they must
    /// not fire before SetRampAdjust has been called.
    /// </summary>
    private void OnPress(UIUser user)
    {
        user.StartDrag();
    }

    private void OnDrag(UIUser user)    {
        rampAdjust.OnDrag(user);
    }
    private void OnDragUpdate(UIUser user) {
        rampAdjust.OnDragUpdate(user);
    }
    private void OnDrop(UIUser user) {
        rampAdjust.OnDrop(user);
    }
    
    //Animate positions of the reveal buttons
    private void SetAnglesText(GameObject gO, Vector3 visPos, bool visible, bool instant)
    {
        if (rampAdjust != null)
        {
            anglesButtonText.Text = rampAdjust.Angle.ToString("F0");

            if (Mathf.RoundToInt(rampAdjust.Angle) % 5 == 0)
            {
                anglesButtonText.transform.localScale = new Vector3(92.0f, 92.0f, 1.0f);
            }
            else
            {
                anglesButtonText.transform.localScale = new Vector3(82.0f, 82.0f, 1.0f);
            }

            //FMClamp text positions
            if (Mathf.RoundToInt(rampAdjust.Angle * 2) / 2.0f == Mathf.RoundToInt(rampAdjust.Angle))
            {
                anglesButtonText.transform.localPosition = new Vector3(9.332642f, -2.2f, -1.0f);
            }
            else if (Mathf.RoundToInt(rampAdjust.Angle * 2) / 2.0f > Mathf.RoundToInt(rampAdjust.Angle))
            {
                anglesButtonText.transform.localPosition = new Vector3(-16.5f, -2.2f, -1.0f);
            }
            else if (Mathf.RoundToInt(rampAdjust.Angle * 2) / 2.0f < Mathf.RoundToInt(rampAdjust.Angle))
            {
                anglesButtonText.transform.localPosition = new Vector3(36.5f, -2.2f, -1.0f);
            }


            if (!visible)
            {
               visPos.y -= 250.0f; 
            }
            
            if (instant)
            {
                gO.transform.localPosition = visPos;
            }
            else
            {
                // Each call starts a new tween and does not stop earlier ones, so calls in quick
                // succession can overlap on the same transform.
                Go.to(gO.transform, 0.25f, new GoTweenConfig().localPosition(visPos, false).setEaseType(GoEaseType.QuadInOut));
            }            
        }
        else
        {
            if (!visible)
            {
               visPos.y -= 250.0f; 
            }
            
            if (instant)
            {
                gO.transform.localPosition = visPos;
            }
            else
            {
                Go.to(gO.transform, 0.25f, new GoTweenConfig().localPosition(visPos, false).setEaseType(GoEaseType.QuadInOut));
            }   
        }
    }

  
    /// <summary>
    /// Repositions the button. The render camera is only ever switched on here, never off.
    /// </summary>
    private void ShowHide(GameObject gO, Vector3 visPos, bool visible, bool instant)
    {
        SetAnglesText(gO, visPos, visible, instant);
        //we need to turn the camera on and off as it culling needs to layers and steve layer culled will still show the track as the track is behind the 3D object steve
        if (showing && adjustmentAllowed)
        {
            adjustAngleRenderCamera.SetActive(true);
        }
        
    }

    //Setting the HUD showable or not
    public void AllowAdjust(bool allow)
    {
        if (allow)
        {

            // On levels where the ramp angle cannot be altered, adjustment is refused until the
            // score reaches the first target.
            if (UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.alterRampAngle == false && UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetScore() < UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetTarget(1))
            {
                allow = false;
            }
        }
        startCollider.enabled = allow;
        largeCollider.enabled = false;
        // When adjustment is refused, the HUD slides back to its hidden Y of -318.
        if (!allow)
        {
            //Just in case we are still in the process of getting there
            if (tween != null){
                tween.destroy();
            }
            // Same hidden position as the one set in Awake.
            tween = Go.to(transform, 1.0f, new GoTweenConfig().localPosition(new Vector3(0,-318.0f,0),false).setEaseType(GoEaseType.BackIn));
            
            
            startCollider.enabled = false;
        }
        // Goes through the property so the go to ramp button is shown or hidden to match.
        AdjustmentAllowed = allow;
    }
    public void ShowRevHint()
    {
        if (revHint)
        {
            revHint.PlayPressRequirementHint(true);
        }
    }
    //Show or Hide the adjust function, hut will only show if there is a rampAdjust active
    public void ShowAdjust(bool show,System.Action<AbstractGoTween> onComplete = null)
    {
        //Set show
        showing = show;
        largeCollider.enabled = false;
        if (show){
            if (revHint != null) {  
                revHint.PlayPressRequirementHint(true);
            }
            //Just in case we are still in the process of getting there
            if (tween != null){
                tween.destroy();
            }
            tween = Go.to(transform, 0.5f, new GoTweenConfig().localPosition(new Vector3(0,28.0f,0),false).setEaseType(GoEaseType.BackOut).onComplete(onComplete));
        }else{
            if (revHint != null) {  
                revHint.PlayPressRequirementHint(false);
            }
            if (tween != null){
                tween.destroy();
            }
            tween = Go.to(transform, 1.0f, new GoTweenConfig().localPosition(new Vector3(0,-318.0f,0),false).setEaseType(GoEaseType.BackIn).onComplete(onComplete));
        }
        // Assigning the property to itself re-runs the go to ramp button logic with the new
        // showing value.
        AdjustmentAllowed = adjustmentAllowed;
    }
    //Display the PB object GoTo_RampButton, must have been activated first
    public void DisplayPBMarker(bool display, float pbAngle)
    {
        this.pbAngle = pbAngle;
        //We need to make sure we are not disabled by hiding the child of this object
        pbHideObject.SetActiveRecursively(display);
        //Work Out where the PB angle should be displayed use is stange negative so 20 degrees will set to -20 and this will be offset to start the arrow as this degree
        startOffset = pbAngle * 35;

    }
    //Scale the stretching arrow to display the offset between PB ramp angle and current ramp angle
    public void AngleChanged(float degrees)
    {
        //Work the displacement
        float offset = startOffset - (degrees * 35);
        //Calculate displacement
        offset = Mathf.Max(-pbMaxAngleOffset, offset);
        //Max displacement
        offset = Mathf.Min(pbMaxAngleOffset, offset);
        //Update pb presenting arrow width
        pbArrow.SizeX = pbArrowDefaultSize + offset;

        //Show the set to default button if we are off the default angle
        bool shouldButtonBeVisible = false;
        //Work out if Steves angle is different to the default launch ramp angle if no angle has been obtained in level and the level does not have the default launch angle as a adjustable
        if (UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.alterRampAngle == false && Mathf.Abs(UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.launchRampAngle - degrees) > 0.1f)
        {
            shouldButtonBeVisible = true;
            
        }
        
        //Do nothing if there is no change in showing the button
        if (shouldButtonBeVisible != switchingToDefaultButtonVisble)
        {
            //Flag the reisde display as changes if it was already visble or not
            switchingToDefaultButtonVisble = shouldButtonBeVisible;
            //Tween the visibility of the set to default button
            Go.to(this, 0.25f, new GoTweenConfig().floatProp("SetToDefaultVisibility", (switchingToDefaultButtonVisble ? 1.0f : 0.0f), false));
        }
        
        //Show the rev hint
        revHint.ResetToHintTime();
    }

    /// <summary>
    /// Every enable clears the saved flag, so the coach question appears again before the first
    /// reset to default.
    /// </summary>
    void OnEnable()
    {
        //Reset save data so the coach can prompt about the default angle again
        TDPlayerPrefs.SetInt("CoachRevHintShown", 0);
        //Set the default visibility for the set to default ramp angle button
        switchingToDefaultButtonVisble = false;
        setToDefaultButton.SetActiveRecursively(false);
        //Make sure the hut camera is active as it gets wotn off by the hut OnGoToRamp function 
        adjustAngleRenderCamera.SetActive(true);
    }

    //Set the visibility for the button to set the ramp angle back to it's default
    public float SetToDefaultVisibility
    {
        get
        {
            return setToDefaultVisibility;
        }
        set
        {
            setToDefaultVisibility = value;
            
            bool buttonVisible = (value > 0 ? true : false);
            // Only toggles the object when crossing zero, so repeated tween updates do not
            // re-activate the button every frame.
            if (buttonVisible != setToDefaultButton.active)
            {
                setToDefaultButton.SetActiveRecursively(buttonVisible);
            }
        }
    }
    //Restore Steve to seen 
    private void OnBackToSteve(UIUser user)
    {
        //Return if there is no need to return 
        if (GetRampAdjust())
        {
            // Passes null because no completion callback is needed.
            GetRampAdjust().HideAdjustFinished(null);
        }

        ShowAdjust(false, null);
        backToSteve.ShowHide(false);
    }
    //Call the ramp class for setting himself to hidden which will free Steve to be visble again
    private void OnGoToRamp(UIUser user)
    {
        // Moves the world view to the ramp before the HUD slides in.
        if (scrollWorld == null)
        {
            scrollWorld = FindObjectOfType(typeof(TFScrollZoomWorld)) as TFScrollZoomWorld;
        }
        
        if (scrollWorld)
        {
            scrollWorld.AutoDragToRampAdjust();
        }
        ShowAdjust(true, null);
    }
    //Move the ramp angle to the PB ramp angle
    private void OnSetToPB()
    {
        // Uses pbAngle from the last DisplayPBMarker call, which is 0 if that method was never
        // called.
        rampAdjust.MoveTo(pbAngle);
    }
    //Move the ramp back to the default angle
    private void OnSetToDefault()
    {

        // The first time, this asks the coach question. HintShown then sets the flag and calls
        // this method again, which makes the move.
        if (TDPlayerPrefs.GetInt("CoachRevHintShown",0) == 0)
        {
            UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("Coach_AngleDefault"), Language.Get("Ok"), null, HintShown, null, true, FEQuestion.Characters.Coach);
        }
        else
        {
           // Only moves the ramp on levels where the angle is fixed.
           if (UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.alterRampAngle == false)
           {
               rampAdjust.MoveTo(UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.launchRampAngle);   
           }
        }
    }

    private void HintShown(int answer, object userData)
    {
       TDPlayerPrefs.SetInt("CoachRevHintShown", 1);
       OnSetToDefault();
    }
}
