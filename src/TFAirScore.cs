/*
 * Scores airtime. While airborne it adds 5 points every 0.1 s and shows a score pop-up once the
 * total passes 40. On a landing it banks the points with the jump stats and petrol, and on a crash
 * it reports a bailed trick. airScoreBanked lets the first of SafeLanding or Crashed settle the
 * jump, and the other does nothing until StartAirScore clears the flag.
 */
using UnityEngine;

public class TFAirScore : MonoBehaviour {
	
	private const float pointsAddedTime = 0.1f;
	private const int pointIncrement = 5;
	
	private float timeToNextPoints;
	
	private int airScore = 0;
	
	private const string airText = "Air";

	// New Score Message variables
	public GameObject scoreMessagePrefab;
	public TDBitmap airScoreBitmap;
	
	private bool inAir = false;
	
	private MessageObject newScoreMessage;

	private bool airScoreBanked = false;
	private bool airScorePending = false;
	
	// Use this for initialization
	void Start () {
		
		Reset();
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(inAir)
		{
			timeToNextPoints -= Time.deltaTime;
			// Catches up on long frames: with 0.05 s left and a 0.22 s frame, the timer reaches
			// -0.17 and -0.07, so two increments fire and 0.03 s remains.
			while(timeToNextPoints < 0)
			{
				AddPoints();
				timeToNextPoints += pointsAddedTime;
			}
			if(newScoreMessage != null)
			{
				newScoreMessage.SetScoreText(airScore);
			}
		}
		// 45 is the first total past 40, reached after nine 0.1 s ticks, about 0.9 s of air.
		if(airScorePending && airScore > 40)
		{
			airScorePending = false;
			DisplayAirScore();
		}
	}
	
	public void StartAirScore()
	{
		airScorePending = true;
		airScoreBanked = false;
		inAir = true;
	}
	
	void StopAirScore()
	{
		inAir = false;
		airScorePending = false;
	}
	
	void DisplayAirScore()
	{
		if(newScoreMessage)
		{
			newScoreMessage.SetScoreText(airScore);
			newScoreMessage.ShowScore();
		}
		UtilsMonoSceneSingleton<TFJumpStats>.Instance.StartTrick(TFJumpStats.TrickType.air, null);
		airScorePending = false;
		airScoreBanked = false;
	}
	
	public void SafeLanding()
	{
		if(!airScoreBanked)
		{
			StopAirScore();
			if (airScore > 0)
			{
				//Add score.
				int pointsScored = UtilsMonoSceneSingleton<TFJumpStats>.Instance.AddStuntScore(airScore, airText, TFJumpStats.TrickType.air, null, null, airScoreBitmap, TFPickuUp.PickUpType.Max);				
				// The petrol reward uses the value AddStuntScore returns rather than airScore.
				UtilsMonoSceneSingleton<TFGameMgr>.Instance.BikePetrol.AirScored(pointsScored);
				
			}
			
			// reset Score pop-up, 
			if(newScoreMessage != null)
			{
				newScoreMessage.CompleteScore();
			}
			
			airScoreBanked = true;
			airScore = 0;
		}
		airScorePending = false;
	}
	
	public void Crashed()
	{
		if(!airScoreBanked)
		{
			StopAirScore();
			if (airScore > 0)
			{
				// Reset Score , as score is being broken
				UtilsMonoSceneSingleton<TFJumpStats>.Instance.TrickBailed(TFJumpStats.TrickType.air);
			}
			
			// reset Score pop-up, 
			if(newScoreMessage != null)
			{
				newScoreMessage.InterruptScore();
			}
			airScoreBanked = true;
			airScore = 0;
		}
		airScorePending = false;
	}

	public void Reset ()
	{
		airScorePending = false;
		airScoreBanked = false;
		airScore = 0;
		timeToNextPoints = pointsAddedTime;
		// The pop-up is created only once, at this object's position, with its Message Icon child
		// showing the air bitmap.
		if(newScoreMessage == null && scoreMessagePrefab)
		{
			GameObject messageGO = Instantiate(scoreMessagePrefab, new Vector3(transform.position.x,transform.position.y,transform.position.z),Quaternion.identity) as GameObject;
			newScoreMessage = messageGO.GetComponent<MessageObject>();
			newScoreMessage.transform.Find("Message Icon").GetComponent<TDQStretch>().Bitmap = airScoreBitmap;
		}
		if(newScoreMessage != null)
			newScoreMessage.Reset();
	}


	
	public int GetAirScore ()
	{
		return airScore;
	}
	
	void AddPoints()
	{
		airScore += pointIncrement;
	}
}
