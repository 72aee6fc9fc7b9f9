/*
 * Posts a screenshot of the current jump distance to Facebook and reports the outcome in a pop-up.
 * OnRelease either starts a Facebook connect, or shows a 'posting' message, starts a 45-second
 * TimeOut coroutine and requests a screenshot whose bytes arrive in DoPostImage. DoPostImage
 * subscribes DialogFailed to four failure events before posting. PostImageCompleted unsubscribes
 * them and is where success, failure and timeout all end up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class FEBoastFB : MonoBehaviour
{
	/// <summary>
	/// Optional object that is deactivated on every press, before the login check.
	/// </summary>
	public GameObject hideAfterClick;

	void DoPostImage(byte[] image)
	{	
		int dist = (int)UtilsMonoSceneSingleton<TFJumpStats>.Instance.GetCurrentDistance();
		Debug.Log("DoPostImage");
	
		string m = string.Format(Language.Get("FBBoast"), dist);
		string filename = Application.persistentDataPath + "/Screenshot.png";
		
		FacebookManager.dialogFailedEvent += DialogFailed;
		FacebookManager.graphRequestFailedEvent += DialogFailed;
		FacebookManager.shareDialogFailedEvent += DialogFailed;
		FacebookManager.loginFailedEvent += DialogFailed; 
		// PostImageCompleted removes the four handlers added above.
		Facebook.instance.postImage(image,m , PostImageCompleted);
	}
	
	/// <summary>
	/// Wraps the error message under the 'error' key so PostImageCompleted takes its failure
	/// branch.
	/// </summary>
	void DialogFailed(P31Error error)
	{
		Dictionary<string, object> d = new Dictionary<string, object>();
		d.Add("error", error.message);
		PostImageCompleted("", d);
	}

	IEnumerator TimeOut(float timeOutLength)
	{
		Debug.Log("Start time out timer");
		Debug.Log("length" + timeOutLength);
		// Real time is used so the timeout still runs when Time.timeScale is zero.
		float t = Time.realtimeSinceStartup;
		
		while ((Time.realtimeSinceStartup - t) < timeOutLength)
		{
			yield return new WaitForEndOfFrame();
		}
		
		Debug.Log("Timed out");
		// A string payload sends PostImageCompleted to the silent branch and keeps it from
		// stopping this coroutine.
		PostImageCompleted("", "");
	}
	
	void PostImageCompleted(string s, object o)
	{
		FacebookManager.dialogFailedEvent -= DialogFailed;
		FacebookManager.graphRequestFailedEvent -= DialogFailed;
		FacebookManager.shareDialogFailedEvent -= DialogFailed;
		FacebookManager.loginFailedEvent -= DialogFailed; 
		
		Debug.Log("Post completed " + s + ", " + o);

		Dictionary<string, object> d = o as Dictionary<string, object>;
		if (d != null)
		{
			foreach (KeyValuePair<string, object> pair in d)
			{
				Debug.Log(pair.Key + "=" + pair.Value);
			}
		}
		
	
		// An 'id' in the result marks success. StopCoroutine by name works here because TimeOut
		// was started by name.
		if (d != null && d.ContainsKey("id")) {
			StopCoroutine("TimeOut");
			Debug.Log("id =" + d["id"]);
			int boastAward = ServerStats.GetInt("FBPostAward", 250);
			// The bonus is paid once: the flag starts at 0 and is then set to the award amount,
			// e.g. 250 when the server gives no value.
			if(boastAward > 0 && PlayerPrefs.GetInt("GivenBonusCoins", 0) == 0)
			{
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Close(new FEQuestion.QuestionCallBack(Closed), string.Format(Language.Get("PostedBoastBonus"), boastAward));
				FEInfoBar.AwardCoins(boastAward);
				PlayerPrefs.SetInt("GivenBonusCoins", boastAward);
			}
			else
			{
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Close(new FEQuestion.QuestionCallBack(Closed), Language.Get("PostedBoast"));
			}
			
			RenrivanTF.PassCheckpoint("BoastSuccess");	
		}
		else
		{
			// TimeOut passes a string and is already ending, so it is not stopped here.
			if (!(o is string))
				StopCoroutine("TimeOut");
			if (d != null && d.ContainsKey("error")) {
				RenrivanTF.PassCheckpoint("BoastFail");
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Close(new FEQuestion.QuestionCallBack(Closed), Language.Get("PostedBoastFailed"));
			}
			else {
				// When neither 'id' nor 'error' is present, as after a timeout, the pop-up closes
				// with no follow-up message.
				RenrivanTF.PassCheckpoint("BoastSilent");
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Close(new FEQuestion.QuestionCallBack(Closed), null);
			}
		}
	}

	
	/// <summary>
	/// Shows o as a follow-up message with an Ok button when it is a non-empty string, so a null or
	/// empty message just closes.
	/// </summary>
	void Closed(int answer, object o) 
	{
	 	string text = o as string;
		if (text != null && text.Length > 0) UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(text, Language.Get("Ok"), null);
			
	}
	
	void OnRelease(UIUser user)
	{
		if(hideAfterClick != null)
		{
			hideAfterClick.SetActive(false);
		}
		
		if(!UtilsMonoSingleton<SocialSystemManager>.Instance.IsFBLoggedIn()) 
		{
			UtilsMonoSingleton<SocialSystemManager>.Instance.ConnectToFaceBook(true, "Boast");
		}
		else
		{
			RenrivanTF.PassCheckpoint("Boast");
			int dist = (int)UtilsMonoSceneSingleton<TFJumpStats>.Instance.GetCurrentDistance();	
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(string.Format(Language.Get("PostingBoast"), dist), null, null);
			// Started by name so PostImageCompleted can stop it with StopCoroutine("TimeOut").
			StartCoroutine("TimeOut", 45f);
			// The screenshot is captioned with the distance, e.g. "812m".
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.takeScreenShot.Process(dist.ToString() + "m",null,new System.Action<byte[]>(DoPostImage));
		}
	}
}
