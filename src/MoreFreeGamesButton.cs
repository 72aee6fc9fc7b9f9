/*
 * Drives a "more games" button. It is visible while the advertising system has MoreApps content
 * for its location or while an alternate action is installed. Availability is polled every
 * updateFrequencey seconds. Showing and hiding either moves sibling multi-transforms between two
 * positions or toggles the quad, collider and children. A badge shows the count of new items.
 * Pressing runs the alternate action if one is set, and otherwise opens more apps or reports that
 * none are available.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoreFreeGamesButton : MonoBehaviour 
{
	public bool showWhenNoneAvailiable = false;
		
	private TDQuad quad;
	public bool onMap = true;
		
	public string location = "moreappsmap";
	public float lastUpdateTime = 0;
	public bool showMoreGames = true;	
	public GameObject notification;
	public CCText numNew;
	public CCText text;
	/// <summary>
	/// Label text written whenever the button becomes visible; an empty value leaves the label
	/// untouched.
	/// </summary>
	private string setText = "";
	public string defaultTextID;
	
	private bool alternateFunction = false;
	/// <summary>
	/// When set, keeps the button visible regardless of ad availability and replaces the default
	/// press behaviour.
	/// </summary>
	private System.Action<UIUser> onRelease;
	
	public float updateFrequencey = 10;
	
	/// <summary>
	/// Last applied visibility, compared against so unchanged states skip the rebuild.
	/// </summary>
	private bool visibility = false;
	
	/// <summary>
	/// Position 1 is used when visible and 0 when hidden; if the list is empty, Awake fills it from
	/// siblings.
	/// </summary>
	public List<UtilsMultiTransform> multiTransforms = new List<UtilsMultiTransform>();

	public void SetAlternateFunction(System.Action<UIUser> onRelease, string text)
	{
		// A null or empty text falls back to the label for defaultTextID.
		if(text == null || text.Length == 0)
		{
			text = Language.Get(defaultTextID);
		}
		bool visible = onRelease != null || Advertising.Instance.IsAvailiable(Advertising.AdvertTypes.MoreApps, location);
		
		this.onRelease = onRelease;
		bool doVis = onRelease != null || Advertising.Instance.IsAvailiable(Advertising.AdvertTypes.MoreApps, location);
		setText = text;
		// Forcing makes the new text and state apply even when visibility does not change.
		SetVisibility(visible, true);		
	}
	
	// Use this for initialization
	void Awake () 
	{
		if(defaultTextID != null && defaultTextID.Length > 0)
		{
			// The text field must be assigned whenever defaultTextID is set.
			setText = text.Text = Language.Get(defaultTextID);
		}
		quad = GetComponent<TDQuad>();

		// Siblings are collected only when none were assigned in the inspector, and only those
		// with both "Normal" and "MoreGames" transforms.
		if(multiTransforms.Count == 0)
		{
			foreach(Transform child in transform.parent)
			{
                UtilsMultiTransform multiChild = child.gameObject.GetComponent<UtilsMultiTransform>();
                if (multiChild != null && multiChild.HasTransform("Normal") && multiChild.HasTransform("MoreGames"))
				{
					multiTransforms.Add(multiChild);
				}
			}
		}
	}

	void OnEnable()
	{
		SetVisibility(onRelease != null || (showMoreGames && Advertising.Instance.IsAvailiable(Advertising.AdvertTypes.MoreApps, location)), true);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Time.time - lastUpdateTime > updateFrequencey)
		{
			SetVisibility(onRelease != null || (showMoreGames && Advertising.Instance.IsAvailiable(Advertising.AdvertTypes.MoreApps, location)), false);
			lastUpdateTime = Time.time;
		}
	}

	private void SetVisibility(bool visible, bool force)
	{
		// This flag overrides availability, keeping the button shown even with nothing to offer.
		if(showWhenNoneAvailiable)
			visible = true;
		if(visible != visibility || force)
		{
			if(visible && setText != null && setText.Length > 0 && text != null)
			{
				text.Text = setText;
			}
			visibility = visible;
			if(multiTransforms.Count > 0)
			{
				foreach(UtilsMultiTransform multi in multiTransforms)
				{
					// Forced calls from OnEnable and SetAlternateFunction jump instantly; polling
					// changes tween.
					if(force)
						multi.MoveTo(visible ? 1 : 0);
					else
						multi.TweenTo(visible ? 1 : 0);
				}
			}
			else
			{
				if(quad)
				{
					quad.enabled = visible;
				}

				if(collider)
				{
					collider.enabled = visible;
				}
				
				foreach(Transform child in transform)
				{
					child.gameObject.SetActive(visible);
				}	
			}
		}
		
		// The badge refreshes on every call while visible, not only on change; a count of 150
		// displays as "99".
		if(visibility && notification)
		{
			int num = Advertising.Instance.NumAvailiable(Advertising.AdvertTypes.MoreApps, location);
			notification.SetActive(num > 0);
			if(num > 0 && numNew != null)
			{
				if(num > 99)
					num = 99;
				numNew.Text = num.ToString();
			}	
		}
	}
	
	private void OnRelease(UIUser user)
	{
		if(onRelease != null)
		{
			onRelease(user);
			return;
		}
		if(!Advertising.Instance.IsAvailiable(Advertising.AdvertTypes.MoreApps, location))
		{
			FEQuestion.Instance.Ask(Language.Get("NoMoreApps"), Language.Get("Ok"), null, null);
		}
		else
		{
			ShowMoreGames(1, null);
		}
	}
	
	/// <summary>
	/// The (int, object) signature matches a question callback; the answer is ignored, and
	/// OnRelease calls it directly with 1.
	/// </summary>
	public void ShowMoreGames(int answer, object userData)
	{
		Debug.Log("ShowMoreGames");
		Advertising.Instance.Show(Advertising.AdvertTypes.MoreApps, location);
		// Keeps the button visible after more apps have been opened.
		SetVisibility(true, false);
	}	
	
	/// <summary>
	/// Drags are forwarded to the scroll map only when onMap is set, so the map still scrolls when
	/// a drag starts on the button.
	/// </summary>
	public void OnDrag(UIUser user)
	{
		if(onMap)
			FEScrollMap.Instance.OnDrag(user);
	}
	
	public void OnDragUpdate(UIUser user)
	{
		if(onMap)
			FEScrollMap.Instance.OnDragUpdate(user);
	}
	
	public void OnDragRelease(UIUser user)
	{
		if(onMap)
			FEScrollMap.Instance.OnDragRelease(user);
	}	
}
