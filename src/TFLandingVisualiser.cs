/*
 * Shows a slider for two seconds after each DisplaySlider call, timing it in Update and hiding it
 * on Start and on TFGameMgr's level-reset event.
 */
using UnityEngine;

public class TFLandingVisualiser : MonoBehaviour {
    /// <summary>
    /// Number of seconds the slider stays visible.
    /// </summary>
    private const float totalVisibleTime = 2f;
    public FESliderBar slider;
    private bool displayingSlider;
    private float sliderVisibleTime;
    public TFLandingVisualiser() {
    }
    private void Start() {
        this.Reset();
    }
    private void Update() {
        if (this.displayingSlider) {
            this.sliderVisibleTime = this.sliderVisibleTime + Time.deltaTime;
            if (this.sliderVisibleTime >= totalVisibleTime) {
                this.HideSlider();
            }
        }
    }
    private void OnEnable() {
        // Subscribing in OnEnable and removing an equal delegate in OnDisable stops a disabled
        // object from receiving reset calls.
        TFGameMgr.ResetLevelEvent += new TFGameMgr.ResetLevel(this.Reset);
    }
    private void OnDisable() {
        TFGameMgr.ResetLevelEvent -= new TFGameMgr.ResetLevel(this.Reset);
    }
    public void DisplaySlider(float amountFilled) {
        this.slider.gameObject.SetActiveRecursively(true);
        // The input is scaled by 10, so 0.45 sets the slider to 4.5.
        this.slider.CurrentValue = amountFilled * 10f;
        this.displayingSlider = true;
        // Restarting the timer means a repeat call keeps the slider visible for another full two
        // seconds.
        this.sliderVisibleTime = 0f;
    }
    private void HideSlider() {
        this.slider.gameObject.SetActiveRecursively(false);
        this.displayingSlider = false;
    }
    public void Reset() {
        this.HideSlider();
    }
} 
