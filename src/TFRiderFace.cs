/*
 * Switches the rider's head texture between facial expressions. Each frame, Update applies
 * pendingHead through DoSetFace, which keeps each face for at least minFaceTime seconds. For the
 * panicked face, DoSetFace also plays a panicked animation and a looping fall yell.
 * GetExpressionGUID gives the texture GUID of a face for the ragdoll head, using the bike setup's
 * prefix.
 */
using UnityEngine;

public class TFRiderFace : MonoBehaviour
{
	public enum ExpressionState
	{
		normal = 0,
		happy,
		angry,
		panicked,
		woried,
		
		max
	};
	
	private const float minFaceTime = 1.0f;
	
	/// <summary>
	/// Indexed by ExpressionState; max has no entry.
	/// </summary>
	private string [] faceTextures = { 	"Head_Profile_Normal", 
											"Head_Profile_Happy",
											"Head_Profile_Angry",
											"Head_Profile_Panicked",
											"Head_Worried" };
	
	public SmoothMoves.TextureAtlas headAtlas;
	private SmoothMoves.BoneAnimation boneAnimation;
	private string headBone = "Head";
	
	private ExpressionState currentHead;
	private ExpressionState pendingHead;
	private bool canChangeHead;
	private float timeSinceFaceChange;
	
	private TFBikeSetup bikeSetup;

	void Start()
	{
		canChangeHead = true;
		
		currentHead = pendingHead = ExpressionState.normal;
		
		timeSinceFaceChange = 0.0f;
		boneAnimation = gameObject.GetComponent< SmoothMoves.BoneAnimation >();
		bikeSetup = FindObjectOfType( typeof( TFBikeSetup ) ) as TFBikeSetup;
	}


	void Update()
	{
		// Counts only up to about minFaceTime, so the timer stays bounded.
		if( timeSinceFaceChange < minFaceTime )
		{
			timeSinceFaceChange += Time.deltaTime;
		}
		if( pendingHead != currentHead )
		{
			if( canChangeHead )
			{
				DoSetFace( pendingHead );
			}
			else
			{
				canChangeHead = true;
			}
		}
	}
	
	public void UpdateFace( BikeState bikeState, float bikeHeight, float bikeMPH, float distanceToTarget, bool isBikeOffTheGround )
	{
		// Priority order: a negative distance to target gives panicked in the air or worried on
		// the ground, though worried never replaces panicked. After that, speed under 18 gives
		// angry, height over 10 gives happy, and anything else gives normal. For example, speed
		// 20, height 12 and distance 5 give happy.
		if( distanceToTarget < 0 )
		{
			if( isBikeOffTheGround )
			{
				SetFace( ExpressionState.panicked );
			}
			else if( currentHead != ExpressionState.panicked )
			{
				SetFace( ExpressionState.woried );
			}
		}
		else if( bikeMPH < 18) // Kph
		{
			SetFace( ExpressionState.angry );
		}
		else if( bikeHeight > 10 )
		{
			SetFace( ExpressionState.happy );
		}
		else
		{
			SetFace( ExpressionState.normal );
		}
	}
	
	public ExpressionState GetCurrentExpression()
	{
		return currentHead;
	}
	
	public string GetExpressionGUID( ExpressionState expression )
	{
        if (faceTextures[(int)expression] != null)
        {
            return UtilsMonoSingleton<TFTextureManager>.Instance.GetGUID(bikeSetup.GetRagdollHeadPrefix() + faceTextures[(int)expression]);
        }
        return null;
	}
	
	private void SetFace( ExpressionState head )
	{
	}
	
	private void DoSetFace( ExpressionState head )
	{
		// A face is kept for at least minFaceTime. A change requested sooner is tried again by
		// Update each frame while pending and current differ.
		if( head == currentHead || timeSinceFaceChange < minFaceTime )
		{
			return;
		}
		if( currentHead == ExpressionState.panicked )
		{
			StopPanickedTongue();
		}
		// Without the bone animation and atlas, currentHead and the timer stay unchanged, so the
		// request stays pending.
		if( boneAnimation != null  && headAtlas != null )
		{            
			if( head == ExpressionState.panicked )
			{
				boneAnimation.Play( "Panicked" );
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound( "Crash_PlayerFallYell", transform, true, 1.0f, 1.0f );
			}
			boneAnimation.SwapBoneTexture( headBone, "HeadAtlas", faceTextures[ 0 ], "HeadAtlas", faceTextures[ ( int )head ] );
			currentHead = head;
			timeSinceFaceChange = 0.0f;
		}
	}
	
	public void StopPanickedTongue()
	{
		// Need this so as not to interupt the cross fading between skin and tongue
		if( boneAnimation.IsPlaying( "Panicked" ) )
		{
			boneAnimation.Stop( "Panicked" );
		}
	}

	/// <summary>
	/// Restores the original head texture first, then asks for normal. DoSetFace may refuse if
	/// minFaceTime hasn't passed or the face is already normal, in which case Update retries.
	/// </summary>
	public void reset()
	{
		canChangeHead = true;
		pendingHead = ExpressionState.normal;
		boneAnimation.RestoreBoneTexture( headBone );
		DoSetFace( pendingHead );
	}	
}
