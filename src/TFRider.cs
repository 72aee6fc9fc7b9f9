/*
 * Handles the rider's crash. At start it walks the ragdoll hierarchy and copies each of its
 * colliders as a trigger, with a TFTrigger component, onto the matching bone of the animated
 * rider. While collision checking is on, the first collision reported through CollisionTriggered
 * does four things: it marks the rider as crashed, plays the crash sound and crowd reaction, hides
 * the animated rider in favour of a physics ragdoll posed like it and moving with the bike's
 * velocity, and points the PlayMaker camera at the ragdoll body. ResetSteve undoes the swap, and
 * only SetCheckingForCollision(true) clears the crashed flag, so both are needed before another
 * crash can happen. Each physics step also feeds bike acceleration to the rider FSM and forces a
 * crash when the bike lands during a stunt that isn't yet safe to land.
 */
using UnityEngine;

public class TFRider : MonoBehaviour
{	
	/// <summary>
	/// Root of the ragdoll hierarchy. Start copies its colliders onto the rider's bones, and a
	/// crash activates it, poses it at the rider and turns its rigidbodies dynamic.
	/// </summary>
	public Transform ragDoll;
	/// <summary>
	/// Object the camera follows after a crash, unless the camera has already been moved to
	/// disconnectCameraFromRider.
	/// </summary>
	public GameObject ragDollSteveBody;
	private TFRagdollHead ragdollHead;
	private TFRagdollSalute ragdollSalute;
	private TFRagdollAudio ragdollAudio;
	private TFRiderFace riderFace;
	private TFRiderAnims riderAnims;
	private SkinnedMeshRenderer riderMesh;
	
	private CarControl bike;
	private CarTelemetry bikeTelemetry;
	private SmoothMoves.BoneAnimation rider;
	
	private PlayMakerFSM fsm;
	/// <summary>
	/// Fetched from the rider FSM in Start and written every FixedUpdate; it stays null when there
	/// is no FSM.
	/// </summary>
	private HutongGames.PlayMaker.FsmFloat carAcceleration;
	/// <summary>
	/// The camera FSM's "Bike" variable. Changing its Value is how the camera is moved between the
	/// bike body, the ragdoll body and the detached anchor.
	/// </summary>
	private HutongGames.PlayMaker.FsmGameObject cameraTarget;
	private HutongGames.PlayMaker.FsmInt currentStunt;
	
	public PlayMakerFSM cameraFsm;
	
	/// <summary>
	/// Latches true on the first accepted collision, so later collisions are ignored. Only turning
	/// collision checking back on clears it.
	/// </summary>
	private bool riderCrashed;
	/// <summary>
	/// Gate for CollisionTriggered: collisions reported while this is false are dropped.
	/// </summary>
	private bool checkingForCollision;
	
	/// <summary>
	/// When false, both the ragdoll swap and ResetSteve return at once, but a crash is still
	/// recorded, scored and announced.
	/// </summary>
	[HideInInspector]
	public bool allowRagDoll = true;
	
	/// <summary>
	/// Anchor object the camera can be parked on. Once it is the camera target, the switch to the
	/// ragdoll body is skipped and HasRagdollStoppedFalling reports true.
	/// </summary>
	public GameObject disconnectCameraFromRider;
	
	public GameObject riderCenter;
	
	private TFStunts stunts;
	private TFBikeJump bikeJump;
	private TFStuntTutorial stuntTutorial;
	
	/// <summary>
	/// Set by GameMgrWakeScenes and restored as the camera target by ResetSteve, so
	/// GameMgrWakeScenes has to run first.
	/// </summary>
	private GameObject defaultCameraTarget;
	private Vector3 defaultRagdollPosition;
	private TFAirScore airScore;
	
	/// <summary>
	/// Bone name passed with the accepted collision, or "stuntCrash" when FixedUpdate forces the
	/// crash.
	/// </summary>
	private string collisionBoneName;
	
    // To the the Crowd reaction script to see if the player has crashed at any time
    public delegate void BikeCrashed();
    /// <summary>
    /// Static, so one list of handlers is shared by every rider. It is raised once per accepted
    /// crash, after scoring.
    /// </summary>
    public static BikeCrashed BikeCrashedEvent = null;
    
    public Material oldHeadMaterial;
    public Material newHeadMaterial;
    public Material newHeadMaterial2;

    public Material oldBodyMaterial;
    public Material newBodyMaterial;
    public Material newBodyMaterial2;
    
    public TFStunts Stunts { get { return stunts; } }

    #region MonoBehaviour Methods

	// Use this for initialization
	void Start () 
	{
        // FindObjectOfType returns one active instance of the type from the scene, or null if
        // there is none.
        bike = FindObjectOfType( typeof(CarControl) ) as CarControl;
        bikeTelemetry = FindObjectOfType( typeof(CarTelemetry) ) as CarTelemetry;
        rider = gameObject.GetComponent<SmoothMoves.BoneAnimation>();
        fsm = gameObject.GetComponent<PlayMakerFSM>();
        riderMesh = gameObject.GetComponent<SkinnedMeshRenderer>();
        stunts = gameObject.GetComponent<TFStunts>();
        riderFace = gameObject.GetComponent<TFRiderFace>();
        riderAnims = gameObject.GetComponent<TFRiderAnims>();
        bikeJump = FindObjectOfType( typeof( TFBikeJump ) ) as TFBikeJump;
        ragdollHead = FindObjectOfType( typeof( TFRagdollHead ) ) as TFRagdollHead;
        ragdollSalute = FindObjectOfType( typeof( TFRagdollSalute ) ) as TFRagdollSalute;
        ragdollAudio = FindObjectOfType( typeof( TFRagdollAudio ) ) as TFRagdollAudio;
        stuntTutorial = FindObjectOfType( typeof( TFStuntTutorial ) ) as TFStuntTutorial;
        airScore = FindObjectOfType( typeof( TFAirScore ) ) as TFAirScore;
        
        riderCrashed = false;
        checkingForCollision = false;
		
        if( fsm != null )
        {
        	carAcceleration = fsm.FsmVariables.GetFsmFloat( "CarAcceleration" );
        }
        if( ragDoll != null )
        {
        	// Done once at start, so colliders added to the ragdoll later are not mirrored onto
        	// the rider.
        	GetRagdollCollisionBoxes( ragDoll );
        }
        if( cameraFsm != null )
        {
        	cameraTarget = cameraFsm.FsmVariables.GetFsmGameObject( "Bike" );
        }
	}
	
	void FixedUpdate()
	{
		// carAcceleration is only set when a PlayMakerFSM exists.
		if( carAcceleration != null )
		{
			carAcceleration.Value = GetBikeAcceleration();
		}
		
		// A landing during a stunt whose safe-landing trigger hasn't fired counts as a crash.
		// CollisionTriggered still ignores it unless checking is on and the rider hasn't already
		// crashed.
		if( bikeJump.HasBikeLandedJump() && stunts.IsInStunt() && riderAnims.IsLandingSafe() == false )
		{
			CollisionTriggered("stuntCrash", null);
		}
	}
	
	/// <summary>
	/// Same test as the forced crash in FixedUpdate: it returns false only while a stunt is active
	/// and not yet flagged as safe to land.
	/// </summary>
	public bool CanRiderLand()
	{
		// Don't allow the rider to sit down if play is holding the rude gesture 
		if( stunts.IsInStunt() && riderAnims.IsLandingSafe() == false )
		{
			return false;
		}
		return true;
	}

    /// <summary>
    /// Finds the camera's default target, the bike body under the ScooterSteve object. Both lookups
    /// have to succeed, because each result is dereferenced.
    /// </summary>
    public void GameMgrWakeScenes() {
        defaultCameraTarget = GameObject.Find( "ScooterSteve" );
        defaultCameraTarget = defaultCameraTarget.transform.FindChild( "Steve/Root/Bike/Body" ).gameObject;
    }

    #endregion

    #region Stunt Item Methods

	/// <summary>
	/// Determines whether this instance is rider allowed to do stunts.
	/// </summary>
	/// <returns><c>true</c> if this instance is rider allowed to do stunts; otherwise, <c>false</c>.</returns>
	public bool AreStuntsAllowed()
	{
		// Stunts are refused when there is no jump component, after a crash, or while the tutorial
		// forbids them.
		if( bikeJump == null || riderCrashed == true || ( stuntTutorial != null && stuntTutorial.AreStuntsAllowed() == false ) )
		{
			  return false;
		}
		// The rider must also have both wheels off the ground and be at least 0.8 high (0.79 is
		// refused), and finally be inside a jump.
		if( UtilsMonoSceneSingleton<TFGameMgr>.Instance.IsEitherBikeWheelGrounded() || UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetRealHeightOffTheGround() < 0.8f )
		{
			return false;
		}
		return bikeJump.IsInJump();
	}
	
	private float GetBikeAcceleration()
	{
		// Reports zero while the bike is in the zero value of BikeState; otherwise it returns the
		// telemetry reading.
		if( bike.GetBikeState() == default( BikeState ) )
		{
			return 0.0f;
		}
		return bikeTelemetry.GetAcceleration();
	}
	
	#endregion
	
	#region Collider Methods

	/// <summary>
	/// Recursively mirrors each box, capsule and sphere collider of the ragdoll onto the animated
	/// rider. A collider on a leaf node becomes a new child object under the rider bone named after
	/// the leaf's parent, keeping the leaf's local offset. A collider on a node with children is
	/// added directly to the rider bone of the same name. For example, a collider on a leaf under
	/// ragdoll node "Arm" ends up as a child of the rider's "Arm" bone.
	/// </summary>
	private void GetRagdollCollisionBoxes( Transform ragdollBone )
	{
		//... box
		BoxCollider object1 = ragdollBone.GetComponent<BoxCollider>();
		if( object1 != null )
		{
			if( ragdollBone.GetChildCount() == 0 )
			{
				AddBoxCollider( object1, ragdollBone.parent.name, false );
			}
			else
			{
				AddBoxCollider( object1, ragdollBone.name, true );
			}
		}
		
		//... capsule
		CapsuleCollider object2 = ragdollBone.GetComponent<CapsuleCollider>();
		if( object2 != null )
		{
			if( ragdollBone.GetChildCount() == 0 )
			{
				AddCapsuleCollider( object2, ragdollBone.parent.name, false );
			}
			else
			{
				AddCapsuleCollider( object2, ragdollBone.name, true );
			}
		}
		
		//... sphere
		SphereCollider object3 = ragdollBone.GetComponent<SphereCollider>();
		if( object3 != null )
		{
			if( ragdollBone.GetChildCount() == 0 )
			{
				AddSphereCollider( object3, ragdollBone.parent.name, false );
			}
			else
			{
				AddSphereCollider( object3, ragdollBone.name, true );
			}
		}

		for( int i = 0; i < ragdollBone.childCount; i++ ) 		
		{
			Transform childTransform = ragdollBone.GetChild( i );
			GetRagdollCollisionBoxes( childTransform );			
		}
	}
	
	/// <summary>
	/// Every copy is a trigger with a TFTrigger attached, and a bone name with no match on the
	/// rider adds nothing. Size is multiplied by the source's local scale to bake that scale in:
	/// size (1,2,1) with scale (0.5,0.5,2) gives (0.5,1,2). The center is copied unscaled.
	/// </summary>
	private void AddBoxCollider( BoxCollider collider, string boneName, bool addAsCompnent )
	{
		Transform object1 = rider.GetBoneTransform( boneName );
		if( object1 != null )
		{
			if( addAsCompnent == true )
			{
				Vector3 scale = collider.transform.localScale;
				Vector3 scale2 = Vector3.one;
				
				BoxCollider newBoxCollider = object1.gameObject.AddComponent< BoxCollider >();
				newBoxCollider.center = collider.center;
				scale2.Set( collider.size.x * scale.x, collider.size.y * scale.y, collider.size.z * scale.z );
				newBoxCollider.size = scale2;
				newBoxCollider.isTrigger = true;
				object1.gameObject.AddComponent< TFTrigger >();
			}
			else
			{
				Vector3 scale = collider.transform.localScale;
				Vector3 scale2 = Vector3.one;
				
				GameObject newBoxCollObj = new GameObject( collider.gameObject.name );
				newBoxCollObj.transform.parent = object1;				
				newBoxCollObj.transform.localPosition = collider.transform.localPosition;
				newBoxCollObj.transform.localRotation = collider.transform.localRotation;
				// Unit scale here, so the baked size is not scaled a second time.
				newBoxCollObj.transform.localScale = Vector3.one;
				
				BoxCollider newBoxCollider = newBoxCollObj.gameObject.AddComponent< BoxCollider >();
				Vector3 collCenter = collider.center;
				newBoxCollider.center = collCenter;
				scale2.Set( collider.size.x * scale.x, collider.size.y * scale.y, collider.size.z * scale.z );
				newBoxCollider.size = scale2;
				newBoxCollider.isTrigger = true;
				newBoxCollObj.gameObject.AddComponent< TFTrigger >();
			}
		}
	}
	
	/// <summary>
	/// Recursively makes every ragdoll rigidbody kinematic with no gravity, which freezes the
	/// ragdoll until the next crash.
	/// </summary>
	private void ResetRagdollPhysics( Transform ragdollBone )
	{
		// Reset physics
		Rigidbody object0 = ragdollBone.GetComponent<Rigidbody>();
		if( object0 != null )
		{
			object0.useGravity = false;
			object0.isKinematic = true;
		}
		
		for( int i = 0; i < ragdollBone.childCount; i++ ) 		
		{
			Transform childTransform = ragdollBone.GetChild( i );
			ResetRagdollPhysics( childTransform );			
		}
	}
	
	/// <summary>
	/// Recursively snaps each ragdoll node onto the rider bone of the same name, then releases its
	/// rigidbody. Nodes with no matching bone keep their pose but are still released.
	/// </summary>
	private void SetupRagdollPhysics( Transform ragdollBone )
	{
		// Start physics on rigidbodies - zero velocity
		Rigidbody object0 = ragdollBone.GetComponent<Rigidbody>();
				
		Transform object2 = rider.GetBoneTransform( ragdollBone.name );
		if( object2 )
		{			
			Vector3 position = object2.position;
			// The node keeps its own z; only x and y follow the rider bone.
			position.z = ragdollBone.position.z;
			ragdollBone.position = position;
			ragdollBone.rotation = object2.rotation;
			// Each part gets the bike's velocity at that part's position, spin included, so the
			// ragdoll carries on the bike's motion.
			Rigidbody biker = bike.BikeRigidBody();
			
			if( object0 != null )
			{
				object0.useGravity = true;
				object0.isKinematic = false;
			}
			
			if( biker != null )
			{
				// Apply bike velocity to all pieces
				Vector3 bikeVelocity = biker.GetPointVelocity( position );
				if( ragdollBone.rigidbody )
				{
					ragdollBone.rigidbody.velocity = bikeVelocity;
				}
			}
		}
		else
		{
			if( object0 != null )
			{
				object0.useGravity = true;
				object0.isKinematic = false;
			}
		}
		
		for( int i = 0; i < ragdollBone.childCount; i++ ) 		
		{
			Transform childTransform = ragdollBone.GetChild( i );
			SetupRagdollPhysics( childTransform );			
		}
	}
	
	/// <summary>
	/// Same placement rules as AddBoxCollider, but only the radius is scaled, by the y scale; any x
	/// or z scale is ignored.
	/// </summary>
	private void AddSphereCollider( SphereCollider collider, string boneName, bool addAsCompnent )
	{
		Transform object1 = rider.GetBoneTransform( boneName );
		if( object1 != null )
		{
			if( addAsCompnent == true )
			{
				Vector3 scale = collider.transform.localScale;
				
				SphereCollider newSphereCollider = object1.gameObject.AddComponent< SphereCollider >();
				newSphereCollider.center = collider.center;
				newSphereCollider.radius = collider.radius * scale.y; // Radius comes from 'height'
				newSphereCollider.isTrigger = true;
				object1.gameObject.AddComponent< TFTrigger >();
			}
			else
			{
				Vector3 scale = collider.transform.localScale;
				
				GameObject newSphereCollObj = new GameObject( collider.gameObject.name );
				newSphereCollObj.transform.parent = object1;
				newSphereCollObj.transform.localPosition = collider.transform.localPosition;
				newSphereCollObj.transform.localRotation = collider.transform.localRotation;
				newSphereCollObj.transform.localScale = Vector3.one;
				
				SphereCollider newSphereCollider = newSphereCollObj.gameObject.AddComponent< SphereCollider >();
				Vector3 collCenter = collider.center;
				newSphereCollider.center = collCenter;
				newSphereCollider.radius = collider.radius * scale.y; // Radius comes from 'height'
				newSphereCollider.isTrigger = true;
				newSphereCollObj.gameObject.AddComponent< TFTrigger >();
			}
		}
	}
	
	/// <summary>
	/// As with spheres, only the radius is scaled, by y. Height and axis are copied as they are, so
	/// a stretched source capsule keeps its unscaled height.
	/// </summary>
	private void AddCapsuleCollider( CapsuleCollider collider, string boneName, bool addAsCompnent )
	{
		Transform object1 = rider.GetBoneTransform( boneName );
		if( object1 != null )
		{
			if( addAsCompnent == true )
			{
				Vector3 scale = collider.transform.localScale;
				
				CapsuleCollider newCapsuleCollider = object1.gameObject.AddComponent< CapsuleCollider >();
				newCapsuleCollider.center = collider.center;
				newCapsuleCollider.height = collider.height;
				newCapsuleCollider.direction = collider.direction;
				newCapsuleCollider.radius = collider.radius * scale.y; // Radius comes from 'height'
				newCapsuleCollider.isTrigger = true;
				object1.gameObject.AddComponent< TFTrigger >();
			}
			else
			{
				Vector3 scale = collider.transform.localScale;
			
				GameObject newSphereCollObj = new GameObject( collider.gameObject.name );
				newSphereCollObj.transform.parent = object1;
				newSphereCollObj.transform.localPosition = collider.transform.localPosition;
				newSphereCollObj.transform.localRotation = collider.transform.localRotation;
				newSphereCollObj.transform.localScale = Vector3.one;
				
				CapsuleCollider newCapsuleCollider = newSphereCollObj.gameObject.AddComponent< CapsuleCollider >();
				Vector3 collCenter = collider.center;
				newCapsuleCollider.center = collCenter;
				newCapsuleCollider.height = collider.height;
				newCapsuleCollider.direction = collider.direction;
				newCapsuleCollider.radius = collider.radius * scale.y; // Radius comes from 'height'
				newCapsuleCollider.isTrigger = true;
				newSphereCollObj.gameObject.AddComponent< TFTrigger >();
			}
		}
	}
	#endregion
	
	#region public methods
	
	/// <summary>
	/// Form used when there is no third object, for example by FixedUpdate with "stuntCrash" and no
	/// collision object.
	/// </summary>
	public void CollisionTriggered( string boneName, GameObject collisionObject )
	{
		CollisionTriggered( boneName, collisionObject, null );
	}
	
	/// <summary>
	/// Accepts only the first collision while checking is on. Later calls do nothing until
	/// SetCheckingForCollision(true) clears the crash.
	/// </summary>
	public void CollisionTriggered( string boneName, GameObject collisionObject, GameObject usObject )
	{
		if( checkingForCollision && riderCrashed == false )
		{
			// Objects tagged BeachBall never cause a crash.
			if( ( collisionObject != null ) && collisionObject.tag.CompareTo( "BeachBall" ) == 0 )
			{
				return;
			}
						
			collisionBoneName = boneName;
			
			PlayCrashSfx( boneName, collisionObject );
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayCrowdReaction( TFSoundMgr.CrowdReactionType.bad );
			
			// Set before the swap and scoring, so any further report is dropped.
			riderCrashed = true;
			SwapSteveForRagdoll();
			
			stunts.StuntBailed();
			airScore.Crashed();

            if (BikeCrashedEvent != null)
                BikeCrashedEvent();
		}
	}
	
	public string GetCollisionBoneName()
	{
		return( collisionBoneName );
	}
	
	public bool HasRiderCrashed()
	{
		return riderCrashed;
	}
	
	/// <summary>
	/// Re-enables the rider mesh and lets its own rigidbody and its parent's simulate again with
	/// gravity.
	/// </summary>
	private void ShowRider()
	{
		if( riderMesh != null )
		{
			riderMesh.enabled = true;
		}
		
        if (rigidbody != null)
        {
        	rigidbody.isKinematic = false;
			rigidbody.useGravity = true;
        }
        if( transform.parent != null && transform.parent.rigidbody != null )
        {
        	transform.parent.rigidbody.isKinematic = false;
			transform.parent.rigidbody.useGravity = true;
        }
	}
	
	/// <summary>
	/// Inverse of ShowRider: hides the mesh and makes both rigidbodies kinematic, so physics no
	/// longer moves the animated rider while the ragdoll falls.
	/// </summary>
	private void HideRider()
	{
		if( riderMesh != null )
		{
			riderMesh.enabled = false;
		}
		if (rigidbody != null)
        {
        	rigidbody.isKinematic = true;
			rigidbody.useGravity = false;
        }
        if( transform.parent != null && transform.parent.rigidbody != null )
        {
        	transform.parent.rigidbody.isKinematic = true;
			transform.parent.rigidbody.useGravity = false;
        }
	}
	
	/// <summary>
	/// The ragdoll is activated before its pose and physics are set, and the head takes on the
	/// rider's current face before its fall start is recorded.
	/// </summary>
	private void SwapSteveForRagdoll()
	{
		if( allowRagDoll == false )
		{
			return;
		}
		HideRider();
		
		// ragDoll may be unassigned, so it is only activated when present.
		if( ragDoll != null )
		{
			ragDoll.gameObject.SetActive( true );
		}
		if( ragdollHead != null && riderFace != null )
		{
			TFRiderFace.ExpressionState expression = riderFace.GetCurrentExpression();
			
			ragdollHead.SetInitialExpression( expression, riderFace.GetExpressionGUID( expression ) );
			// Stops the looping fall yell that the panicked face starts, now that the ragdoll has
			// taken over.
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopSound( "Crash_PlayerFallYell", false );
			
		}
		if( ragDoll != null )
		{
			Vector3 ragdollRotation;
			
			// Pitch and roll come from the rider's local rotation, while yaw keeps the ragdoll's
			// own world yaw.
			ragdollRotation.x = transform.localRotation.eulerAngles.x;
			ragdollRotation.y = ragDoll.transform.eulerAngles.y;
			ragdollRotation.z = transform.localRotation.eulerAngles.z;
			
			ragDoll.transform.position = transform.position;
			ragDoll.transform.localRotation = Quaternion.Euler( ragdollRotation );
			
			SetupRagdollPhysics( ragDoll );
			// Runs after the physics setup; it leaves the camera alone when it is already on the
			// detached anchor.
			SetNewCameraTarget();
		}
		if( ragdollSalute )
		{
			ragdollSalute.Enable();
		}
		if( ragdollAudio )
		{
			ragdollAudio.Reset();
		}
		if( ragdollHead )
		{
			ragdollHead.SetStartFallPosition();
		}
	}
	
	/// <summary>
	/// Undoes the crash swap: shows the rider, freezes and hides the ragdoll, and puts the camera
	/// back on the bike body. It does not clear riderCrashed; SetCheckingForCollision(true) does.
	/// </summary>
	public void ResetSteve()
	{
		if( allowRagDoll == false )
		{
			return;		
		}
		ShowRider();
		
		if( ragDoll != null )
		{
			ResetRagdollPhysics( ragDoll );
			ResetCameraTarget();
			ragDoll.gameObject.SetActive( false );
		}
		if( ragdollSalute )
		{
			ragdollSalute.Reset();
		}
		if( ragdollAudio )
		{
			ragdollAudio.Reset();
		}
		ragdollHead.Reset();
	}

	/// <summary>
	/// Turning checking on also clears the crashed flag so a new crash can happen. Turning it off
	/// leaves the flag as it is.
	/// </summary>
	public void SetCheckingForCollision( bool check )
	{
		checkingForCollision = check;
        if (checkingForCollision)
        {
            riderCrashed = false;
        }
	}
	
	public bool GetCheckingForCollision()
	{
		return checkingForCollision;
	}

	private void ResetCameraTarget()
	{
		cameraTarget.Value = defaultCameraTarget;
	}
	
	private void SetNewCameraTarget()
	{
		if( cameraTarget != null && ragDollSteveBody != null && cameraTarget.Value != disconnectCameraFromRider )
		{
			cameraTarget.Value = ragDollSteveBody;
		}
	}
	
	/// <summary>
	/// Moves the anchor to the camera's current target pose and then makes it the target, so the
	/// camera stops following without jumping.
	/// </summary>
	public void DisconnectCameraFromRider()
	{
		if( cameraTarget.Value != null )
		{
			disconnectCameraFromRider.transform.position = cameraTarget.Value.transform.position;
			disconnectCameraFromRider.transform.rotation = cameraTarget.Value.transform.rotation;
		}
		cameraTarget.Value = disconnectCameraFromRider;
	}
	
	/// <summary>
	/// True at once when the camera has been detached; otherwise the ragdoll head decides.
	/// </summary>
	public bool HasRagdollStoppedFalling()
	{
		if( cameraTarget.Value == disconnectCameraFromRider )
		{
			return true;
		}
		return( ragdollHead.HasStoppedFalling() );
	}
	
	
	#endregion
	
	#region Audio Methods
	
	/// <summary>
	/// Maps the collided object's tag to a type, but only water gets its own sound. Every other
	/// tag, and a null object, plays the standard crash.
	/// </summary>
	private void PlayCrashSfx( string boneName, GameObject collisionObject )
	{
		CollisionObjectType sfxType;
		
		if( collisionObject == null )
		{
			sfxType = CollisionObjectType.generic;
		}
		else if( collisionObject.tag.Equals( "bus" ) )
		{
			sfxType = CollisionObjectType.bus;
		}
		else if( collisionObject.tag.Equals( "lorry" ) )
		{
			sfxType = CollisionObjectType.lorry;
		}
		else if( collisionObject.tag.Equals( "car" ) )
		{
			sfxType = CollisionObjectType.car;
		}
		else if( collisionObject.tag.Equals( "busMoving" ) )
		{
			sfxType = CollisionObjectType.busMoving;
		}
		else if( collisionObject.tag.Equals( "carMoving" ) )
		{
			sfxType = CollisionObjectType.carMoving;
		}
		else if( collisionObject.tag.Equals( "water" ) )
		{
			sfxType = CollisionObjectType.water;
		}
		else
		{
			sfxType = CollisionObjectType.generic;
		}
		
		switch( sfxType )
		{
			case CollisionObjectType.water:
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound( "Crash_WaterSplash", transform, false, 1.0f, 1.0f );
				break;
			}
			default:
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound( "Crash_Standard", transform, false, 1.0f, 1.0f );
				break;
			}
		}
	}
	
	#endregion
	
	
	/// <summary>
	/// Falls back to the Root/Bike/Body child when riderCenter is unassigned; that child has to
	/// exist.
	/// </summary>
	public GameObject GetCenter()
	{
		if( riderCenter == null )
		{
			Transform centerTransform = transform.FindChild( "Root/Bike/Body" );	
			return centerTransform.gameObject;
		}
		return riderCenter;
	}
	
	/// <summary>
	/// Only water is handled differently, in PlayCrashSfx.
	/// </summary>
	enum CollisionObjectType
	{
		generic = 0,
		bus,
		lorry,
		car,
		busMoving,
		carMoving,
		water,
	};
}
