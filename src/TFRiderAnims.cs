/*
 * Drives the rider's animation through PlayMaker events: PlayAnim sends the start event for a
 * RiderAnims value, and StopAnim sends the matching exit event when there is one. It also tracks
 * whether a stunt is safe to land. StartTrick clears that flag, and a user trigger in one of the
 * listed stunt animations sets it again; TFRider reads the flag to decide on a forced crash.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class TFRiderAnims : MonoBehaviour
{
	public enum RiderAnims
	{
		intro = 0,
		revving,
		takeoff,
		landing,
		success,
		failure,
		slam,
		
		max,
	};

	/// <summary>
	/// Both arrays are indexed by RiderAnims and need one entry for each value before max. A null
	/// exit entry means StopAnim sends nothing.
	/// </summary>
	private string[] playmakerStartEvents = { "Introduction", "Reving", "TakeOff", "SitDown", "Success", "Failure", "Slam" };
	private string[] playmakerExitEvents = { null, "Landing", null, null, null, null, "SlamExit" };
	
	private RiderAnims currentAnim;
	private SmoothMoves.BoneAnimation rider;
	private float animRevs;
	
	private bool landingSafe;
	
	private PlayMakerFSM riderFSM;

	void Start()
	{
		rider = gameObject.GetComponent< SmoothMoves.BoneAnimation >();
        riderFSM = gameObject.GetComponent<PlayMakerFSM>();

        // max stands for no current animation, so the first PlayAnim always sends its event.
        currentAnim = RiderAnims.max;
        animRevs = 0;
        rider.RegisterUserTriggerDelegate( LandingSafe );
        
        Reset();
	}
	
	void Update()
	{
	}
	
	public void PlayAnim ( RiderAnims animation )
	{
		if( UtilsMonoSceneSingleton<TFGameMgr>.Instance.doSimulation )
		{
			return;
		}
		// Asking for the animation that is already current sends nothing. During simulation
		// nothing changes at all.
		if( currentAnim != animation )
		{
	        currentAnim = animation;
	        if( playmakerStartEvents[ ( int )currentAnim ] != null )
	        {
	        	riderFSM.SendEvent( playmakerStartEvents[ ( int )currentAnim ] );
	        }
		}
	}
	
	public bool IsPlayingIntroAnim()
	{
		if( rider.IsPlaying( "Intro Thumbsup" ) )
		{
			return true;
		}
		return false;
	}
	
	public void SetRevs( float revsAsPercent )
	{
		if( IsPlayingIntroAnim() == true )
		{
			// Dont want to revs if doing the intro anim
			return;
		}
		revsAsPercent = Mathf.Clamp( revsAsPercent, 0.0f, 1.0f );	 
		// The blend changes only when revs move by more than 0.1. For example, 0.5 to 0.55 is
		// ignored, while 0.5 to 0.65 is applied and stored.
		if( Mathf.Abs( revsAsPercent - animRevs ) > 0.1f )
		{
			// Placed on layer 1, above the default layer 0.
			rider.animation[ "Revving" ].layer = 1;
			rider.Blend( "Revving", revsAsPercent );
            animRevs = revsAsPercent;
        }
	}
	
	public void StopAnim()
	{
		if( currentAnim != RiderAnims.max )
		{
			if( playmakerExitEvents[ ( int )currentAnim ] != null )
			{
				riderFSM.SendEvent( playmakerExitEvents[ ( int )currentAnim ] );
			}
	       	currentAnim = RiderAnims.max;
		}
	}
	
	public void StopAllAnims()
	{
		riderFSM.SendEvent( "Landing" );
	}
	
	/// <summary>
	/// Called for every user trigger in the rider's animations. The second part of any of the four
	/// listed stunts marks landing as safe, and two other animations only play a sound.
	/// </summary>
	public void LandingSafe( SmoothMoves.UserTriggerEvent triggerEvent )
	{
		if( triggerEvent.animationName == "Stunt Superman 2" ||
			triggerEvent.animationName == "Stunt Cliff 2" ||
			triggerEvent.animationName == "Stunt Tsunami 2" ||
			triggerEvent.animationName == "Stunts Coffin 2" )
		{
			landingSafe = true;
		}
		else if ( triggerEvent.animationName == "Disappointed" )
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound( "Player_Sigh", transform, false, 1.0f, 1.0f );
		}
		else if ( triggerEvent.animationName == "Celebrate" )
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound( "Player_Triumphant", transform, false, 1.0f, 1.0f );
		}
	}
	
	public bool IsLandingSafe()
	{
		return( landingSafe );
	}
	
	public void StartTrick()
	{
		landingSafe = false;
	}
	
	public void ExitTrick()
	{
		landingSafe = true;
	}
	
	/// <summary>
	/// Clears the current animation and marks landing as safe without sending any event.
	/// </summary>
	public void Reset()
	{
		currentAnim = RiderAnims.max;
        landingSafe = true;
	}
}
