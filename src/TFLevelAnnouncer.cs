/*
 * Chooses announcer voice lines in arena levels in response to gameplay events that other code
 * reports through the public methods, and each of those methods returns at once outside the arena
 * area. LevelStart may start an intro line and set a wait flag. Update plays the post-start remark
 * once that line ends, and also fires the delayed crash line that Crash schedules and OnFire
 * cancels. Flags that LevelStart clears keep some remarks from repeating within one level attempt.
 */
using UnityEngine;

public class TFLevelAnnouncer : UtilsMonoSingleton<TFLevelAnnouncer> 
{
	// Level Start
	bool waitingToPlayPostStartSound = false;
	
	// multiplier trigger comments
	bool multiplierCommentTriggered = false;
	/// <summary>
	/// These two flags are set after their remark plays and are cleared only in LevelStart. So the
	/// danger and dizzy remarks play at most once per level attempt.
	/// </summary>
	bool generalCommentTriggered = false;
	bool rotationCommentTriggered = false;

	/// <summary>
	/// Seconds left before the crash line plays; zero means none is pending.
	/// </summary>
	float countdownToCrashedAudio = 0.0f;

	/// <summary>
	/// The intro line that Update waits on; null lets Update go ahead at once.
	/// </summary>
	AudioObject announcerStart = null;
	
	TFStadiumLevelDefinition stadiumLevelDef;

	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Clears only the intro and crash state; the per-level remark flags are reset in LevelStart
	/// instead.
	/// </summary>
	public override void Init()
	{
		waitingToPlayPostStartSound = false;
		announcerStart = null;
		countdownToCrashedAudio = 0.0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (IsArenaLevel() == false)
			return;
			
		if(waitingToPlayPostStartSound)
		{
			// The intro counts as finished only when it is neither playing nor paused. So a paused
			// intro does not release the post-start remark early.
			if(announcerStart == null || (announcerStart.IsPlaying() == false && announcerStart.IsPaused(true) == false))
			{
				waitingToPlayPostStartSound = false;
				announcerStart = null;
				PostLevelStart();
			}
		}

		if (countdownToCrashedAudio > 0.0f)
		{
			countdownToCrashedAudio -= Time.deltaTime;
			// Zeroing the countdown after playing makes this line fire only once per Crash call.
			if (countdownToCrashedAudio <= 0.0f)
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_DoctorInHouse");
				countdownToCrashedAudio = 0.0f;
			}
		}

	}
	
	bool IsArenaLevel()
	{
		if(UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentArea != FEArenaParam.Area.Arena_0)
			return false;
		
		return true;
	}
	
	
	public void LevelStart(bool restarting)
	{
		if (IsArenaLevel() == false)
		{
			waitingToPlayPostStartSound = false;
			announcerStart = null;
			return;
		}
		
		// The integer Range excludes its maximum, so chance is 0 to 999. The intro then plays for
		// 501 to 999, just under half of the starts.
		int chance = Random.Range(0, 1000);
		
		stadiumLevelDef = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetComponent<TFStadiumLevelDefinition>();

		multiplierCommentTriggered = false;
		generalCommentTriggered = false;
		rotationCommentTriggered = false;
		
		// A restart never plays the intro, so no post-start remark follows it.
		if(restarting == false)
		{
			if(chance > 500)
			{
				announcerStart = UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FadeInStart");
				waitingToPlayPostStartSound = true;
			}
			else
			{
				waitingToPlayPostStartSound = false;
			}
		}
		else
		{
			waitingToPlayPostStartSound = false;
			announcerStart = null;
		}
	}
	
	void PostLevelStart()
	{
		if (IsArenaLevel() == false)
			return;
		
		
		if(stadiumLevelDef != null)
		{
			// Only the first match plays. More than one fire ring outranks glass panes, and both
			// outrank more than eight busses.
			if(stadiumLevelDef.GetNumObjects(FEStadiumParam.Stats.FireRings) > 1)
			{
					UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_RingsOfFire");
			}
			else if(stadiumLevelDef.GetNumObjects(FEStadiumParam.Stats.PanesOfGlass) > 1)
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_PanesOfGlass");
			}
			else if(stadiumLevelDef.GetNumObjects(FEStadiumParam.Stats.Busses) > 8)
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_Busses");
			}
		}
	}
	
	public void ReleaseRevs(float revAmount)
	{
		if (IsArenaLevel() == false)
			return;

		// Releasing the revs cancels any post-start remark that is still waiting on the intro.
		waitingToPlayPostStartSound = false;
		
		// The order of the checks matters: the 0.95 test comes before 0.78. For example, 0.97
		// gives the top-speed line, 0.8 the next one, 0.6 the standard one, and 0.4 the first one.
		if(revAmount < 0.5f)
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_EnoughSpeed");
		}
		else if(revAmount > 0.95)
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_TopSpeed");
		}
		else if(revAmount > 0.78f)
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_TakingNoPrisoners");
		}
		else
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_StandardRevStart");
		}
	}

	public void GeneralDanger()
	{
		if (IsArenaLevel() == false)
			return;

		if(!generalCommentTriggered)
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_ICantWatch");
			generalCommentTriggered = true;
		}
	}
	
	public void StuntCombo()
	{
		// reset its ready for next time
		multiplierCommentTriggered = false;
		
		
		if (IsArenaLevel() == false)
			return;
		
		if(!multiplierCommentTriggered)
		{
			AudioObject sound = UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_WhatACombo");
			if(sound != null)
				multiplierCommentTriggered = true;
		}
	}
	
	public void EnterStunt(TFStunts.Stunts stunt, bool stage2)
	{
		if (IsArenaLevel() == false)
			return;

		if(stunt == TFStunts.Stunts.coffin && stage2)
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_Jump_NoHands");
		else if(stunt == TFStunts.Stunts.tsunami&& stage2)
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_Jump_LetGo");
		else if(stunt == TFStunts.Stunts.cliff&& stage2)
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_Jump_DeathDefying");
		else if(stunt == TFStunts.Stunts.superman&& stage2)
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_Jump_StayOn");
	}
	
	public void RotationUpdate(float angle)
	{
		if (IsArenaLevel() == false)
			return;

		if(!rotationCommentTriggered && angle > 600.0f)
		{
			AudioObject sound = UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_Jump_GettingDizzy");
			// The flag is set only when the manager returns a sound. So a line that did not start
			// can be tried again on a later call.
			if (sound != null)
				rotationCommentTriggered = true;
		}
	}
	
	public void Touchdown(float landingPercentage, int numScoringEvents)
	{
		if (IsArenaLevel() == false)
			return;

		// Four or more scoring events outrank landing accuracy. For example, 3 events at 85% give
		// the on-target line, and 3 at 70% give the plain touchdown line.
		if(numScoringEvents >= 4)
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_Landing_WhatAJump");
		else if(landingPercentage >= 80f)
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_Landing_OnTarget");
		else
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_WeHaveTouchdown");
	}
	
	public void OnFire()
	{
		if (IsArenaLevel() == false)
			return;

		countdownToCrashedAudio = 0.0f;		// If we on fire, we probably won't want to say we crashed...

		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_YikesOnFire");
	}

	public void Crash()
	{
		if (IsArenaLevel() == false)
			return;
		
		
		// Delays the crash line by 1.5 seconds, which gives OnFire a window to cancel it by
		// zeroing the countdown.
		countdownToCrashedAudio = 1.5f;
	}
	
	public void ThumbsUp()
	{
		if (IsArenaLevel() == false)
			return;
		
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayAnnouncerSound("VO_FX_HesOkay");
	}
	
	void HighScore()
	{
		if (IsArenaLevel() == false)
			return;
	}
	
	void EndJump()
	{
		if (IsArenaLevel() == false)
			return;
	}
}
