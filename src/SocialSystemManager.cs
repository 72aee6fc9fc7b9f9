/*
 * Singleton that tracks Facebook login state and ticks registered social components each frame.
 * Session events call LoginStateChanged, which notifies listeners and caches the access token.
 * When the login state flips, it also downloads or unloads user and friend data. Regaining focus
 * refreshes that data at most once every three minutes, timed by lastUpdate. Components join or
 * leave the tick through a copy of the list, which Update swaps in after iterating.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class SocialSystemComponent
{
	public virtual void Update()
	{
	}
}

public class SocialSystemManager : UtilsMonoSingleton<SocialSystemManager>
{
	private List<SocialSystemComponent>	updateList = new List<SocialSystemComponent>();
	private List<SocialSystemComponent>	newUpdateList;

	public bool IsFBLoggedIn()
	{
		return FacebookAndroid.isSessionValid();
	}

	private string		accessToken = String.Empty;
	private string		debugToken = string.Empty;
		
	//	mark - FB
	public void AddFBLoginStateChangeDelegate(Action action)
	{
		loginStateChange += action;
	}
	
	public void RemoveFBLoginStateChangeDelegate(Action action)
	{
		loginStateChange -= action;
	}
	
	/// <summary>
	/// Static and starting false, so the first valid session seen triggers a download.
	/// </summary>
	static private bool			currentLoginState = false;
	static private DateTime		lastUpdate = new DateTime();

	static public void LoginStateChanged()
	{
		lastUpdate = DateTime.UtcNow;

		bool		loginState = Instance.IsFBLoggedIn();
		
		if (loginStateChange != null)
		{		
			// Listeners are told on every call, even when the state did not change.
			loginStateChange();
		}
		
		Instance.accessToken = FacebookAndroid.getAccessToken();

		if (currentLoginState != loginState)
		{
			currentLoginState = loginState;
			
			if (loginState)
			{
				DFaceBook.DownloadUserAndFriends();
			}
			else
			{
				DFaceBook.UnloadUserAndFriends();
			}
		}
	}
	
	private void LoginFailed(Prime31.P31Error error)
	{
		if (loginStateChange != null)
		{		
			loginStateChange();
		}
	}
	
	static private event Action	loginStateChange;
	
	//------------------------------------------------------------------------------//
	void OnApplicationPause(bool pause)
	{
		// Resuming from pause is handled the same way as regaining focus.
		OnApplicationFocus(!pause);
	}
	
	void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			UpdateSocialData();
		}
	}
	
	public void UpdateSocialData()
	{
		// Proceeds only after more than three minutes: 4 minutes since lastUpdate refreshes and
		// restamps, while 2 minutes returns.
		if ((DateTime.UtcNow - lastUpdate).TotalMinutes > 3.0)
		{	
			lastUpdate = DateTime.UtcNow;
		}
		else
		{
			//	mark - don't update if it's been less than three minutes since our last update.
			Debug.Log("No need to update data - less than a minute since last update");
			return;
		}

		Debug.Log("Update social data");
		
		User.SendUserListChangedEvent();

		if (Instance.IsFBLoggedIn())
		{
			DFaceBook.DownloadUserAndFriends();
		}
	}
	
	public override void Init()
	{
		//	mark - start
		User.Init();
		FBUserBasic.Initialize();
		
		FacebookManager.dialogFailedEvent += LoginFailed;
		FacebookManager.sessionOpenedEvent += LoginStateChanged;
		FacebookManager.loginFailedEvent += LoginFailed;

		UFacebook.Instance.EnsureInstanced();

		if (UFacebook.ShouldAutoLogIn())
		{
			ConnectToFaceBook(false, "Auto");
		}
	}
	
	public void LogoutOfFacebook()
	{
		UFacebook.Logout();
		accessToken = string.Empty;
		LoginStateChanged();
	}

	public void ConnectToFaceBook(bool userInitiated, string metric, FEQuestion.QuestionCallBack loginSuccess = null,
			FEQuestion.QuestionCallBack loginFail = null, object userData = null)
	{
		// A non-empty debugToken replaces the cached access token before logging in.
		if (debugToken != string.Empty)
		{
			accessToken = debugToken;
		}
 
		// Stamping here keeps a focus event right after login from downloading again within three
		// minutes.
		lastUpdate = DateTime.UtcNow;
		UFacebook.Logon(userInitiated, metric, loginSuccess, loginFail, userData);
	}

	static public bool IsRegistered(SocialSystemComponent component)
	{
		// Checks only the live list, so a component added this frame is not seen until Update
		// swaps the lists.
		return instance.updateList.Contains(component);
	}
	
	static public void AddToUpdateList(SocialSystemComponent component)
	{
		if (instance == null)
		{
			return;
		}
		
		if (component == null)
		{
			return;
		}
			
		// The first change in a frame copies the live list, and later changes in that frame edit
		// the same copy. Adding a component twice lists it twice.
		if (instance.newUpdateList == null)
		{
			instance.newUpdateList = new List<SocialSystemComponent>();
			instance.newUpdateList.AddRange(instance.updateList);
		}
		
		instance.newUpdateList.Add(component);
	}
	
	static public void RemoveFromUpdateList(SocialSystemComponent component)
	{
		if (instance == null)
		{
			return;
		}
		
		if (component == null)
		{
			return;
		}
		
		if (instance.newUpdateList == null)
		{
			instance.newUpdateList = new List<SocialSystemComponent>();
			instance.newUpdateList.AddRange(instance.updateList);
		}
		
		// List.Remove drops one occurrence, and a component that is not listed is ignored.
		instance.newUpdateList.Remove(component);
	}
	
	void Update()
	{
		foreach (SocialSystemComponent component in updateList)
		{
			if (component != null)
			{
				component.Update();
			}
		}
		
		if (newUpdateList != null)
		{
			// Swapping after the loop lets components add or remove themselves during their own
			// Update without altering the list being enumerated; those changes apply next frame.
			updateList = newUpdateList;
			newUpdateList = null;
		}
	}
	
	void OnApplicationQuit()
	{
	}
	
	public static string GetAppAccessKey()
	{
		return Instance.accessToken;
	}
	
	public static GameObject GetUnderlayingGameObject()
	{
		return Instance.gameObject;
	}
	
	public void StartDownload()
	{
	}

	static public void Initialize()
	{
		// StartDownload is empty, so the call's only effect is reading Instance.
		Instance.StartDownload();
	}
}
