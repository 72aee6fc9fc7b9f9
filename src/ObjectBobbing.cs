/*
 * Sways an object around the position it had at Reset, using a cosine on each axis in local or
 * world space. It can also rock its Z rotation around its starting angle. Reset runs at Start and
 * on every enable, so moving the object while it is disabled sets a new rest point.
 */
using UnityEngine;


public class ObjectBobbing : MonoBehaviour
{
	public bool 	randomOffset = false;
	public float 	offset = 0;
	
	public bool    localBobbing = true;
	
	public Vector2 bobAmount = new Vector2(1.0f,1.0f);
	public Vector2 bobSpeed = new Vector2(1.0f,1.0f);
	
	public bool    localRotating = false;
	
	Vector2        bobAmt = new Vector2(0.0f,0.0f);
	Vector3		   startPos;
	
	public bool    rotate = false;
	public float   rotateAmount = 5f;
	public float   rotateSpeed = 1f;
	float          rotateAmt = 0;
	float                  startRot;
	
	// Use this for initialization
	void Start () {
		
		Reset();
	}
	
	// Update is called once per frame
	void Update () {
		// Example: bobSpeed.x 2 and bobAmount.x 0.5 swing X between -0.5 and +0.5 around startPos,
		// with a period of about 3.14 seconds.
		bobAmt = new Vector2(Mathf.Cos((Time.time + offset) * bobSpeed.x),Mathf.Cos((Time.time + offset) * bobSpeed.y));
		
		bobAmt = new Vector2(bobAmt.x * bobAmount.x,bobAmt.y * bobAmount.y);
		
		if(localBobbing)
			transform.localPosition = new Vector3(startPos.x + bobAmt.x,startPos.y + bobAmt.y,startPos.z);
		else
			transform.position = new Vector3(startPos.x + bobAmt.x,startPos.y + bobAmt.y,startPos.z);
		
		if(rotate) {
			rotateAmt = Mathf.Cos((Time.time + offset) * rotateSpeed);
			
			rotateAmt *= rotateAmount;
			
			transform.eulerAngles = new Vector3(transform.rotation.x, transform.rotation.y, startRot + rotateAmt);
		}
	}
	
	void OnEnable(){
		Reset();	
	}
	
	public void Reset() {
		if(localBobbing)
			startPos = transform.localPosition;
		else
			startPos = transform.position;
		
		startRot = transform.eulerAngles.z;
		
		if(randomOffset)
			offset = Random.Range(0f,100f);
	}
}
