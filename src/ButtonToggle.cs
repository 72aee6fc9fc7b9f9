/*
 * Routes a front-end button to its target screen through a PlayMaker state machine. A press plays
 * the click sound. A release may first make a detour: a one-time Google Play sign-in question, or,
 * for a new player, a welcome message and a borrowed-bike first level. Each detour later rejoins
 * PreDoPlayMaker, which ends in DoPlayMaker writing the FSM variables and firing its transition.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class ButtonToggle : MonoBehaviour
{
	public TDBitmap[] spriteImages;
	public TDBitmap[] polaroidImages;
	public string destinationScene;
	public bool animateSelected = true;
	public string extraOnClickSound;
	public PlayMakerFSM playMakerObject;
	private bool isActive;

	private void ScalePulse()
	{
		Go.to (this.transform.parent, 0.5f, new GoTweenConfig().setEaseType(GoEaseType.LinearPingPong).scale(new Vector3(0.25f,0.25f,0),true));
	}

	private void OnPress(UIUser user)
	{
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayBtnClick();

		// The extra sound plays only when a non-empty clip name is set, so an unset or blank field
		// gives only the standard click.
		if (extraOnClickSound != null && extraOnClickSound.Length > 0)
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound(extraOnClickSound, 1.0f, 1.0f);
		}
	}

	public void ResetPolaroids()
	{
		isActive = false;
	}

	private void OnRelease(UIUser user)
	{
		if(isActive)
		{
			isActive = false;
		}
		else if (!isActive)
		{
			isActive = true;

		}

		// The sign-in question is asked at most once per install. The pref is cleared before
		// asking, and the return leaves the rest of the flow to the GoogleSignIn callback.
		if(destinationScene.CompareTo("LevelSelectMap") == 0)
		{
			if(TDPlayerPrefs.GetInt("FirstGooglePlayAsk",1) == 1)
			{ 
				if(!TFGooglePlayServices.IsSignedIn())
				{
					TDPlayerPrefs.SetInt("FirstGooglePlayAsk",0);

					UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("NeedGoogleSignIn"), Language.Get("ButtonNo"), Language.Get("SignIn"), GoogleSignIn, null);
										
					return;
				}
			}
		}

		PreDoPlayMaker();

	}

	private void PreDoPlayMaker()
	{
		// This is the first-time-player path: going to the map while bike 0 is not owned and level
		// 1 of series 1 in group7 is not completed. Such a player is sent into the borrowed-bike
		// level instead of the map.
		if(destinationScene.CompareTo("LevelSelectMap") == 0 && !UtilsMonoSceneSingleton<TFBikeManager>.Instance.GetBikeByID(0).IsOwned && !UtilsMonoSceneSingleton<TFLevelManager>.Instance.IsLevelCompleted(1,TFLevelManager.AreaType.group7, 1))
		{
			TFMetrics.LogOnceOnly("HitPlay");

			// Welcome message
			if (TDPlayerPrefs.GetInt("WelcomedPlayer", 0) == 0)
			{
				TDPlayerPrefs.SetInt("WelcomedPlayer", 1);
				
				// Only the first hit shows the intro. Its single button calls BorrowBike, so later
				// hits skip straight to it.
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask (Language.Get("IntroMessage"), Language.Get("Ok"),  string.Empty, BorrowBike, null, true, FEQuestion.Characters.None);
			}
			else
			{
				BorrowBike(1, null);	
			}
		}
		else
		{
			DoPlayMaker(destinationScene);
		}
	}

	// Setup level "0" as Sponser's - powerup + bike + level
	void BorrowBike(int answer, System.Object userData)
	{
		// Starts level 0 and then sends the FSM to PowerUpSelect rather than to destinationScene.
		UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.StartFirstLevel0();

		DoPlayMaker("PowerUpSelect");
	}		


	void DoPlayMaker(string destination)
	{
		// Do the PlayMaker, optionally with a screen for us to go to.
		if(playMakerObject != null)
		{
			// Either FSM variable may be absent. Only those found are written, and the TRANSITION
			// event fires regardless.
			FsmString fSMString = playMakerObject.FsmVariables.GetFsmString("TargetScreen");
			
			if(fSMString != null)
			{
				fSMString.Value = destination;
			}
			
			FsmGameObject fSMGameObject = playMakerObject.FsmVariables.GetFsmGameObject("SelectedButton");
			
			if(fSMGameObject != null)
			{
				// When animateSelected is false, the FSM receives null and so has no button to
				// animate.
				fSMGameObject.Value = animateSelected ? gameObject.transform.parent.gameObject : null;
			}

			playMakerObject.Fsm.Event("TRANSITION");
		
		}

	}

	void GoogleSignIn(int answer, System.Object userData)
	{
		// Answer 2 is the sign-in choice. The handler is subscribed before SignInOut starts, so
		// the login state change cannot be missed.
		if(answer == 2)
		{
			TFGooglePlayServices.loginStateChangeEvent += SignInFinished;
			TFGooglePlayServices.SignInOut(true, TFGooglePlayServices.SignInDestinations.None, "Initial");
		}
		else
		{ 
			TFMetrics.LogEvent("GoolePlayInitialNo", false);
			PreDoPlayMaker();
		}
	}

	void SignInFinished()
	{
		// Unsubscribing first keeps this handler to one run per sign-in request, whatever the
		// result.
		TFGooglePlayServices.loginStateChangeEvent -= SignInFinished;

		if(TFGooglePlayServices.IsSignedIn())
		{
			TFMetrics.LogEvent("GoolePlayInitialYesYes", false);
		}
		else
		{ 
			TFMetrics.LogEvent("GoolePlayInitialYesNo", false);
		}

		PreDoPlayMaker();
	}
}
