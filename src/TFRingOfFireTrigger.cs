/*
 * Ring-of-fire obstacle trigger: it sets up the base score message at start, updates it every
 * frame, and fires it with the localised title when an object named ScooterSteve enters.
 */
using UnityEngine;

public class TFRingOfFireTrigger : TFObstacleTriggerBase
{
	// Use this for initialization
	void Start ()
	{
		InitialiseInstance();
	}
	
	
	public override void InitialiseInstance()
	{
		InitialiseScoreMessage( ObstacleType.ringOfFire );
	}
	
	void Update()
	{
		UpdateScoreMessage();
	}
	
	
	void OnTriggerEnter( Collider collider )
	{
		if( collider.name == "ScooterSteve" )
		{
			TriggerScoreMessageAndEvent( Language.Get( "Title_Ring_Of_Fire" ) );
		}
	}
	

}
