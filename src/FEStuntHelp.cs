using UnityEngine;

/// <summary>
/// How this works
/// - Start ingame, tell this I'm loading a stunt challenge
/// - Once ingame but waiting jump, Loading a stunt challenge is read to prompt them
/// - Set up FEStuntHelp to show the stunt you need
/// - Set FEStuntHelp as visible
/// - Jump, then Tutorial special is triggered = set FEStuntHelp visible false
/// 
/// - Land, next special, 0 arow. FEStuntHelp set visible to clickable/true
/// - Click, Special is released, FEStuntHelp set invisible/false
/// </summary>
public class FEStuntHelp : UtilsMonoSceneSingleton<FEStuntHelp>
{
  public TDQStretch stuntIcon;

  public GameObject fingerSwipe;
  public GameObject finger;

  public GameObject fingerTap;

  public CCText coachOkActionText;

  public override void Init() { }

  public bool IsOnPopUp
  {
    // Popup visibility follows the stunt icon's active state.
    get { return stuntIcon.gameObject.activeSelf; }
    set
    {
      stuntIcon.gameObject.SetActive(value);
      coachOkActionText.gameObject.SetActive(value);

      if (value == true)
      {
        // Alpha is reset to fully opaque on show, so a popup that was faded out before comes back
        // visible.
        UtilsColor.SetAlphaRecurse(transform, 1);
      }
    }
  }

  /// <summary>
  /// Splits a stunt id into stunt and stage, then sets up the popup the same way as the enum
  /// overload.
  /// </summary>
  public bool SetUpStuntHelpPopUp(string id, out bool needToBuy)
  {
    TFStunts.Stunts stunt;
    bool stage2;
    TFStunts.GetStuntFromID(id, out stunt, out stage2);

    return SetUpStuntHelpPopUp(stunt, stage2, out needToBuy);
  }

  public bool SetUpStuntHelpPopUp(TFStunts.Stunts stunt, bool stage2, out bool needToBuy) 
  {
    needToBuy = false;
    // Stunts.max means no stunt. Nothing is changed and the result is false.
    if(stunt != TFStunts.Stunts.max) 
    {
      int rots;
      int stageNo = 1;
      if (stage2)
      {
        stageNo = 2;
      }
      
      // needToBuy only reports a locked stunt. The popup is still set up and true is returned.
      if (!TFStunts.IsStuntUnlocked(stunt, stageNo))
      {
        needToBuy = true;
      }

      TFStuntInput.GetStuntHelpRotations(stunt, false, out rots);
      // The icon always uses the stage 1 bitmap here, whatever the stage flag.
      TDBitmap bmp = UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetStuntBitmap(stunt, 1);
      stuntIcon.Bitmap = bmp;
      // The swipe hint is turned to the stunt's rotation, while the finger inside is reset to no
      // rotation.
      fingerSwipe.transform.rotation = Quaternion.Euler(0, 0, rots);
      finger.transform.rotation = Quaternion.Euler(0, 0, 0);

      fingerSwipe.SetActive(true);
      fingerTap.SetActive(false);

      return true;
    }

    return false;
  }

  public void SetUpTapToExit()
  {
    fingerSwipe.SetActive(false);
    fingerTap.SetActive(true);
  }

  /// <summary>
  /// Upgrade hint between stage 1 and 2
  /// </summary>
  /// <param name="stage2Stunt"></param>
  public void UpdateStuntHelpPopUp(TFStunts.Stunts stage2Stunt)
  {
    if (stage2Stunt != TFStunts.Stunts.max)
    {
      // we dont wanna check if stunt unlocked. LevelScooterSteve *should* only call this if it is.
      int rots;
      TFStuntInput.GetStuntHelpRotations(stage2Stunt, true, out rots);
      TDBitmap bmp = UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetStuntBitmap(stage2Stunt, 2);
      stuntIcon.Bitmap = bmp;
      fingerSwipe.transform.rotation = Quaternion.Euler(0, 0, rots);
      finger.transform.rotation = Quaternion.Euler(0, 0, 0);

      if (coachOkActionText)
      {
        string stuntHowTo = stage2Stunt.ToString();
        // The stunt name needs to be non-empty, since its first letter is upper-cased. The key is
        // built as "Coach_<Name>2Exit".
        stuntHowTo = char.ToUpper(stuntHowTo[0]) + stuntHowTo.Substring(1); // first letter upper.
        string stuntHowToKey = "Coach_" + stuntHowTo;
        stuntHowToKey += "2";
        coachOkActionText.Text = Language.Get(stuntHowToKey + "Exit");
      }
    }
    else
    {
      // With no stage 2 stunt, the popup switches to a tap-to-exit prompt.
      fingerSwipe.SetActive(false);

      fingerTap.SetActive(true);
      if (coachOkActionText)
      {
        coachOkActionText.Text = Language.Get("Coach_TapToExit");
      }
    }
  }

  

}
