/*
 * Shows stacked modal pop-ups. Each Show pushes a PopUpDetails entry and animates a horizontal
 * band centred on screen, whose height and background alpha are tweened through the Height and
 * AlphaScale properties. Show blocks UI input, then ShowNextPopUp moves the top contents onto the
 * "maskPopUp" layer, calls its callJustBeforeShow and reopens input for the pop-up layers. Hide
 * shrinks the band to zero, and EndHide then pops the entry, restores the saved input mask,
 * reveals the entry beneath and runs the hide callback. UpdateHeight and UpdateCamera turn the
 * current height into border quad positions and a background camera viewport.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[ExecuteInEditMode]
public class UIPopUp : UtilsMonoSceneSingleton<UIPopUp> {
	public delegate void HideCompleted( object userData );
	
	/// <summary>
	/// One stack entry. height is the band height to open to, restoreLayerMask is the UIUser input
	/// mask captured when the entry was pushed, and showHide is the contents object.
	/// callJustBeforeShow is called with true when the entry becomes the top and false when it is
	/// covered or hidden. Hide fills in callback and userData, and EndHide runs them.
	/// </summary>
	public class PopUpDetails	{
		public float height;
		public LayerMask restoreLayerMask;
		public GameObject showHide;
		public HideCompleted callback;
		public object userData;
		
		public object showUserData;
		public System.Action<object,bool> callJustBeforeShow;
	};

	public GoEaseType easeType = GoEaseType.QuadInOut;
	/// <summary>
	/// Current band height in the same units as fullHeightInPixels; 0 means closed. Set it through
	/// Height so the quads and camera follow.
	/// </summary>
	[SerializeField][HideInInspector] float height = 0;
	public float boarderOffset;
	public TDQuad topBoarder;
	public TDQuad bottomBoarder;
	public TDQuad topAlpha;
	public TDQuad bottomAlpha;
	public Camera popUpBackgroundCamera;
	public Camera popUpUnMaskedCamera;
	
	public float defaultAlpha = 0.25f;
	public GoTween alphaTween;
	bool animating = false;
	bool visible = false;
	[ExposeProperty]	public float DefaultAlpha { 
	set { 	 defaultAlpha = value ; 	UpdateAlpha();  } 
	get { 	 return defaultAlpha ; 		 } 
	}
	/// <summary>
	/// Height and AlphaScale are driven by name from Go tweens (floatProp("Height") and
	/// floatProp("AlphaScale")), so renaming either property stops the animations. The change check
	/// skips layout work when the value repeats.
	/// </summary>
	[ExposeProperty]	public float Height { 
	set {  if(height != value) { height = value ; UpdateHeight();  }  } 
	get { 	 return height ; 		 } 
	}
	[ExposeProperty]	public float AlphaScale { 
	set {  if(alphaScale != value) { alphaScale = value ; UpdateAlpha();  }  } 
	get { 	 return alphaScale ; 		 } 
	}
	float alphaScale;
	/// <summary>
	/// Virtual screen height in layout units; the band height, border width and camera size are all
	/// scaled against it.
	/// </summary>
	public float fullHeightInPixels = 1536;
	public bool Animating { get { return animating; } }
	
	
	/// <summary>
	/// Starts closed. alphaScale is still 0 here, so both alpha quads become fully transparent.
	/// </summary>
	public override void Init()	{
		height = 0;
		UpdateAlpha();
	}
	
	GoTween tween;
	List<PopUpDetails> popUpStack = new List<PopUpDetails>();
	
	/// <summary>
	/// The final alpha is alphaScale times defaultAlpha, e.g. 0.5 × 0.25 = 0.125 midway through the
	/// fade-in.
	/// </summary>
	public void UpdateAlpha()	{
		float newAlpha = alphaScale*defaultAlpha;
		topAlpha.Color = UtilsColor.ReplaceAlpha(topAlpha.Color,newAlpha);
		bottomAlpha.Color = UtilsColor.ReplaceAlpha(bottomAlpha.Color,newAlpha);
	}
	
	/// <summary>
	/// Below boarderOffset the background camera is off and the borders shrink by
	/// height/boarderOffset, e.g. an offset of 40 and a height of 20 give 0.5. At or above it they
	/// keep full size and the camera viewport tracks the height.
	/// </summary>
	public void UpdateHeight()	{
		popUpBackgroundCamera.enabled = height >= boarderOffset;
		float boarderProportion = 1f;
		if (height >= boarderOffset) {
			UpdateCamera(height);			
		}
		else {
			boarderProportion = height / boarderOffset;
		}
		
		bottomBoarder.enabled = height > 0;
		topBoarder.enabled = height > 0;
		if (height <= 0) {
			return;
		}

		
		Vector2 windowSize = UtilsGameWindow.Size;
		// Screen width in layout units: a 1920×1080 window with 1536 gives 1536×1920/1080 ≈ 2731.
		float width = fullHeightInPixels * windowSize.x / windowSize.y;
		
		
		// The top border sits above the band's upper edge (height/2) and the bottom border mirrors
		// it below -height/2. Both are pulled in by boarderOffset and scaled together by
		// boarderProportion.
		topBoarder.transform.localPosition = new Vector3 (-width / 2f, boarderProportion * (topBoarder.DefaultSize.y-boarderOffset) + height/2f ,0f);
		topAlpha.transform.localPosition = new Vector3 (width / 2f, -topBoarder.DefaultSize.y*boarderProportion*.5f, 0f);
		bottomAlpha.transform.localPosition = new Vector3 (width / 2f, - topBoarder.DefaultSize.y*boarderProportion*.5f, 0f);
		
		bottomBoarder.SizeX =	topBoarder.SizeX = width;
		bottomBoarder.SizeY = topBoarder.SizeY = topBoarder.DefaultSize.y * boarderProportion;
		bottomBoarder.transform.localPosition = new Vector3 (width / 2f, boarderProportion * (-topBoarder.DefaultSize.y+boarderOffset)-height/2f, 0);		
	}

	/// <summary>
	/// Gives the background camera a vertically centred viewport matching the band. The pixel
	/// height is rounded to an even count: height 780 in a 1080-pixel window gives 780/1536×1080/2
	/// ≈ 274.2, rounded to 274, so 548 pixels and a proportion of ≈ 0.507. The proportion is capped
	/// at 1. The orthographic size is half that share of fullHeightInPixels, so the camera keeps
	/// the world scale of a full-height view.
	/// </summary>
	public void UpdateCamera(float height) {
		Vector2 windowSize = UtilsGameWindow.Size;
		float wantedProportionOftotalPopUpHeight = height/fullHeightInPixels;
		float resultHeightPixelsClosestTo2 = Mathf.Round(wantedProportionOftotalPopUpHeight*windowSize.y*0.5f);
		resultHeightPixelsClosestTo2 *= 2;
		
		float actualProportionOftotalPopUpHeight = resultHeightPixelsClosestTo2/windowSize.y;
		if (actualProportionOftotalPopUpHeight > 1) {
			actualProportionOftotalPopUpHeight = 1;
		}

		popUpBackgroundCamera.rect = new Rect(0,(1-actualProportionOftotalPopUpHeight)/2f,1,actualProportionOftotalPopUpHeight);
		popUpBackgroundCamera.orthographicSize = actualProportionOftotalPopUpHeight*fullHeightInPixels*0.5f;
		
	}
	
	/// <summary>
	/// Pushes a new entry and animates it in, with input switched off (LayerMask 0) until
	/// ShowNextPopUp runs. The first pop-up fades the alpha in and appears straight away. A later
	/// one first closes the band over the current contents, then opens it for the new ones.
	/// </summary>
	public void Show(float height, GameObject contents, System.Action<object,bool> callJustBeforeShow = null, object userData = null) {
		if (showInProgress) {
			Debug.LogError("Warning FEPopUp.Show called before last one finished");
		}
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("AlertPopup",1.0f,1.0f);
		PopUpDetails pud = new PopUpDetails();
		pud.height = height;
		pud.showHide = contents;
		pud.showUserData = userData;
		pud.callJustBeforeShow = callJustBeforeShow;
		// Contents stay hidden until ShowNextPopUp reveals them. The exception is when the same
		// object is already on top, as when UIQuestion stacks questions on itself; it then stays
		// visible while the band closes.
		if (popUpStack.Count == 0 || popUpStack[popUpStack.Count-1].showHide != contents) {
			UtilsShowHide.MoveToLayer(contents.transform,LayerMask.NameToLayer("hidden"));
		}
		UIUser uiUser = UtilsPrefabSingleton.instances["UIUser"].GetComponent<UIUser>();
		// Captured before input is cleared, so EndHide restores whatever mask was active when this
		// entry was pushed.
		pud.restoreLayerMask = uiUser.LayerMask;
		popUpStack.Add(pud);
		
		
		showInProgress = true;
		animating = true;
		visible = true;
		uiUser.LayerMask = 0;
		if (popUpStack.Count == 1) {
			UtilsScene usc = GetComponent<UtilsScene>();
			usc.RenableRecursivelyDisabledGameObjects();

			// Set through the properties so the quads and camera reset at once, before the alpha
			// tween starts.
			Height = 0;
			AlphaScale = 0;
			
			if (alphaTween != null) {
				alphaTween.destroy();
			}
			alphaTween = Go.to(this, 0.75f, new GoTweenConfig().floatProp("AlphaScale", 1.0f).setEaseType(easeType).setUpdateType( GoUpdateType.TimeScaleIndependentUpdate ));
			UtilsMonoSceneSingleton<FEInfoBar>.Instance.SetLayer(LayerMask.NameToLayer("unmaskedPopUp"));
			UpdateHeight();
			
			ShowNextPopUp(null);
		}
		else {					
			DoTweenHeightTo(0,ShowNextPopUp);
			UpdateHeight();
		}
	}
	
	/// <summary>
	/// Runs directly for the first pop-up, or as the completion of the closing tween for later
	/// ones. The entry underneath is moved to "hidden" and its callback gets the new top's
	/// showUserData with false. The top entry then goes to "maskPopUp", gets true, and the band
	/// opens to its height. Input is limited to the two pop-up layers.
	/// </summary>
	public void ShowNextPopUp(AbstractGoTween tween) {
		
		if (popUpStack.Count > 1){
			UtilsShowHide.MoveToLayer(popUpStack[popUpStack.Count-2].showHide.transform,LayerMask.NameToLayer("hidden"));
			
			if (popUpStack[popUpStack.Count-2].callJustBeforeShow != null) {
				popUpStack[popUpStack.Count-2].callJustBeforeShow( popUpStack[popUpStack.Count-1].showUserData, false);
			}			
		}
		UtilsShowHide.MoveToLayer(popUpStack[popUpStack.Count-1].showHide.transform,LayerMask.NameToLayer("maskPopUp"));
		
		if (popUpStack[popUpStack.Count-1].callJustBeforeShow != null) {
			popUpStack[popUpStack.Count-1].callJustBeforeShow( popUpStack[popUpStack.Count-1].showUserData, true);
		}
		DoTweenHeightTo(popUpStack[popUpStack.Count-1].height);	

		UIUser uiUser = UtilsPrefabSingleton.instances["UIUser"].GetComponent<UIUser>();
		uiUser.LayerMask =  ( 1 << LayerMask.NameToLayer("maskPopUp")) |  (1 << LayerMask.NameToLayer("unmaskedPopUp")); 

		showInProgress = false;
		animating = false;
	}
	
	/// <summary>
	/// Closes the top entry: the band shrinks to zero and EndHide runs on completion. The
	/// background fades out only when this is the last entry. callback and userData are stored on
	/// the entry for EndHide.
	/// </summary>
	public void Hide( HideCompleted callback, object userData = null ) {
		animating = true;
		visible = false;
		
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("General_SlideBack",1.0f,1.0f);
		
		
		DoTweenHeightTo(0,EndHide);
		
		if (popUpStack.Count == 1) {
			if (alphaTween != null) {
				alphaTween.destroy();
			}
			alphaTween = Go.to(this, 0.75f, new GoTweenConfig().floatProp("AlphaScale", 0.0f).setEaseType(easeType).setUpdateType( GoUpdateType.TimeScaleIndependentUpdate ));
		}
		
		popUpStack[popUpStack.Count-1].callback = callback;
		popUpStack[popUpStack.Count-1].userData = userData;
	}

	/// <summary>
	/// True from Show until ShowNextPopUp runs.
	/// </summary>
	bool showInProgress;
	/// <summary>
	/// While a later Show waits for its closing tween, starting another tween here would destroy
	/// that tween, and ShowNextPopUp would never run. So only the pending entry's target height is
	/// updated, and onComplete is dropped.
	/// </summary>
	public void TweenHeightTo(float height,System.Action<AbstractGoTween> onComplete)	{
		if (showInProgress) {
			popUpStack[popUpStack.Count-1].height = height;
			if (onComplete != null) {
				Debug.LogError("!!! TweenHeightTo called whilst Show still completing onComplete callback will not be called");
			}
		}
		else {
			DoTweenHeightTo(height,onComplete);
		}
	}
	
	/// <summary>
	/// Only one height tween exists at a time; destroying the previous one also discards its
	/// pending onComplete.
	/// </summary>
	void DoTweenHeightTo(float height,System.Action<AbstractGoTween> onComplete = null)	{
		if (tween != null) {
			tween.destroy();
		}
		
		tween = Go.to(this, 0.4f, new GoTweenConfig().floatProp("Height", height).setEaseType(easeType).onComplete(onComplete).setUpdateType( GoUpdateType.TimeScaleIndependentUpdate ));
		
		
	}
	
	/// <summary>
	/// Completion of Hide's tween. It hides the top contents, and for the last entry also restores
	/// the info bar layer and disables this object's hierarchy. It then restores the input mask
	/// saved at push time and pops the entry. A remaining entry moves back to "maskPopUp" and the
	/// band reopens to its height.
	/// </summary>
	public void EndHide(AbstractGoTween tween) {
		
		UtilsShowHide.MoveToLayer(popUpStack[popUpStack.Count-1].showHide.transform,LayerMask.NameToLayer("hidden"));
		
		if (popUpStack[popUpStack.Count-1].callJustBeforeShow != null) {
			popUpStack[popUpStack.Count-1].callJustBeforeShow( popUpStack[popUpStack.Count-1].showUserData, false);
		}
		if (popUpStack.Count == 1) {
			UtilsMonoSceneSingleton<FEInfoBar>.Instance.RestoreLayer();
			UtilsScene usc = GetComponent<UtilsScene>();
			usc.RecursivelyDisable();
		} 
		this.tween = null;
		

		UIUser uiUser = UtilsPrefabSingleton.instances["UIUser"].GetComponent<UIUser>();
		uiUser.LayerMask = popUpStack[popUpStack.Count-1].restoreLayerMask;
		HideCompleted callback = popUpStack[popUpStack.Count-1].callback;
		object userData = popUpStack[popUpStack.Count-1].userData;
		popUpStack.RemoveAt(popUpStack.Count-1);
		
		if (popUpStack.Count > 0) {
			UtilsShowHide.MoveToLayer(popUpStack[popUpStack.Count-1].showHide.transform,LayerMask.NameToLayer("maskPopUp"));
			DoTweenHeightTo(popUpStack[popUpStack.Count-1].height);
		}
		animating = false;
		// The count is taken before the callback. If the callback shows or hides another pop-up,
		// the uncovered entry is not announced again; otherwise it receives true after the
		// callback.
		int popUpStackCount = popUpStack.Count;
		if (callback != null) {
			callback(userData);
		}
		
		if (popUpStack.Count > 0 && popUpStackCount == popUpStack.Count && popUpStack[popUpStack.Count-1].callJustBeforeShow != null) {
			popUpStack[popUpStack.Count-1].callJustBeforeShow( popUpStack[popUpStack.Count-1].showUserData, true);
		}
	}
	/// <summary>
	/// Becomes false as soon as Hide is called, even while other entries remain on the stack.
	/// </summary>
	public bool IsPopUpVisible() {
		return visible;
	}
	/// <summary>
	/// The top entry of the pop-up stack, or null when no pop-up is shown.
	/// </summary>
	public static PopUpDetails GetCurrentPopupDetails() {
		if (!Exists() || Instance.popUpStack.Count == 0) {
			return null;
		}
		return Instance.popUpStack[Instance.popUpStack.Count-1];
	}
}
