/*
 * Shows a localized question when released. If answer 2 is chosen, it opens googleUrl, first
 * looking it up as a language key when lookup is set.
 */
using UnityEngine;

public class FETactileButton : MonoBehaviour
{
	public bool lookup = false;
	public string messageID = "TactileBauble";
	public string messageAmazonID = "TactileBaubleAmazon";
	public string iOSURL = "https://apps.example/app/stunt-game/id000000000";
	public string googleUrl = "https://store.example/apps/details?id=com.example.game";
	public string amazonURL = "https://social.example/studio";
	public string okButton = "MoreInfo";

	void OnRelease()
	{
		FEQuestion.Instance.Ask(Language.Get(messageID), Language.Get("ButtonNotNow"), Language.Get(okButton), OnAnswer, null);
	}

	private void OnAnswer(int answer, object userData)
	{
		// Any other answer closes the question and does nothing else.
		if(answer == 2)
		{
			string url = googleUrl;

			if(lookup == true)
			{
				url = Language.Get(url);
			}

			Debug.Log(url);
			Application.OpenURL(url);
		}
	}
}
