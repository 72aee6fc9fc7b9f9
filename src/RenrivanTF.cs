using UnityEngine;

public class RenrivanTF : MonoBehaviour
{
    public string appTokenAndroid = string.Empty;
    public string appTokenIOS = string.Empty;

    public bool showCheckpointsLocally = false;
    public bool showLogLocally = false;

    private static int numInstances = 0;
    private static RenrivanTF instance;

	private static AndroidJavaClass testFlightClass = null;
	private static bool initialized = false;

    public static void PassCheckpoint(string checkpoint)
    {
        if (initialized)
        {    
	        // Send another checkpoint to the Unity console in the Editor
		    if (instance.showCheckpointsLocally)
		    {
	            Debug.Log("RenrivanTF.PassCheckpoint('" + checkpoint + "');");			
		    }

#if UNITY_ANDROID && !UNITY_EDITOR
		    testFlightClass.CallStatic("passCheckpoint", checkpoint);	
#endif
        }
        else
        {
            Debug.LogError("RenrivanTF.PassCheckpoint called and TestFlight is not initialized.");
        }
    }

    public static void Log(string message)
    {   
        if (initialized)
        {
            if (instance.showLogLocally)
            {
                Debug.Log("RenrivanTF.Log'" + message + "');");
            }

#if UNITY_ANDROID && !UNITY_EDITOR
	        testFlightClass.CallStatic("log", message);	
#endif
        }
		else
        {
            Debug.LogError("RenrivanTF.Log called and TestFlight is not initialized.");
        }
    }
	
	public static void OpenFeedbackView()
	{
        if (initialized)
        {       
        }	
		else
        {
            Debug.LogError("RenrivanTF.OpenFeedbackView called and TestFlight is not initialized");
        }
	}

    public static void ForceCrash()
    {
        if (initialized)
        {    
#if UNITY_ANDROID && !UNITY_EDITOR
            AndroidJNI.FatalError("TestFlight.forceCrash");
#endif
        }
        else
        {
            Debug.LogError("RenrivanTF.ForceCrash called and TestFlight is not initialized");
        }
    }

    void Awake()
    {
        if (numInstances == 0) // we don't want to use this instance
        {
		    numInstances++;
            instance = this;
            DontDestroyOnLoad(gameObject);

#if UNITY_ANDROID
			// Execute initialization on UI thread as required by Android TestFlight SDK.
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");			
			activity.Call("runOnUiThread", new AndroidJavaRunnable(OnUiThread));
#endif
        }
        else
        {
            Debug.Log("Found an extra " + numInstances + " instance(s) of RenrivanTF, you should only have one of these in a single scene that is loaded at the start of your app.");

            numInstances++;
            this.enabled = false;
            return;
        }    
    }

    // Separate function so we can call it on the UI thread
    static void OnUiThread()
    {
#if UNITY_ANDROID
		AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject application = activity.Call<AndroidJavaObject>("getApplication");
		
		testFlightClass = new AndroidJavaClass("com.testflightapp.lib.TestFlight");
		testFlightClass.CallStatic("takeOff", application, instance.appTokenAndroid);

		Debug.Log ("TestFlight initialize called with ID " + instance.appTokenAndroid);
		
		initialized = true;
		
		StartSession();
#endif
    }

    static void StartSession()
    {
		PassCheckpoint("PlatformAndroid");
        PassCheckpoint("SI_Mem_" + SystemInfo.systemMemorySize);
        PassCheckpoint("SI_GMS_" + SystemInfo.graphicsMemorySize);
    }
}
