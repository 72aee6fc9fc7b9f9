/*
 * Sends a support email when pressed, or asks the user first when email is unavailable or
 * tryEmailWithoutPopUp is off. ComposeEmail localizes the subject and body when they are language
 * keys. It can also append a diagnostics block of device details followed by its SHA-1 hash, then
 * passes everything to UtilsEmail.Send. The drag handlers forward to an optional credits scroll so
 * the button can sit inside scrolling content.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class FEEmailSupport : MonoBehaviour 
{

	public bool isHtml = false;
	public bool includeScreenshot = false;
	
	public bool onInfoBar = false;
	
	public FECreditScroll scroll;
	
	string fbCommunityPageID = "FB_COMMUNITY_PAGE_ID";
	
	public bool hideIfEmailNotAvailiable = true;
	public string email = "sbrsupport@studio.example";
	public string subject = "EmailSubject";
	public string body = "EmailBody";
	public bool appendDiagnostics = true;
	public string messageIfNoEmailSetup = "NoEmail";
	public bool tryEmailWithoutPopUp = true;
	
	void ComposeEmail()
	{	
		if(Language.Has(subject))
		{
			// The field is overwritten with the translation, so later calls reuse the translated
			// text.
			subject = Language.Get(subject);
		}
		if(Language.Has(body))
		{
			body = Language.Get(body);
		}
		
		if(appendDiagnostics)
		{
			string diagNoteText =  " \n\n"
				+ Language.Get("EmailDiagnostics")
				+ "\n";
			
			// The block is enclosed by |DiagStart| and |DiagEnd| markers, with fields separated by
			// commas.
			string diaginfo = "|DiagStart|"
				+ SystemInfo.npotSupport + ", "
				+ UnityEngine.Application.platform + ", "
				+ Application.systemLanguage + ", "
				+ SystemInfo.operatingSystem + ", "
				+ SystemInfo.processorType + ", "
				+ SystemInfo.processorCount + ", "
				+ SystemInfo.systemMemorySize + ", "
				+ SystemInfo.graphicsMemorySize + ", "
				+ SystemInfo.graphicsDeviceName + ", "
				+ SystemInfo.graphicsDeviceVendor + ", "
				+ SystemInfo.graphicsDeviceID + ", "
				+ SystemInfo.graphicsDeviceVendorID + ", "
				+ SystemInfo.graphicsDeviceVersion + ", "
				+ SystemInfo.graphicsShaderLevel + ", "
				+ SystemInfo.graphicsPixelFillrate + ", "
				+ Application.genuine + ", "
				+ UnityEngine.SystemInfo.deviceModel + ", "
				+ UnityEngine.SystemInfo.deviceType + ", "
			 	+ UnityEngine.SystemInfo.deviceUniqueIdentifier + ", "
				 + UnityEngine.SystemInfo.maxTextureSize + ", ";
				
			Debug.Log("diag2=" + diaginfo);
			

			// The hash covers the diagnostics text plus the suffix "Support"; ASCII encoding turns
			// any non-ASCII character into '?'.
			byte[] dataToHash = Encoding.ASCII.GetBytes (diaginfo+"Support");
			Debug.Log ("dataToHash length = " + dataToHash.Length);

			HashAlgorithm hashAlgo = new SHA1Managed();
			Debug.Log("hashAlgo created");
			Debug.Log ("dataToHash = "+dataToHash);
			Debug.Log("Still Ok");
			Debug.Log("Still Ok 2");

			byte[] hash = hashAlgo.ComputeHash(dataToHash);
			Debug.Log("Hash calculated");

			string hashString = string.Empty;
			// Each byte becomes two lowercase hex digits, so SHA-1's 20 bytes give 40 characters.
			foreach (byte x in hash)
				hashString += string.Format("{0:x2}", x);

			body = body + diagNoteText + diaginfo + hashString + "|DiagEnd|";
		}
		UtilsEmail.Send(this, email, subject, body, isHtml, includeScreenshot);
	}
		
	void OnRelease(UIUser user)
	{
		if(onInfoBar)
		{
			// On the info bar, presses are ignored while a pop-up animates or while presses are
			// disallowed.
			if(UtilsMonoSceneSingleton<FEPopUp>.Instance.Animating || !UtilsMonoSceneSingleton<FEInfoBar>.Instance.allowPress)
			{
				return;
			}
		}

		
		if(tryEmailWithoutPopUp && UtilsEmail.IsAvailable())
		{
			ComposeEmail();
		}
		else if(messageIfNoEmailSetup.Length > 0)
		{
			string messageId = messageIfNoEmailSetup;
			// An 'Endless' variant of the message key is used when the language table has it.
			if (Language.Has(messageIfNoEmailSetup + "Endless"))
				messageId = messageIfNoEmailSetup + "Endless";
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get(messageId), Language.Get("ButtonEmail"), Language.Get("ButtonNotNow"), Answer, null, true);
		}
	}
	
	void Answer(int ans, object userData)
	{
		// Answers are 1-based, so after the shift the first (e-mail) button, answer 1, maps to 2;
		// the second ('not now') maps to 3 and does nothing.
		ans++;
		switch (ans) {
		case 1:
			Application.OpenURL(@"http://www.facebook.com/" + fbCommunityPageID);
			break;
		case 2:
			if(UtilsEmail.IsAvailable())
			{
				ComposeEmail();
			}
			else
			{
				// Without in-app email, the platform's mail handler is opened through a mailto
				// URL.
				Application.OpenURL(@"mailto:sxdsupport@studio.example");
			}
			break;
		}
	}
	
	void OnEnable()
	{
		// Hides the button on enable when hideIfEmailNotAvailiable is set and email can't be sent.
		if(hideIfEmailNotAvailiable && !UtilsEmail.IsAvailable()) gameObject.SetActive (false);
	}
	
	public void OnDrag(UIUser user)
    {
		// Unlike the credit link, each forward checks that a scroll is assigned.
		if(scroll)
			scroll.OnDrag(user);
	}
    public void OnDragUpdate(UIUser user)
    {
		if(scroll)
			scroll.OnDragUpdate(user);
	}
    public void OnDragRelease(UIUser user)
    {
		if(scroll)
			scroll.OnDragRelease(user);
	}
    public void OnDrop(UIUser user)
    {
		if(scroll)
			scroll.OnDrop(user);
	}
}
