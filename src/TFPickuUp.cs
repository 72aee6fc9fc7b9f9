/*
 * Runs one collectable pickup: it takes its colour and score from a static per-type table, waits
 * for the player's bike to enter its trigger, then scores once, plays a pop sound and notifies
 * listeners. TFPickupMgr keeps these pickups in lists, records each collection and can start a
 * pickup gliding toward the bike with MoveTowardsBike. Update then eases it in until it is
 * collected or Reset. The pickUpActive flag is shared by these paths: it stops double scoring and
 * halts the glide once collected.
 */
using UnityEngine;

public class TFPickuUp : MonoBehaviour {
	
	public delegate void PickupCollected(PickUpType pickupType);
    public GameObject particlePrefab;
    public PlayMakerFSM fsm; // optional

    public TDBitmap icon;

    public CCText scoreText; // optional
    public enum PickUpType {Red, Green, Yellow, Max};
	/// <summary>
	/// Per-type data, indexed by casting PickUpType to int, so the table order must match the enum
	/// order.
	/// </summary>
	private struct PickUpInfo {
		public int score;
		public Color colour;
		public string stingID;
		
		public PickUpInfo(int scoreVal, Color colourVal, string stingIDVal)
		{
			score = scoreVal;
			colour = colourVal;
			stingID = stingIDVal;
		}
	};
	static PickUpInfo[] pickUpInfo = new PickUpInfo[3] { new PickUpInfo(100, Color.red, "Pickup_Red"),
													new PickUpInfo(500, Color.green, "Pickup_Green"),
													new PickUpInfo(1000, Color.yellow, "Pickup_Yellow") };
	
	/// <summary>
	/// Hidden from the inspector and edited through the Type property, so setting the type in the
	/// editor also updates colour, score text and the state machine's "worth".
	/// </summary>
	[HideInInspector][SerializeField] private PickUpType type;
	
	public static PickupCollected PickupCollectedEvent = null;
	

    public TDQStretch pickUpImage;
	
	private GameObject instantiatedPrefab;
	
	private bool	pickUpActive;
	
	private float	    scoreAliveTime;
	private bool	    scoreAlive;
		
	private const float tweenToBikeTime = 1f;
    private const float scoreMessageTime = 1f;
	
	private bool	movingToBike;
	
	private Vector3 defaultPosition;
	private CarControl bike;
	private float tweenToBikeTimeRemaining;
	Vector3 moveVelocity;
	
	
	[ExposeProperty]
	public PickUpType Type
	{
		get
		{
			return type;
		}
		set
		{
			// Assigning the current type does nothing; Start applies the colour and score again
			// anyway.
			if (value != type)
			{
				type = value;
				pickUpImage.Color = pickUpInfo[(int)(type)].colour;
				if (fsm)
                {
					fsm.FsmVariables.GetFsmFloat("worth").Value = pickUpInfo[(int)(type)].score;
                }
                
                // If there's a visual for the pickup (CCText), update this to match the pickup type
                if (scoreText != null)
                    scoreText.Text = pickUpInfo[(int)(type)].score.ToString();
			}
		}
	}
	

    void Awake() {

        // Flattens the parent onto z = 0, the plane the bike is tested against. The object needs a
        // parent.
        Vector3 parentPos = transform.parent.position;
        parentPos.z = 0;
        transform.parent.position = parentPos;
    }
	
	// Use this for initialization
	void Start () 
	{
		pickUpImage.Color = pickUpInfo[(int)(type)].colour;
		scoreAlive = false;
		scoreAliveTime = 0;
		pickUpActive = true;
		movingToBike = false;
	
		if(particlePrefab)
		{
			// The particles are parented to the pickup so they move with it and can be emitted on
			// collection.
			instantiatedPrefab = Instantiate(particlePrefab, transform.position, transform.localRotation) as GameObject;
			instantiatedPrefab.transform.parent = transform;
		}
		
        if (scoreText != null)
            scoreText.Text = pickUpInfo[(int)(type)].score.ToString();
		
		// Find the bike
		
		bike = FindObjectOfType(typeof(CarControl)) as CarControl;
		
        if (fsm)
        {
			fsm.FsmVariables.GetFsmFloat("worth").Value = pickUpInfo[(int)(type)].score;
        }
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (scoreAlive)
		{
			scoreAliveTime += Time.deltaTime;
		}
		
		if (movingToBike && pickUpActive)
		{
			// The smoothing time shrinks with the time left, so the pickup speeds up and should
			// close on the bike about one second (tweenToBikeTime) after MoveTowardsBike.
			tweenToBikeTimeRemaining -= Time.deltaTime;
			if (tweenToBikeTimeRemaining < 0)
			{
				tweenToBikeTimeRemaining = 0;
			}
			
			Vector3 tweenToBikePosition = Vector3.SmoothDamp(transform.position, bike.transform.position, ref moveVelocity, tweenToBikeTimeRemaining);
			transform.position = tweenToBikePosition;
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		Transform collidedTransform = collider.gameObject.transform;
		
		bool found = false;
		Transform bikeTransform = UtilsMonoSceneSingleton<TFGameMgr>.Instance.newBike.transform;
		// Walks up the parent chain so colliders on child objects of the bike also count as a hit.
		while (collidedTransform != null)
		{
			if (collidedTransform == bikeTransform)
			{
				found = true;
				break;
			}
			collidedTransform = collidedTransform.parent;
		}

		
		if (!found) return;
		
		// Once false, further triggers are ignored, so each pickup scores once until Reset.
		if ( pickUpActive )
		{
		    if (instantiatedPrefab)
		    {
			    instantiatedPrefab.particleSystem.Emit(20);
		    }
		    pickUpActive = false;
		
            
            // Registering first makes the count include this pickup, so the first pickup plays at
            // pitch 1.
            UtilsMonoSingleton<TFPickupMgr>.Instance.PickUpCollected(this);
            
            int pickups = UtilsMonoSingleton<TFPickupMgr>.Instance.PickupsCollected();
            
            float pitch = 1;
            
            // Pitch is 1.06 raised to (count - 1). For example, the third pickup gives 1.06 × 1.06
            // = 1.1236.
            for(int i=1; i<pickups; i++)
            {
                pitch *= 1.06f;  
            }
            
            UtilsMonoSceneSingleton<TFJumpStats>.Instance.AddStuntScore(pickUpInfo[(int)(Type)].score, string.Empty, 
                                                                         TFJumpStats.TrickType.pickup, fsm, null, icon, Type);
            
            TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.pickups, 1f, (int)(Type) );

            UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound("BalloonPop", transform,true,1.0f,pitch);
			if (PickupCollectedEvent != null)
			{
				PickupCollectedEvent(Type);
			}
 
            
            if (fsm)
            {
                fsm.SendEvent("PickUpCollected");
            }
		}
	}
	
	public int GetCollectedValue()
	{
		return pickUpInfo[(int)(Type)].score;
	}
	
	public bool IsActive()
	{
		return pickUpActive;
	}
	
	public void Reset()
	{
		scoreAlive = false;
		scoreAliveTime = 0;
		pickUpActive = true;
		
		// Only a pickup that was gliding is moved back, to the position saved when the glide
		// began; a collected pickup that never moved stays where it is.
		if (movingToBike)
		{
			transform.position = defaultPosition;
			movingToBike = false;
		}
		
		if (fsm)
		{
			fsm.SendEvent("GameMgrresetPickups");
		}
	}
	
	public Vector3 GetPosition()
	{
		return transform.position;
	}
	
	public void MoveTowardsBike()
	{
		movingToBike = true;
		tweenToBikeTimeRemaining = tweenToBikeTime;
		// Saved so Reset can undo the glide.
		defaultPosition		     = transform.position;
		moveVelocity			 = Vector3.zero;
		
		// Takes one easing step at once, so the pickup starts moving in the same frame.
		Vector3 tweenToBikePosition = Vector3.SmoothDamp(transform.position, bike.transform.position, ref moveVelocity, tweenToBikeTimeRemaining);
		transform.position = tweenToBikePosition;
	}
	
	public bool IsMovingToBike()
	{
		return movingToBike;
	}
	
	static public Color GetPickupColour(PickUpType pickupType)
	{
		return pickUpInfo[(int)(pickupType)].colour;
	}
	
	static public string GetPickupString(PickUpType pickupType, bool plural)
	{
		string stringID = pickUpInfo[(int)(pickupType)].stingID;
		// Tries a plural key made by adding "s", e.g. "Pickup_Red" becomes "Pickup_Reds", and
		// keeps the singular key when Language has no such entry.
		if (plural)
		{
			string pluralString = stringID + "s";
			if (Language.Has(pluralString))
			{
				stringID = pluralString;
			}
		}
		return Language.Get(stringID);
	}
	
}
