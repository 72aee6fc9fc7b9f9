/*
 * Tracks one jump's scoring state for the bike. Update counts down the per-trick grace timers and
 * records the jump distance, top height and top speed. StartTrick, AddStuntScore, TrickScored and
 * TrickBailed set the per-type flags and timers in inTricks and timeOutOfTrick. SetMultiplier then
 * recounts the combo multiplier from those arrays and refreshes the on-screen text. SetScores
 * closes a jump by broadcasting JumpCompletedEvent, updating player stats, filling the results
 * screen and saving the level score. Reset clears the per-jump state, and the overrun, shortfall
 * and crash counters live on the current level definition.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFJumpStats : UtilsMonoSceneSingleton<TFJumpStats>
{
	/// <summary>
	/// max is a count that sizes the per-type arrays below; it is not a trick.
	/// </summary>
	public enum TrickType { stunt, stuntStage2, rotation, obstacle, pickup, air, max };
	private const int startMultiplier = 0;
	private const float maxSurvival = 1f;
	private const float minSurvival = 0.2f;
	private const float landingMultiplier = 5f;
	public delegate void JumpCompleted(bool jumpLanded, float actualLandingMultiplier, float distanceJumped, float totalScore, float pickupsValue, float topHeight, float distanceInverted);
	public static JumpCompleted JumpCompletedEvent = null;
	public delegate void MultiplierIncreased(int multiplier);
	public static MultiplierIncreased MultiplierIncreasedEvent = null;
	public delegate void RampMultiplierSet(float actualLandingMultiplier);
	public static RampMultiplierSet RampMultiplierSetEvent = null;
	public TDBitmap[] outfits;
	private CCText scoreMultiplierTextMesh;
	private float distanceJumped = 0;
	private float topHeight = 0;
	private float topSpeed;
	private CarControl bike;
	private CarTelemetry telemetry;
	private TFBikeJump bikeJump;
	private float targetHeight = 0f;
	private int totalStuntsScore;
	private RampHighlight rampHighlight;
	private bool jumpOverran = false;
	private int levelStars = -1;
	/// <summary>
	/// True while a trick of that type is in progress.
	/// </summary>
	private bool[] inTricks = new bool[(int)TrickType.max];
	/// <summary>
	/// Seconds left during which a just-scored trick of that type still counts toward the
	/// multiplier.
	/// </summary>
	private float[] timeOutOfTrick = new float[(int)TrickType.max];
	/// <summary>
	/// Grace period per type, in TrickType order; only obstacle lingers (0.5 s) after scoring. The
	/// initializer must have exactly TrickType.max entries or it will not compile.
	/// </summary>
	private float[] trickExpireTime = new float[(int)TrickType.max] {0.0f,0.0f,0.0f,0.5f,0.0f,0.0f};
	/// <summary>
	/// Count of non-pickup, non-air trick types that are active or in grace. A value of 0 is
	/// displayed as x1.
	/// </summary>
	private int concurrentMultiplier = 0;
	/// <summary>
	/// Counts chimes during a jump, capped at 5 by PlayStuntChime; Reset sets it back to 0.
	/// </summary>
	private int stuntNumber = 0;
	private List<ScoreElement> scoreList = new List<ScoreElement>();


	/// <summary>
	/// Entry type for scoreList, which SetScores passes to the results screen.
	/// </summary>
	public class ScoreElement
	{
		public int baseScore;
		public int multiplier;
		public string name;
		public TrickType trickType;
		public TDBitmap bitmap;
		public Color colour;
		public TFPickuUp.PickUpType pickUpType;
	}


	public override void Init()
	{
	}


	void Start ()
	{
		bike = gameObject.GetComponent<CarControl>();
		bikeJump = gameObject.GetComponent<TFBikeJump>();
		telemetry = gameObject.GetComponent<CarTelemetry>();

		// The TFTarget's world y becomes targetHeight; without one it is 0.
		rampHighlight = FindObjectOfType(typeof(RampHighlight)) as RampHighlight;
		TFTarget sceneRamp = FindObjectOfType(typeof(TFTarget)) as TFTarget;
		if ( sceneRamp != null ) {
			targetHeight = sceneRamp.gameObject.transform.position.y;
		} else {
			targetHeight = 0f;
		}

		Reset();
	}

	void Update ()
	{
		float realHeight = 0;
		float speedMPH = 0;

		float delta = Time.deltaTime;
		bool buggedTimer = false;
		// A timer above one frame's delta counts down. A timer left between 0 and delta is zeroed
		// and flagged. This is the only place where an expiring grace period triggers a multiplier
		// recount.
		for ( int i=0; i<(int)TrickType.max; ++i )
		{
			if ( timeOutOfTrick[i] > delta )
			{
				timeOutOfTrick[i] -= delta;
			}
			else
			{
				if ( timeOutOfTrick[i] > 0 && timeOutOfTrick[i] < delta )
				{
					timeOutOfTrick[i] = 0.0f;
					buggedTimer = true;
				}
			}
		}

		if ( buggedTimer ) // something went wrong with the timer, force the multiplier back to normal
		{
			SetMultiplier(false);
		}

		if ( bike != null )
		{
			// Because of the zero check, the distance is taken only once per jump, truncated to a
			// whole number; Reset sets it back to 0.
			if ( distanceJumped == 0f && bike.GetBikeState() == BikeState.InAir ) // We are just leaving ramp
			{
				distanceJumped = (int)(bikeJump.GetJumpDistance());
			}

			realHeight = TFGameMgr.Instance.GetRealHeightOffTheGround();
			if ( realHeight > topHeight ) {
				topHeight = realHeight;
			}
		}

		if ( telemetry != null )
		{
			speedMPH = telemetry.GetSpeedMPH();
			if ( speedMPH > topSpeed )
			{
				topSpeed = speedMPH;
			}
		}
	}

	/// <summary>
	/// Compares against the peak height since the last Reset, not the current height.
	/// </summary>
	public bool HasJumpReachedHeight(float height)
	{
		if (topHeight >= height)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Rebinds scene objects. Until the text mesh is found, SetMultiplier skips its text update.
	/// </summary>
	public void GameMgrWakeScenes() {
		GameObject textGO = GameObject.Find("Score Multiplier Text Mesh");
		scoreMultiplierTextMesh = textGO != null ? textGO.GetComponent<CCText>() : null;
		rampHighlight = FindObjectOfType(typeof(RampHighlight)) as RampHighlight;
	}

	/// <summary>
	/// Clears all per-jump state. Passing true to SetMultiplier forces the text to x1 even though
	/// the count stays at 0.
	/// </summary>
	public void Reset()
	{
		for ( int i=0; i<(int)TrickType.max; ++i )
		{
			inTricks[i] = false;
			timeOutOfTrick[i] = 0;
		}

		concurrentMultiplier = startMultiplier;
		levelStars = -1;

		distanceJumped = 0;
		topHeight = 0f;
		topSpeed = 0f;
		totalStuntsScore = 0;
		stuntNumber = 0;

		scoreList.Clear();

		SetMultiplier(true);		// set the initial multiplier to 0

		jumpOverran = false;
	}

	public void SetScores( bool jumpLanded, float startRevs, float rampHeight ) {
		TFLevelDefinition currentLevel = TFLevelManager.Instance.CurrentLevel;

		// Re-reads the distance at landing, overriding the value captured at take-off.
		distanceJumped = (int)(bikeJump.GetJumpDistance());
		jumpLanded = true;

		if ( JumpCompletedEvent != null )	// broadcast
		{
			// The distance doubles as the total score, and the landing multiplier and pickups
			// value are fixed at 1 and 0.
			JumpCompletedEvent(jumpLanded, 1f, (int)distanceJumped, (int)distanceJumped, 0f, topHeight, bikeJump.GetUpsideDownDistance());
		}

		TFPlayerStats.IncreaseStat( TFPlayerStats.StatType.distance, distanceJumped );
		TFPlayerStats.IncreaseStat( TFPlayerStats.StatType.topHeight, topHeight );
		TFPlayerStats.IncreaseStat( TFPlayerStats.StatType.goodJumps, 1 );
		FESpecialOffer.JumpMade();

		// check for new stats
		bool newDistStat;
		int oldDistStat = (int)TFPlayerStats.GetStat( TFPlayerStats.StatType.bestDistance );
		// A tie counts as a new best: 120 against a stored 120 sets newDistStat.
		newDistStat = distanceJumped >= oldDistStat;

		int levelTarget = currentLevel.GetScore();

		UtilsMonoSceneSingleton<FEResultsScreen>.Instance.SetResults(jumpLanded, true, 1f, distanceJumped, 
		                 		null, (int)distanceJumped, scoreList, newDistStat, 0, oldDistStat);

		TFLevelManager.Instance.SaveScore( true, true, (int)distanceJumped, startRevs, rampHeight );

		int numLevelAttampts = currentLevel.GetNumAttempts();
		TFMetrics.EndLevel( true, (int)distanceJumped, 0, 0, numLevelAttampts);
	}

	/// <summary>
	/// Tracks consecutive attempts in player prefs. If the level key matches the last one stored,
	/// the count goes up (3 becomes 4); a different key is stored and the count restarts at 1.
	/// </summary>
	int UpdateLevelAttampts(TFLevelDefinition currentLevel)
	{
		string lastLevelNameAttempted = TDPlayerPrefs.GetString("LastLevelAttempted", "none");
		string thisLevelNameKey = currentLevel.GetLevelNameKey();
		if(lastLevelNameAttempted.Equals(thisLevelNameKey))
		{
			int consecutiveAttempts = TDPlayerPrefs.GetInt("NumConsecutiveLevelAttampts", 0);
			consecutiveAttempts++;
			TDPlayerPrefs.SetInt("NumConsecutiveLevelAttampts", consecutiveAttempts);
			return consecutiveAttempts;
		}
		else
		{
			TDPlayerPrefs.SetString("LastLevelAttempted", thisLevelNameKey);
			TDPlayerPrefs.SetInt("NumConsecutiveLevelAttampts", 1);
			return 1;
		}
	}

	/// <summary>
	/// Maps the ramp highlight percentage onto 0..10; for example, 65 gives 6.5. It returns 0 when
	/// no RampHighlight is bound.
	/// </summary>
	public float GetLandingMultiplier() {
		float multiplier = 0.0f;
		if ( rampHighlight ) {
			float percentageOnRamp = rampHighlight.GetPercentage();
			percentageOnRamp /= 100.0f;
			
			multiplier = percentageOnRamp;

			multiplier = 10.0f * multiplier;
		}			

		return multiplier;
	}

	public int GetMultiplier() {
		return concurrentMultiplier;
	}

	void PlayStuntChime( int multiplier ) {
		++stuntNumber;
		if ( stuntNumber > 5 ) {
			stuntNumber = 5;
		}

		string audioName = "ChordHit_0"+ stuntNumber.ToString();
	}

	/// <summary>
	/// Pickup and air score at x1. An obstacle scores at the current multiplier plus one, unless an
	/// obstacle is already active or in grace. Other types use the current multiplier. For example,
	/// with concurrentMultiplier 2, a fresh obstacle worth 50 scores 150.
	/// </summary>
	public int AddStuntScore ( int stuntScore, string stuntText, TrickType trickType, PlayMakerFSM fsm, CCText scoreText, TDBitmap bitmap, TFPickuUp.PickUpType pickUpType = TFPickuUp.PickUpType.Max ) {
		int actualScore = stuntScore;

		int multiplier;

		if ( trickType == TrickType.pickup || trickType == TrickType.air ) {
			multiplier = 1;
		} else if ( trickType == TrickType.obstacle ) {
			if ( inTricks[(int)TrickType.obstacle] || timeOutOfTrick[(int)TrickType.obstacle] > 0.0f ) {
				multiplier = concurrentMultiplier;
			} else {
				multiplier = concurrentMultiplier +1;
			}
			
			PlayStuntChime(multiplier);
		} else {
			multiplier = concurrentMultiplier;
		}

		// With no trick active or in grace, concurrentMultiplier is 0, so a stunt or rotation
		// scored here yields 0 points; calling StartTrick first makes it at least 1.
		stuntScore = stuntScore * multiplier;

		if ( scoreText != null ) {
			scoreText.Text = stuntScore.ToString();
		}
		// Pickups update only the score text, not the FSM message score.
		if ( trickType != TrickType.pickup && fsm ) {
			fsm.FsmVariables.GetFsmFloat("messageObjectScore").Value = stuntScore;
		}

		totalStuntsScore += stuntScore;

		// The score is added to the total before TrickScored ends the trick and recounts the
		// multiplier.
		TrickScored(trickType, multiplier);

		// A multiplier of 3 or more also triggers the crowd reaction and the combo announcement.
		if ( multiplier >= 3 ) {
			TFSoundMgr.Instance.PlayCrowdReaction(TFSoundMgr.CrowdReactionType.good);
			TFLevelAnnouncer.Instance.StuntCombo();
		}

		return stuntScore;
	}

	public int GetCurrentScore() {
		return totalStuntsScore;
	}

	public int GetNumScoringEvents() {
		if ( scoreList != null ) {
			return scoreList.Count;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// The trick is flagged active before the recount, so the chime and crowd check below see the
	/// new multiplier.
	/// </summary>
	public void StartTrick( TrickType trickType, PlayMakerFSM fsm = null ) {
		inTricks[(int)trickType] = true;

		SetMultiplier(false);

		if ( trickType != TrickType.air ) {
			PlayStuntChime( concurrentMultiplier );
		}
		if ( concurrentMultiplier >= 3 ) {
			TFSoundMgr.Instance.PlayCrowdReaction(TFSoundMgr.CrowdReactionType.good);
		}
	}

	/// <summary>
	/// Bailing gives no grace period. Bailing stage 2 also ends stage 1 of the stunt.
	/// </summary>
	public void TrickBailed(TrickType trickType) {
		switch ( trickType )
		{
		case TrickType.stuntStage2:
			inTricks[(int)TrickType.stunt] = false;
			inTricks[(int)TrickType.stuntStage2] = false;
			timeOutOfTrick[(int)TrickType.stunt] = 0.0f;
			timeOutOfTrick[(int)TrickType.stuntStage2] = 0.0f;
			break;
		default:
			inTricks[(int)trickType] = false;
			timeOutOfTrick[(int)trickType] = 0.0f;
			break;
		}

		SetMultiplier(false);
	}

	/// <summary>
	/// Scoring ends the trick but starts its grace timer, so an obstacle keeps counting toward the
	/// multiplier for 0.5 s. A stage-2 stunt ends both stunt stages.
	/// </summary>
	public void TrickScored(TrickType trickType, int multiplier) {
		switch ( trickType )
		{
		case TrickType.stuntStage2:
			inTricks[(int)TrickType.stunt] = false;
			inTricks[(int)TrickType.stuntStage2] = false;
			timeOutOfTrick[(int)TrickType.stunt] = trickExpireTime[(int)TrickType.stunt];
			timeOutOfTrick[(int)TrickType.stuntStage2] = trickExpireTime[(int)TrickType.stuntStage2];
			break;
		default:
			inTricks[(int)trickType] = false;
			timeOutOfTrick[(int)trickType] = trickExpireTime[(int)trickType];
			break;
		}

		// The score FSM never shows a multiplier below 1.
		if ( multiplier > 0 ) {
			TFGameMgr.Instance.GetScoreFSM().FsmVariables.GetFsmInt("currentMultiplier").Value = multiplier;
		} else {
			TFGameMgr.Instance.GetScoreFSM().FsmVariables.GetFsmInt("currentMultiplier").Value = 1;
		}

		SetMultiplier(false);
	}

	/// <summary>
	/// Recounts from scratch: each type other than pickup and air that is active or in grace adds
	/// one. The event fires at each step, so reaching 3 fires with 1, 2 and 3. The text updates
	/// only when the count changes, unless forced.
	/// </summary>
	void SetMultiplier( bool forceStringSet ) {
		int oldMultiplier = concurrentMultiplier;
		concurrentMultiplier = 0;
		for ( int i=0; i<(int)TrickType.max; ++i )
		{
			if ( i != (int)TrickType.pickup && i != (int)TrickType.air ) {
				if ( inTricks[i] || timeOutOfTrick[i] > 0.0f ) {
					++concurrentMultiplier;
					if ( MultiplierIncreasedEvent != null ) {
						MultiplierIncreasedEvent(concurrentMultiplier);
					}
				}
			}
		}

		if ( concurrentMultiplier != oldMultiplier || forceStringSet ) {
			if ( scoreMultiplierTextMesh && scoreMultiplierTextMesh ) {
				if ( concurrentMultiplier > 0 ) {
					scoreMultiplierTextMesh.Text = "x"+ concurrentMultiplier;
				} else {
					scoreMultiplierTextMesh.Text = "x1";
				}
			}
		}
	}

	public int GetLevelStars() {
		return levelStars;
	}

	/// <summary>
	/// Maps the landing velocity percentage onto 0.2 upward. For example, 0.5 gives 0.5 × 0.8 + 0.2
	/// = 0.6, while a failed landing gives 0.2.
	/// </summary>
	public float AdjustSurvivalWithLandingVelocity( bool jumpLanded ) {
		float choiceHeightValue;
		float speedRange = bikeJump.GetLandingVelocityAsPercentage();
		float  finalHeightValue = 0.8f;					// max range of value to add.
		if ( jumpLanded ) {
			choiceHeightValue = (speedRange * finalHeightValue) + minSurvival;
		} else {
			choiceHeightValue = minSurvival;
		}
		return choiceHeightValue;
	}
	
	public bool HasOverranThisJump()
	{
		return jumpOverran;
	}
	
	/// <summary>
	/// jumpOverran limits this to once per jump until Reset, and it is set even when the level
	/// counter is not incremented. The counter moves only when both the outer bike-and-Grip checks
	/// and the inner checks pass.
	/// </summary>
	public void IncConsecutiveOverruns()
	{
		if (jumpOverran == false)
		{
			if(TFBikeManager.Instance.IsCurrentBikeBestBikeOwned()
			   && TFBikeManager.Instance.IsCurrentStatHighestAvailable(TFBikeDefinition.BikeStats.Stats.Grip))
			{
				if((TFBikeManager.Instance.IsCurrentBikeBestBikeAvailable() == false)
				   || (TFBikeManager.Instance.CanStatBeIncreased(TFBikeDefinition.BikeStats.Stats.Grip)))
				{
					// only increment the stat for unused suggestions if the player can increase the stat
					TFLevelManager.Instance.CurrentLevel.IncConsecutiveOverruns();
				}
			}
			
			jumpOverran = true;
		}
	}
	
	public void ResetConsecutiveOverRuns()
	{
		TFLevelManager.Instance.CurrentLevel.ResetConsecutiveOverRuns();
	}
	
	public int GetConsecutiveOverRuns()
	{
		return TFLevelManager.Instance.CurrentLevel.GetConsecutiveOverRuns();
	}
	
	/// <summary>
	/// Unlike overruns, this is not limited to once per jump. It uses the same bike checks, but on
	/// Power.
	/// </summary>
	public void IncConsecutiveShortFalls()
	{
		if(TFBikeManager.Instance.IsCurrentBikeBestBikeOwned()
		   && TFBikeManager.Instance.IsCurrentStatHighestAvailable(TFBikeDefinition.BikeStats.Stats.Power))
		{
			if((TFBikeManager.Instance.IsCurrentBikeBestBikeAvailable() == false)
			   || (TFBikeManager.Instance.CanStatBeIncreased(TFBikeDefinition.BikeStats.Stats.Power)))
			{
				// only increment the stat for unused suggestions if the player can increase the stat
				TFLevelManager.Instance.CurrentLevel.IncConsecutiveShortFalls();
			}
		}
	}
	
	public void ResetConsecutiveShortFalls()
	{
		TFLevelManager.Instance.CurrentLevel.ResetConsecutiveShortFalls();
	}
	
	public int GetConsecutiveShortFalls()
	{
		return TFLevelManager.Instance.CurrentLevel.GetConsecutiveShortFalls();
	}
	
	/// <summary>
	/// Same pattern as shortfalls, but checked against Suspension.
	/// </summary>
	public void IncConsecutiveCrashLandings()
	{
		if(TFBikeManager.Instance.IsCurrentBikeBestBikeOwned()
		   && TFBikeManager.Instance.IsCurrentStatHighestAvailable(TFBikeDefinition.BikeStats.Stats.Suspension))
		{
			if((TFBikeManager.Instance.IsCurrentBikeBestBikeAvailable() == false)
			   || (TFBikeManager.Instance.CanStatBeIncreased(TFBikeDefinition.BikeStats.Stats.Suspension)))
			{
				// only increment the stat for unused suggestions if the player can increase the stat
				TFLevelManager.Instance.CurrentLevel.IncConsecutiveCrashLandings();
			}
		}
	}
	
	public void ResetConsecutiveCrashLandings()
	{
		TFLevelManager.Instance.CurrentLevel.ResetConsecutiveCrashLandings();
	}
	
	public int GetConsecutiveCrashLandings()
	{
		return TFLevelManager.Instance.CurrentLevel.GetConsecutiveCrashLandings();
	}

	public bool IsPlayerDueAward()
	{
		return true;
	}

	public float GetCurrentDistance()
	{
		// Returns 0 until Start has found a TFBikeJump on this object.
		if (bikeJump == null)
		{
			return 0;
		}

		return bikeJump.GetCurrentDistance();
	}

	public static float GetDistanceScale()
	{
		return 0.5f;
	}
}
