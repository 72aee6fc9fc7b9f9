/*
 * Lays out a horizontal leaderboard track: other users' avatars, our avatar, a current-score
 * marker, three medal markers and coin-reward markers, each placed at an x position derived from
 * its score. Setup loads the leaderboard, medal scores and unclaimed rewards, then sets our score.
 * Setting OurCurrentScore pays out rewards and calls UpdateMedals, which recomputes maxScore and
 * lays everything out through CalculateZoomAbout. Zoom and EndZoom tween the ZoomTween property
 * between 0 and 1, and while zoomed a pressed x position is warped into a score. Layout uses a
 * piecewise mapping (CalcPos, inverted by CalcScore): linear at zoomScale near the centre score, a
 * roll-off band where the slope falls to newDefaultZoom, then linear again. LateUpdate moves each
 * medal graphic toward whoever currently holds that medal.
 */
using UnityEngine;
using System.Collections.Generic;

public class FESeriesLeaderboard : MonoBehaviour {
	/// <summary>
	/// One coin reward pinned at a medal score. The score is set to -1 once the reward has been
	/// claimed in an earlier session, and then its visual stays inactive. The coins value is
	/// negated after payout, so the coins &gt; 0 test in OurCurrentScore pays each reward only
	/// once.
	/// </summary>
	class Reward {
		public int score;
		public GameObject visual;
		public Transform rewardfrom;
		public CCText rewardAmount;
		public int coins;
		public string key;
	}
	
	public FEAvatar avatarPrefab;
	/// <summary>
	/// Track length in local units. At default scale, a score of maxScore maps onto this length.
	/// Awake overwrites it when a track renderer is assigned.
	/// </summary>
	float trackWidth = 100.0f;
	/// <summary>
	/// Left end of the track. Every position from CalcPos, and zoomPos, is measured from its x.
	/// </summary>
	Vector3 trackStart = Vector3.zero;
	public DLeaderboard leaderboard;
	public GameObject currentScoreDisplay;
	public CCText currentScoreText;
	public CCText zoomScoreText;
	public GameObject[] defaultMedalPositions;
	public Transform currentScoreTrophyTransform;
	public GameObject reward;
	AbstractGoTween tween;
	/// <summary>
	/// Filled in Start with the first child of each default medal position. CalculateMedalPositions
	/// reparents these graphics as medals change hands.
	/// </summary>
	GameObject[] medalGraphics = new GameObject[3];
	/// <summary>
	/// Indexed 0 = bronze to 2 = gold. Code here reads indices 0 to 2, so at least three scores are
	/// expected.
	/// </summary>
	int[] medalScores;
	Reward[] rewards = new Reward[3];
	/// <summary>
	/// Score mapped to the right end of the track. It is recomputed in UpdateMedals and is never
	/// below the gold score or our scores.
	/// </summary>
	float maxScore;
	/// <summary>
	/// Highest medal index already considered for the trophy sound (-1 = none). Only Awake resets
	/// it.
	/// </summary>
	int lastMedalClaimed = -1;
	/// <summary>
	/// False from Setup until the first LateUpdate, so medals placed on that first pass play no
	/// sound.
	/// </summary>
	bool trophyLevelSet;

	public MeshRenderer leaderboardTrack;
	RageSpline[] leaderboardSplines = new RageSpline[2];
	public FEAvatar us;
	float ourCurrentScore, zoomScore;
	/// <summary>
	/// Runs from 0 (not zoomed) to 1 (fully zoomed) and is driven by the tween through the
	/// ZoomTween property.
	/// </summary>
	float zoomTweenValue;
	public bool lerpScoreOnZoom;
	public bool setAvatarScoreWhenCurrentIsSetToMore;
	public float ourAvatarScore;
	/// <summary>
	/// float.MinValue means "not zooming". Otherwise it is the pressed x relative to trackStart.
	/// </summary>
	float zoomPos = float.MinValue;

	float originScore, originPos;
	// warping while zooming
	float lastScore, lastZoom, lastT, lastQ, lastOurPos, lastNewDefaultZoom;
	bool warpEnabled = false;
	/// <summary>
	/// Frozen copy of the mapping plus the pressed score and location. UpdateZoomAbout uses these
	/// so that moving the press along the track scrubs through scores.
	/// </summary>
	float warpScore, warpPressedScore, warpPressedLocation, warpCenterScore, warpCenterLocation;
	float warpZoom, warpT, warpQ, warpOurPos, warpNewDefaultZoom;
	float warpMinPos, warpMaxPos;
	public float warpDuration = 0.5f;
	/// <summary>
	/// One spawned avatar per visible, non-main user. Kept in step by AddAvatars.
	/// </summary>
	Dictionary<User, FEAvatar> showEntries = new Dictionary<User, FEAvatar>();
	public bool getAvatarScoreFromLeaderboard = true;

    /// <summary>
    /// Per-medal target transform and SmoothDamp velocities. Setup zeroes the velocities.
    /// </summary>
    Transform[] medalLocationTargets = new Transform[3];
    Vector3[] medalVelocity = new Vector3[3];
    Vector3[] medalScaleVelocity = new Vector3[3];

    /// <summary>
    /// Avatar closest to our position during the current layout pass. SetPos uses it to decide
    /// which single name label is shown.
    /// </summary>
    FEAvatar closestAvatar;
    float closestAvatarDist;
    /// <summary>
    /// For each spline after index 0, the x offset of each point from the outermost left or right x
    /// of spline 0.
    /// </summary>
    float[][] splineOfsets;

	void Awake()
	{
		// Reset here only, not in Setup, so a medal sound already played is not repeated after
		// re-setup.
		lastMedalClaimed = -1;
		// move the tracks into place
		if (leaderboardTrack)
		{
			// original width was 5900, now make it 1800 to fit on the left side of the screen.
			trackWidth = 1800.0f;
			// The track renderer is centred, so subtracting half the width gives the left end.
			trackStart = leaderboardTrack.transform.localPosition - new Vector3(trackWidth / 2, 0.0f, 0.0f);
			
			// Splines are gathered from the track and its children. The loop swaps the one on this
			// object into index 0, because it becomes the reference shape for offsets.
			leaderboardSplines = leaderboardTrack.gameObject.GetComponentsInChildren<RageSpline>();
			// put us first in the list, so our splines are first in the array
			for (int i = 1; i < leaderboardSplines.Length; ++i)
			{
				if (leaderboardSplines [i].gameObject == gameObject)
				{
					RageSpline temp = leaderboardSplines [0];
					leaderboardSplines [0] = leaderboardSplines [i];
					leaderboardSplines [i] = temp;
				}
			}
			
			// Must run after the swap, because offsets are measured against spline 0's extremes.
			SetupSplineOffsets();
		}	// if (leaderboardTrack)
		
		
		// Three reward slots are used. Slot 0 reuses the scene object; the others are clones under
		// the same parent, so they share its local space for positioning.
		for (int i = 0; i < 3; ++i)
		{
			rewards[i] = new Reward();
			if (i == 0)
			{
				rewards[i].visual = reward;
			}
			else
			{
				rewards[i].visual = Instantiate(reward) as GameObject;
				rewards[i].visual.transform.parent = reward.transform.parent;
				rewards[i].visual.name = reward.name + "_" + i;
			}
			
			// The first child is the point that awarded coins fly from, in FEInfoBar.AwardCoins.
			rewards[i].rewardfrom = rewards[i].visual.transform.GetChild(0);
			rewards[i].rewardAmount = rewards[i].visual.GetComponentInChildren<CCText>();
			rewards[i].visual.SetActive(false);
			rewards[i].score = 0;
		}
	}
	
	void Start()
	{
		// The prefab stays in the scene as an inactive template. AddAvatars activates each clone.
		avatarPrefab.gameObject.SetActiveRecursively(false);
		
		for (int i = 0; i < 3; ++i)
		{
			// The graphic starts as child 0. An empty placeholder is added after it, copying its
			// local pose. Once the graphic is reparented away, the placeholder becomes child 0, so
			// GetChild(0) in CalculateMedalPositions returns the medal's home pose.
			medalGraphics[i] = defaultMedalPositions[i].transform.GetChild(0).gameObject;
			
			GameObject medalPos = new GameObject(medalGraphics[i].name + "position");
			medalPos.transform.parent = defaultMedalPositions[i].transform;
			medalPos.transform.localPosition = medalGraphics[i].transform.localPosition;
			medalPos.transform.localScale = medalGraphics[i].transform.localScale;
			medalPos.transform.localRotation = medalGraphics[i].transform.localRotation;
		}
		
		// Stays hidden until a medal is targeted at it.
		if (currentScoreTrophyTransform) currentScoreTrophyTransform.gameObject.active = false;
	}
	
	public void Setup(int series, TFLevelManager.AreaType area, int score)
	{
		// -1 level means no specific level.
		Setup(series, area, score, -1);
	}
	
	string GetRewardKey(int medal)
	{
		// One stored flag per leaderboard and medal index. For example, medal 2 gives a key ending
		// in "_2".
		return "Reward" + leaderboard.ID + "_" + medal;
	}
	
	public void Setup(int series, TFLevelManager.AreaType area, int score, int level)
	{
		// Cleared so that medals already earned when the board opens are placed without the trophy
		// sound. LateUpdate sets it again.
		trophyLevelSet = false;
		
		TFLevelManager lm = TFLevelManager.Instance;
		string id = lm.GetLeaderboardID(series, area, -1);
		leaderboard = DLeaderboard.GetLeaderboard(id);
		
		medalScores = TFLevelManager.Instance.GetMedalScores(leaderboard);
		int[] s = TFLevelManager.Instance.GetMedalRewards(leaderboard);
		
		// A stored value of 0 means unclaimed, and the reward is shown with its coin count. Any
		// other value hides it with score -1. medalScores must not be longer than the three reward
		// slots.
		for (int i = 0; i < medalScores.Length; ++i)
		{
			string key = GetRewardKey(i);
			if (TDPlayerPrefs.GetInt(key, 0) == 0)
			{
				rewards[i].score = medalScores[i];
				rewards[i].visual.SetActive(true);
				rewards[i].coins = s[i];
				if (rewards[i].rewardAmount == null)
				{
					rewards[i].rewardAmount = rewards[i].visual.GetComponentInChildren<CCText>();
				}
				if (rewards[i].rewardAmount != null)
				{
					rewards[i].rewardAmount.Text = s[i].ToString();
				}
				
				rewards[i].key = key;
				rewards[i].visual.transform.localScale = Vector3.one;
			}
			else
			{
				if (rewards[i].rewardAmount != null)
				{
					rewards[i].rewardAmount.Text = string.Empty;
				}
				rewards[i].score = -1;
				rewards[i].visual.SetActive(false);
			}
		}
		
		if (score < 0)
		{
			score = 0;
		}
		// Clamped first, because SetOurScore uses -1 as its "unset" marker. This call triggers
		// reward payout and the first layout.
		SetOurScore(score);
		// Each Setup adds a handler; OnDisable removes one.
		leaderboard.scoresUpdatedEvent += new DLeaderboard.ScoresUpdated(ScoresUpdated);
		
		for (int i = 0; i < 3; ++i)
		{
			medalVelocity[i] = Vector3.zero;
			medalScaleVelocity[i] = Vector3.zero;
		}
	}
	
	public void SetOurScore(float score)
	{
		// Forces the OurCurrentScore setter's inequality to pass, so even a repeated score re-runs
		// rewards and layout.
		ourCurrentScore = -1;
		OurCurrentScore = score;
	}
	
	void ScoresUpdated(DLeaderboard leaderboard)
	{
		// Score updates arriving while the object is inactive or disabled are ignored; the next
		// Setup or score change lays the board out again.
		if (gameObject.active && enabled)
		{
			UpdateMedals();
		}
	}
	
	/// <summary>
	/// Brings showEntries in line with the leaderboard. Users not found in this pass end up in
	/// removeUsers and are destroyed.
	/// </summary>
	public void AddAvatars()
	{
		// we know we have data for every user in the leaderboard, because we use the leaderboard entries
		List<User> removeUsers = new List<User>();
		
		// get a list of all the current leaderboard entries
		// then remove the ones that we are using
		foreach (var kp in showEntries)
		{
			removeUsers.Add(kp.Key);
		}
		
		// New avatars spawn far below the track. The next SetPos call moves them into place.
		Vector3 pos = new Vector3(0, -2500, 0);
		// add new users
		foreach (DLeaderboard.Entry entry in leaderboard.entries.Keys)
		{
			// Our own entry is drawn by the us avatar, and hidden entries are never drawn.
			if (entry.user.IsMainUser() || entry.hidden)continue;
			
			if (removeUsers.Contains(entry.user))
			{
				removeUsers.Remove(entry.user);
			}
			
			if (!showEntries.ContainsKey(entry.user))
			{
				GameObject go = (GameObject)Instantiate(avatarPrefab.gameObject, pos, Quaternion.identity);
				go.transform.parent = avatarPrefab.transform.parent;
				go.name = "Avatar_" + entry.user.name;
				go.SetActiveRecursively(true);
				FEAvatar avatar = go.GetComponent<FEAvatar>();
				avatar.User = entry.user;
				showEntries.Add(entry.user, avatar);
			}
		}
		
		// remove avatars for users we no longer need
		foreach (User u in removeUsers)
		{
			Destroy(showEntries[u].gameObject);
			showEntries.Remove(u);
		}
	}
	
	/// <summary>
	/// Driven by name through GoTween floatProp("ZoomTween"), so renaming it breaks both tweens.
	/// Each change re-runs the layout.
	/// </summary>
	public float ZoomTween
	{
		get { return zoomTweenValue; }
		set 
		{
			if (value != zoomTweenValue)
			{
				zoomTweenValue = value;
				// Reaching 0 ends the zoom, so the next Zoom call starts a fresh warp and tween.
				if (value == 0.0f)
				{
					zoomPos = float.MinValue;
					warpEnabled = false;
				}
				
				UpdateZoomAbout();
			}
				
		}
	}
	
	public void Zoom(Vector3 pos)
	{
		// Only the first press of a zoom freezes the mapping and starts the zoom-in tween. Later
		// calls only move zoomPos.
		if (zoomPos == float.MinValue)
		{
			// A negative pressedScore tells EnableWarp to derive the score from the pressed
			// location.
			EnableWarp(-1.0f, pos.x - trackStart.x);
			
			tween = Go.to(this, warpDuration, new GoTweenConfig()
				.floatProp("ZoomTween", 1.0f)
				.setEaseType(GoEaseType.QuartInOut));
		}
		
		zoomPos = pos.x - trackStart.x;
		UpdateZoomAbout();
	}
	
	void UpdateZoomAbout()
	{
		// Converts zoomPos into zoomScore.
		float zp = zoomPos;
		if (zoomPos == float.MinValue)
		{
			zoomScore = 0;
		}
		else
		{
			if (warpEnabled)
			{
				warpCenterLocation = zp;
				// Left of the press, positions from warpMinPos to the pressed location span scores
				// 0 to the pressed score; right of it they span up to maxScore. For example, with
				// warpMinPos 0, a press at 600 with score 300, and a drag to 300, the score is
				// 150.
				if (zp < warpPressedLocation)
				{
					if (warpPressedLocation <= warpMinPos)
						zp = 0;
					else
						zp = Mathf.Lerp(0, warpPressedScore, (zp - warpMinPos) / (warpPressedLocation - warpMinPos));
				}
				else
				{
					if (warpPressedLocation >= warpMaxPos)
						zp = maxScore;
					else
						zp = Mathf.Lerp(warpPressedScore, maxScore, (zp - warpPressedLocation) / (warpMaxPos - warpPressedLocation));
				}
				
				warpCenterScore = zp;
			}
			else
			{
				// Without a warp, the mapping is the plain linear one. For example, with a width
				// of 1800 and maxScore 1000, x 900 gives 500.
				zp = zp * maxScore / trackWidth;
			}
			
			zoomScore = zp;
		}
		
		CalculateZoomAbout();
	}
	
	void CalculateZoomAbout()
	{
		// Picks the score the view centres on and the cap for the zoom.
		float centerScore;
		if (lerpScoreOnZoom)
		{
			centerScore = Mathf.Lerp(ourCurrentScore, zoomScore, zoomTweenValue);
			maxZoomScale = defaultZoomScale;
		}
		else
		{
			// First half of the tween: the view stays on our score while the cap drops to 1 (whole
			// track visible). Second half: it centres on the pressed score while the cap returns
			// to defaultZoomScale, so the view zooms out and then back in.
			if(zoomTweenValue < 0.5f)
			{
				centerScore = ourCurrentScore;
				
				maxZoomScale = Mathf.Lerp(defaultZoomScale, 1f, zoomTweenValue * 2f);
				
			}
			else
			{
				centerScore = zoomScore;
				maxZoomScale = Mathf.Lerp(1f, defaultZoomScale, (zoomTweenValue - 0.5f) * 2f);
			}
		}
		
		// The zoom score label replaces the current score label whenever the tween is above 0.
		bool isShowZoomScore = zoomTweenValue > 0;
		if (zoomScoreText && isShowZoomScore != zoomScoreText.gameObject.active)
		{
			zoomScoreText.gameObject.SetActiveRecursively(isShowZoomScore);
		}
		
		if (currentScoreText && isShowZoomScore == currentScoreText.gameObject.active)
			currentScoreText.gameObject.SetActiveRecursively(!isShowZoomScore);
		
		// work out where in the leaderboard the top and bottom values must be hidden
		int preRank = -1;
		int postRank = 0;
		// Treats entries as rising in score with index. preRank becomes the last entry before the
		// first visible entry whose score is above the centre, and postRank becomes that entry, or
		// Count if there is none.
		for (postRank = 0; postRank < leaderboard.entries.Count; ++postRank)
		{
			DLeaderboard.Entry entry = leaderboard.entries.Keys[postRank];
			
			if (!entry.hidden && entry.Score > centerScore) break;
			
			preRank = postRank;
		}
		
		CalculateZoomAbout(preRank, postRank);
	}
	
	public void EndZoom()
	{
		// Tweens back to 0. The ZoomTween setter then clears zoomPos and the warp.
		tween = Go.to(this, warpDuration, new GoTweenConfig()
			.floatProp("ZoomTween", 0.0f)
			.setEaseType(GoEaseType.QuartInOut));
	}
	
	public float OurCurrentScore
	{
		get { return ourCurrentScore; }
		set
		{
			// Also fires on an unchanged value when the flag is set and the value beats the avatar
			// score, so the avatar can be pulled up to the current score.
			if (ourCurrentScore != value || (setAvatarScoreWhenCurrentIsSetToMore && (value > ourAvatarScore)))
			{
				// Compares against the avatar score before either score changes.
				CheckPlayerOvertaken(ourAvatarScore, value);
				
				ourCurrentScore = value;
				
				if (setAvatarScoreWhenCurrentIsSetToMore && (value > ourAvatarScore)) ourAvatarScore = value;
				
				// Rewards use the higher of the two scores.
				float showScore = Mathf.Max(ourCurrentScore, ourAvatarScore);
				for (int i = 0; i < rewards.Length; ++i)
				{
					// Claimed rewards (score -1) and zero scores are skipped.
					if (rewards[i].score > 0 && showScore >= rewards[i].score)
					{
						if (rewards[i].coins > 0)
						{
							Go.to(rewards[i].visual.transform, 0.5f, new GoTweenConfig()
								.scale(0.0f)
								.setEaseType(GoEaseType.BackIn));

							if (rewards[i].key != null && rewards[i].key.Length > 0)
							{
								// The stored value is at least the reward score, which is above 0,
								// so Setup reads it as claimed.
								TDPlayerPrefs.SetInt(rewards[i].key, (int)showScore);
							}
							
							FEInfoBar.AwardCoins(rewards[i].coins, rewards[i].rewardfrom.transform.position);
							// Negated so the coins > 0 test stops any second payout in this
							// session.
							rewards[i].coins = -rewards[i].coins;
						}
					}
				}
				UpdateMedals();
			}
		}
	}
	
	void CheckPlayerOvertaken(float prevCurrentScore, float nextCurrentScore)
	{
		// Only an increase can pass anyone.
		if(prevCurrentScore >= nextCurrentScore)
		{
			return;
		}
		
		foreach (FEAvatar a in showEntries.Values)
		{
			// One sound is played however many avatars lie strictly between the old and new
			// scores.
			if(prevCurrentScore < a.Score && nextCurrentScore > a.Score)
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ScorePassedPlayer();
				break;
			}
		}
	}

	void UpdateMedals()
	{
		// Null after OnDisable, or before Setup.
		if (leaderboard == null) return;
		
		// find our place in the leaderboard (0 is top, n is bottom)
		int ourPosition = leaderboard.GetOurPosition();
		
		int numEntries = leaderboard.entries.Keys.Count;
		// look for the first non-hidden (fake) score
		int lastFakeScore = numEntries - 1;
		// Walks down from the top index to the highest entry that is not hidden. It ends at -1
		// when every entry is hidden.
		for (; lastFakeScore >= 0 && leaderboard.entries.Keys[lastFakeScore].hidden; --lastFakeScore);
		
	    // normal scaling
        if (lastFakeScore > 0)
        {
            // the highest score in the list should be put on the right if it is an optimal
            // limit, otherwise put it at the rightmost medal
            maxScore = System.Math.Max(medalScores[2], numEntries > 0 ? leaderboard.entries.Keys[numEntries - 1].Score : 0);
        }
        else
        {
            // there are no entries in this leaderboard so we force the last medal to the
            // right and everything else somewhere to the left of there
            maxScore = medalScores[2];
        }
		// Rounded up so our marker never lies past the track end. For example, a gold score of
		// 1000, a top entry of 1200 and our score of 1250.4 give 1251.
		maxScore = System.Math.Max(maxScore, Mathf.CeilToInt(ourCurrentScore));
		if (getAvatarScoreFromLeaderboard)
		{
			// The avatar follows the stored leaderboard score unless the flag is off, in which
			// case the avatar score comes only from the OurCurrentScore setter.
			ourAvatarScore = leaderboard.GetOurScore();
		}
		maxScore = System.Math.Max(maxScore, Mathf.CeilToInt(ourAvatarScore));
		

		bool avatarShowLocation = true;
		// we use the inverse of condition, as we might disable main character objects very early, thus this test might fail
		// - this means OnDisable might not be called (OnDisable use main character data )
		if (us.gameObject.active != avatarShowLocation)
		{
			us.gameObject.SetActiveRecursively(avatarShowLocation);
		}

		if (avatarShowLocation)
		{
            User user = null;
            // Prefers the Facebook user. The generic main user replaces it only if there is none,
            // or if the Facebook user has a default picture and the main user does not.
            if (DFaceBook.mainUser != null)
            {
                if (user == null || (user.IsDefaultPicture() && !DFaceBook.mainUser.IsDefaultPicture()))
                {
                    user = DFaceBook.mainUser;
                }
            }
			if (user == null || (user.IsDefaultPicture() && User.MainUser != null && !User.MainUser.IsDefaultPicture()))
			{
				user = User.MainUser;
			}
			us.User = user;
		}
		
		if (currentScoreText)
		{
			currentScoreText.Text = Mathf.RoundToInt(ourCurrentScore).ToString();
		}
		
		// While zoomed, ZoomTween and Zoom drive the layout instead. When the current score is
		// below the stored score, it brackets around the current score by scanning; otherwise it
		// brackets around our leaderboard position.
		if (zoomPos == float.MinValue)
		{
			if (ourCurrentScore < ourAvatarScore)
			{
				CalculateZoomAbout();
			}
			else
			{
				CalculateZoomAbout(ourPosition - 1, ourPosition + 1);
			}
		}
	}
	
	/// <summary>
	/// Runs each LateUpdate. Medals are handed out from gold down, walking rank down from the
	/// highest entry, so each holder takes at most one medal and the next medal starts below them.
	/// </summary>
	void CalculateMedalPositions()
	{
		if (leaderboard == null) return;
		
		int rank = leaderboard.entries.Count - 1;
		int ourCurrentScoreRounded = -1;
        ourCurrentScoreRounded = Mathf.RoundToInt(ourCurrentScore);
        
        // for each medal (0 = bronze, 1 = silver, 2 = gold)
		for (int i = 2; i >= 0; --i)
		{
			// The default target is the medal's home pose.
			medalLocationTargets[i] = defaultMedalPositions[i].transform.GetChild(0);
			
			// find the first person lower than the medal score
			for (; rank >= 0 && (medalScores[i] <= leaderboard.entries.Keys[rank].Score) || (ourCurrentScoreRounded >= medalScores[i]); --rank)
			{
				int rdnRank = 0;
				if (rank >= 0)
				{
					// Below index 0 the entry score counts as 0.
					rdnRank = leaderboard.entries.Keys[rank].Score;
				}
				
				// Hidden entries never win. Our current score wins only if it also beats the entry
				// at rank.
				bool winningEntryEqualsOrBetterThanMedal = 
					((rank >= 0) && (!leaderboard.entries.Keys[rank].hidden) && medalScores[i] <= leaderboard.entries.Keys[rank].Score) ||
					((ourCurrentScoreRounded >= medalScores [i]) && (ourCurrentScoreRounded > rdnRank));

				if (winningEntryEqualsOrBetterThanMedal) 
				{
					// a medal is losable if the user isn't the one with the controller (main player)
					bool loseableMedal = rank >= 0 && !leaderboard.entries.Keys[rank].user.IsMainUser();
					
					
					if ((ourCurrentScoreRounded >= medalScores [i]) && (ourCurrentScoreRounded > rdnRank))
					{
						if(ourAvatarScore == ourCurrentScoreRounded)
						{
							// The trophy sits on our avatar when the avatar shows the same score;
							// otherwise it sits on the current-score marker.
							medalLocationTargets[i] = us.trophyTransform;
						}
						else
						{
							medalLocationTargets[i] = currentScoreTrophyTransform;
						}
						loseableMedal = false;
						// Cleared so that our score claims only the highest medal it reaches.
						ourCurrentScoreRounded = -1;
						ConsiderTrophySoundEffect(i);
					}
					else if (loseableMedal)
					{
	                    medalLocationTargets[i] = showEntries[leaderboard.entries.Keys[rank].user].trophyTransform;
						// The next medal starts its search below this user.
						--rank;
					}
					else
					{
						// Our own leaderboard entry holds the medal.
						medalLocationTargets[i] = us.trophyTransform;
						ourCurrentScoreRounded = -1;
						
						ConsiderTrophySoundEffect(i);
						--rank;
					}
					
					break;
				}
			}
			
	        // Only moves a graphic that is not already under its target's parent. It detaches
	        // under this object while in flight.
	        if (medalGraphics[i].transform.parent != medalLocationTargets[i].transform.parent)
	        {
                medalGraphics[i].transform.parent = gameObject.transform;
                // if the position of the trophy is close enough to the target, put it there and set the parent transform directly
                if ((medalLocationTargets[i].transform.position - medalGraphics[i].transform.position).sqrMagnitude < 2)
                {
                    medalGraphics[i].transform.parent = medalLocationTargets[i].transform.parent;
                    medalGraphics[i].transform.position = medalLocationTargets[i].transform.position;
                }
                else
                {
					Vector3 pos = Vector3.SmoothDamp(medalGraphics[i].transform.position, medalLocationTargets[i].transform.position, ref medalVelocity[i], 0.25f);
		            medalGraphics[i].transform.position = pos;
				}
				Vector3 scale = Vector3.SmoothDamp (medalGraphics [i].transform.localScale, medalLocationTargets [i].transform.localScale, ref medalScaleVelocity[i], 0.25f);
				medalGraphics [i].transform.localScale = scale;
			}
		}
	}
	
	void ConsiderTrophySoundEffect(int i)
	{
		// The sound is considered only for a medal higher than any earlier one, and plays only
		// after the first LateUpdate since Setup.
		if(i > lastMedalClaimed)
		{
			lastMedalClaimed = i;
			
			if(trophyLevelSet)
			{
				UtilsMonoSceneSingleton<TFSoundMgr>.Instance.ScorePassedTrophy(lastMedalClaimed);
			}
		}
	}

	void EnableWarp(float pressedScore, float pressedLocation)
	{
		// Snapshot of the last layout's mapping. Later layouts change zoom and centre, but the
		// warp keeps measuring against this frozen one.
		warpScore = lastScore;
		warpZoom = lastZoom;
		warpT = lastT;
		warpQ = lastQ;
		warpOurPos = lastOurPos;
		warpNewDefaultZoom = lastNewDefaultZoom;
		warpEnabled = true;
		
		if (pressedScore < 0.0f)
		{
			pressedScore = CalcScore(warpScore, warpZoom, pressedLocation,
				warpOurPos, warpT, warpQ, warpNewDefaultZoom);
		
			// Presses left of score 0 are clamped to 0.
			if (pressedScore < 0.0f)
			{
				pressedScore = 0.0f;
			}
		}
		else
		{
			pressedLocation = CalcPos(warpScore, warpZoom, pressedScore,
				warpOurPos, warpT, warpQ, warpNewDefaultZoom);
		}
		
		warpCenterScore = warpPressedScore = pressedScore;
		warpCenterLocation = warpPressedLocation = pressedLocation;
		
		// calculate the range of possible warping
		warpMinPos = CalcPos(warpScore, warpZoom, 0.0f,
			warpOurPos, warpT, warpQ, warpNewDefaultZoom);
		warpMaxPos = CalcPos(warpScore, warpZoom, maxScore,
			warpOurPos, warpT, warpQ, warpNewDefaultZoom);
	}

	void CalculateZoomAbout(int preRank, int postRank)
	{
		// Moves the brackets outward past our own and hidden entries. preRank stops at index 0 and
		// may still point at such an entry.
		for (; postRank < leaderboard.entries.Count && 
                (leaderboard.entries.Keys[postRank].user.IsMainUser() || leaderboard.entries.Keys[postRank].hidden);
					++postRank);
		
		for (; preRank > 0 && 
                (leaderboard.entries.Keys[preRank].user.IsMainUser() || leaderboard.entries.Keys[preRank].hidden);
					--preRank);
		
		// Layout centre. It differs from the centreScore used for bracketing when lerpScoreOnZoom
		// is off.
		float score = Mathf.Lerp(ourCurrentScore, zoomScore, zoomTweenValue);
		
		// find two entries above and below in the leaderboard to set the zoom scale limits
		float[] zoomLookat = new float[] {
			0.0f, 
			0.0f, 
			medalScores[1], 
			medalScores[0]};
		
		int zoomValues = 0, zlookPos = preRank;
		for (; zoomValues < 2 && zlookPos >= 0; --zlookPos)
		{
			if (!leaderboard.entries.Keys[zlookPos].user.IsMainUser() && !leaderboard.entries.Keys[zlookPos].hidden) 
			{
				zoomLookat[1-zoomValues] = leaderboard.entries.Keys[zlookPos].Score;
				++zoomValues;
			}
		}
		
		zoomValues = 0;
		zlookPos = postRank;
		for (; zoomValues < 2 && zlookPos < leaderboard.entries.Count; ++zlookPos)
		{
			if (!leaderboard.entries.Keys[zlookPos].user.IsMainUser() && !leaderboard.entries.Keys[zlookPos].hidden) 
			{
				zoomLookat[zoomValues + 2] = leaderboard.entries.Keys[zlookPos].Score;
				++zoomValues;
			}
		}
		
		// Scale that fits maxScore exactly into trackWidth.
		float defaultScale = trackWidth / maxScore;
		
		// find the minimum scale for each scoring zone
		float[] minScales = new float[]{ 1, 1, 1};
		// Each gap between neighbouring scores needs a scale wide enough to separate avatars by
		// minAvatarSpacing. For example, a gap of 50 with spacing 200 gives 4, which beats a
		// default scale of 1.8. A zero gap falls back to the default.
		for (int i = 0; i < 3; ++i)
		{
			float dltaScore = (zoomLookat[i + 1] - zoomLookat[i]);
			if (dltaScore == 0.0f)
				minScales[i] = defaultScale;
			else
			{
				float minScale = minAvatarSpacing / dltaScore;
				minScales[i] = Mathf.Max(minScale, defaultScale);
			}
		}
		
		// select the largest scale from the minimums from each scoring zone
		float zoomScale = minScales[1];
		
		float dist = zoomLookat[2]- zoomLookat[1];
		
		// Near the lower neighbour, the scale blends toward the tighter outer gap's scale across
		// spaceBuffer, so it does not jump when the centre crosses that neighbour.
		if(minScales[1] < minScales[0])
		{	
			float lowHole = minScales[0] - minScales[1];
			float spaceBuffer = Mathf.Min(minAvatarSpacing / lowHole, dist);
			float myInBufferDist = score - zoomLookat[1];
			
			if(myInBufferDist < spaceBuffer)
			{
				zoomScale = Mathf.Lerp(minScales[0], minScales[1], 
					myInBufferDist / spaceBuffer);
			}
		}
		// Same blend at the upper neighbour. The larger of the two results wins.
		if(minScales[1] < minScales[2])
		{
			float highHole = minScales[2] - minScales[1];
			float spaceBuffer = Mathf.Min(minAvatarSpacing / highHole, dist);
			float myInBufferDist = (zoomLookat[2] - score);
			
			if(myInBufferDist < spaceBuffer)
			{
				float BufferedZoomScale = Mathf.Lerp(minScales[2], minScales[1], 
					myInBufferDist / spaceBuffer);
				
				zoomScale = Mathf.Max(zoomScale, BufferedZoomScale);
			}
		}
		// if we are under the default scale, choose that
		if (zoomScale <= defaultScale)
		{
			zoomScale = defaultScale;
		}

		// the scale can only zoom in so much, to set a lower limit
		zoomScale = Mathf.Min(zoomScale, defaultScale * maxZoomScale);
		
		lastZoom = zoomScale;
		
		lastScore = score;
		
		// calculate the location of our character
		float ourPos = score * trackWidth / maxScore;
		lastOurPos = ourPos;
		
		// set up calculation parameters
		lastT = minAvatarSpacing / zoomScale;
		lastQ = rollOffDist * lastT;
		// Chosen so that zoom*(t+q) + newDefaultZoom*(maxScore - t - q) equals trackWidth. For
		// example, with width 1800, maxScore 1000, zoom 4 and t = q = 50, this gives (400 - 1800)
		// / (100 - 1000), about 1.556.
		lastNewDefaultZoom = (zoomScale * (lastQ + lastT) - maxScore * defaultScale) / (lastT + lastQ - maxScore);

		if (warpEnabled)
		{
			// Shifts the whole layout so the warp centre score lands under the current press
			// location.
			float zp = CalcPos(score, zoomScale, warpCenterScore,
				ourPos, lastT, lastQ, lastNewDefaultZoom);
			zp = warpCenterLocation - zp;

			ourPos += zp;
		}

		closestAvatar = null;
		closestAvatarDist = float.MaxValue;
		
		// calculate the positions for the entries on the left of us
		for (int i = preRank, ofsCtr=0; ofsCtr <= i; ++ofsCtr)
		{
			if (!leaderboard.entries.Keys[ofsCtr].user.IsMainUser() && !leaderboard.entries.Keys[ofsCtr].hidden)
			{
				// determine the position of the person we are putting here
				float entityScore = leaderboard.entries.Keys[ofsCtr].Score;
				float entityPos = CalcPos(score, zoomScale, entityScore,
					ourPos, lastT, lastQ, lastNewDefaultZoom);
				
				SetPos(ofsCtr, entityPos, ourPos);
			}
		}
		
		// calculate the positions for the entries on the right of us
		for (int ofsCtr = postRank; ofsCtr < leaderboard.entries.Count; ++ofsCtr)
		{
			if (!leaderboard.entries.Keys[ofsCtr].user.IsMainUser() && !leaderboard.entries.Keys[ofsCtr].hidden)
			{
				// determine the position of the person we are putting here
				float entityScore = leaderboard.entries.Keys[ofsCtr].Score;
				float entityPos = CalcPos(score, zoomScale, entityScore,
					ourPos, lastT, lastQ, lastNewDefaultZoom);
					
				SetPos(ofsCtr, entityPos, ourPos);
			}
		}
		
		// Stretches the track splines to the positions of scores 0 and maxScore.
		float trackMin = CalcPos(score, zoomScale, 0.0f,
				ourPos, lastT, lastQ, lastNewDefaultZoom) + trackStart.x;
		float trackMax = CalcPos(score, zoomScale, maxScore,
				ourPos, lastT, lastQ, lastNewDefaultZoom) + trackStart.x;
		SetSizeOfTrack(trackMin, trackMax);
		
		// calculate positions for the medals
		for (int i = 0; i < 3; ++i)
		{
            // Each medal gets a slightly different depth so the markers keep a fixed draw order.
            if ((bool)defaultMedalPositions[i])
            {
                defaultMedalPositions[i].transform.localPosition = trackStart +
                    new Vector3(CalcPos(score, zoomScale, medalScores[i],
		                                    ourPos, lastT, lastQ, lastNewDefaultZoom), 0, -1 - 0.01f * i);
            }
			rewards[i].visual.transform.localPosition = trackStart +
				new Vector3(CalcPos(score, zoomScale, rewards[i].score,
					ourPos, lastT, lastQ, lastNewDefaultZoom), 0, -1 - 0.01f * i);
		}
		
		us.transform.localPosition = trackStart +
                    new Vector3(CalcPos(score, zoomScale, ourAvatarScore,
		                                    ourPos, lastT, lastQ, lastNewDefaultZoom), 0, -1.01f);
        
        
		if (currentScoreDisplay)
		{
			currentScoreDisplay.transform.localPosition = trackStart + 
				new Vector3(CalcPos(score, zoomScale, ourCurrentScore,
					ourPos, lastT, lastQ, lastNewDefaultZoom), 0, -1.01f);
		}
		if (zoomScoreText)
		{
			zoomScoreText.transform.localPosition = trackStart + 
				new Vector3(CalcPos(score, zoomScale, score, ourPos, lastT, lastQ, lastNewDefaultZoom),
				            0, zoomScoreText.transform.localPosition.z);
			// strip decimals
			zoomScoreText.Text = string.Format("{0:0}", score);
			
			// The zoom score label fades out as the closest avatar's name fades in, so the two do
			// not overlap.
			if(closestAvatar != null)
			{
				float alpha = 1f - closestAvatar.NameAlpha;
				zoomScoreText.Color = UtilsColor.ReplaceAlpha(zoomScoreText.Color, alpha);
			}
			else
			{
				zoomScoreText.Color = UtilsColor.ReplaceAlpha(zoomScoreText.Color, 1f);
			}
		}

	}

    void LateUpdate()
    {
        CalculateMedalPositions();
		// Set after the first medal pass, so only later medal changes play sounds.
		trophyLevelSet = true;
	}

    void SetupSplineOffsets()
    {
        // offset the midpoints of the main rectangles
        float minMidpoint = 0.0f;
        float maxMidpoint = 0.0f;
        
        // Spline 0's furthest left (negative) and right (non-negative) x serve as the two ends.
        RageSpline s = leaderboardSplines[0];
        int pointCount = s.GetPointCount();
        for (int i = 0; i < pointCount; ++i)
        {
            Vector3 pos = s.GetPosition(i);
            
            if (pos.x < 0.0f)
            {
                minMidpoint = Mathf.Min(pos.x, minMidpoint);
            }
            else
            {
                maxMidpoint = Mathf.Max(pos.x, maxMidpoint);
            }
        }
        
        // we store the difference between the midpoint and the current x position for each track
        // each spline
        splineOfsets = new float[leaderboardSplines.Length - 1][];
        for (int sCtr = 1; sCtr < leaderboardSplines.Length; ++sCtr)
        {
            s = leaderboardSplines[sCtr];
            pointCount = s.GetPointCount();

            float[] splineOfs = new float[pointCount];
            splineOfsets[sCtr - 1] = splineOfs;
            
            for (int pCtr = 0; pCtr < pointCount; ++pCtr)
            {
                Vector3 pos = s.GetPosition(pCtr);
                
                if (pos.x < 0.0f)
                {
                    splineOfs[pCtr] = pos.x - minMidpoint;
                }
                else
                {
                    splineOfs[pCtr] = pos.x - maxMidpoint;
                }
            }
        }
    }
    
    /// <summary>
    /// Points with negative x are treated as the left end and the rest as the right end. Spline 0
    /// gets no offset, so its ends land exactly on minPos and maxPos.
    /// </summary>
    void SetSizeOfTrack(float minPos, float maxPos)
    {
        // scale the ends of the main rectangles to fit around medals and the edge of the track
        for (int sCtr = 0; sCtr < leaderboardSplines.Length; ++sCtr)
        {
            RageSpline s = leaderboardSplines[sCtr];
            int pointCount = s.GetPointCount();

            float[] splineOfs = sCtr > 0 ? splineOfsets[sCtr - 1] : null;
            
            for (int pCtr = 0; pCtr < pointCount; ++pCtr)
            {
                Vector3 pos = s.GetPosition(pCtr);
                
                float difference = splineOfs != null ? splineOfs[pCtr] : 0.0f;
                
                if (pos.x < 0.0f)
                {
                    pos.x = minPos + difference;
                }
                else
                {
                    pos.x = maxPos + difference;
                }
                
                s.SetPoint(pCtr, pos);
            }
            
            s.RefreshMesh();
        }
    }
    
    
    /// <summary>
    /// Inverse of CalcPos: it turns a track x back into a score by undoing each of the three
    /// sections in turn.
    /// </summary>
    float CalcScore(float scoreOrigin, float zoom, float pos, float ourPos, float t, float q, float newDefaultZoom)
    {
		float sign = 1;
		float posOfs = pos - ourPos;
		
		if (posOfs < 0)
		{
			sign = -1;
			posOfs = -posOfs;
		}
		
        float xScore = 0;
	
        // Inside the inner band the mapping is linear at zoom.
        if (posOfs <= t * zoom)
        {
            xScore = posOfs / zoom;
        }
        else
        {
            xScore = t;
            posOfs -= t * zoom;
            
            // if quadratic, ignores posOfs, so focus on that after
            float secondSectionArea = q * (zoom - newDefaultZoom) / 2;
            secondSectionArea += q * newDefaultZoom;

            Debug.Log("-" + (t * zoom));
			
			// With equal slopes there is no roll-off band. This also prevents the division by q*2
			// below.
			if (zoom == newDefaultZoom)
			{
				q = 0;
				secondSectionArea = 0;
			}

            if (posOfs < secondSectionArea)
            {
                // the gradient is G(s) = (zoom - newDefaultZoom) * s / q + newDefaultZoom
                // the area which we would expect to have equaling pos is posOfs = (1/2 * s^2 * (zoom - newDefaultZoom) / q) + (s * newDefaultZoom)
                // we want the score minus t, which is s
                // to find an answer we rearrange:
                // (1/2 * (zoom - newDefaultZoom) / q) * s^2 + (newDefaultZoom) + (-posOfs)
                // and apply the quadratic formula to find the correct answer.
                // playing all positives ^
                // q = q, b = newDefaultZoom, c = -posOfs
                // we must check that zoom != newDefaultZoom
                // 
                float diffDefaultZoom = zoom - newDefaultZoom;
                // Solves qo*s² + zoom*s - posOfs = 0, which is the roll-off position equation from
                // CalcPos, taking the root that is 0 when posOfs is 0.
                float qo = -(diffDefaultZoom / (q * 2));
                float br = (diffDefaultZoom + newDefaultZoom);
                float cl = -posOfs;
                float zo = (-br + Mathf.Sqrt(br * br - 4 * qo * cl)) / (2 * qo);
                
                xScore += zo;
            }
            else
            {
                // Past the band, the remaining distance is at the outer slope.
                posOfs -= secondSectionArea;
                xScore += q;
                
                xScore += posOfs / newDefaultZoom;
            }
        }
		
        float score = scoreOrigin + xScore * sign;
		return score;
	}	
	
	/// <summary>
	/// Maps a score to track x around ourPos: slope zoom out to t score units, then a band of q
	/// where the slope falls linearly to newDefaultZoom, then newDefaultZoom. Each section
	/// continues smoothly from the previous one.
	/// </summary>
	float CalcPos(float scoreOrigin, float zoom, float scoreI, float ourPos, float t, float q, float newDefaultZoom)
	{
		float trackScore = scoreI - scoreOrigin;
		float pos;
		float sign = 1;
		
		if (trackScore < 0)
		{
			trackScore = -trackScore;
			sign = -1;
		}
		
		// For example, with zoom 4 and t 50, a score 30 away lands 120 units from the centre.
		if (trackScore <= t)
		{
			pos = trackScore * zoom;
		}
		else
		{
			// Written in a form that equals t*zoom + newDefaultZoom*(distance - t) before the band
			// correction.
			pos = t * (zoom - newDefaultZoom);
			pos += newDefaultZoom * trackScore;
			trackScore -= t;
			
			if (trackScore < q)
			{
                // the gradient is G(s) = (zoom - newDefaultZoom) * s / q + newDefaultZoom
                // the area is A(s) = (1/2 * s^2 * (zoom - newDefaultZoom) / q) + (s * newDefaultZoom)
                // to prevent the jump from low zoom to high zoom, we must subtract newDefaultZoom * s
                // to find the area under the curve.
                // A'(s) = s * (zoom - newDefaultZoom / 2) / q
                //       = s * (zoom - newDefaultZoom) / (2 * q)
                // ^ (so we add pos * (zoom - newDefaultZoom) / (2 * q) + pos * (zoom - newDefaultZoom / 2) / q
                // pos + pos / q * (zoom - newDefaultZoom / 2)
				float qZoom = zoom - newDefaultZoom;
				
				float s = trackScore;
				float gradMulQ = qZoom;
                
				float sz = -(gradMulQ / (q * 2));
                gradMulQ += newDefaultZoom;
				
				// Together with posModifier, this gives t*zoom + s*zoom - s²*(zoom -
				// newDefaultZoom)/(2q). For example, with zoom 4, newDefaultZoom 1.556 and t = q =
				// s + 25 = 50, that is about 284.7.
				pos -= newDefaultZoom * trackScore;
// integration of:
// (s * defaultZoom + q * (zoom - defaultZoom) + s * (zoom - defaultZoom) / q) dq
				float posModifier = s * gradMulQ + s * s * sz;
				pos += posModifier;
			}
			else
			{
				// Beyond the band, this adds half the slope drop across q, so the result matches
				// the band's end value.
				pos += q * (zoom - newDefaultZoom) / 2;
			}
		}

		float ret = ourPos + pos * sign;
		
		return ret;
	}

	void SetPos(int i, float pos, float ourPos)
	{
		// check if the index is valid
		if (i >= 0 && i < leaderboard.entries.Count)
		{
			// addavatar
			User user = leaderboard.entries.Keys[i].user;
			// Creates avatars for any entry not yet spawned.
			if (!showEntries.ContainsKey(user))
			{
				AddAvatars();
			}
			
			try
			{
				FEAvatar avatar = showEntries[user];
				
				// Depth by rank keeps overlapping avatars in a stable order.
				avatar.transform.localPosition = trackStart + 
					new Vector3(pos, 0, -0.01f * i);
				
				float nameAlpha = 0;
				float avatarDistance = Mathf.Abs(ourPos - pos);
				
				// Only the nearest avatar seen so far keeps a name. A closer one found later hides
				// the previous one.
				if(avatarDistance < closestAvatarDist)
				{
					closestAvatarDist = avatarDistance;
					
					if(closestAvatar != null)
					{
						closestAvatar.NameAlpha = 0;
						closestAvatar.ScoreVisible = false;
					}
					
					closestAvatar = avatar;
					
					// Names start fading in within half the spacing and are fully shown at a
					// distance of 70% of that or less. For example, spacing 200 gives a ramp of
					// 100 and full visibility at 70, so a distance of 85 gives alpha 0.5.
					float rampedDistance = minAvatarSpacing / 2f;
					if(avatarDistance < rampedDistance)
					{
						float maxNamePanelLeft = rampedDistance * fullNameVisibilityRatio;
						avatarDistance -= maxNamePanelLeft;
						
						if(avatarDistance <= 0)
						{
							nameAlpha = 1;
						}
						else
						{
							nameAlpha = 1f - (avatarDistance / (rampedDistance - maxNamePanelLeft));
						}
					}
					
					avatar.NameAlpha = nameAlpha;
					avatar.Score = leaderboard.entries.Keys[i].Score;
					// Scores show only while zooming.
					avatar.ScoreVisible = zoomPos > float.MinValue;
				}
				else
				{
					avatar.NameAlpha = 0;
					avatar.ScoreVisible = false;
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError("Avatar " + user.name + " " + e.Message);
			}
			
		}
	}
		
	Vector3 GetPosition(float score)
	{
		// Plain linear mapping, ignoring zoom.
		return trackStart + new Vector3(score * trackWidth / maxScore, 0, 0);
	}
	
	void ScaleTrack()
	{
		// Uses the gold medal score as the track end.
		maxScore = medalScores[2];
	}
	
	void OnDisable()
	{
		// Stops any running zoom tween, so it cannot set ZoomTween after the object is disabled.
		if (tween != null)
		{
			tween.destroy();
			tween = null;
		}
		if (leaderboard != null)
		{
			leaderboard.scoresUpdatedEvent -= new DLeaderboard.ScoresUpdated(ScoresUpdated);
			// Cleared so UpdateMedals and CalculateMedalPositions return early until the next
			// Setup.
			leaderboard = null;
		}
	}
	
	/// <summary>
	/// Upper limit on zoom, as a multiple of defaultScale. rollOffDist sets the roll-off band width
	/// in units of t. minAvatarSpacing is the minimum track distance between neighbouring avatars.
	/// fullNameVisibilityRatio is the fraction of the name ramp over which names are fully opaque.
	/// </summary>
	public float defaultZoomScale = 30;
	public float rollOffDist = 1.0f;
	public float minAvatarSpacing = 200.0f;
	public float fullNameVisibilityRatio = 0.7f;
	
	/// <summary>
	/// Rewritten on every CalculateZoomAbout pass from defaultZoomScale and the tween value.
	/// </summary>
	float maxZoomScale = 10.0f;
	
}
