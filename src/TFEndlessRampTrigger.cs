/*
 * Predicts a bike's jump from a ramp and decorates it with coins and a hazard. When the rigidbody
 * named "ScooterSteve" enters the trigger, its position, velocity, mass and gravity are stored.
 * FixedUpdate then moves through one stage per physics step: waiting, calculatingFlightPath,
 * positioningCoins, positioningHazard, finished. The stages pass results through shared fields:
 * jumpPeak, jumpDistance, endPointFound and jumpFastEnoughForCoins. ResetObjects hides the hazard
 * and returns to waiting, so the ramp can trigger again.
 */
using UnityEngine;


public class TFEndlessRampTrigger : MonoBehaviour
{
	public bool placeCoins = false;	
	public bool placeHazard = false;
	public GameObject hazardPrefab;

	private GameObject hazardObject;
	private TFObstacleTriggerBase[] obstacleTrigger;
	
	private enum TriggerState
	{
		waiting,
		calculatingFlightPath,
		positioningCoins,
		positioningHazard,
		finished
	}
	
	private TriggerState triggerState;
	/// <summary>
	/// Caps the number of coins the path and scattered patterns place.
	/// </summary>
	private const int maxObjects = 80;
	/// <summary>
	/// Used twice: as the minimum take-off speed for any placement, and as the leftward offset when
	/// testing whether a sample is off screen.
	/// </summary>
	private const float helicopterWidthAdjustment = 5;
	Vector3 bikeStartPos;
	Vector3 startVelocity;
	Vector3 jumpPeak;
	float mass;
	float g;
	/// <summary>
	/// -1 means no landing has been found yet; PositionObstacles checks for this sentinel.
	/// </summary>
	float jumpDistance = -1; // the default 'error' value
	float bikeMass = 1;
	bool jumpFastEnoughForCoins = false;
	bool endPointFound = false;
	TFEndlessTerrainMgr terrainMgr;

	// Reusable Vectors
	Vector3 helicopterViewPosition;
	Vector3 direction;
	Vector3 hitTestPos;
	Vector3 helicopterPosition;
	float bikeCoeffOfFriction;
	Vector3 coinPos;

	const int minGapBetweenObjects = 1;
	const float jumpTimeStep = 0.2f; // must be multiple of timeStep
	const float objectTimeStep = 0.2f; // must be multiple of timeStep
	const int numTimeMarkers = 100; // number of points used to calculate hazard position

	// the following constants define the spacing of coin patterns in a jump
	const int gapBetweenObjects = 10;
	const int objectWidth = 10;
	const float vertGapBetweenCoins = 3;
	const float horizGapBetweenCoins = 3;
	const float maxCoinRows = 5;
	const float maxCoinColumns = 10;
	
	enum CoinDistribution
	{
		path,
		block,
		clusters,
		scattered,
		max
	}

	// Use this for initialization
	void Start ()
	{
		triggerState = TriggerState.waiting;	

		terrainMgr = FindObjectOfType(typeof(TFEndlessTerrainMgr)) as TFEndlessTerrainMgr;

		// Create the hazard object
		if(placeHazard && hazardPrefab)
		{
			// The hazard is created once, parented to the ramp and kept hidden. Its obstacle
			// triggers are initialised here and reset on each placement.
			hazardObject = Instantiate(hazardPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			if(hazardObject)
			{
				obstacleTrigger = hazardObject.GetComponentsInChildren<TFObstacleTriggerBase>();
				foreach(TFObstacleTriggerBase trigger in obstacleTrigger)
				{
					if(trigger)
					{
						trigger.InitialiseInstance();
					}
				}
				hazardObject.transform.parent = transform;
				hazardObject.SetActive(false);
			}
		}
	}

	void FixedUpdate ()
	{
		switch(triggerState) 
		{ 
			case TriggerState.positioningHazard:
				// The hazard is placed only when the recorded peak is higher than the take-off
				// point.
				if(placeHazard && bikeStartPos.y < jumpPeak.y)
				{
					PlaceObjectAtTopOfJump(jumpPeak);
				}
				triggerState = TriggerState.finished;
				break;
			case TriggerState.positioningCoins:
				if(placeCoins)
				{
					PlaceCoinsInJump(jumpDistance, startVelocity, g, mass, bikeStartPos, jumpPeak);
				}
				triggerState = TriggerState.positioningHazard;
				break;
			case TriggerState.calculatingFlightPath:
				SetCoeffOfFriction();
				PositionObstacles();
				// Slow jumps end at once. Fast jumps with no landing found skip the coins but
				// still reach the hazard stage.
				if(jumpFastEnoughForCoins)
				{
					if(endPointFound)
					{
						triggerState = TriggerState.positioningCoins;
					}
					else
					{
						triggerState = TriggerState.positioningHazard;
					}
				}
				else
				{
					triggerState = TriggerState.finished;
				}
				break;
			case TriggerState.finished:
			case TriggerState.waiting:
				break;
		}
	}
	
	public void ResetObjects()
	{
		if(hazardObject)
		{
			EndlessHazard endlessHazard = hazardObject.GetComponent<EndlessHazard>();
			if(endlessHazard)
			{
				endlessHazard.Reset();
			}
			hazardObject.SetActive(false);
		}
		
		triggerState = TriggerState.waiting;
	}

	void OnTriggerEnter(Collider bikeCollider)
	{
		// Only the waiting state accepts an entry, so later contacts are ignored until
		// ResetObjects runs.
		if(triggerState == TriggerState.waiting)
		{
			if(bikeCollider.rigidbody && bikeCollider.name.Equals("ScooterSteve"))
			{
				bikeStartPos = bikeCollider.transform.position;
				startVelocity = bikeCollider.rigidbody.velocity;
				mass = bikeCollider.rigidbody.mass;
				g = Mathf.Abs(Physics.gravity.y);
				triggerState = TriggerState.calculatingFlightPath;
			}
		}
	}

	void PositionObstacles ()
	{
		jumpPeak.Set(0,0,0);
		Vector3 velocity = startVelocity;
		
		// Jumps no faster than 5 units per second get no coins and no hazard.
		if(velocity.magnitude > helicopterWidthAdjustment) 
		{
			endPointFound = false;
			jumpFastEnoughForCoins = true;
			jumpDistance = -1; // set to -1 so it can be checked if it finds anything or not
			bool peakFound = false;

			// Samples the arc every 0.2 s for up to 500 s. Each sample applies the projectile
			// formula to the current drag-reduced velocity; for example, at t=1 with velocity.y=10
			// and g=9.81, y is 10-4.905=5.095 above the take-off point.
			for(float t = 0; t < 500; t += objectTimeStep) 
			{
				Vector3 object1Pos;
				object1Pos.x = t*velocity.x;
				object1Pos.y = velocity.y*t - 0.5f*g*t*t;
				object1Pos.z = 0;

				object1Pos.x += bikeStartPos.x;
				object1Pos.y += bikeStartPos.y;
										
				velocity = GetNewVelocity(velocity, t, g, mass);

				// jumpPeak becomes the first sample whose point, shifted 5 units left, is outside
				// the camera viewport, and then any later higher sample that is also outside.
				if((!peakFound)||(object1Pos.y > jumpPeak.y))
				{
					helicopterViewPosition.Set(object1Pos.x - helicopterWidthAdjustment, object1Pos.y, object1Pos.z);
					Vector3 pos = UtilsMonoSceneSingleton<TFGameMgr>.Instance.currentGameCamera.WorldToViewportPoint(helicopterViewPosition);	
					if(pos.x < 0 || pos.x > 1 || pos.y < 0 || pos.y > 1) 
					{
						jumpPeak.x = object1Pos.x;
						jumpPeak.y = object1Pos.y;
						peakFound = true;
					}
				}

				direction.Set(0,-1,0);
				hitTestPos.Set(object1Pos.x, object1Pos.y + 100, object1Pos.z);
					// Casts down from 100 units above the sample across 500 units. The first
					// landscape-layer hit in the returned array decides whether this is a landing:
					// the sample must be less than 0.5 above the hit point.
					RaycastHit[] hits = Physics.RaycastAll(hitTestPos, direction, 500);
				
				for(int i = 0; i < hits.Length; i++)
				{
		 			if(hits[i].collider.gameObject.layer == LayerMask.NameToLayer("landscape"))						
					{
						if (object1Pos.y < hits[i].point.y + 0.5f) 
						{
							jumpDistance = hits[i].point.x - bikeStartPos.x;
						}					
						break;
					}		
				}
				// Sampling stops at the first landing, so jumpDistance is the horizontal distance
				// from take-off to the touchdown point.
				if(jumpDistance >= 0)//this means it hit a landscape object
					break;
			}

			// THE FOLLOWING LINE CORRECTS ONE-OFF ERROR
			if(jumpDistance == -1)
			{
				// With no landing within 500 s the distance defaults to 100, but endPointFound
				// stays false, so FixedUpdate skips the coin stage.
				jumpDistance = 100;
			}
			else
			{
				endPointFound = true;
			}
		}
		else
		{
			jumpFastEnoughForCoins = false;
		}
	}
	
	void PlaceObjectAtTopOfJump(Vector3 jumpPeak)
	{
		helicopterPosition.Set (jumpPeak.x, jumpPeak.y+2, jumpPeak.z);
		hazardObject.transform.position = helicopterPosition;
		
		hazardObject.SetActive(true);
		foreach(TFObstacleTriggerBase trigger in obstacleTrigger)
		{
			if(trigger)
			{
				trigger.ResetTrigger();
			}
		}
	}

	void SetCoeffOfFriction()
	{
		bikeCoeffOfFriction = 0.012f;
	}
	
	float GetCoeffOfFriction()
	{
		return bikeCoeffOfFriction;
	}

	/// <summary>
	/// Get's the velocity at the next time step.
	/// </summary>
	/// <returns>The new velocity.</returns>
	/// <param name="currentVelocity">Current velocity.</param>
	/// <param name="time">Time.</param>
	/// <param name="gravity">Gravity.</param>
	/// <param name="mass">Mass.</param>
	Vector3 GetNewVelocity (Vector3 currentVelocity, float time, float gravity, float mass)
	{
		float currentMag = currentVelocity.magnitude;
		float accelX, accelY; // these are the factors of the vector forces (friction on ground; gravity is in the closed-form arc) that factor into acceleration (we divide by mass after the addition is complete)
		Vector3 newVelocity; // values to be added to vector class

		// The drag has magnitude k times speed squared and opposes the velocity, and each call
		// advances one 0.2 s step. For example, v=(10,0) with k=0.012 gives a force of -1.2; with
		// mass 1 the new vx is 10-0.24=9.76.
		float waterFrictionContribution = GetCoeffOfFriction() * (currentVelocity.x * currentVelocity.x + currentVelocity.y * currentVelocity.y);
		accelX = -waterFrictionContribution  * currentVelocity.x / currentMag;
		accelY = -waterFrictionContribution * currentVelocity.y / currentMag; 

		// Each call advances the velocity by one sample step (objectTimeStep).
		newVelocity.x = currentVelocity.x + accelX * objectTimeStep / mass; // kinematics * force/mass doesn't work out, must divide by mass
		newVelocity.y = currentVelocity.y + accelY * objectTimeStep / mass;
		newVelocity.z = 0.0f;
		
		return newVelocity;
	}

	void PlaceCoinsInJump(float jumpDistance, Vector3 velocity, float gravity, float mass, 
	                        Vector3 bikeStartPos, Vector3 jumpPeak)
	{
		// Random.Range with integer bounds excludes the maximum, so each of the four patterns is
		// equally likely; scattered is the path pattern with vertical jitter.
		CoinDistribution coinPattern = (CoinDistribution)UnityEngine.Random.Range(0, (int)CoinDistribution.max);
		
		switch(coinPattern)
		{
		case CoinDistribution.path:
			PlaceCoinPathInJump(jumpDistance, velocity, gravity, mass, bikeStartPos, false);
			break;
		case CoinDistribution.block:
			PlaceCoinBlockInJump(jumpDistance, velocity, gravity, mass, bikeStartPos, jumpPeak);
			break;
		case CoinDistribution.clusters:
			PlaceCoinClustersJump(jumpDistance, velocity, gravity, mass, bikeStartPos, jumpPeak);
			break;
		case CoinDistribution.scattered:
			PlaceCoinPathInJump(jumpDistance, velocity, gravity, mass, bikeStartPos, true);
			break;
		}
	}
	
	void PlaceCoinClusterAtPoint(Vector3 point, float timeStep)
	{
		// Each cluster is five coins: the point itself plus one coin 3 units above, below, left
		// and right of it.
		terrainMgr.SetUpCoin(point, timeStep);
		
		coinPos.Set(point.x, point.y + vertGapBetweenCoins, point.z);
		terrainMgr.SetUpCoin(coinPos, timeStep);
		
		coinPos.Set(point.x, point.y - vertGapBetweenCoins, point.z);
		terrainMgr.SetUpCoin(coinPos, timeStep);
		
		coinPos.Set(point.x - horizGapBetweenCoins, point.y, point.z);
		terrainMgr.SetUpCoin(coinPos, timeStep);
		
		coinPos.Set(point.x + horizGapBetweenCoins, point.y, point.z);
		terrainMgr.SetUpCoin(coinPos, timeStep);
	}
	
	void PlaceCoinClustersJump(float jumpDistance, Vector3 velocity, float gravity, float mass, 
	                        Vector3 bikeStartPos, Vector3 jumpPeak)
	{
		int numObjects = 0;
		int index =0;

		for(float t = objectTimeStep; t < 5000; t += objectTimeStep) 
		{
			// A cluster goes at every third sample. The loop ends at the first sample whose
			// horizontal offset reaches jumpDistance.
			if(index%3 == 0 && numObjects < maxObjects)
			{
				Vector3 object1Pos;
				object1Pos.x = t*velocity.x;
				object1Pos.y = velocity.y*t - 0.5f*gravity*t*t;
				object1Pos.z = 0;
								
				if(object1Pos.x < jumpDistance) 
				{
					object1Pos.x += bikeStartPos.x;
					object1Pos.y += bikeStartPos.y;
					// No need to find landscape
		
					PlaceCoinClusterAtPoint(object1Pos, t);
				}
				else 
				{
					break;
				}
			}

			velocity = GetNewVelocity(velocity, t, gravity, mass);
			index++;
		}
	}

	void PlaceCoinBlockInJump(float jumpDistance, Vector3 velocity, float gravity, float mass, 
	                        Vector3 bikeStartPos, Vector3 jumpPeak)
	{
		float numRows;
		float numColumns;
		
		// number of rows
		float rise = jumpPeak.y - bikeStartPos.y;
		// The row count is the rise divided by 3, truncated and capped at 5. For example, a rise
		// of 10 gives 3 rows; one row or fewer places nothing.
		numRows = rise / vertGapBetweenCoins;
		numRows = (int)numRows;
		if(numRows > maxCoinRows)
		{
			numRows = maxCoinRows;
		}
		else if(numRows <= 1)
		{
			return;
		}
		
		// number of columns
		numColumns = jumpDistance / horizGapBetweenCoins;
		// The column count works the same way, capped at 10. For example, a jump of 40 gives 13,
		// which is capped to 10.
		numColumns = (int)numColumns;
		if(numColumns > maxCoinColumns)
		{
			numColumns = maxCoinColumns;
		}
		else if(numColumns <= 1)
		{
			return;
		}
				
		int index = 0;
		// The grid is centred on the peak. For example, 10 columns start at peak.x-15 and run to
		// peak.x+12; 3 rows start at peak.y-3.
		float startPoint = jumpPeak.x - ((numColumns/2) * horizGapBetweenCoins);
		float startHeight = jumpPeak.y - (((numRows -1)/2) * vertGapBetweenCoins);
									
		for(int rows = 0; rows < numRows; rows++) 
		{
			for(int columns = 0; columns < numColumns; columns++) 
			{
				// Keeps only cells where the row and column parity differ, which makes a
				// checkerboard.
				if((rows % 2 == 0 && columns % 2 == 0) || (rows % 2 != 0 && columns % 2 != 0))
				{
					continue;
				}
				
				float time = 0.2f + index/maxCoinColumns;

				Vector3 object1Pos;
				object1Pos.x = startPoint + (columns * horizGapBetweenCoins);
				object1Pos.y = startHeight + (rows * vertGapBetweenCoins);
				object1Pos.z = 0;
				
				terrainMgr.SetUpCoin(object1Pos, time);
			}
		}	
	}
	
	void PlaceCoinPathInJump(float jumpDistance, Vector3 velocity, float gravity, float mass, 
	                        Vector3 bikeStartPos, bool offsetCoins)
	{
		float camSize = UtilsMonoSceneSingleton<TFGameMgr>.Instance.currentGameCamera.orthographicSize;
		float timeMarker = 1.0f;
		int numObjects = 0;

		for(float t = objectTimeStep; t < 5000; t += objectTimeStep) 
		{
			if(numObjects < maxObjects)
			{
	
				Vector3 object1Pos;
				object1Pos.x = t*velocity.x;
				object1Pos.y = velocity.y*t - 0.5f*gravity*t*t;
				object1Pos.z = 0;
				
				if(object1Pos.x < jumpDistance) 
				{
					object1Pos.x += bikeStartPos.x;
					object1Pos.y += bikeStartPos.y;
					// no need to find landscape
	
					if(offsetCoins)
					{
						// The integer overload gives an offset from -3 to 3.
						object1Pos.y += UnityEngine.Random.Range(-3, 4);//different coins can be in random offsets
					}
	
					Vector3 pos = UtilsMonoSceneSingleton<TFGameMgr>.Instance.currentGameCamera.WorldToViewportPoint(object1Pos);
					terrainMgr.SetUpCoin(object1Pos, t);
					numObjects++;
	
					// Velocity is advanced only after a placed coin, so drag accumulates in step
					// with the samples.
					velocity = GetNewVelocity(velocity, t, gravity, mass);
				}
				else 
				{
					break;
				}
			}
		}
	}
}
