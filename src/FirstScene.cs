/*
 * Runs the boot sequence. Start shows a boot advert and keeps this object across scene loads.
 * Update waits until CloseSplashScreen has been called and the advert is no longer showing, then
 * closes the splash once. Awake hooks Unity's log callback, so exceptions, or every log when the
 * Option_SendDebugLogs preference is 1, are passed to RenrivanTF.Log.
 */
using System;
using UnityEngine;

public class FirstScene : MonoBehaviour
{
  private static bool closeSplash;
  private static bool sendAllLogs;

  /// <summary>
  /// Static, so the closed state outlives this component and is what IsSplashClosed reports.
  /// </summary>
  static private bool splashClosed = false;
  static public System.Action onSplashClosed;

  // Update is called once per frame
  void Update()
  {
    if (
        closeSplash &&
        !splashClosed && 
        UtilsMonoSingleton<Advertising>.Instance.IsShowing() != Advertising.States.Showing)
    {
      splashClosed = true;

      if (onSplashClosed != null)
      {
        onSplashClosed();
      }

      UtilsMonoSingleton<Advertising>.Instance.StopBootAdd();

      if (Application.platform == RuntimePlatform.Android)
      {
        UtilsSplash.Close();
      }

      TFMetrics.LogOnceOnly("HideSplash");

      // The FBLoginAsked flag is saved before the question is asked, so later runs skip the
      // Facebook question and go to the ratings prompt instead.
      if (TDPlayerPrefs.GetInt("FBLoginAsked") == 0 && !UFacebook.ShouldAutoLogIn() && !UtilsMonoSingleton<SocialSystemManager>.Instance.IsFBLoggedIn())
      {
        TDPlayerPrefs.SetInt("FBLoginAsked",1);
        UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("FBLoginAsk"), Language.Get("ButtonNo"), Language.Get("Yes"), FBLogin, null);
      }
      else
      {
        FEAskRate.AskForRatings();
      }

      // Disabling the component stops Update, so the close sequence cannot repeat.
      enabled = false;
    }
  }

  private void FBLogin(int answer, object userData)
  {
    // Only answer 2 starts a Facebook connection, tagged "FirstRun".
    if (answer == 2)
    {
      UtilsMonoSingleton<SocialSystemManager>.Instance.ConnectToFaceBook(true, "FirstRun");
    }
  }

  private void OptionSendDebugLogsChanged()
  {
    sendAllLogs = TDPlayerPrefs.GetInt("Option_SendDebugLogs") == 1;
    Debug.Log("DebugLogs set to " + sendAllLogs.ToString());
    if (sendAllLogs)
    {
      RenrivanTF.Log("Logging changed to " + sendAllLogs.ToString());
    }
  }

  void Awake()
  {
    Application.RegisterLogCallback(LogCallback);
    sendAllLogs = TDPlayerPrefs.GetInt("Option_SendDebugLogs") == 1;
    if (sendAllLogs)
    {
      RenrivanTF.Log("Logging enabled");
    }
  }

  private static void LogCallback(string condition, string stackTrace, LogType type)
  {
    // Exceptions are forwarded even when full logging is off.
    if (type == LogType.Exception || sendAllLogs)
    {
      RenrivanTF.Log(type.ToString() + ":" + condition + "\n" + stackTrace);
    }
  }

  void Start()
  {
    FEInfoBar.GainFocus();
    Everyplay.SharedInstance.SetDisableSingleCoreDevices(true);
    Everyplay.SharedInstance.SetLowMemoryDevice(SystemInfo.systemMemorySize < 512);

    int spend;
    int gain = FEInfoBar.HowMuchToRefill(out spend);
    int petrol = FEInfoBar.GetPetrol() + gain;

    UtilsMonoSingleton<Advertising>.Instance.ShowBootAdd();

    DontDestroyOnLoad(gameObject);
  }

  public static void CloseSplashScreen()
  {
    closeSplash = true;
  }

  public static bool HasCloseSplashBeenRequestedOrFinished()
  {
    return closeSplash || IsSplashClosed();
  }

  public static bool IsSplashClosed()
  {
    return splashClosed;
  }

  public static void DebugPretendSplashClosed()
  {
    splashClosed = true;
  }

  public static void EnableEveryplay()
  {
  }
}
