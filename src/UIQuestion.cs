/*
 * Presents a question with up to three answer buttons as a UIPopUp pop-up, using this same object
 * as the contents for every question so questions can stack. Ask passes a Question as the pop-up's
 * show data. OnShow runs when that entry is on top: it copies the text, buttons, character and
 * coin art into the shared view, and the callback, userData and autoClose into fields. A button
 * press either hides the pop-up and reports the answer once the hide finishes, or reports at once
 * and leaves it open.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIQuestion : UtilsMonoSceneSingleton<UIQuestion> {
	private class Question {
		public string question;
		public string button1;
		public string button2;
		public string button3;
		public QuestionCallBack callback;
		public object userData;
		public bool autoClose;
		public Characters character;
		public bool coin2;
		public TDBitmap customBitmap;
	}
	
	public delegate void QuestionCallBack(int answer, object userData);

	public enum Characters {
		None = 0,
		Coach,
		Sponser,
		Mechanic,
		Bouncer,
		Announcer_MicUp,
		Announcer_MicDown,
		Custom
	}
	
	/// <summary>
	/// These belong to the question most recently shown by OnShow, or are replaced by Close;
	/// answers from the buttons are reported through them.
	/// </summary>
	QuestionCallBack callback;
	object userData;
	int answer;
	
	List<Question> questionStack = new List<Question>();
	bool autoClose = true;
	
	public GameObject charactersParent;
	public CCText questionText;
	public CCText button1Text;
	public CCText button2AText;
	public CCText button2BText;
	public CCText button3AText;
	public CCText button3BText;
	public CCText button3CText;
	public TDBitmap coinBitmap;
	public TDBitmap coin2Bitmap;
	public TDQStretch customIcon;
	public TDQStretch coinQuad;
	public GameObject[] hideButtons;
	public float qnWidthWithCharacter;
	public float qnWidthWithoutCharacter;
	public float centerXWithCharacter;
	public float popUpHeight = 780f;
	/// <summary>
	/// open drops when a hide is requested, visible only when the hide completes; when visible
	/// reaches 0 the object is hidden.
	/// </summary>
	int open = 0;
	int visible = 0;
	/// <summary>
	/// False while a question is open but its object sits on the "hidden" layer, as UIPopUp does
	/// when a different pop-up covers it.
	/// </summary>
	public bool IsVisible() {
		if (IsOpen() && gameObject.layer != LayerMask.NameToLayer("hidden")) {
			return true;
		}
		else {
			return false;
		}
	}
	public bool IsOpen() {
		return open > 0;
	}
	
	public override void Init()	{
	}
	
	public void Ask( string question, string button1 = null, QuestionCallBack callback = null, object userData = null ) {
		Ask(question, button1, null, callback, userData, true, Characters.None);
	}
	public void Ask( string question, string button1, QuestionCallBack callback, object userData, bool autoClose ) {
		Ask(question, button1, null, callback, userData, autoClose, Characters.None);
	}
	public void Ask( string question, string button1, string button2, QuestionCallBack callback, object userData ) {
		Ask(question, button1, button2, callback, userData, true, Characters.None);
	}		
	
	/// <summary>
	/// button3 is passed as an empty string, so OnShow picks at most the two-button layout.
	/// </summary>
	public void Ask( string question, string button1, string button2, QuestionCallBack callback, object userData, bool autoClose, Characters character = Characters.None ) {
		Ask(question,button1,button2,string.Empty,callback,userData,autoClose,character, false, null);
	}
	public void Ask( string question, string button1, string button2, string button3, QuestionCallBack callback, object userData, bool autoClose, Characters character, bool coin2 = false, TDBitmap customBitmap = null ) {
		Question q = new Question();
		q.question = question;
		q.button1 = button1;
		q.button2 = button2;
		q.button3 = button3;
		q.callback = callback;
		q.userData = userData;
		q.autoClose = autoClose;
		q.character = character;
		q.coin2 = coin2;
		q.customBitmap = customBitmap;
		// The object is shown only for the first outstanding question; later ones reuse it.
		if (visible == 0) {
			GetComponent<UtilsShowHide>().Show();
		}
		visible++;
		UtilsMonoSceneSingleton<UIPopUp>.Instance.Show(popUpHeight, this.gameObject,OnShow,q);
		
		open++;
	}	
			
	/// <summary>
	/// Ignores the false calls made when this entry is covered or hidden. The view is rebuilt
	/// whenever an entry becomes top, including when it is uncovered again.
	/// </summary>
	void OnShow(object o,bool show) {
		if (!show) {
			return;
		}
		Question q = o as Question;
		
		callback = q.callback;
		userData = q.userData;
		autoClose = q.autoClose;
		customIcon.Bitmap = q.customBitmap;
		
		int active = 0;

		// The highest non-empty button decides the layout, e.g. button1 "OK" with button2 null
		// gives 1. With no buttons, active stays 0 and every group is hidden.
		if (q.button3 != null && q.button3.Length > 0) {
			active = 3;
			button3AText.Text = q.button1;
			button3BText.Text = q.button2;
			button3CText.Text = q.button3;
		}
		else if (q.button2 != null && q.button2.Length > 0) {
			active = 2;
			button2AText.Text = q.button1;
			button2BText.Text = q.button2;
		}
		else if (q.button1 != null && q.button1.Length > 0) {
			active = 1;
			button1Text.Text = q.button1;
		}
		
		// hideButtons[0] is the one-button group, [1] the two-button group and [2] the
		// three-button group.
		for (int ii=0; ii<hideButtons.Length; ii++) {
			hideButtons[ii].SetActive(active == ii+1);
		}
		questionText.Text = q.question;
		
		charactersParent.SetActiveRecursively(q.character != Characters.None);
		bool show2D = false;
			
		if (q.character != Characters.None) {
			// Children whose name contains the enum name are shown; if none match, the text keeps
			// the centred, full-width layout.
			foreach (Transform go in charactersParent.transform) {
				bool match = go.name.Contains(q.character.ToString());
				go.gameObject.active = match;
				show2D |= match;
			}
		}
		Vector3 lp = questionText.transform.localPosition;
		if (show2D) {
			questionText.Width = qnWidthWithCharacter;
			questionText.Alignment = CCText.AlignmentMode.Left;				
			lp.x = centerXWithCharacter;
		}
		else {
			questionText.Width = qnWidthWithoutCharacter;
			questionText.Alignment = CCText.AlignmentMode.Center;
			lp.x = 0;
		}
		questionText.transform.localPosition = lp;
		if (q.coin2) {
			coinQuad.Bitmap = coin2Bitmap;
		}
		else {
			coinQuad.Bitmap = coinBitmap;
		}
	}

	public void OnAnswer1() {
		answer = 1;
		Answer();
	}
	public void OnAnswer2() {
		answer = 2;
		Answer();
	}
	public void OnAnswer3() {
		answer = 3;
		Answer();
	}
	
	/// <summary>
	/// With autoClose, the answer is reported from PopUpHidden after the hide animation. Without
	/// it, the callback runs at once and the question stays open until Close.
	/// </summary>
	void Answer() {
		if (autoClose) {
			UtilsMonoSceneSingleton<UIPopUp>.Instance.Hide(PopUpHidden,userData);
			open--;
		}
		else {
			callback( answer, userData );
		}
	}
	
	/// <summary>
	/// The userData parameter is the value passed to Hide and handed back by UIPopUp's EndHide; it
	/// shadows the field.
	/// </summary>
	void PopUpHidden( object userData ) {		
		visible--;
		if (visible == 0) {
			GetComponent<UtilsShowHide>().Hide(true);
		}
		else if (visible < 0) {
			Debug.LogError("Warning bug open visible < 0");
			visible = 0;
		}
		if (callback != null) {
			callback( answer, userData );
		}
	}
	
	/// <summary>
	/// Replaces the callback, which then receives the last recorded answer after the hide. When
	/// nothing is open, the callback runs at once with answer 1.
	/// </summary>
	public void Close( QuestionCallBack callback, object userData = null ) {
		if (IsOpen()) {
			this.callback = callback;
			this.userData = userData;
			UtilsMonoSceneSingleton<UIPopUp>.Instance.Hide(PopUpHidden,userData);
			open--;
			if (open < 0) {
				open = 0;
				Debug.LogError("Warning bug open count < 0");
			}
		}
		else if (callback != null) {
			callback( 1, userData );
		}
	}
}
