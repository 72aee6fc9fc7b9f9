/*
 * Shows a "release revs now" prompt while the rev counter is in its notify range and the revs have
 * not been lifted. The prompt has two states, 0 hidden and 1 shown; the state drives both the
 * Alpha property and a UtilsMultiTransform position, which snap in place or tween over
 * tweenDuration. Setup finds the rev counter and this component through Resources and keeps the
 * first of each in static fields.
 */
using UnityEngine;

public class FEReleaseRevsNow : MonoBehaviour {
	static private TFRevCounter revs;
	static private FEReleaseRevsNow us;
	private UtilsMultiTransform multiTransform;
	private AbstractGoTween tween;

	public CCText[] texts;
	public TDQuad[] quads;
	public float tweenDuration = 0.2f;
	
	private int currentState = -1;
	/// <summary>
	/// Starts just below zero so that the first value set, including 0, differs and sets whether
	/// the objects are active.
	/// </summary>
	private float alpha = -0.001f;
	
	void Start () {
		if(revs == null)
		{
			Setup(false);
		}
	}
	
	public float Alpha
	{
		get 
		{
			return alpha;
		}
		set
		{
			if(alpha != value)
			{
				// Objects are switched on or off only when alpha moves to or from zero; going from
				// -0.001 to 0 turns them off.
				if(alpha == 0 || value == 0)
				{
					foreach(CCText text in texts)
					{
						text.gameObject.SetActive( !(value == 0) );
					}
					foreach(TDQuad quad in quads)
					{
						quad.gameObject.SetActive( !(value == 0) );
					}
				}
				alpha = value;
				if(alpha != 0)
				{
					foreach(CCText text in texts)
					{
						text.Color = UtilsColor.ReplaceAlpha(text.Color,alpha);
					}
					foreach(TDQuad quad in quads)
					{
						quad.Color = UtilsColor.ReplaceAlpha(quad.Color,alpha);
					}
				}
			}
		}
	}
	
	public static void Setup(bool enable)
	{
		Object[] instances = Resources.FindObjectsOfTypeAll(typeof(TFRevCounter));
		if(instances.Length > 0)
		{
			revs = instances[0] as TFRevCounter;
		}
		else
		{
			revs = null;	
		}
		instances = Resources.FindObjectsOfTypeAll(typeof(FEReleaseRevsNow));
		if(instances.Length > 0)
		{
			us = instances[0] as FEReleaseRevsNow;
			// Hackity hackity - can't run before HUDPlay does its stuff!
			us.multiTransform = us.GetComponent<UtilsMultiTransform>();
			// Whether this component is enabled decides whether the prompt can appear, since
			// UpdateVisuals needs enabled to be true.
			us.enabled = enable;
			us.UpdateVisuals(true);
		}
		else
		{
			us = null;
		}
	}
	
	void OnEnable()
	{
		UpdateVisuals(true);
	}
	
	void OnDisable()
	{
		UpdateVisuals(true);
	}
	
	void Update () {
		UpdateVisuals(false);
	}
	
	void UpdateVisuals(bool instant)
	{
		if(us == null)
			return;

		// Determine the state of our universe...
		bool displayTime = false;
		if(enabled && revs != null)
		{
			displayTime = revs.AreRevsInNotifyRange(0.5f)  && !revs.RevsLifted();
		}

		// Update animation location
		int newState = (displayTime) ? 1 : 0;
		// Snapping kills any running tween first so it cannot overwrite the value that was just
		// set. Tweening is looked up by the property name "Alpha", so renaming Alpha would stop
		// the fade.
		if(currentState != newState || instant)
		{
			currentState = newState;
			if(instant)
			{
				if(tween != null)
				{
					tween.destroy();
					tween = null;
				}
				this.Alpha = newState;
				multiTransform.MoveTo(newState);
			}
			else
			{
				multiTransform.TweenTo(newState);
                tween = Go.to(this, tweenDuration, new GoTweenConfig().floatProp("Alpha", newState));
			}
		}
	}
}
