/*
 * Tunes and drives a two-wheeled physics body. Each exposed property writes a changed value
 * through to the rigidbody or both WheelColliders, and Start seeds the backing fields from those
 * components. LateUpdate pins the animation's wheel bones to the physics wheels, and HoldBike and
 * ReleaseBike switch between brake torque and motor torque.
 */
using UnityEngine;

[System.Reflection.Obfuscation(Exclude=true)]
public class TFBike : MonoBehaviour
{
	private const float minBikePitch = 0.5f;
	private const float maxBikePitch = 2f;

	[HideInInspector][SerializeField] private float centerOfGravity;
	[SerializeField][HideInInspector] private float tyreGrip;
	[SerializeField][HideInInspector] private float maxEngineSpeed;
	[SerializeField][HideInInspector] private float suspensionDistance;
	[SerializeField][HideInInspector] private float suspensionSpring;
	[HideInInspector][SerializeField] private float suspensionDamper;
	[SerializeField][HideInInspector] private float mass;
	[HideInInspector][SerializeField] private float drag;

	[ExposePropertyAttribute]
	public float CenterOfGravity
	{
		get{return centerOfGravity;}
		set
		{
			// Only values strictly between -10 and 10 are taken, so 12 is ignored. Both the
			// rigidbody's centre of mass and the CoG marker change on y only.
			if (value != centerOfGravity &&
			    value > -10 && value < 10)
			{
				Vector3 cog = rigidbody.centerOfMass;
				cog.y = value;
				rigidbody.centerOfMass = cog;
				
				cog = CoG.transform.localPosition;
				cog.y = value;
				CoG.transform.localPosition = cog;
				
				centerOfGravity = value;
			}
		}
	}
	
	[ExposePropertyAttribute]
	public float TyreGrip
	{
		get{return tyreGrip;}
		set
		{
			if (value != tyreGrip
			    ){
				tyreGrip = value; 
				if(colliderF)
				{
					// WheelFrictionCurve is a struct, so a copy is changed and assigned back;
					// setting stiffness directly on the property's value would not compile.
					WheelFrictionCurve fric = colliderF.forwardFriction;
					fric.stiffness = tyreGrip;
					colliderF.forwardFriction = fric;
				}
				
				if(colliderR)
				{
					WheelFrictionCurve fric = colliderR.forwardFriction;
					fric.stiffness = tyreGrip;
					colliderR.forwardFriction = fric;
				}
			}
		}
	}
	
	[ExposePropertyAttribute]
	public float MaxEngineSpeed
	{
		get{return maxEngineSpeed;}
		set
		{
			// Accepted only between 0 and 200 exclusive, and only stored here; Start sets it to
			// 150.
			if (value != maxEngineSpeed &&
			    value > 0 && value < 200)
			{
				maxEngineSpeed = value; 
			}
		}
	}
	
	[ExposePropertyAttribute]
	public float SuspensionDistance
	{
		get{return suspensionDistance;}
		set
		{
			if (value != suspensionDistance
			    ){
				suspensionDistance = value;
				if(colliderF)
				{
					colliderF.suspensionDistance = suspensionDistance;
				}
				
				if(colliderR)
				{
					colliderR.suspensionDistance = suspensionDistance;
				}
			}
		}
	}
	
	
	[ExposePropertyAttribute]
	public float SuspensionSpring
	{
		get{return suspensionSpring;}
		set
		{
			if (value != suspensionSpring	    )
			{
				suspensionSpring = value;
				JointSpring sprng;
				if(colliderF)
				{
					sprng = colliderF.suspensionSpring;
					sprng.spring = suspensionSpring;
					colliderF.suspensionSpring = sprng;
				}
				
				if(colliderR)
				{
					sprng = colliderR.suspensionSpring;
					sprng.spring = suspensionSpring;
					colliderR.suspensionSpring = sprng;
				}
			}
		}
	}
	
	[ExposePropertyAttribute]
	public float SuspensionDamper
	{
		get{return suspensionDamper;}
		set
		{
			if (value != suspensionDamper)
			{
				suspensionDamper = value;
				JointSpring sprng;
				if(colliderF)
				{
					// Reads the current spring so its spring value is kept while only the damper
					// changes.
					sprng = colliderF.suspensionSpring;
					sprng.damper = suspensionDamper;
					colliderF.suspensionSpring = sprng;
				}
				
				if(colliderR)
				{
					sprng = colliderR.suspensionSpring;
					sprng.damper = suspensionDamper;
					colliderR.suspensionSpring = sprng;
				}
			}
		}
	}
	
	[ExposePropertyAttribute]
	public float Mass
	{
		get{return mass;}
		set
		{
			if (value != mass)
			{
				mass = value;
				rigidbody.mass = mass;
				
			}
		}
	}
	
	[ExposePropertyAttribute]
	public float Drag
	{
		get{return drag;}
		set
		{
			if (value != drag)
			{
				drag = value;
				
				rigidbody.drag = drag;
			}
		}
	}
	
	public WheelCollider colliderF;
	public WheelCollider colliderR;
	
	public Transform wheelF;
	public Transform wheelR;
	public Transform CoG;
	public enum Drive{
		RWD,
		FWD,
		MAX
	}

	public enum BikeState{
		held,
		accelerating,
		braking
	}
	
	public Drive drive = Drive.RWD;	
	public SmoothMoves.BoneAnimation boneAnimation;
	
	private Vector3 ColliderCenterPointF;
	private Vector3 ColliderCenterPointR;
	
	private RaycastHit hit;
	
    void Start() 
    {
		// Overrides any serialized maxEngineSpeed and drive with 150 and RWD. The other settings
		// are then read from the rear collider and the rigidbody, so the property getters report
		// the live values.
		maxEngineSpeed = 150f;
		drive = Drive.RWD;
		startRevs = 0;
		tyreGrip = colliderR.forwardFriction.stiffness;
		suspensionDistance = colliderR.suspensionDistance;
		suspensionSpring = colliderR.suspensionSpring.spring;
		suspensionDamper = colliderR.suspensionSpring.damper;
		centerOfGravity = CoG.transform.localPosition.y;
		mass = rigidbody.mass;
		drag = rigidbody.drag;
		// Uses the full CoG local position here, whereas the CenterOfGravity setter changes only
		// y.
		rigidbody.centerOfMass = CoG.localPosition;
		bikeCollider = gameObject.GetComponent<BoxCollider>();
	}
	
	BoxCollider bikeCollider;
	
	/// <summary>
	/// Runs after animation each frame and moves the bone transforms onto the physics wheels, so
	/// the drawn wheels follow the colliders.
	/// </summary>
	void LateUpdate()
	{
		if(boneAnimation != null)
		{
			Transform wheelFBone = boneAnimation.GetBoneTransform("Wheel Front");
			wheelFBone.position = wheelF.transform.position;
			Transform wheelRBone = boneAnimation.GetBoneTransform("Wheel Back");
			wheelRBone.position = wheelR.transform.position;		
		}
	}


	void OnCollisionEnter(Collision collision)
	{
		if(bikeCollider == null)
			return;
		// Logs and stops at the first contact point that lies inside the box collider's bounds.
		foreach(ContactPoint contactPoint in collision.contacts)
		{
			if(bikeCollider.bounds.Contains(contactPoint.point))
			{
				Debug.Log("Collision with bike");
				return;
			}
		}
	}

	void OnTriggerEnter(Collider collider)
	{	
		Debug.Log("Collision with bike");
	}
	
	float startRevs;
	
	public void SetRevPitch(float revsAsPercent)
	{
	}
	public void HoldBike()
	{
		// Equal brake torque on both wheels holds the bike in place until ReleaseBike clears it.
		colliderF.brakeTorque = 100f;
		colliderR.brakeTorque = 100f;
	}
	
	public void ReleaseBike(float revs)
	{
		colliderF.brakeTorque = 0f;
		colliderR.brakeTorque = 0f;
		startRevs = revs;
		
		// The revs become motor torque on the driven wheel only; with Drive.MAX neither wheel gets
		// torque.
		if(drive == Drive.FWD) colliderF.motorTorque = startRevs;
		if(drive == Drive.RWD) colliderR.motorTorque = startRevs;		
	}

	public bool HasBikeReachedTarget(Vector3 targetPos)
	{
		// Compares local x only, so height and depth do not matter.
		if(transform.localPosition.x >= targetPos.x)
			return true;
		else
			return false;
	}
	

	public void ApplyBrakes()
	{
	}
	
	public bool HasBikeStoppedSucessfuly()
	{
		return true;
	}
}
