/*
 * Drives UIMouseOrTouch's per-frame update while enabled and while mouse or touch input is on.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class UIUpdate : UtilsMonoSceneSingleton<UIUpdate> {
	public bool mouseInput = true;
	public bool touchInput = false;
	UIMouseOrTouch uiMouse;

	public override void Init() {
	}
	void Update () {
		if (enableCount > 0) {
			if (mouseInput || touchInput ) {
				if (!uiMouse) {
					uiMouse = GetComponent(typeof(UIMouseOrTouch)) as UIMouseOrTouch;
				}
				if (uiMouse) {
					UIMouseOrTouch.UIUpdate();
				}
			}
		}
	}
	
	/// <summary>
	/// Nested counter starting at 1. The shared flag flips only when the count passes between 0 and
	/// 1, so each Disable needs a matching Enable.
	/// </summary>
	int enableCount = 1;
	public void Disable() {
		enableCount--;
		if (enableCount == 0) {
			UIMouseOrTouch.OnlyUIUpdateShouldUseThisEnabledFlag = false;
		}
	}
	public void Enable() {
		enableCount++;
		if (enableCount == 1) {
			UIMouseOrTouch.OnlyUIUpdateShouldUseThisEnabledFlag = true;
		}
	}
}
