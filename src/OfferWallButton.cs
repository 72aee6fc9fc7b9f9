/*
 * Shows or hides an offer-wall button according to whether Advertising reports an offer wall for
 * its location. It rechecks every checkEvery seconds and opens the wall when the button is
 * released. When onMap is set, drag events are passed to the scroll map.
 */
using UnityEngine;


public class OfferWallButton : MonoBehaviour 
{
	private TDQuad quad;

	public string location;

	public FEBadge badge;

	public bool onMap = true;

	private float lastCheck = 0;

	public float checkEvery = 60;

	void Awake()
	{
		quad = GetComponent<TDQuad>();
	}

	// Use this for initialization
	void OnEnable ()
	{
		// Forced on enable, so the state is applied even if the collider already matches.
		SetVisibility(UtilsMonoSingleton<Advertising>.Instance.IsAvailiable(Advertising.AdvertTypes.OfferWall, location), true);
	}

	void Update()
	{
		// lastCheck starts at 0, so with the default checkEvery of 60 the first periodic check
		// runs once Time.time passes 60.
		if(Time.time - lastCheck > checkEvery)
		{
			SetVisibility(UtilsMonoSingleton<Advertising>.Instance.IsAvailiable(Advertising.AdvertTypes.OfferWall, location), false);
			lastCheck = Time.time;
		}
	}

	void SetVisibility(bool availiable, bool force)
	{
		Debug.Log("MoreFreeGamesButton visibility ="+availiable+" force="+force);
		// collider.enabled serves as the remembered visibility; an unforced call does nothing when
		// the value is unchanged.
		if(availiable == collider.enabled && (!force))
		{
			return;
		}
		collider.enabled = availiable;
		if(quad)
		{
			quad.enabled = availiable;
		}
		foreach(Transform child in transform) 
		{
			child.gameObject.SetActive(availiable);
		}
		if(availiable && badge != null)
		{
			// The badge shows how many offers are available, and it is updated only while visible.
			badge.Number = UtilsMonoSingleton<Advertising>.Instance.NumAvailiable(Advertising.AdvertTypes.OfferWall, location);
		}
	}

	void OnRelease(UIUser user)
	{
		if (!UtilsMonoSingleton<Advertising>.Instance.IsAvailiable(Advertising.AdvertTypes.OfferWall, location)) {
			UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("NoOfferWall"), Language.Get("Ok"), null, null);
			return;
		}
		// ShowOfferWall has the answer and userData shape of a question callback; it ignores both
		// arguments.
		ShowOfferWall (1, null);
	}

	public void ShowOfferWall(int answer, System.Object userData)
	{
		UtilsMonoSingleton<Advertising>.Instance.Show(Advertising.AdvertTypes.OfferWall, location);
		if(badge)
		{
			// The badge is cleared once the wall has been opened.
			badge.Number = 0;
		}
	}
	
	public void OnDrag(UIUser user)
	{
		if(onMap) UtilsMonoSceneSingleton<FEScrollMap>.Instance.OnDrag(user);
	}
	
	public void OnDragUpdate(UIUser user)
	{
		if(onMap) UtilsMonoSceneSingleton<FEScrollMap>.Instance.OnDragUpdate(user);
	}
	
	public void OnDragRelease(UIUser user)
	{
		if(onMap) UtilsMonoSceneSingleton<FEScrollMap>.Instance.OnDragRelease(user);
	}
}
