using System;
using UnityEngine;


[ExecuteInEditMode]
///
/// A slider bar that optionally lets the user drag it 
/// to change the value.
///
public class FESliderBar : MonoBehaviour {

  /// <summary>
  /// Stage tells the listener whether the value comes from the start, middle or end of one drag; it
  /// is raised with CurrentValue in each case.
  /// </summary>
  public delegate void ValueChangedDelegate(float newValue, Stages stage);
  public ValueChangedDelegate valueChangedCallBack;

	/// 
	/// On drag behaviour
	///
  public enum Stages
  {
    StartDrag = 0,
    Drag = 1,
    EndDrag = 2
  }

#region InspectorProperties

  /// Object to render in background when !AllowDrag 
  [HideInInspector]
  [SerializeField]
  private GameObject disabledDragObject;
  [ExposeProperty]
  public GameObject DisabledDragObject
  {
    get {return this.disabledDragObject;}
    set
    {
      if(value != this.disabledDragObject)
      {
        this.disabledDragObject = value;
        // Every inspector setter redraws only when the value really changes, so setting the same
        // value again costs nothing.
        UpdateLooks();
      }
    }
  }

  /// Object to render in background when AllowDrag == true
  [HideInInspector]
  [SerializeField]
  private GameObject dragObject;
  [ExposeProperty]
  public GameObject DragObject
  {
    get {return this.dragObject;}
    set
    {
      if(value != this.dragObject)
      {
        this.dragObject = value;
        UpdateLooks();
      }
    }
  }

  /// Deterimines whether a drag is allowed and which object to use to indicate it (in background)
  [HideInInspector]
  [SerializeField]  
  private bool allowDrag = false;
  [ExposeProperty]
  public bool AllowDrag
  {
    get { return this.allowDrag; }
    set
    {
      if(value != allowDrag)
      {
        allowDrag = value;
        UpdateLooks();
      }
    }
  }

	/// 
	/// Iner fill bit mapped object
	///
  [SerializeField]
  [HideInInspector]
  private TDBitmap innerBitmap;
  [HideInInspector]
  [SerializeField]
  private TDQStretch innerBar;
  [ExposeProperty]
  public TDBitmap InnerBitmap
  {
    get { return this.innerBitmap; }
    set
    {
      if (value != this.innerBitmap)
      {
        this.innerBitmap = value;
        UpdateLooks();
      }
    }
  }
  [ExposeProperty]
  public TDQStretch InnerBar
  {
    get { return innerBar; }
    set
    {
      if(value!=innerBar)
      {
        innerBar = value;
        UpdateLooks();
      }
    }
  }

	/// 
	/// Bitmaped object to display when the bar is less than a certain value
	///
  [SerializeField]
  [HideInInspector]
  private TDBitmap innerBitmapMin;
  [HideInInspector]
  [SerializeField]
  private float innerBitmapMinValue = 0;
  [ExposeProperty]
  public TDBitmap InnerBitmapMin
  {
    get { return this.innerBitmapMin; }
    set
    {
      if (value != this.innerBitmapMin)
      {
        this.innerBitmapMin = value;
        UpdateLooks();
      }
    }
  }
  [ExposeProperty]
  public float InnerBitmapMinValue
  {
    get { return this.innerBitmapMinValue; }
    set
    {
      if(value != this.innerBitmapMinValue)
      {
        this.innerBitmapMinValue = value;
        UpdateLooks();
      }
    }
  }
  
	/// 
	/// Bitmaped object to display when the bar is greater than a certain value
	///
  [SerializeField]
  [HideInInspector]
  private TDBitmap innerBitmapMax;
  [HideInInspector]
  [SerializeField]
  private float innerBitmapMaxValue = -1;
  [ExposeProperty]
  public TDBitmap InnerBitmapMax
  {
    get { return this.innerBitmapMax; }
    set
    {
      if (value != this.innerBitmapMax)
      {
        this.innerBitmapMax = value;
        UpdateLooks();
      }
    }
  }
  [ExposeProperty]
  public float InnerBitmapMaxValue
  {
    get { return this.innerBitmapMaxValue; }
    set
    {
      if (value != this.innerBitmapMaxValue)
      {
        this.innerBitmapMaxValue = value;
        UpdateLooks();
      }
    }
  }
  
	/// 
	/// The maximum value of the bar
	///
  [SerializeField]
  [HideInInspector]
  private float max = 10;
  [ExposeProperty]
  public float Max
  {
    get { return this.max; }
    set
    {
      if(value!=max)
      {
        this.max = value;
        UpdateLooks();
      }
    }
  }
  
	/// 
	/// Grid size for quantisation of the bar
	///
  [HideInInspector]
  [SerializeField]
  private float units = 1;
  [ExposeProperty]
  public float Units
  {
    get { return this.units; }
    set
    {
      if(value!=units)
      {
        this.units = value;
        UpdateLooks();
      }
    }
  }
  
	/// 
	/// Value to represent at intial conditions
	///
  [SerializeField]
  [HideInInspector]
  private float currentValue = 3;
  [ExposeProperty]
  public float CurrentValue
  {
    get { return this.currentValue; }
    set
    {
      if(value!=currentValue)
      {
        this.currentValue = value;
        UpdateLooks();
      }
    }
  }
  
	/// 
	/// Background graphic object
	///
  [HideInInspector]
  [SerializeField]
  private TDQStretch container;
  [ExposeProperty]
  public TDQStretch Container
  {
    get { return this.container; }
    set
    {
      if(value!=this.container)
      {
        this.container = value;
        UpdateLooks();
      }
    }
  }

	/// 
	/// Object to render text
	///
  [HideInInspector]
  [SerializeField]
  private CCText textBox;
  [ExposeProperty]
  public CCText TextBox
  {
    get { return this.textBox; }
    set
    {
      if(textBox!=value)
      {
        this.textBox = value;
        UpdateLooks();
      }
    }
  }

	/// 
	/// Format for numbers being shown
	///
  [HideInInspector]
  [SerializeField]
  private string format = "{0}";
  [ExposeProperty]
  public string Format
  {
    get { return this.format; }
    set
    {
      if(value!=format)
      {
        this.format = value;
        UpdateLooks();
      }
    }
  }
#endregion

  /// Shortcut for updating the looks from the editor via the play button
  public bool UpdateLooksNow {
    get {UpdateLooks(); return true;}
    set {UpdateLooks();}
   }

	/// 
	/// Update the looks.
	///
  public void UpdateLooks()
  {    
    if (!container)
    {
      container = GetComponent<TDQStretch>();
    }
    if (!innerBar)
    {
      // GetComponentsInChildren includes this object itself, so the loop skips its own TDQStretch
      // and takes the first child one as the inner bar.
      Component[] components = GetComponentsInChildren(typeof(TDQStretch));
      foreach (Component component in components)
      {
        if (component.gameObject != gameObject)
        {
          innerBar = component as TDQStretch;
          if (innerBitmap == null)
          {
            // The inner bar's current bitmap becomes the default fill only if none was assigned,
            // so an explicit choice is kept.
            innerBitmap = innerBar.Bitmap;
          }
          break;
        }
      }
    }

    float fullWidth = 0;
    if (innerBar && container)
    {
      fullWidth = container.WorldSize.x; 
      // Fill fraction is clamped to at most 1. With max 10 and value 3 the bar is 30% of the
      // container width; a value of 12 still fills 100%. Max of zero gives a division by zero
      // here.
      float f = Mathf.Min(1,Mathf.Min(currentValue, max) / max);
      fullWidth *= f;
      TDBitmap bitmap = innerBitmap;
      // The max bitmap is tested after the min one, so when both thresholds match, the max bitmap
      // wins. InnerBitmapMaxValue defaults to -1, which matches any value of -1 or more once a max
      // bitmap is set.
      if ((innerBitmapMin != null) && (currentValue <= innerBitmapMinValue))
      {
        bitmap = innerBitmapMin;
      }
      if ((innerBitmapMax != null) && (currentValue >= innerBitmapMaxValue))
      {
        bitmap = innerBitmapMax;
      }
      if (bitmap != null)
      {
        innerBar.Bitmap = bitmap;
      }
      innerBar.WorldSize = new Vector2(fullWidth, innerBar.WorldSize.y);
    }
    else
    {
      Debug.LogWarning("slider " + name + " missing inner or container");
    }

    if (textBox)
    {
      // The format gets the quantised value as {0} and max as {1}, so "{0}/{1}" shows for example
      // "3/10".
      textBox.Text = String.Format(format, QuantisedValue, max);
    }
    if (disabledDragObject)
    {
      disabledDragObject.SetActiveRecursively(!allowDrag);
      // fullWidth stays 0 when the bar or container is missing, so the drag markers then sit at
      // the left edge.
      disabledDragObject.transform.localPosition = new Vector3(fullWidth, 0, 0);
    }
    if (dragObject)
    {
      dragObject.SetActiveRecursively(allowDrag);
      dragObject.transform.localPosition = new Vector3(fullWidth, 0, 0);
    }
  }

	/// 
	/// First particle system
	///
  [HideInInspector]
  [SerializeField]
  private ParticleSystem particles1;
  [ExposeProperty]
  public ParticleSystem Particles1
  {
    get { return this.particles1; }
    set
    {
      if(value!=particles1)
      {
        particles1 = value;
      }
    }
  }

	/// 
	/// Second particle system
	///
  [SerializeField]
  [HideInInspector]
  private ParticleSystem particles2;
  [ExposeProperty]
  public ParticleSystem Particles2
  {
    get { return this.particles2; }
    set
    {
      if(value!=particles2)
      {
        particles2 = value;
      }
    }
  }

	/// 
	/// Time to enable.
	///
  private float timeToEnable;
	
	/// 
	/// Update this instance.
	///
  private void Update()
  {
    // This counts down the delay set by EnableParticles and turns both emitters on once it reaches
    // zero.
    if (timeToEnable > 0)
    {
      timeToEnable -= Time.deltaTime;
      if (timeToEnable <= 0)
      {
        timeToEnable = 0;
        if (particles1 && !particles1.enableEmission)
        {
          particles1.enableEmission = true;
        }
        if (particles2 && !particles2.enableEmission)
        {
          particles2.enableEmission = true;
        }
      }
    }
  }

	/// 
	/// Enable or disable particle emissions
	///
	/// <param name="enableEmissions">If set to <c>true</c> enable emissions.</param>
	/// <param name="tweenTime">Tween time.</param>
	///
  public void EnableParticles(bool enableEmissions, float tweenTime)
  {
    if (enableEmissions)
    {
      // be very careful with the following If statement :
      // ... if there is some delay other scripts using here may continuously call EnableParticles to postpone the enabling of the particle system
      // by by assigning 'timeToEnable' just once, we avoid the problem.
      if (timeToEnable <= 0)
      {
        timeToEnable = tweenTime;
      }
    }
    else
    {
      // Disabling works at once and also cancels any pending delayed enable.
      timeToEnable = 0;
      if (particles1 && particles1.enableEmission != enableEmissions)
      {
        particles1.enableEmission = enableEmissions;
      }
      if (particles2 && particles2.enableEmission != enableEmissions)
      {
        particles2.enableEmission = enableEmissions;
      }
    }
  }

  /** Events
   */
  private Vector2 draggingStartPos;
  void OnPress(UIUser user)
  {
    if(!AllowDrag) return;
    user.StartDrag();
  }
  public void OnDrag(UIUser user)
  {
    if(!AllowDrag) return;
    user.Dragging = true;
    if (valueChangedCallBack != null)
    {
      valueChangedCallBack.Invoke(CurrentValue, FESliderBar.Stages.StartDrag);
    }
  }
  public void OnDragUpdate(UIUser user)
  {
    if(!AllowDrag) return;
    RaycastHit hitInfo = user.HoverDetails.hit;
    float x = hitInfo.point.x;
    x -= container.transform.position.x;
    // The hit x is taken relative to the container origin and clamped to [0, width], so dragging
    // past either end pins the value to 0 or Max.
    x = Mathf.Max(0,x);
    x = Mathf.Min(x,container.WorldSize.x);
    float v = x / container.WorldSize.x;
    CurrentValue = v * Max;
    // The value is snapped to the Units grid before the callback, so listeners only ever see
    // quantised values during a drag.
    CurrentValue = QuantisedValue;
    if (valueChangedCallBack != null)
    {
      valueChangedCallBack.Invoke(CurrentValue, FESliderBar.Stages.Drag);
    }
  }
  public void OnDrop(UIUser user)
  {
    if(!AllowDrag) return;
    if (valueChangedCallBack != null)
    {
      valueChangedCallBack.Invoke(CurrentValue, FESliderBar.Stages.EndDrag);
    }
  }
  public float QuantisedValue
  {
    get
    {
      if(units!=0)
      {
        // Rounds to the nearest multiple of units: with units 0.5, 3.3 becomes 3.5. A units value
        // of zero turns quantising off.
        float v = Mathf.Round(currentValue / units) * units;
        return v;
      }
      else
      {
        return currentValue;
      }
    }
  }

	/// 
	/// Take the default inner bitmap from the inner bar.
	///
  private void Awake()
  {
    if (innerBitmap == null)
    {
      // Awake reads innerBar without a null check, so the inner bar must be assigned when no
      // bitmap is set.
      innerBitmap = innerBar.Bitmap;
    }
  }
  
	/// 
	/// Start this instance.
	///
  private void Start()
  {
    UpdateLooks();
  }
}
