using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using EveryplayMiniJSON;
using UnityEngine;


//
// Extention to Facebook data extraction
//
public class UFacebook : UtilsMonoSingleton<UFacebook>
{
	#region variablesdefs

	// Public game data
	public static string APP_ID 			= "YOUR_FACEBOOK_APP_ID";
			
	// Custom Members
	public static string FACEBOOK_ID_PREFIX = "FB"; // all renrivan usersIDs start with these characters, so can compare within user class.
		
	// delegates
	public delegate void FBFriendsReceivedDelegate();
	public delegate void FBUserReceivedDelegate(FBUser user);
	public delegate void DialogCompleteDelegate(bool success, string RequestID, List<string> users, object UserData);

	#endregion
	
	#region callbacks
	public static FacebookEventListener fbEventListener = null;
	
    private static List<object> sessionPermissions = new List<object>();
	private static bool authInputDisabled = false;
    
    private static bool loginInProgress = false;
    
    private static string[] permissions = new string[] { "email", "user_games_activity" };
    
 	private static bool userInitiated; // was the login initiated by the user via the Facebook Login button, or at launch?
 	private static FEQuestion.QuestionCallBack loginSuccess; // function to call once logged in.
	private static FEQuestion.QuestionCallBack loginFail; // function to call if login process fails
 	private static object userData; // userData for login success/fail functions
 	
	private static bool loggingInOpen = false;
	private static string metric = "System"; // metric to record what caused this login process
	
	private static DialogCompleteDelegate dialogCompleteCallBack = null;
	private static object dialogCompleteUserData = null;

	private static FBFriendsReceivedDelegate fbFriendsReceivedDelegate = null;
	private static FBUserReceivedDelegate fbUserReceivedDelegate = null;

	#endregion
	
	
	
	public static void Start()
	{
	}

	/// <summary>
	/// Called on Instance, which creates the singleton when it does not exist yet.
	/// </summary>
	public void EnsureInstanced()
	{
	}

	//
	// Login Functions delegates
	//
	#region LoginFunctions
	private static void LoggedIn()
	{
		// record that user logged in wih FB
		TDPlayerPrefs.SetInt("SocialSM_FBLoggedIn", 1);
		
		// metric is read for these events and then reset to "System", so a cause applies to one
		// event only.
		TFMetrics.LogEvent("FB"+metric+"LogIn");
		RenrivanTF.PassCheckpoint("FB"+metric+"LogIn");
		metric = "System"; // default if not explicitly set.
		
		loginInProgress = false;
		
		// Refresh the permissions before LoginSuccess runs, because it decides on
		// "publish_actions" from this list.
		sessionPermissions = FacebookAndroid.getSessionPermissions();
        
        SocialSystemManager.LoginStateChanged();
        
        // if user 
        if (userInitiated)
        {
        	// For a user login, the "LoggingIn" box opened by Logon is closed first, and
        	// LoginSuccess continues the flow as its close callback.
        	userInitiated = false;
        	FEQuestion.Instance.Close(LoginSuccess);
       	}
       	else
       	{
       		CompletedLogin(true);
       	}
	}
	
	private static  void LoggedOut()
	{
		TFMetrics.LogEvent("FB"+metric+"LogOut");
		RenrivanTF.PassCheckpoint("FB"+metric+"LogOut");
		metric = "System"; // default if not explicitly set.
		
		TDPlayerPrefs.SetInt("SocialSM_FBLoggedIn", 0);
		loginInProgress = false;
		        
        // if user 
        if (userInitiated)
        {
        	userInitiated = false;
        	// Close the progress box, then show the failure message through LoginFailedMsg.
        	FEQuestion.Instance.Close(LoginFailedMsg);
       	}
       	else
       	{
       		CompletedLogin(false);
       	}
	}
	
	// should the system automatically try to log in with FB?
	public static bool ShouldAutoLogIn()
	{
		return (TDPlayerPrefs.GetInt("SocialSM_FBLoggedIn", 0) == 1);
	}
	
	private static void LoginFailed(P31Error error)
	{
		// Cleared so the next Logon is not rejected as still in progress.
		loginInProgress = false;
		
        // if user 
        if (userInitiated)
        {
        	userInitiated = false;
        	FEQuestion.Instance.Close(LoginFailedMsg);
       	}
       	else
       	{
       		CompletedLogin(false);
       	}
	}
	
	private static void LoginFailedMsg(int Answer, object userData)
	{
		FEQuestion.Instance.Ask(Language.Get("FBLoginFailed"), Language.Get("ButtonOk"), null, null);
		CompletedLogin(false);
	}
	
	/// <summary>
	/// Runs after the login box closes. Publish permission is offered only while the option
	/// "RewardFBA" (default on) is set. PublishActions 1 means the user already agreed once, so the
	/// question is skipped.
	/// </summary>
	private static void LoginSuccess(int Answer, object userData)
	{
		// If player has previously allowed posting to FB, or no longer asked, ignore the question.
		// They can change this setting in the Options.
		if (sessionPermissions.Contains("publish_actions"))
		{
			CompletedLogin(true);
		}
		else if (FEToggleOption.GetOption("RewardFBA", 1))
		{
			if (TDPlayerPrefs.GetInt("PublishActions", 0) == 1)
				AskFBAchievements(2, null); // Step 1 has been asked, go directly to ask permissions. 
		    else
			    FEQuestion.Instance.Ask(Language.Get("RewardFBAQn"), Language.Get("ButtonNo"), Language.Get("Yes"), AskFBAchievements, null); // Step 1
		}
		else
			CompletedLogin(true);
	}
	
	/// <summary>
	/// Ends a login flow. Both callbacks receive answer 1. All slots are cleared after the callback
	/// returns, so anything a callback stores in them, for example by calling Logon, is cleared
	/// too.
	/// </summary>
	private static void CompletedLogin(bool success)
	{
		if (success)
		{
			if (loginSuccess != null)
				loginSuccess(1, userData);
		}
		else
		{
			if (loginFail != null)
				loginFail(1, userData); // make answer 1 (positive) so there are no false messages.
		}
		// Clear the login success and failed functions.
		loginSuccess = null;
		loginFail = null;
		userData = null;
		userInitiated = false;
	}

	public static bool CanPost()
	{
		return sessionPermissions.Contains("publish_actions");
	}

	public static void AskPermissionToPostAchievementsIfNeeded()
	{
		if (sessionPermissions.Contains("publish_actions"))
			return;

		AskFBAchievements(2, null);
	}

	/// <summary>
	/// Answer 2 is the "Yes" or "ButtonTryAgain" button of the questions that route here. Any other
	/// answer turns off RewardFBA and finishes the login as a success, since the read login itself
	/// worked.
	/// </summary>
	private static void AskFBAchievements(int Answer, object userData)
	{
		// Ask for permission to publish in the background
		if (Answer == 2)
		{
			// The UI stays disabled until ReAuthPubFailed or ReAuthPubSucceeded runs. Both
			// unsubscribe the pair, so each request adds exactly one handler of each.
			UtilsMonoSceneSingleton<UIUpdate>.Instance.Disable();
			FacebookManager.reauthorizationFailedEvent += ReAuthPubFailed;
			FacebookManager.reauthorizationSucceededEvent += ReAuthPubSucceeded;
			string[] publishPermissions = new string[] {"publish_actions"};
			Debug.Log("Renrivan reauthorizeWithPublishPermissions");
			FacebookAndroid.reauthorizeWithPublishPermissions(publishPermissions, FacebookSessionDefaultAudience.Everyone);
			FEToggleOption.SetOption("RewardFBA", 1);
		}
		else
		{
			FEToggleOption.SetOption("RewardFBA", 0);
			TDPlayerPrefs.SetInt("PublishActions", 0); 
			CompletedLogin(true);
		}
	}
	
	private static void ReAuthPubFailed(P31Error error)
	{
		FacebookManager.reauthorizationFailedEvent -= ReAuthPubFailed;
		FacebookManager.reauthorizationSucceededEvent -= ReAuthPubSucceeded;
		UtilsMonoSceneSingleton<UIUpdate>.Instance.Enable();
			
		AskFBCancelConfirm(1, null);
	}
	
	private static void ReAuthPubSucceeded()
	{
		// Unsubscribe both, so a later request does not call these handlers twice.
		FacebookManager.reauthorizationFailedEvent -= ReAuthPubFailed;
		FacebookManager.reauthorizationSucceededEvent -= ReAuthPubSucceeded;
		// The success event alone does not prove the grant, since the user may decline publishing.
		// The refreshed list decides.
		sessionPermissions = FacebookAndroid.getSessionPermissions();
		UtilsMonoSceneSingleton<UIUpdate>.Instance.Enable();
		if (sessionPermissions.Contains("publish_actions"))
		{
			// Lets a later LoginSuccess skip the first question.
			TDPlayerPrefs.SetInt("PublishActions", 1);
			CompletedLogin(true);
		}
		else
			AskFBCancelConfirm(1, null);
	}
	
	/// <summary>
	/// "PublishActionsFirst" persists, so the original question is repeated only on the first
	/// decline ever. Later declines show the cancel confirmation. Both questions return to
	/// AskFBAchievements.
	/// </summary>
	private static void AskFBCancelConfirm(int ans, object userData)
	{
		// If this is the first cancel, ask for permission again. If not, tell them they have cancelled.
		if (TDPlayerPrefs.GetInt("PublishActionsFirst", 1) == 1)
		{
			TDPlayerPrefs.SetInt("PublishActionsFirst", 0);
			FEQuestion.Instance.Ask(Language.Get("RewardFBAQn"), Language.Get("ButtonNo"), Language.Get("Yes"), AskFBAchievements, null);
		}
		else
			FEQuestion.Instance.Ask(Language.Get("RewardFBACancelConfirm"), Language.Get("Cancel"), Language.Get("ButtonTryAgain"), AskFBAchievements, null);
	}
	#endregion // LOGIN SPECIFIC FUNCTIONS

	#region LogOn/Off
	/// <summary>
	/// These subscriptions are never removed in this class.
	/// </summary>
	public override void Init()
	{
	    // Listen to all events to illustrate how they work
	    FacebookManager.sessionOpenedEvent += LoggedIn;
	    FacebookManager.dialogCompletedWithUrlEvent += DialogComplete;
	    FacebookManager.dialogFailedEvent += DialogFailed;
	    FacebookManager.loginFailedEvent += LoginFailed;
		FacebookAndroid.init(true);
	}


	public static  void Logout()
	{
	    FacebookAndroid.logout();
	    TDPlayerPrefs.SetInt("SocialSM_FBLoggedIn", 0);
	    // LoggedOut runs at once with whatever userInitiated and callbacks are still stored.
	    LoggedOut();
	}

	public static void Logon(bool userInitiated, string metric, FEQuestion.QuestionCallBack loginSuccess = null, FEQuestion.QuestionCallBack loginFail = null, object userData = null)
	{
		TFMetrics.LogEvent("FB"+metric+"Connect");
		RenrivanTF.PassCheckpoint("FB"+metric+"Connect");
		// Callbacks from an earlier Logon that has not completed are overwritten here.
		UFacebook.userInitiated = userInitiated; // are we trying to log on via interaction by user, or this is auto log-on?
		UFacebook.loginSuccess = loginSuccess; // set function to call on success
		UFacebook.loginFail = loginFail; // set function to call on failure

		
		UFacebook.userData = userData;  // save any user data passed for reference on completion.
		
		if (userInitiated)
		{
			// This progress box has no buttons. The 0.5 s delay lets it paint before the native
			// login takes over.
			FEQuestion.Instance.Ask(Language.Get("LoggingIn"), "", null, null);
			loggingInOpen = true; // flag that questionare is up so login process can close it.
			UFacebook.Instance.DoLogon(0.5f);
		}
		else
			UFacebook.Instance.DoLogon(0);
	}
	
	public void DoLogon(float delay)
	{
		StartCoroutine(DoLogonCR(delay));
	}
	
	private IEnumerator DoLogonCR(float delay) // to allow questionnaire to paint before proceeding.
	{
		if (delay > 0)
		{
			// Uses real time, so the delay still ends when Time.timeScale is 0.
			float tOff = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup-tOff < delay)
			{
					yield return new WaitForEndOfFrame();
				
			}
		}
		Start();
        bool sessionValid = FacebookAndroid.isSessionValid();
        if (!sessionValid)
        {
			// A second call during a pending login is dropped, and the first login's outcome fires
			// the callbacks stored most recently.
			if (loginInProgress)
			{
				Debug.LogWarning("UFacebook.Logon call ignored as previous logon has not failed or succeded yet.");
			}
			else
			{
				loginInProgress = true;
				FacebookAndroid.loginWithReadPermissions(permissions); // This now goes to LoggedIn() or LoginFailed() via callback.
			}
        	
        }
        else
		{
			Debug.LogWarning("UFacebook.Logon call ignored as already logged on.");
			// An already valid session still goes through LoggedIn, so the stored callbacks fire.
			LoggedIn();
		}
	}

	//  Used to get any additional permissions
	public static void ReAuth()
	{
		Debug.Log("Renrivan Reauth");
		// Requests the same read permissions as login.
		FacebookAndroid.reauthorizeWithReadPermissions(permissions);
	}
	#endregion // LogOn/Off
	
	public static void SendNotification(string message)
	{
		// post the dialog
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("message", message);
		parameters.Add("redirect_uri", "com.example.stuntmansteve");
		// No callback slot is set here. A result goes to whatever callback ShowDialog last stored.
		FacebookAndroid.showDialog("apprequests", parameters);
	}
	
	public static void SendRequestToFiends(string message, Action<string, object> completionHandler) 
	{
    	Dictionary<string,object> dict = new Dictionary<string,object>();
      dict.Add( "message", message );
			Facebook.instance.post( "me/apprequests", dict, completionHandler);
			
		}
	
	public static void GetAppFriends(FBFriendsReceivedDelegate del)
	{
		// The request is ignored when not logged in or while another is pending, and del is then
		// never called. del must not be null, because FriendListProcess calls it without a check.
		if (FacebookAndroid.isSessionValid() == false)
		{
			UnityEngine.Debug.LogError("Attempt to receive friends while not logged in! Error in code logic - needs fixing.");
			return;
		}
		
		Start();
		
		if(fbFriendsReceivedDelegate != null)
		{
			UnityEngine.Debug.LogError("GetAppFriends called when one already in progress");
			return;
		}
		
		fbFriendsReceivedDelegate = del;
		EnsureFacebookPluginValidity();

		Dictionary<string, object> dict = new Dictionary<string,object>();
        dict.Add("fields", "id,name,devices,gender,picture"); // id, name, devices, gender, picture 
        Facebook.instance.get("me/friends", dict, FriendListProcess);
	}
	
	private static void FriendListProcess(string name, object data)
	{
		if (data != null)
		{
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			if (dict != null && dict.ContainsKey("data"))
			{
				List<object> friends = dict["data"] as List<object>; 
				foreach(object friend in friends)
				{
					if(friend != null)
					{
						Dictionary<string, object> friendDict = friend as Dictionary<string, object>;
						if (friendDict != null && friendDict.ContainsKey("id"))
						{
								// Uses the same "FB" prefix as the default FACEBOOK_ID_PREFIX, so
								// lookups match users created with that prefix.
								string idTry = "FB" + friendDict["id"].ToString();
								User friendUserTry = FBUserBasic.GetSafeUser(idTry);
								if( friendUserTry != null)
								{
									continue; // we already have this user, skip recreating it as we may have
											  // updated with more information from Remote source, and so don't want over-writing
											  // by what's coming from FB.
								}
								
								new FBUserBasic(friendDict, FACEBOOK_ID_PREFIX);
						}
					}
				}
			}
		}
		
		// The slot is cleared before the call so the delegate can start another request. It runs
		// even when the response was null or had no "data".
		FBFriendsReceivedDelegate t = fbFriendsReceivedDelegate;
		fbFriendsReceivedDelegate = null;
		t();
	}
	
	private static void EnsureFacebookPluginValidity()
	{
		// When the plugin has no app token, the app access key is used for both tokens.
		if(Facebook.instance.appAccessToken == string.Empty || Facebook.instance.appAccessToken == null)
		{
			Facebook.instance.appAccessToken = SocialSystemManager.GetAppAccessKey();
			Facebook.instance.accessToken = SocialSystemManager.GetAppAccessKey();
		}
	}
	
	public static void GetPlayerDetails(FBUserReceivedDelegate del)
	{
		if (FacebookAndroid.isSessionValid() == false)
		{
			UnityEngine.Debug.LogError("Attempt to receive player details while not logged in! Error in code logic - needs fixing.");
			return;
		}
		
		Start();
		
		if(fbUserReceivedDelegate != null)
		{
			UnityEngine.Debug.LogError("GetPlayerDetails called when one already in progress");
			return;
		}
		
		fbUserReceivedDelegate = del;
		EnsureFacebookPluginValidity();
		
		// Only an error matters here, and it triggers ReAuth. User data comes from the separate
		// "/me" request below.
		Facebook.instance.graphRequest("me", HTTPVerb.GET, (string error, object obj) =>
		{
			if (error != null)
			{
				UFacebook.ReAuth();
				return;
			}
			
			if (obj == null)
			{
				UnityEngine.Debug.LogError("Facebook.instance.graphRequest( 'me') returned null");
				return;
			}
			
		});
		
		Facebook.instance.get("/me", PlayerDataReceived);
	}
		
	private static  void PlayerDataReceived(string name, object data)
	{
		Dictionary<string, object> dict = data as Dictionary<string, object>;
		if (dict != null)
		{
			// On an error or null response the slot is cleared without being called. The caller is
			// not notified, but a new request is allowed.
			if (dict.ContainsKey("error"))
			{
				object errorData = dict["error"];
				UnityEngine.Debug.LogError("PlayerDataReceived error = " + errorData.ToString());				
				fbUserReceivedDelegate = null;
			}
			else
			{
				// The existing main user is preferred; a new FBUser is built only when none
				// exists.
				FBUser user = FBUser.MainUser; // created by FB Share plugin when it reacts to the same call.
				
				if(user == null)
				{
					user = new FBUser(dict, FACEBOOK_ID_PREFIX);
				}
				
				FBUserReceivedDelegate t = fbUserReceivedDelegate;
				fbUserReceivedDelegate = null;
				t(user);
			}
		}
		else
		{
				UnityEngine.Debug.LogError("PlayerDataReceived returned null data");
				fbUserReceivedDelegate = null;
		}
		
	}
	
	public static void ShowDialog(string dialog, Dictionary<string, string> parameters, DialogCompleteDelegate paramDialogCompleteCallBack, object paramDialogCompleteUserData = null)
	{
		// A second dialog replaces the pending callback, which is then never called.
		if (dialogCompleteCallBack != null)
		{
			UnityEngine.Debug.LogError("Error! Exception - Show Dialog called when one in progress!");
		}
			
		dialogCompleteCallBack = paramDialogCompleteCallBack;
		
		dialogCompleteUserData = paramDialogCompleteUserData;
		
		FacebookAndroid.showDialog(dialog, parameters);

	}
	
	public static void DialogFailed(P31Error error)
	{
		// Copy, then clear, so the callback can open another dialog.
		DialogCompleteDelegate t = dialogCompleteCallBack;
		object d = dialogCompleteUserData;
		
		dialogCompleteCallBack = null;
		dialogCompleteUserData = null;
		
		if(t != null)
		{
			t(false, string.Empty, null, d);
		}		
	}
	
	public static void DialogComplete(string url)
	{
		DialogCompleteDelegate t = dialogCompleteCallBack;
		object d = dialogCompleteUserData;
		
		dialogCompleteCallBack = null;
		dialogCompleteUserData = null;
		
		bool success = true;
		     
		if(success == true)
		{
		List<string> users = new List<string>();
		string requestId = string.Empty;
		
		char[] delimiters = {'?', '&'};
		// For example, "...?request=42&to[0]=7&to[1]=9" gives requestId "42" and users ["7","9"].
		// Parts that '=' does not split into exactly two are skipped.
		string[] parts = url.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
		
		foreach(string part in parts)
		{
			string[] information = part.Split('=');
			
			if(information.Length == 2)
			{
			
				if(information[0].CompareTo("request") == 0)
				{
					requestId = information[1];
				}
				else if(information[0].StartsWith("to"))
				{
					users.Add(information[1]);
				}
				else
				{
					UnityEngine.Debug.Log("unknown part " + information[0]);
				}
			}
		}
		
		// Success needs a request id. A completed dialog without one is reported as a failure.
		if(requestId.Length > 0)
		{
			if(t != null)
			{
				t(true, requestId,  users, d);
			}
			
			return;
		}

		}
		if(t != null)
		{
			t(false, string.Empty, null, d);
		}		
	}
}
