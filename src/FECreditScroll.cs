/*
 * Auto-scrolls a credits panel vertically and wraps it endlessly; the user can drag it and fling
 * it. Update places the content from pos, which the drag handlers set directly and which velocity
 * advances the rest of the time. On release, the flung velocity eases back to defaultVelocity.
 */
using UnityEngine;
public class FECreditScroll : MonoBehaviour 
{
	public GameObject content;
	public float initialOffset;
	public float defaultVelocity;
	
	float contentHeight = 3000;
	Vector2 startDrag;
	float startDragPosition;
	float velocity;
	Vector3 lastDelta;
	float pos;
	
	void Start()
	{
		BoxCollider parent = content.collider as BoxCollider;
		BoxCollider scrollArea = collider as BoxCollider;
		// The wrap period is the content collider height plus the visible area height.
		contentHeight = parent.size.y + scrollArea.size.y;
	}
	
	void OnEnable()
	{
		Velocity = defaultVelocity;
		
		UIUser user = UtilsPrefabSingleton.instances["UIUser"].GetComponent<UIUser>();
		user.Cameras.Add(UtilsMonoSceneSingleton<FECommonBackground>.Instance.bgCamera);
		// Adds the background camera and layer so touches reach this panel; OnDisable removes
		// both.
		user.LayerMask = user.LayerMask | (1<<LayerMask.NameToLayer("CommonBackground"));
		pos = 0;
	}
	
	void OnDisable()
	{
		UIUser user = UtilsPrefabSingleton.instances["UIUser"].GetComponent<UIUser>();
		user.Cameras.Remove(UtilsMonoSceneSingleton<FECommonBackground>.Instance.bgCamera);
		user.LayerMask = user.LayerMask & ~(1<<LayerMask.NameToLayer("CommonBackground"));
	}
	void Update () 
	{
		pos += velocity * Time.deltaTime;
		
		// Wraps pos into [0, contentHeight) before initialOffset is added: with 3000, pos 3500
		// gives 500 and pos -200 gives 2800.
		float p = Mathf.Floor(pos / contentHeight);
		
		float p2 = (pos - p*contentHeight) + initialOffset;
		
		Vector3 lPos = content.transform.localPosition;
		lPos.y = p2;
		
		content.transform.localPosition = lPos;
	}
	
	void OnPress(UIUser user)
	{
		user.StartDrag();
	}
	
	private UtilsRollingAverage.RAVector3 velocityRolling = new UtilsRollingAverage.RAVector3(4,2);
	
	public void OnDrag(UIUser user)
    {
		velocity = 0;
        user.Dragging = true;
		
		lastDelta = Vector3.zero;
		velocityRolling.Start(lastDelta);
		
		startDrag = user.OverDetails.position;
		startDragPosition = pos;
	}
	
	public float Velocity
	{
		get
		{
			return velocity;
		}
		set
		{
			velocity = value;
		}
	}
	
	public void OnDragUpdate(UIUser user)
    {
		// Skips zero-length frames, which would divide by zero below.
		if(Time.deltaTime == 0) {
			return;
		}
		Vector3 deltaV = user.Position - startDrag;
		
		Vector3 v = (deltaV-lastDelta)/Time.deltaTime;
		velocityRolling.Add(v);
		lastDelta = deltaV;
		
		pos = startDragPosition + deltaV.y;
	}
    public void OnDragRelease(UIUser user)
    {
		velocity = velocityRolling.Average.y;
		
		// The tween drives the Velocity property by name, easing the fling back to defaultVelocity
		// over 0.25 s.
		Go.to(this, .25f, new GoTweenConfig().floatProp("Velocity", defaultVelocity).setEaseType(GoEaseType.QuadOut));
	}
	
	public void OnDrop(UIUser user)
    {
        OnDragRelease(user);
    }
    
}
