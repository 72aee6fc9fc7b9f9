/*
 * Opens the configured URL on release and forwards every drag event to the credits scroll, so
 * dragging over a link still scrolls the credits.
 */
using UnityEngine;

public class FECreditLink : MonoBehaviour 
{
	public string url;
	
	public FECreditScroll scroll;
	
	void OnRelease(UIUser user)
	{
		Application.OpenURL(url);	
	}
	
	public void OnDrag(UIUser user)
    {
		scroll.OnDrag(user);
	}
    public void OnDragUpdate(UIUser user)
    {
		scroll.OnDragUpdate(user);
	}
    public void OnDragRelease(UIUser user)
    {
		scroll.OnDragRelease(user);
	}
    public void OnDrop(UIUser user)
    {
		scroll.OnDrop(user);
	}
}
