/*
 * Steps this object's TDQStretch through a list of textures, one step every swapRate seconds of
 * real or game time. When the step reaches scaleOnIndex, scaleUpTexture is tweened from zero to
 * 1.5 scale while TweenMe runs from 0 to 1, fading its colour from opaque to clear.
 */
using UnityEngine;

public class FingerTap : MonoBehaviour 
{
  private TDQStretch tdqObject;
  private int texturesIndex;
  private float lastTime;
  public bool realTime;
  public float offset;
  public float swapRate = 1;
  public TDBitmap[] textures;
	public int scaleOnIndex = 1;
	public Transform scaleUpTexture;

	private Color clearWhite = new Color(1, 1, 1, 0);
	private Color tweenWhite = new Color(1, 1, 1, 0);
	private TDQMaterial scaleUpMat;
	private UtilsColor scaleUpCol;

	private void Awake() {
		scaleUpMat = scaleUpTexture.GetComponent<TDQMaterial>();
		scaleUpCol = scaleUpTexture.GetComponent<UtilsColor>();
	}

  private void OnEnable()
  {
    if (this.gameObject.GetComponent<TDQStretch>())
    {
      this.tdqObject = this.gameObject.GetComponent<TDQStretch>();
    }
    else
    {
      Debug.LogError(this.gameObject.name + " does not contain a TDQStretch component!");
    }

    if (realTime)
    {
      // Offset shifts the first swap: with offset 0.5 and swapRate 1, it comes 1.5 seconds after
      // enabling.
      this.lastTime = Time.realtimeSinceStartup + offset;
    }
    else if (!realTime)
    {
      this.lastTime = Time.time + offset;
    }

		scaleUpTexture.localScale = Vector3.zero;
		scaleUpTexture.renderer.material.color = clearWhite;
  }
  private void OnDisable()
  {
  }

  private void Update()
  {
    if (realTime)
    {
      if (Time.realtimeSinceStartup > this.lastTime + this.swapRate)
      {
        SwapTextures();
      }
    }
    else if (!realTime && Time.time > this.lastTime + this.swapRate)
    {
      SwapTextures();
    }
  }

  private void SwapTextures()
  {
    // Wrapping is checked before the index is used, because the increment below can leave it equal
    // to Length.
    if (this.texturesIndex > this.textures.Length - 1)
    {
      this.texturesIndex = 0;
    }

	  if (texturesIndex == scaleOnIndex) {
		  TweenMe = 0;
		scaleUpTexture.localScale = Vector3.zero;
		Go.to(scaleUpTexture, swapRate, new GoTweenConfig()
		      .scale(Vector3.one * 1.5f)
		      .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
		      .setEaseType(GoEaseType.SineOut)
		);

		  // This tween sets TweenMe by its name as a string, so renaming the property stops the
		  // fade.
		  Go.to(this, swapRate, new GoTweenConfig()
		      .floatProp("TweenMe", 1)
		      .setEaseType(GoEaseType.SineOut)
		      .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
	  }

    this.tdqObject.Bitmap = this.textures[this.texturesIndex];
    this.texturesIndex++;

    if (realTime)
    {
      this.lastTime = Time.realtimeSinceStartup;
    }
    else if (!realTime)
    {
      this.lastTime = Time.time;
    }
  }

  public float TweenMe
  {
    get { return tweenMe; }
    set {
      tweenMe = value;
      // Alpha is 1 minus the progress, so at 0.25 the colour is 75% opaque.
      tweenWhite.a = 1 - tweenMe;
	    scaleUpCol.SetBaseCol(tweenWhite);
	  }
  }

  private float tweenMe;
}
