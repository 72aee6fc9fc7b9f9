/*
 * Prepares a level scene before play. It finds named scene objects, reads the current level
 * definition, stretches the landing ramp spline and moves the starting ramp by the difference
 * between the scene's measured jump and the level's wanted jump. It then places the bike and
 * builds obstacles from components attached to the level definition. SetupLevelRampAndVariables
 * must run before SetupBikeAndLevelSetStats, because the second reads the fields the first fills:
 * levelDefinition, rampMovement, startRampPosition and startingBlock. Reset and ResetBike restore
 * obstacles and the bike after a crash, using startRampGroundPos saved during setup. Every bike
 * move goes through MoveBike or MoveBikeTo, which freeze physics on the whole bike hierarchy, move
 * it, then turn physics back on.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base class for level creator objects that will setup per level requirements prior to game play. Will be instantiated from code prefabs.
/// </summary>
public abstract class TFLevelCreatorBase : MonoBehaviour 
{
	/// <summary>
	/// Fallback floor indexes, used when a level definition's multi-storey start or landing level
	/// is out of range.
	/// </summary>
	protected const int							defaultStartingLevel = 7;
	protected const int							defaultLandingLevel = 5;
	/// <summary>
	/// multiStoryStartingRampLevel must be below 8 and multiStoryEndingRampLevel below 9;
	/// SetupLevelRampAndVariables replaces larger values with the defaults above.
	/// </summary>
	protected const int							numStartingRampLevels = 8;
	protected const int							numEndingRampLevels = 9;
	
	/// <summary>
	/// Measured jump distance minus the level's wanted distance. For example, a measured gap of 40
	/// and a wanted gap of 30 give 10, and the starting ramp is then moved +10 in x. It stays 0
	/// until SetupLevelRampAndVariables finds both ramp splines.
	/// </summary>
	protected float								rampMovement = 0;
	protected TFLevelDefinition					levelDefinition;
	protected GameObject						startRampObject;
	protected GameObject						endRampObject;
	protected GameObject						endRampHighlightObject;
	protected GameObject						slowMoPoint;
	protected GameObject						startingRamp;
	protected RageSpline						startRampSpline;
	protected RageSpline						endRampHighlightSpline;
	protected RageSpline						endRampSpline;
	protected TFTarget							targetObject;
	protected TFStartingBlock					startingBlock;
	protected Vector3							startRampPosition;
	protected Vector3							endRampPosition;
	/// <summary>
	/// Terrain point under the start ramp, shifted by rampMovement; obstacles are created and later
	/// reset against it.
	/// </summary>
	protected Vector3							startRampGroundPos	   = Vector3.zero;
	protected float								currentJumpDistance;
	protected float								levelJumpDistance;
	protected bool								inCelebration	=	false;
	/// <summary>
	/// Makes defaultLandingRampPos record the landing ramp's position only on the first setup, so
	/// that later setups apply endRampOffset to that original position instead of stacking offsets.
	/// </summary>
	protected bool								landingRampPosSet = false;
	protected Vector3							defaultLandingRampPos;
	
	private TFEndlessTerrainMgr					endlessTerrainMgr;
	
#region unity
	// Use this for initialization
	void Start () 
	{	
	
	}
#endregion
	
	public virtual void SetupLevel()
	{
		// Removes objects parented here by an earlier setup, such as obstacles and spawned cars.
		ClearAllChildren();
		
		// Only ResetBike with reRun set reads this; it is null when the scene has no such manager.
		endlessTerrainMgr = FindObjectOfType(typeof(TFEndlessTerrainMgr)) as TFEndlessTerrainMgr;
	}
	
	protected void ClearAllChildren()
	{
		// Children are collected first so that the destroy loop does not walk the transform's
		// child list; Destroy takes effect at the end of the frame, so the children still exist
		// until then.
		List<GameObject> tempObjects = new List<GameObject>();
		
		foreach (Transform child in transform)
		{
			tempObjects.Add(child.gameObject);
		}
		
		foreach (GameObject go in tempObjects)
		{
			Destroy(go);
		}
	}

	public void SetupLevelRampAdjust()
	{
		TFLevelDefinition levelDefinition = TFLevelManager.Instance.CurrentLevel;

		GameObject rampAdjust = GameObject.Find("RampAdjust");
		
		if (rampAdjust)
		{
			TFRampAdjust rampAdjuster = rampAdjust.GetComponent<TFRampAdjust>();
			
			if (rampAdjuster)
			{	
				rampAdjuster.SetAngle(levelDefinition.launchRampAngle, false);
			}
		}
	}
	
	/// <summary>
	/// Counts the components that CreateLevelObstacles acts on: those whose type name matches one
	/// of the three names, plus every TFLevelObject. Enabled state is not checked here. For
	/// example, one TFFillGapWithTrucks and two TFLevelObjects give 3. Callers only test the result
	/// against zero.
	/// </summary>
	public int GetLevelObstacleComponents(TFLevelDefinition levelDefinition)
	{
		int count = 0;
		Component[] components = levelDefinition.GetComponents(typeof(MonoBehaviour));
		
		foreach(Component component in components)
		{
			System.Type type = component.GetType();
		
			// Helper for the trickyflips starting jump.
			switch (type.ToString())
			{
				case "TFFillGapWithObjects":
					count++;
					break;
				case "TFFillGapWithTrucks":
					count++;
					break;
				case "TFStuntSchool": 
					count++;
					break;
				default:
					break;
			}
		}
		
		components = levelDefinition.GetComponents(typeof(TFLevelObject));
		count = count + components.Length;
		
		return count;
	}
	
	
	/// <summary>
	/// The count increments for every MonoBehaviour component, matched or not, and keeps rising
	/// through the TFLevelObject loop; each creator receives it as an index. For example, with
	/// three MonoBehaviours in total, the first TFLevelObject receives 4.
	/// </summary>
	public void CreateLevelObstacles(TFLevelDefinition levelDefinition, Vector3 startPosition)
	{
		int count = 0;
		Component[] components = levelDefinition.GetComponents(typeof(MonoBehaviour));
		
		foreach(Component component in components)
		{
			count++;
			System.Type type = component.GetType();
		
			// Helper for the trickyflips starting jump.
			switch (type.ToString())
			{
				case "TFFillGapWithObjects":
					
					TFFillGapWithObjects fillGapObject = (TFFillGapWithObjects)component;	 
				   	
					if (fillGapObject)
					{
						fillGapObject.CreateAndSetUpGameObjects(transform, levelDefinition.GetJumpDistance(), startPosition, count);
					}
					break;
				case "TFFillGapWithTrucks":
					
					TFFillGapWithTrucks fillGapTrucks = (TFFillGapWithTrucks)component;	 
				   	
					if (fillGapTrucks)
					{
						fillGapTrucks.CreateAndSetUpGameObjects(transform, levelDefinition.GetJumpDistance(), startPosition, count);
					}
					break;
				case "TFStuntSchool":
					
					TFStuntSchool stuntSchool = (TFStuntSchool)component;
					
					if (stuntSchool)
					{
						stuntSchool.SetUpStuntSchool();
					}
					break;
				default:
					break;
			}
		}
		
		// Only enabled TFLevelObjects build objects, and they do so after the three special types
		// above.
		components = levelDefinition.GetComponents(typeof(TFLevelObject));
		
		foreach(Component levelObject in components)
		{
			count++;
			TFLevelObject levelObstacle = levelObject as TFLevelObject;
		
			if (levelObstacle && levelObstacle.enabled)
			{
				levelObstacle.CreateAndSetUpGameObjects(transform, levelDefinition.GetJumpDistance(), startPosition, count);
			}
		}
		
		// Enabled TFLevelConfigs are applied after all obstacles exist.
		components = levelDefinition.GetComponents(typeof(TFLevelConfig));
		
		foreach (Component levelConfig in components)
		{
			TFLevelConfig levelC = levelConfig as TFLevelConfig;
			
			if (levelC && levelC.enabled)
			{
				levelC.Apply();
			}
		}
	}
		
	/// <summary>
	/// Resets the existing enabled TFLevelObjects in place, without recreating them, re-applies
	/// configs and then broadcasts "ResetObstacles" to PlayMaker state machines.
	/// </summary>
	private void ResetLevelObstacles(Vector3 startPosition)
	{
		TFLevelDefinition levelDefinition = TFLevelManager.Instance.CurrentLevel;
		Component[] components = levelDefinition.GetComponents(typeof(TFLevelObject));
		
		foreach(Component levelObject in components)
		{
			TFLevelObject levelObstacle = levelObject as TFLevelObject;
		
			if (levelObstacle && levelObstacle.enabled)
			{
				levelObstacle.Reset(transform, levelDefinition.GetJumpDistance(), startPosition);
			}
		}
		
		components = levelDefinition.GetComponents(typeof(TFLevelConfig));
		
		foreach (Component levelConfig in components)
		{
			TFLevelConfig levelC = levelConfig as TFLevelConfig;
			
			if (levelC && levelC.enabled)
			{
				levelC.Apply();
			}
		}
		
		PlayMakerFSM.BroadcastEvent("ResetObstacles");
	}
	
	public void StopSlowMo()
	{
	}
	
	public void MoveGameObject(GameObject go, float movement)
	{
		if (go)
		{
			Vector3	position = go.transform.position;
			
			position.x += movement;
			go.transform.position = position;
		}
	}
	
	public void MoveGameObjectTo(Vector3 position, GameObject go)
	{
		if (go)
		{
			go.transform.position = position;
		}
	}
	
	/// <summary>
	/// Only the root object's rigidbody is handled. The body is made non-kinematic while its
	/// velocities are zeroed, then left kinematic with gravity off.
	/// </summary>
	public void ResetBikeVelocity(GameObject go)
	{
		if (go.rigidbody != null)
		{
			go.rigidbody.isKinematic = false;
			go.rigidbody.velocity = Vector3.zero;
			go.rigidbody.angularVelocity = Vector3.zero;
			go.rigidbody.useGravity = false;
			go.rigidbody.isKinematic = true;
		}
	}
	
	/// <summary>
	/// The order matters: stop motion, disable wheel colliders (also zeroing motor torque), make
	/// every body kinematic, move, then re-enable bodies before wheels. Re-enabling turns gravity
	/// on and kinematic off for every rigidbody in the hierarchy, whatever its earlier state.
	/// </summary>
	public void MoveBike(GameObject go, float movement)
	{
		ResetBikeVelocity(go);
		enableWheelColliders(go.transform, false);
		enableRigidBodies(go.transform, false);
		
		MoveGameObject(go, movement);
		
		enableRigidBodies(go.transform, true);
		enableWheelColliders(go.transform, true);
	}
	
	/// <summary>
	/// Same sequence as MoveBike, but to an absolute position instead of an x offset.
	/// </summary>
	public void MoveBikeTo(Vector3 position, GameObject go)
	{
		ResetBikeVelocity(go);
		enableWheelColliders(go.transform, false);
		enableRigidBodies(go.transform, false);
		
		MoveGameObjectTo(position, go);
		
		enableRigidBodies(go.transform, true);
		enableWheelColliders(go.transform, true);
	}
	
	/// <summary>
	/// Recurses through every descendant of the transform.
	/// </summary>
	private void enableWheelColliders(Transform go, bool enable)
	{
		WheelCollider collider = go.GetComponent<WheelCollider>();
		
		if (collider)
		{
			collider.enabled = enable;
		
			if (!enable)
			{
				collider.motorTorque = 0;
			}
		}
			
		for (int i = 0; i < go.childCount; ++i)
		{
			enableWheelColliders(go.GetChild(i), enable);
		}
	}
	
	/// <summary>
	/// Disabling skips bodies that are already kinematic and leaves their velocity and gravity as
	/// they are. Enabling applies to all bodies and deactivates and then reactivates each body's
	/// object first.
	/// </summary>
	private void enableRigidBodies(Transform go, bool enable)
	{
		Rigidbody rb = go.GetComponent<Rigidbody>();
		
		if (rb)
		{
			// we don't want to disable gravity and set to kinematic unless we are already enabled
			if (enable)
			{
				rb.gameObject.active = false;
				rb.gameObject.active = true;
				rb.useGravity = true;
				rb.isKinematic = false;
			}
			else if (!rb.isKinematic)
			{
				rb.velocity = Vector3.zero;
				rb.angularVelocity = Vector3.zero;
				rb.useGravity = false;
				rb.isKinematic = true;
			}
		}
		
		for (int i = 0; i < go.childCount; ++i)
		{
			enableRigidBodies(go.GetChild(i), enable);
		}
	}
		
	/// <summary>
	/// Only x changes; y and z of the message trigger stay where they are.
	/// </summary>
	public void PositionMessageObject(float xPos)
	{
		GameObject messageObject = GameObject.Find("MPHTrigger");
		if (messageObject)
		{
			Vector3 position;
			position = messageObject.transform.position;
			position.x = xPos;
			messageObject.transform.position = position;
		}
	}
	
	public float GetSplineHeight(RageSpline spline)
	{
		return spline.GetBounds().height;
	}
	
	public float GetSplineWidth(RageSpline spline)
	{
		return spline.GetBounds().width;
	}
	
	/// <summary>
	/// resets level and bike after crash
	/// </summary>
	public void Reset()
	{
		//tell score messages to reset their text
		Object[] gos = FindObjectsOfType(typeof(TFObstacleTriggerBase));

		foreach(Object g in gos)
		{
			TFObstacleTriggerBase gm = g as TFObstacleTriggerBase;
			gm.ResetScoreMessage();
		}
		
		// Uses the ground point stored during setup, so obstacles return to where they were
		// created.
		ResetLevelObstacles(startRampGroundPos);
		inCelebration = false;
		
		ResetLevelSpecific();
	}
	
	/// <summary>
	/// per level specific reset
	/// </summary>
	public virtual void ResetLevelSpecific()
	{
	}
	
	/// <summary>
	/// Reset Bike put back on start ramp
	/// </summary>
	public void ResetBike(bool reRun = false)
	{
		// Reads the current level each time instead of the levelDefinition field.
		TFLevelDefinition levelDefinition = TFLevelManager.Instance.CurrentLevel;

		GameObject bike = GameObject.Find("ScooterSteve");
		GameObject bikeStartPosition;

		if (reRun)
		{
			bikeStartPosition = endlessTerrainMgr.GetReSpawnPosition();
		}
		else
		{
			bikeStartPosition = GameObject.Find("BikeStartPosition");
		}

		// When the jump is extended, the bike goes to the start marker plus
		// startingPositionOffset. With extendRunUpWithShortJumps and a positive rampMovement, the
		// offset shrinks by a quarter of rampMovement; for example, an offset of 2 with a
		// rampMovement of 8 gives 0.
		if (levelDefinition.extendJump())
		{
			if (bikeStartPosition)
			{
				Vector3 position = bikeStartPosition.transform.position;
				
				float extension = levelDefinition.startingPositionOffset;

				// adjust bike start position for extended runup
				if (levelDefinition.extendRunUpWithShortJumps && rampMovement > 0)
				{
					extension -= (rampMovement * 0.25f);
				} 

				position.x += extension;
				MoveBikeTo(position, bike);
			} 
			else
			{
				// With no start marker, the bike is moved relative to where it stands by
				// rampMovement plus the offset.
				MoveBike(bike, rampMovement + levelDefinition.startingPositionOffset);
			}
		} 
		else if (bikeStartPosition)
		{
			Vector3 position = bikeStartPosition.transform.position;
			position.x += levelDefinition.startingPositionOffset;
			MoveBikeTo(position, bike);
		}
	}
	
	protected void SetupLevelRampAndVariables()
	{
		// Stored in the field that SetupBikeAndLevelSetStats and the subclasses read.
		levelDefinition = TFLevelManager.Instance.CurrentLevel;

		// move landing ramp to proper position
		GameObject ramp = GameObject.Find("LandingRamp");
		if (ramp)
		{
			if (!landingRampPosSet)
			{
				defaultLandingRampPos = ramp.transform.position;
				landingRampPosSet = true;
			}

			Vector3 position = defaultLandingRampPos + (Vector3)(levelDefinition.endRampOffset);
			ramp.transform.position = position;
		}

		// check for correct values for reverse ramp
		if (levelDefinition.multiStoryStartingRampLevel >= numStartingRampLevels)
		{
			// Out-of-range floor indexes are written back into the level definition itself.
			levelDefinition.multiStoryStartingRampLevel = defaultStartingLevel;
		}

		if (levelDefinition.multiStoryEndingRampLevel >= numEndingRampLevels)
		{
			levelDefinition.multiStoryEndingRampLevel = defaultLandingLevel;
		}

		// slow-mo mgr
		slowMoPoint = GameObject.Find("SlowMo Point");
		
		// start ramp data
		startRampObject = GameObject.Find("Ramp");
		if (startRampObject)
		{
			startRampSpline = startRampObject.GetComponent<RageSpline>();
		}
		
		// end ramp data
		endRampHighlightObject = GameObject.Find("Ramp Highlight");
		if (endRampHighlightObject)
		{
			endRampHighlightSpline = endRampHighlightObject.GetComponent<RageSpline>();
		}
		
		// starting block data
		startingBlock = FindObjectOfType(typeof(TFStartingBlock)) as TFStartingBlock;
		
		endRampObject = GameObject.Find("Ramp Landing");
		if (endRampObject)
		{
			targetObject = endRampObject.GetComponentInChildren<TFTarget>();
			endRampSpline = endRampObject.GetComponent<RageSpline>();
		}
		
		// Everything below depends on both ramp splines; without them rampMovement and the ramp
		// positions keep their earlier values.
		if (levelDefinition && startRampSpline && endRampSpline)
		{
			if (levelDefinition.extendLandingRamp())
			{
				// Runs before the texture sync and the measurement so that both use the stretched
				// landing spline.
				extendLandingRamp(startRampSpline, endRampHighlightSpline, endRampSpline, targetObject.transform, slowMoPoint.transform, levelDefinition);
			}
			
			// Need to make sure texture offset in 'sync' with starting ramp.
			UpdateTextureOffset(endRampSpline, startRampSpline);
			
			// determine jump
			startRampPosition = startRampSpline.GetNearestPositionWorldSpace(endRampSpline.GetPositionWorldSpace(0));
			// Each ramp end is the point on its spline nearest the other spline's first point; the
			// jump is the x difference between them.
			endRampPosition = endRampSpline.GetNearestPositionWorldSpace(startRampSpline.GetPositionWorldSpace(0));
			
			levelDefinition.SetLandingRampBounds(endRampSpline.GetBounds(), endRampPosition.x);
			
			currentJumpDistance = endRampPosition.x - startRampPosition.x; 
			levelJumpDistance = levelDefinition.GetJumpDistance();
			
			rampMovement = currentJumpDistance - levelJumpDistance;
			
			// move starting ramp to start position
			startingRamp = GameObject.Find("StartingRamp");
			
			// Only the starting ramp moves; the landing ramp stays fixed.
			if (levelDefinition.extendJump())
			{
				MoveGameObject(startingRamp, rampMovement);
			}
			
			// Every TFStretchSpline in the scene is stretched by rampMovement, whether or not the
			// jump is extended.
			Object[] stretchSplines = FindObjectsOfType(typeof(TFStretchSpline));
			
			foreach (Object stretchSpline in stretchSplines)
			{
				TFStretchSpline stretch = stretchSpline as TFStretchSpline;
				
				if (stretch != null)
				{
					stretch.DoStretch(rampMovement);
				}
			}
		}
	}
	
	protected void SetupBikeAndLevelSetStats()
	{
		if (levelDefinition)
		{
			// reset bike
			ResetBike();
			
			// startingBlock comes from SetupLevelRampAndVariables and is not checked here.
			startingBlock.SetAtStartPosition();
			
			GameObject droidMarker = GameObject.Find("MinX");
			GameObject bike = GameObject.Find("ScooterSteve");
			
			//Add rampMovement to Robot's position if we are adjusting the start ramp!
			if (levelDefinition.extendJump())
			{
				// The marker follows the start ramp shift, then is pulled back to the bike's x if
				// the bike is behind it; it is never pushed forward.
				MoveGameObject(droidMarker, rampMovement);
			}
					
			if (bike != null)
			{
			//Set the robot's start position to the same as the characters start position.
				if (bike.transform.position.x < droidMarker.transform.position.x)
				{
					MoveGameObject(droidMarker, bike.transform.position.x - droidMarker.transform.position.x);
				}
			}
			
			// reposition dynamically created message objects to end of extended start ramp
			if (levelDefinition.extendJump())
			{
				PositionMessageObject(startRampPosition.x + rampMovement);
			}
			
			if (GetLevelObstacleComponents(levelDefinition) > 0)
			{
				// create levels obstacles as instructed by level definition
				Vector3 down;
				down.x = 0;
				down.y = -1;
				down.z = 0;
			
				// Casts straight down from the start ramp end and takes the first hit in the
				// returned array whose collider is named "Terrain".
				RaycastHit[] hitInfo = Physics.RaycastAll(startRampPosition, down);
				
				for (int i = 0; i < hitInfo.Length; i++)
				{
					if (hitInfo[i].collider.name.Equals("Terrain"))
					{
						startRampGroundPos = hitInfo[i].point;
						break;
					}
				}
				
				// If no hit is named Terrain, the field keeps its previous value before this
				// shift.
				startRampGroundPos.x = startRampGroundPos.x + rampMovement;
				
				CreateLevelObstacles(levelDefinition, startRampGroundPos);
			}
		
			// for dynamically generated levels (canyon, multistory) these may be zero at load time
			// store the value for use with obstacle triggers
			if (levelDefinition.GetJumpDistance() == 0)
			{
				levelDefinition.SetJumpDistance(currentJumpDistance);
			}
		}
	}
	
	/// <summary>
	/// GetLandingRampExt is treated as the target size, so the current spline size is subtracted to
	/// get the change. For example, a target of (30, 6) on a 20 × 4 spline gives (10, 2). The curve
	/// point and the slow-mo marker move 10 left and 2 up, and the target moves 10 left.
	/// </summary>
	protected void extendLandingRamp(RageSpline startRampSpline, RageSpline endRampHighlightSpline, RageSpline endRampSpline,
									 Transform targetTransform, Transform slowMoTransform, TFLevelDefinition levelDef)
	{
		float splineWidth = GetSplineWidth(endRampSpline);
		float splineHeight = GetSplineHeight(endRampSpline);
		Vector3 extension;
		Vector3 position;
		
		// adjust the extension values to take into account its starting width
		extension = (Vector3)(levelDef.GetLandingRampExt());
		extension.x -= splineWidth;
		extension.y -= splineHeight;
		
		extendSpline(startRampSpline, endRampSpline, extension);
		
		// extend target position
		position = targetTransform.position;
		position.x -= extension.x;
		targetTransform.position = position;
		
		// extend slow mo marker
		position = slowMoTransform.position;
		position.x -= extension.x;
		position.y += extension.y;
		slowMoTransform.position = position;
	}
	
	/// <summary>
	/// Moves the spline point nearest the start ramp's first point by −x and +y in world space. It
	/// then scales that point's control handles by the new size over the old size; for a 20 × 4
	/// spline extended by (10, 2) the scale is (1.5, 1.5, 1).
	/// </summary>
	protected void extendSpline(RageSpline startRampSpline, RageSpline spline, Vector3 extension)
	{
		Vector3 position;
		int index;
		float splineWidth = GetSplineWidth(spline);
		float splineHeight = GetSplineHeight(spline);
		Vector3 incontrol, outControl;
		float factor = splineHeight + extension.y;
		
		factor *= 0.33f;
		Vector3 scaleFactor = new Vector3((splineWidth + extension.x) / splineWidth,
		                                   (splineHeight + extension.y) / splineHeight, 1.0f);
		
		Vector3 ppos = startRampSpline.GetPositionWorldSpace(0);
		// The nearest-point search works in the spline's local space, so the world point is
		// converted first.
		ppos = spline.transform.InverseTransformPoint(ppos);
		
		index = spline.GetNearestPointIndex(ppos);
		
		incontrol = spline.GetInControlPositionPointSpace(index);
		outControl = spline.GetOutControlPositionPointSpace(index);

		// adjust curve point
		position = spline.GetPositionWorldSpace(index);
		position.x -= extension.x;
		position.y += extension.y;
		spline.SetPointWorldSpace(index, position);
		
		// adjust control points proportionally to height/width change
		incontrol.Scale(scaleFactor);
		outControl.Scale(scaleFactor);

		spline.SetInControlPositionPointSpace(index, incontrol);
		spline.SetOutControlPositionPointSpace(index, outControl);

		spline.RefreshMesh();
	}
	
	/// <summary>
	/// Sets the spline's texture offset to the local position of its point nearest the other
	/// spline's first point, then rebuilds the mesh. Nothing happens when the other spline is
	/// missing.
	/// </summary>
	void UpdateTextureOffset(RageSpline spline, RageSpline otherSpline)
	{
		if(otherSpline)
		{	
			Vector3 ppos = otherSpline.GetPositionWorldSpace(0);
		
			ppos = spline.transform.InverseTransformPoint(ppos);
			
			int index = spline.GetNearestPointIndex(ppos);
		
			spline.SetTextureOffset(spline.GetPosition(index));
			spline.RefreshMesh();
		}
	}
		
	/// <summary>
	/// Writes level camera settings into the main camera's PlayMaker variables; a variable the
	/// state machine lacks is skipped.
	/// </summary>
	public void SetCameraView()
	{
		GameObject mainCamera = GameObject.Find("Main Camera");
		
		if (mainCamera != null)
		{
			TFLevelDefinition levelDefinition = TFLevelManager.Instance.CurrentLevel;
			
			PlayMakerFSM cameraFsm = mainCamera.GetComponent<PlayMakerFSM>();
			HutongGames.PlayMaker.FsmFloat percentOnScreen = cameraFsm.FsmVariables.GetFsmFloat("PercentOfScreen");
			HutongGames.PlayMaker.FsmFloat groundHeight = cameraFsm.FsmVariables.GetFsmFloat("GroundHeight");
			
			if (percentOnScreen != null)
			{
				percentOnScreen.Value = levelDefinition.cameraPercentage;
			}
			
			if (groundHeight != null)
			{
				groundHeight.Value = levelDefinition.cameraPercentage;
			}
		}
	}
	
	//This function will perform any level that is needed before the celebration transition.
	public virtual void SetupLevelForCelebration()
	{
	}
}
