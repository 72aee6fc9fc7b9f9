/*
 * Tracks every pickup in the scene and those collected since the last reset, for scoring, spawning
 * and drawing pickups toward the bike. SetupPickups rebuilds the list from the scene, Reset
 * re-arms every pickup, and collection is recorded by TFPickuUp calling PickUpCollected.
 * MovePickupsWithinVicinity starts the glide toward the bike for nearby pickups.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFPickupMgr : UtilsMonoSingleton<TFPickupMgr>
{
	
	public List<TFPickuUp>	pickUpList	= new List<TFPickuUp>();
	public List<TFPickuUp>	collectedPickups = new List<TFPickuUp>();
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	public void ClearAndResetPickups()
	{
		if (collectedPickups != null)
		{
			collectedPickups.Clear();
		}
		
		foreach (TFPickuUp pickUp in pickUpList)
		{
			// Destroys the pickup's parent object, the root of the spawned object in
			// SetPickUpPosition, and so the pickup along with it.
			DestroyImmediate(pickUp.transform.parent.gameObject);	
		}
		
		pickUpList.Clear();
	}
	
	public void SetupPickups()
	{
		
		pickUpList.Clear();
		// Replaces the list with every pickup now in the scene, so pickups spawned since the last
		// call are included.
		Object[] objList = FindObjectsOfType(typeof(TFPickuUp));
		foreach (Object pickupObj in objList)
		{
			TFPickuUp pickup;
			pickup = pickupObj as TFPickuUp;
			pickUpList.Add(pickup);
		}
	}
    
    public override void Init()
    {
    }
	
	public int GetNumPickUps()
	{
		return pickUpList.Count;
	}
	
	public Vector3 GetPickUpPosition(int pickUpNum)
	{
		TFPickuUp pickup = pickUpList[pickUpNum];
		
		return pickup.transform.position;
	}
	
	public TFPickuUp.PickUpType GetPickUpType(int pickUpNum)
	{
		return pickUpList[pickUpNum].Type;
	}
	
	public void SetPickUpPosition(int pickUpNum, Vector3 pickPosition, int idx, TFPickuUp.PickUpType newType)
	{
		// Create a new pickup intance
        GameObject go = Instantiate(Resources.Load("Pickup Object 01"), Vector3.zero, Quaternion.identity) as GameObject;
		// With a generated name so we can delete it later
		go.name += idx.ToString();
		// Placed under the level creator. The new pickup is not added to pickUpList until
		// SetupPickups or Reset runs.
		go.transform.parent = UtilsMonoSceneSingleton<TFGameMgr>.Instance.LevelCreator.transform;
		//Assign it a position
		go.transform.position = new Vector3(pickPosition.x, pickPosition.y, 0);
		// Get it's pickup script
		TFPickuUp newPickUp = go.GetComponentInChildren<TFPickuUp>();
		if (newPickUp != null)
		{
			// And set it's type
			newPickUp.Type = newType;
		}
	}
	
	public void Reset()
	{
		// Rescans before resetting so newly spawned pickups are re-armed too.
		SetupPickups();
		
		foreach (TFPickuUp pickUp in pickUpList)
		{
			pickUp.Reset();	
		}
		
		if (collectedPickups != null)
		{
			collectedPickups.Clear();
		}
	}
	
	public void PickUpCollected(TFPickuUp pickUp)
	{
		collectedPickups.Add(pickUp);
	}
	
	public int PickupsCollected()
	{
		return collectedPickups.Count;
	}
	
	public int GetCollectedPickupValue(TFPickuUp.PickUpType pickUpType)
	{
		// Sums the scores of collected pickups of one type; for example, two green pickups give
		// 1000.
		int totalValue = 0;
		if (collectedPickups != null)
		{
			foreach (TFPickuUp pickup in collectedPickups)
			{
				if (pickup.Type == pickUpType)
				{
					totalValue += pickup.GetCollectedValue();
				}
			}
		}
		return totalValue;
	}
	
	public string GetCollectedPickupName(int pickupNum)
	{
		// An index past the end gives null instead of an exception.
		if (pickupNum >= collectedPickups.Count)
			return null;
			
		return collectedPickups[pickupNum].name;
	}
	
	public bool MovePickupsWithinVicinity(Vector3 objectPosition, float vicinity)
	{
		bool anyAdded = false;
		foreach (TFPickuUp pickup in pickUpList)
		{
			if (pickup.IsActive() && (pickup.IsMovingToBike() == false))
			{
				Vector3 thisPosition = pickup.GetPosition();
				
				// Distance is measured in x and y only, ignoring z. For example, an object at
				// (0,0,5) and a pickup at (3,4,0) are 5 apart, so a vicinity of 5 starts the
				// glide.
				float distance = ((Vector2)(objectPosition-thisPosition)).magnitude;
				
				if (Mathf.Abs(distance) <= vicinity)
				{
					pickup.MoveTowardsBike();
					if (!anyAdded)
					{
						anyAdded = true;	
					}
				}
			}
		}
		
		return anyAdded;
	}
	
}
