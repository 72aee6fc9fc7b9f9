using UnityEngine;

public class TFLevelCreatorMultiStorey : TFLevelCreatorBase 
{
	/// <summary>
	/// Margin added to the spare room on each side of a car slot.
	/// </summary>
	private const float				doorGap	=	0.5f;
	/// <summary>
	/// Inset of the first car slot from the level edge.
	/// </summary>
	private const float				colliderEdgeGap	=	2.5f;
	/// <summary>
	/// Lowest alpha the foreground fades to during celebration.
	/// </summary>
	private const float				minForegroundAlpha = 0.5f;
	/// <summary>
	/// Also subtracted from the start ramp height when the camera guide is centred and angled.
	/// </summary>
	private const float				startRampOffset = 5;

	private enum					StartingRowType
	{
		StartingRow = 0,
		JumpRow,
		StandardRow
	};

	TDQStretch carParkForeground = null;
	float	foregroundAlpha;

	// Use this for initialization
	
	void Start () 
	{	
	}
	
	// Update is called once per frame
	
	void Update () 
	{	
		//Slowly fade the foreground geo in celebration mode to give a hole to the backgrounds.
		if (inCelebration && carParkForeground != null)
		{		
			// Alpha drops by one unit per second and stops at minForegroundAlpha, so a fade from
			// 1.0 takes half a second.
			if (foregroundAlpha > minForegroundAlpha)
			{
				foregroundAlpha -= Time.deltaTime;

				if (foregroundAlpha < minForegroundAlpha)
				{
					foregroundAlpha = minForegroundAlpha;
				}
			}

			Color col = new Color(carParkForeground.Color.r, carParkForeground.Color.g, carParkForeground.Color.b, foregroundAlpha);
			carParkForeground.Color = col;
		}
	}
	
	/// <summary>
	/// Restores full opacity after a crash, undoing the fade in Update.
	/// </summary>
	public override void ResetLevelSpecific()
	{
		if(carParkForeground != null)
		{
			Color col = new Color(carParkForeground.Color.r, carParkForeground.Color.g, carParkForeground.Color.b, 1.0f);
			carParkForeground.Color = col;
		}
	}

	public override void SetupLevel()
	{
		base.SetupLevel();
		levelDefinition = TFLevelManager.Instance.CurrentLevel;
		
		// move the carpark object to its new position based on its end ramp offset
		GameObject carPark = GameObject.Find("MultiStorey");
		// The car park moves by the same endRampOffset that SetupLevelRampAndVariables applies to
		// LandingRamp, which keeps the building and the landing ramp together.
		if (carPark)
		{
			Vector3 position = carPark.transform.position;
			position += (Vector3)(levelDefinition.endRampOffset);
			carPark.transform.position = position;
		}
		
		GameObject middleSectionObject = GameObject.Find("MiddleSection");
		if (middleSectionObject)
		{
			// The middle section shows only when middleRampOffset is zero or more.
			if (levelDefinition.middleRampOffset < 0.0f)
			{
				middleSectionObject.SetActive(false);
			}
			else
			{
				middleSectionObject.SetActive(true);
			}
		}
		
		//Back drop should be semi-transparent
		carParkForeground = carPark ? carPark.GetComponent<TDQStretch>() : null;

		// Runs before the floor lookups because it clamps the start and landing indices used as
		// array indices below.
		SetupLevelRampAndVariables();
		
		if (levelDefinition)
		{
			// start of multistory specific setup
			
			// get levels transforms from the floors folder
			GameObject floors, colliders;
			Transform[] levelTransforms = new Transform[numStartingRampLevels];
			Transform[] landingColTransforms = new Transform[numEndingRampLevels];
			
			floors = GameObject.Find("Floors");
			colliders = GameObject.Find("LandingColliders");
			
			// get ground transforms
			for (int i = 0; i < numStartingRampLevels; i++)
			{
				// Floors must hold children "Level 0" to "Level 7", and LandingColliders must hold
				// "Landing Collider 0" to "Landing Collider 8".
				string name = "Level " + i;
				levelTransforms[i] = floors.transform.Find(name);
			}
			
			// get tall landing collider transforms
			for (int i = 0; i < numEndingRampLevels; i++)
			{
				string name = "Landing Collider " + i;
				landingColTransforms[i] = colliders.transform.Find(name);
			}
			
			// if we are starting or ending on a different ramp level, move things to their new height!
			float startingLevelOffset = levelTransforms[defaultStartingLevel].position.y - levelTransforms[levelDefinition.multiStoryStartingRampLevel].position.y;
			float endingLevelOffset = landingColTransforms[defaultLandingLevel].position.y -  landingColTransforms[levelDefinition.multiStoryEndingRampLevel].position.y;
			Vector3 pos;
			
			// Lower ending ramp then move signs along with it!
			GameObject realEndingRamp = GameObject.Find("LandingRamp"); //Set up in the base class
			pos = new Vector3(realEndingRamp.transform.position.x, realEndingRamp.transform.position.y - endingLevelOffset,
								realEndingRamp.transform.position.z);
			realEndingRamp.transform.position = pos;
			
			GameObject endingSignsObjectToMove = GameObject.Find("LandingSigns");
			pos = new Vector3(endingSignsObjectToMove.transform.position.x, endingSignsObjectToMove.transform.position.y - endingLevelOffset,
								endingSignsObjectToMove.transform.position.z);
			endingSignsObjectToMove.transform.position = pos;
			
			// Lower the start ramp! - All of the game objects in the start ramp are children, so we just need to move the parent that they get moved as well.
			pos = new Vector3(startingRamp.transform.position.x, startingRamp.transform.position.y - startingLevelOffset,
								startingRamp.transform.position.z);
			startingRamp.transform.position = pos;
			
			GameObject buildingSign = GameObject.Find("BuildingSign PARKING");
			pos = new Vector3(buildingSign.transform.position.x, buildingSign.transform.position.y - startingLevelOffset,
								buildingSign.transform.position.z);
			buildingSign.transform.position = pos;
			
			// The angle and the centre both use the start ramp height lowered by 5.
			float ang = GetAngleBetweenStartAndEndRamp(startingRamp.transform.position, realEndingRamp.transform.position);
			
			GameObject cameraGuidePlane = GameObject.Find("Camera Guide");
			BoxCollider camPlane = cameraGuidePlane.GetComponent<BoxCollider>();
			
			pos = new Vector3((startingRamp.transform.position.x + realEndingRamp.transform.position.x) / 2,
								(startingRamp.transform.position.y - startRampOffset + realEndingRamp.transform.position.y) / 2, cameraGuidePlane.transform.position.z);
			cameraGuidePlane.transform.position = pos;
			
			pos = new Vector3(0,0,ang);
			
			cameraGuidePlane.transform.rotation = Quaternion.Euler(pos);
			
			// Guide length is the ramp-to-ramp distance plus 30. Ramps 40 apart across and 30 down
			// are 50 apart, which gives 80.
			float x1 = Mathf.Abs(realEndingRamp.transform.position.x - startingRamp.transform.position.x);
			float y1 = Mathf.Abs(realEndingRamp.transform.position.y - startingRamp.transform.position.y);
			float w1 = Mathf.Sqrt(x1 * x1 + y1 * y1);
			
			Vector3 scale = new Vector3(w1+30,camPlane.size.y,camPlane.size.z);
			
			camPlane.size = scale;
			
			// default populate levels with cars
			for (int i=0; i < numStartingRampLevels; i++)
			{
				// On the start floor, slots 0 to 4 stay empty. On the floor below it, only slots 0
				// to 3 can be filled.
				if (i == levelDefinition.multiStoryStartingRampLevel)
				{
					// if this is the starting ramp level, remove a few spots from the jump
					RandomlyPlaceCarsOnStartingLevel(levelTransforms[i], StartingRowType.StartingRow);
				}
				else if (i == levelDefinition.multiStoryStartingRampLevel - 1)
				{
					// if this is the level below the starting ramp, remove a few spots from the jump
					RandomlyPlaceCarsOnStartingLevel(levelTransforms[i], StartingRowType.JumpRow);
				}
				else
				{
					RandomlyPlaceCarsOnStartingLevel(levelTransforms[i], StartingRowType.StandardRow);
				}
				
				// turn off cars on levels above starting ramp level
				if (i > levelDefinition.multiStoryStartingRampLevel)
				{
					// Floors above the start floor are moved to layer 0.
					levelTransforms[i].gameObject.layer = 0;
				}
			}
			
			// default populate levels with cars
			for (int i=0; i < numEndingRampLevels; i++)
			{
				// Every landing floor except the chosen one gets cars and layer 0.
				if (i != levelDefinition.multiStoryEndingRampLevel)
				{
					RandomlyPlaceCarsOnEndingLevel(landingColTransforms[i]);
					landingColTransforms[i].gameObject.layer = 0;
				}
				else
				{
					// Workaround:
					// the layer needs to be active and have collision as it the top level
					// used to stop robots from falling down through level
					
					// the bike is acually pass through this at the last moment
					landingColTransforms[i].gameObject.layer = LayerMask.NameToLayer("landscape");
				}
			}

				// end of default level population
			SetupBikeAndLevelSetStats();
		}
	}
	
	/// <summary>
	/// Returns degrees. Example: start (0, 25) and end (40, 0) give atan(20 / -40) ≈ -26.6. Equal
	/// heights return 0.
	/// </summary>
	private float GetAngleBetweenStartAndEndRamp(Vector2 startRampPos, Vector2 endRampPos)
	{
		if (startRampPos.y > endRampPos.y)
		{
			float yLength = (startRampPos.y - startRampOffset) - (endRampPos.y);
			float xLength = (startRampPos.x - endRampPos.x);
			float opp = yLength / xLength;
			float calcAngle = Mathf.Atan(opp);
			float degreeAngle = calcAngle * Mathf.Rad2Deg;
		
			return degreeAngle;
		}
		else if (startRampPos.y < endRampPos.y)
		{
			float yLength = (endRampPos.y) - (startRampPos.y - startRampOffset);
			float xLength = (startRampPos.x - endRampPos.x);
			float opp = yLength / xLength;
			float calcAngle = Mathf.Atan(opp);
			float degreeAngle = calcAngle * Mathf.Rad2Deg;
		
			return -degreeAngle;
		}
	
		return 0;
	}
	
	/// <summary>
	/// Slot count is the level width minus startRampOffset, divided by the car width plus 1.
	/// Example: a width of 45 and a car width of 4 give 40 / 5 = 8 slots with nothing left over, so
	/// rand is 0.5 and slot i is centred at bounds.min.x + 4.5 + 5i. Each slot is filled with a 50%
	/// chance.
	/// </summary>
	private void RandomlyPlaceCarsOnStartingLevel(Transform levelTrans, StartingRowType rowType)
	{
		// crappy first draft carpark level randomly placer
		// place a car, get its collider, determine how many cars you can fit based on that
		// divide to determine space between the rows
		float normSpace, rawSpace, colliderWidth, spaceBetween, numCars, rand;
		int iNumCars;
		
		// create a car to check bounds and collider
		GameObject carTest = Instantiate(Resources.Load("CarParkCar"), Vector3.zero, Quaternion.identity) as GameObject;
		// The test car is only measured. Destroy removes it at the end of the frame.
		carTest.transform.parent = transform;
		
		// using the mesh collider on the circle object to get the go bounds -- sigh.
		MeshCollider levelCollider = levelTrans.GetComponent<MeshCollider>();
		MeshCollider carCollider = GetCarCollider(carTest);
		
		// calculate their spacing based on its collider width and the first collider on the scene's width
		// calculate raw space, normal space, number of cars, and spacing between each one
		rawSpace = levelCollider.bounds.size.x - startRampOffset;
		colliderWidth = carCollider.bounds.size.x;
		spaceBetween = colliderWidth + 1;
		// When no car fits, numCars is 0 and the placing loop never runs.
		iNumCars = (int)(rawSpace / spaceBetween);
		numCars = iNumCars;
		rawSpace = rawSpace - (numCars * spaceBetween);
		normSpace = rawSpace / (numCars * 2);
		rand = doorGap + normSpace;
		
		// delete our temp car
		Destroy(carTest);
				
		// place the cars randomly
		for (int i=0; i < iNumCars; i++)
		{
			if (rowType == StartingRowType.StartingRow && i <= 4 ||
				rowType == StartingRowType.JumpRow && i >= 4)
			{
				continue;
			}
			if (Random.Range (0,100) < 50)
			{
				float iNum = i;
				Vector3 newPos = new Vector3();
				
	            newPos.x = rand * ((iNum + 1) * 2) - 1 + colliderWidth * iNum;
				newPos.x += colliderWidth / 2;
				newPos.x += levelCollider.bounds.min.x;
				newPos.x += colliderEdgeGap;
				newPos.y = levelCollider.bounds.max.y;
				newPos.z = levelTrans.position.z;
				
				GameObject car = Instantiate(Resources.Load("CarParkCar"), newPos, Quaternion.identity) as GameObject;
				car.transform.parent = this.transform;
			}
		}
	}
	
	/// <summary>
	/// Uses the same spacing as the start floor. Here x counts from the position of the level
	/// transform rather than its collider edge, z is 0, and no slots are kept empty.
	/// </summary>
	private void RandomlyPlaceCarsOnEndingLevel(Transform levelTrans)
	{
		// crappy first draft carpark level randomly placer
		// place a car, get its collider, determine how many cars you can fit based on that
		// divide to determine space between the rows
		float normSpace, rawSpace, colliderWidth, spaceBetween, numCars, rand;
		int iNumCars;
		
		// create a car to check bounds and collider
		GameObject carTest = Instantiate(Resources.Load("CarParkCar"), Vector3.zero, Quaternion.identity) as GameObject;
		carTest.transform.parent = transform;
		
		// using the mesh collider on the circle object to get the go bounds -- sigh.
		MeshCollider levelCollider = levelTrans.GetComponent<MeshCollider>();
		MeshCollider carCollider = GetCarCollider(carTest);
		
		// calculate their spacing based on its collider width and the first collider on the scene's width
		// calculate raw space, normal space, number of cars, and spacing between each one
		// - startRampOffset is just compensation for the distance between the closest
		// car to the camera and the one on the level.
		rawSpace = levelCollider.bounds.size.x - startRampOffset;
		colliderWidth = carCollider.bounds.size.x;
		spaceBetween = colliderWidth + 1;
		iNumCars = (int)(rawSpace / spaceBetween);
		numCars = iNumCars;
		rawSpace = rawSpace - (numCars * spaceBetween);
		normSpace = rawSpace / (numCars * 2);
		rand = doorGap + normSpace;
		
		// delete our temp car
		Destroy(carTest);
				
		// place the cars randomly
		for (int i=0; i < iNumCars; i++)
		{
			if (Random.Range (0,100) < 50)
			{
				float iNum = i;
				Vector3 newPos = new Vector3();
				
	            newPos.x = rand * ((iNum + 1) * 2) - 1 + colliderWidth * iNum;
				newPos.x += colliderWidth / 2;
				newPos.x += levelTrans.position.x;
				newPos.x += colliderEdgeGap;
				newPos.y = levelCollider.bounds.max.y;
				newPos.z = 0;
				
				GameObject car = Instantiate(Resources.Load("CarParkCar"), newPos, Quaternion.identity) as GameObject;
				car.transform.parent = this.transform;
			}
		}
	}
	
	/// <summary>
	/// The car prefab needs a child named "Collider" that carries a MeshCollider.
	/// </summary>
	private MeshCollider GetCarCollider(GameObject carObject)
	{
		Transform colliderObject = carObject.transform.Find("Collider");
		MeshCollider collider = colliderObject.GetComponent<MeshCollider>();
	
		return collider;
	}
	
	//This function will perform any level that is needed before the celebration transition.
	public override void SetupLevelForCelebration()
	{
		inCelebration = true;
		//Store the current foreground car level transparency if there is one.
		if (carParkForeground != null)
		{
			// The fade in Update starts from the alpha at this moment.
			foregroundAlpha = carParkForeground.Color.a;
		}
	}
}
