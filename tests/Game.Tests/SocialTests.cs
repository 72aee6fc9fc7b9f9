using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static TestScene;

// A fresh device with the front end's dialogs, and the game's score server on loopback, on which the
// social, ads and purchase tests rest.
static class SocialRig
{
	/// <summary>
	/// Replaced by each Fresh; SocialTests.Dispose disposes whichever instance the current test
	/// started.
	/// </summary>
	public static ScoreServer.ScoreServerStandIn Server;

	/// <summary>A fresh device; seed runs before the front end starts (the server's and the
	/// device's state as the player left them).</summary>
	public static void Fresh(string tag, Action seed = null)
	{
		// The process goes on from earlier tests: their players and friends are unloaded first, as
		// a logout does, so the static leaderboards and challenges drop them.
		DFaceBook.UnloadUserAndFriends();
		// This must come before the seed: it deletes all prefs, so prefs written by the seed
		// survive only because the seed runs afterwards.
		TestScene.Fresh(tag);
		SdkStandIns.ResetForTest();
		Server = new ScoreServer.ScoreServerStandIn();
		Server.Start();
		Server.ServeHost("scores.example");
		// The seed runs with the server up and prefs empty, but before Dialogs builds the info bar
		// and front end, so their start sees the seeded state.
		if (seed != null)
			seed();
		Dialogs();
		// The previous player of this process (an earlier test) signs out, as from the options.
		SocialSystemManager.Instance.LogoutOfFacebook();
		// Two frames let the logout take effect before the test goes on.
		EngineLoop.Step(2);
	}

	/// <summary>Runs frames until the condition holds (answers from the server arrive on another
	/// thread), at most a few seconds.</summary>
	public static bool Until(Func<bool> done)
	{
		// 400 passes of one frame plus a 5 ms sleep, so at least two seconds of sleeping before
		// giving up.
		for (int i = 0; i < 400; i++)
		{
			if (done())
				return true;
			EngineLoop.Step(1);
			System.Threading.Thread.Sleep(5);
		}
		// One last check after the final frame, so a condition met on that frame still counts.
		return done();
	}

	/// <summary>The endless level, whose runs' scores go to leaderboard1; in series 2, as the
	/// ride's scene (RideLevelTests.Level) adds an area to series 1.</summary>
	public static TFLevelDefinition Endless()
	{
		// Area finds or creates Series2 and adds a new endless area with one level (target 10000)
		// on every call; LevelOf then fetches level 1 of series 2 through the level manager.
		return LevelOf(Area(2, TFLevelManager.AreaType.endless, 10000), 1);
	}

	/// <summary>The player taps the Facebook login button with this account on the device, and
	/// declines or allows posting; returns when the player and friends are loaded.</summary>
	public static void LogIn(string id, string name, Dictionary<string, string> friends, bool allowPosting = false)
	{
		FacebookAndroid.SetAccountForTest(id, name, friends);
		GameObject button = new GameObject("FBLogin");
		button.AddComponent<FELoginToFacebookButton>();
		button.SendMessage("OnRelease", null);
		// The question dialog opening is the posting question; answering before it is open would
		// send the message to a closed dialog.
		Assert.True(Until(() => UtilsMonoSingleton<SocialSystemManager>.Instance.IsFBLoggedIn() && UtilsMonoSceneSingleton<UIQuestion>.Instance.IsOpen()));
		Answer(allowPosting ? 2 : 1); // "No" or "Yes" to posting
		// The main player plus friends: with two friends this waits for 3 loaded users; with null
		// friends, for 1.
		int users = 1 + (friends != null ? friends.Count : 0);
		Assert.True(Until(() => DFaceBook.mainUser != null && FBUserBasic.allFBUsers.Count == users));
	}
}

// Gifts, Facebook, challenges, the friends leaderboard, boasts, Google Play and GameCircle through
// the game's own classes, and the rules they rest on.
[Collection("Engine")]
public class SocialTests : IDisposable
{
	/// <summary>
	/// xUnit creates one instance per test and disposes it afterwards, so every test's server is
	/// closed; each test calls Fresh first, so Server is set by then.
	/// </summary>
	public void Dispose()
	{
		SocialRig.Server.Dispose();
	}

	static ScoreServer.ScoreServerStandIn Server { get { return SocialRig.Server; } }

	[Fact]
	public void ServerRewardsAndCoinGiftsArePaidOnReturn()
	{
		// Read inside the seed, after the prefs reset but before the front end starts, so the
		// later sum counts only the 300 from the server.
		int coins = 0;
		// The player left six days ago with a reward waiting on the server for this device.
		SocialRig.Fresh("soc", () =>
		{
			SocialRig.Server.AddRewardForTest(SystemInfo.deviceUniqueIdentifier, 300, 2);
			TDPlayerPrefs.SetString("CoinAwardNoteTime", DateTime.UtcNow.AddDays(-6).ToString());
			coins = FEInfoBar.GetCoins();
		});
		Assert.True(SocialRig.Until(() => FEInfoBar.GetCoins() == coins + 300));
		// Received holds messages in arrival order, so the first is the request sent at start.
		Assert.Contains("getRewards", Server.Received.First());
		Assert.Equal(1500, TDPlayerPrefs.GetInt("SponsorshipCoins", 0));
		// Pausing the application is the event on which the remaining gifts become local
		// notifications.
		Bar.SendMessage("OnApplicationPause", true);   // the player leaves: the other gifts are scheduled
		Assert.Equal(4, UtilsLocalNotification.scheduled.Count);
		NoErrors();
	}

	[Fact]
	public void FacebookLoginLoadsPlayerAndFriendsAndLogoutUnloadsThem()
	{
		SocialRig.Fresh("soc");
		SocialRig.LogIn("100", "Ann", new Dictionary<string, string> { { "200", "Bob" }, { "300", "Cy" } });
		Assert.Equal("FB100", DFaceBook.mainUser.ID);
		Assert.True(DFaceBook.mainUser.IsMainUser());
		// Keys carry the "FB" prefix; the main user is filtered out and the rest sorted, so the
		// order in which friends were loaded does not matter.
		Assert.Equal(new[] { "FB200", "FB300" }, FBUserBasic.allFBUsers.Keys.Where(k => k != "FB100").OrderBy(k => k));
		// Default 0, so the assert passes only if login wrote 1.
		Assert.Equal(1, TDPlayerPrefs.GetInt("SocialSM_FBLoggedIn", 0));

		GameObject logout = new GameObject("FBLogout");
		logout.AddComponent<FELogoutOfFacebookButton>();
		logout.SendMessage("OnRelease", null);
		EngineLoop.Step(2);
		Assert.False(SocialSystemManager.Instance.IsFBLoggedIn());
		Assert.Null(DFaceBook.mainUser);
		Assert.Empty(FBUserBasic.allFBUsers);
		// Default 1, so the key must have been written as 0, not just removed.
		Assert.Equal(0, TDPlayerPrefs.GetInt("SocialSM_FBLoggedIn", 1));
		NoErrors();
	}

	[Fact]
	public void ABeatenChallengePaysAndTheChallengerIsChallengedBack()
	{
		SocialRig.Fresh("soc", () => Server.AddChallengeForTest("FB200", "FB100", 200, "LBleaderboard1,7_FB100,200"));
		TFLevelDefinition level = SocialRig.Endless();
		SocialRig.LogIn("100", "Ann", new Dictionary<string, string> { { "200", "Bob" } });
		DLeaderboard board = DLeaderboard.GetLeaderboard("leaderboard1");
		Assert.True(SocialRig.Until(() => board.challenges.Count == 1));
		DChallengeBase fromBob = board.challenges[0];
		Assert.Equal("Bob", fromBob.GetChallenger().name);

		// A run of 250 beats it: the results show the re-challenge dialog; the player challenges
		// back, then the completed pop-up comes up.
		int coins = FEInfoBar.GetCoins();
		// A run finished with 500 gives the endless score of 250 used throughout; 250 beats Bob's
		// 200.
		RideLevelTests.FinishedRun(level, 500);
		// The server records the challenged player's 250 on Bob's challenge before the results
		// screen is answered.
		Assert.True(SocialRig.Until(() => Server.Challenges.Single(c => c.ChallengerUserID == "FB200").ChallengedScore == 250));
		// Frames for the results screen to open its re-challenge dialog.
		EngineLoop.Step(30);
		// Answer 2 of the re-challenge dialog challenges Bob back.
		FEResultsScreen.Instance.rechallengeDialog.SendMessage("OnAnswer2");
		Assert.True(SocialRig.Until(() => Server.Challenges.Any(c => c.ChallengerUserID == "FB100")));
		Answer(1); // the "Bob challenged" message
		Assert.True(SocialRig.Until(() => FESeriesScreen.Instance.tourCompleted.gameObject.activeSelf));

		ScoreServer.ScoreServerStandIn.Challenge back = Server.Challenges.Single(c => c.ChallengerUserID == "FB100");
		Assert.Equal(("FB200", 250, "LBleaderboard1,1_FB200,250"), (back.ChallengedUserID, back.ChallengerScore, back.ChallengeData));
		// Beating the challenge pays 100 coins.
		Assert.Equal(coins + 100, FEInfoBar.GetCoins());
		// The beaten score is stored under a key made of the board and the challenger's ID.
		Assert.Equal(250, TDPlayerPrefs.GetInt("SCalLBleaderboard1,FB200", 0));
		Assert.True(board.HaveWeChallenged(fromBob.GetChallenger(), 250));
		NoErrors();
	}

	[Fact]
	public void BoastPostsAPhotoAndPaysTheBonusOnce()
	{
		SocialRig.Fresh("soc");
		SocialRig.LogIn("100", "Ann", null, allowPosting: true);
		Assert.True(UFacebook.CanPost());
		GameObject mgr = new GameObject("GameMgr");
		// The boast takes its photo through the game manager's screenshot component, so both must
		// exist first.
		mgr.AddComponent<TFGameMgr>().takeScreenShot = mgr.AddComponent<TakeScreenShot>();
		GameObject boast = new GameObject("Boast");
		boast.AddComponent<FEBoastFB>();
		int coins = FEInfoBar.GetCoins();
		// Two boasts: both post, but the coin check below expects the 250 bonus only once.
		for (int i = 1; i <= 2; i++)
		{
			boast.SendMessage("OnRelease", null);
			// i is read inside the loop, so each wait is for that boast's own post.
			Assert.True(SocialRig.Until(() => Prime31.Facebook.Posts.Count == i));
			Answer(1); // the "posted" message
		}
		Assert.Equal("me/photos", Prime31.Facebook.Posts[0].Key);
		Assert.IsType<byte[]>(Prime31.Facebook.Posts[0].Value["image"]);
		Assert.Equal(coins + 250, FEInfoBar.GetCoins());
		Assert.Equal(250, PlayerPrefs.GetInt("GivenBonusCoins", 0));
		NoErrors();
	}

	[Fact]
	public void GooglePlaySignInAchievementsAndEndlessScore()
	{
		SocialRig.Fresh("soc");
		GPGAchievementMetadata oneShot = new GPGAchievementMetadata { achievementId = "gp1" };
		GPGAchievementMetadata stepped = new GPGAchievementMetadata { achievementId = "gp2", numberOfSteps = 10 };
		PlayGameServices.SetAccountForTest("g1", "Gail", oneShot, stepped);
		new GameObject("GooglePlay").AddComponent<TFGooglePlayServices>();
		new GameObject("Achievements").AddComponent<TFAchievementManager>().googlePlayIDs = new[] { "gp1", "gp2" };
		GameObject button = new GameObject("GoogleLogin");
		// Built inactive so the component first enables with both visibility lists already set.
		button.SetActive(false);
		FEGoogleLogin login = button.AddComponent<FEGoogleLogin>();
		GameObject signedIn = new GameObject("SignedIn"), signedOut = new GameObject("SignedOut");
		login.visibleWhenSignedIn = new[] { signedIn };
		login.visibleWhenSignedOut = new[] { signedOut };
		button.SetActive(true);
		EngineLoop.Step(2);
		// Not signed in yet, so the signed-in objects are hidden.
		Assert.False(signedIn.activeSelf);

		button.SendMessage("OnRelease", null);
		Assert.True(SocialRig.Until(() => signedIn.activeSelf));
		Assert.Equal("Gail", TFGooglePlayServices.UserName);
		TFAchievementManager.SetProgress(0, 100f);
		// 37% of 10 steps is 3.7; the assert below expects 4 completed steps.
		TFAchievementManager.SetProgress(1, 37f);
		RideLevelTests.FinishedRun(SocialRig.Endless(), 500); // an endless run of 250
		Assert.Equal((0, 4f), (oneShot.state, stepped.completedSteps));
		// An endless run of 250 is submitted once, under this leaderboard ID.
		Assert.Equal(new[] { new KeyValuePair<string, long>("YOUR_LEADERBOARD_ID", 250) }, PlayGameServices.SubmittedScores);

		// A second tap on the same button signs out.
		button.SendMessage("OnRelease", null);
		Assert.True(SocialRig.Until(() => signedOut.activeSelf));
		Assert.False(TFGooglePlayServices.IsSignedIn());
		NoErrors();
	}

	[Fact]
	public void GameCircleSignsInFromTheToggleAndTakesScores()
	{
		SocialRig.Fresh("soc");
		AGSClient.SetAccountForTest("Gus");
		new GameObject("Startup").AddComponent<TFStartup>();
		GameObject button = new GameObject("GameCircleLogin");
		button.SetActive(false);
		FEGameCircleLogin login = button.AddComponent<FEGameCircleLogin>();
		GameObject signedIn = new GameObject("SignedIn");
		login.visibleWhenSignedIn = new[] { signedIn };
		// An empty array rather than null, since the component goes through this list too.
		login.visibleWhenSignedOut = new GameObject[0];
		button.SetActive(true);
		// No sign-in is requested until the toggle is tapped.
		Assert.False(TFGameCircleManager.ShouldLogin);
		button.SendMessage("OnRelease", null);
		Assert.True(SocialRig.Until(() => TFGameCircleManager.CanUseGameCircle()));
		// The toggle stores the choice so later starts sign in again.
		Assert.Equal(1, TDPlayerPrefs.GetInt("LoginToGameCircle", 0));
		RideLevelTests.FinishedRun(SocialRig.Endless(), 500); // an endless run of 250
		Assert.Equal(new[] { new KeyValuePair<string, long>("SDleaderboard1", 250) }, AGSLeaderboardsClient.SubmittedScores);
		NoErrors();
	}

	[Fact]
	public void AFinishedRunsScoreGoesToTheFriendsLeaderboardInOrder()
	{
		SocialRig.Fresh("soc");
		// Scores are set before login, so they load with the friends' board.
		Server.SetScoreForTest("leaderboard1", "FB200", 900);
		Server.SetScoreForTest("leaderboard1", "FB300", 100);
		TFLevelDefinition level = SocialRig.Endless();
		SocialRig.LogIn("100", "Ann", new Dictionary<string, string> { { "200", "Bob" }, { "300", "Cy" } });
		DLeaderboard board = DLeaderboard.GetLeaderboard("leaderboard1");
		// Three entries: Ann plus her two friends.
		Assert.True(SocialRig.Until(() => board.entries.Count == 3));

		RideLevelTests.FinishedRun(level, 500); // an endless run of 250
		Assert.True(SocialRig.Until(() => Server.GetScore("leaderboard1", "FB100") != null));
		Assert.Equal(250, Server.GetScore("leaderboard1", "FB100").Value);

		User.SendUserListChangedEvent(); // the list is read again from the server
		// At least two getFriendScore requests: the one at login and the reread.
		Assert.True(SocialRig.Until(() => Server.Received.Count(m => m.Contains("getFriendScore")) >= 2));
		EngineLoop.Step(5);
		// Ranks 1 to 3 by score: Bob 900, Ann 250, Cy 100.
		Assert.Equal(new[] { "Bob", "Ann", "Cy" }, new[] { 1, 2, 3 }.Select(n => board.GetNthPlayer(n).user.name));
		Assert.Equal(1, board.GetOurPosition()); // ascending keys: Cy, Ann, Bob
		Assert.Equal(250, board.GetOurScore());
		NoErrors();
	}

	[Fact]
	public void ServerRequestsGoOneAtATimeInOrderAndANewerOneOfAKindReplacesTheQueuedOne()
	{
		SocialRig.Fresh("soc");
		// Waiting for the start's request makes the count below start from 1.
		Assert.True(SocialRig.Until(() => Server.Received.Count == 1)); // the start's getRewards
		List<int> replies = new List<int>();
		foreach (int score in new[] { 100, 300, 200 })
			ULeaderboard.SubmitScore("leaderboard1", score, "FB9", 0, (ok, data, user) => replies.Add((int)(long)data["score"]));
		for (int i = 0; i < 3; i++)
			URewards.GetRewards();
		// 1 from the start plus 3 setScore plus 1 getRewards: the three getRewards calls collapse
		// to one, while the three setScore calls, with different scores, are all sent.
		Assert.True(SocialRig.Until(() => Server.Received.Count == 5));
		// Extra frames so all three callbacks run.
		EngineLoop.Step(3);
		List<Dictionary<string, object>> sent = Server.Received.Select(m => (Dictionary<string, object>)EveryplayMiniJSON.Json.Deserialize(m)).ToList();
		Assert.Equal(new object[] { 100L, 300L, 200L }, sent.Where(m => (string)m["messageType"] == "setScore").Select(m => m["score"]));
		Assert.Equal(2, sent.Count(m => (string)m["messageType"] == "getRewards"));
		Assert.Equal(3, replies.Count);
	}

	[Fact]
	public void AFailedRequestCallsBackWithSuccessFalse()
	{
		SocialRig.Fresh("soc");
		// Stopped before the request so it fails and the callback reports it.
		Server.Stop();
		List<bool> results = new List<bool>();
		ULeaderboard.SubmitScore("leaderboard1", 100, "FB9", 0, (ok, data, user) => results.Add(ok && data != null));
		Assert.True(SocialRig.Until(() => results.Count == 1));
		Assert.False(results[0]);
	}

	// The received challenges of the stadium board list each friend's challenge with its setup button.
	[Fact]
	public void ReceivedStadiumChallenge_IsListedWithItsSetupButton()
	{
		SocialRig.Fresh("soc", () => Server.AddChallengeForTest("FB200", "FB100", 400, "LBleaderboard0,7_FB100,400"));
		// The stadium's arena area in series 5, with one level.
		Area(5, TFLevelManager.AreaType.arena, 50);
		SocialRig.LogIn("100", "Ann", new Dictionary<string, string> { { "200", "Bob" } });
		DLeaderboard board = DLeaderboard.GetLeaderboard("leaderboard0");
		Assert.True(SocialRig.Until(() => board.challenges.Count == 1));
		// The entry is the screen's only row, so it is the one the open fills.
		FESendChallengeScreen list = ChallengeList();
		FEChallengeListEntry entry = list.pages.GetComponentInChildren<FEChallengeListEntry>();

		list.Open(board, FESendChallengeScreen.Modes.ReceivedChallenge);
		// Frames for the list to load and fill its rows.
		EngineLoop.Step(30);
		Assert.Equal("Bob", entry.name.Text);
		Assert.True(entry.setupButton.activeSelf);
		NoErrors();
	}

	// A friend's challenge on a custom stadium jump, played from the main menu's challenge list,
	// is the friend's score to beat, not a daily challenge.
	[Fact]
	public void FriendsStadiumChallenge_FromTheChallengeList_AddsNoDailyGoal()
	{
		SocialRig.Fresh("soc", () => Server.AddChallengeForTest("FB200", "FB100", 400, "Le5:13:1,7_FB100,400"));
		TFLevelArea arena = Area(5, TFLevelManager.AreaType.arena, 50);
		// Targets and rewards of the arena series, which the stadium leaderboard reads.
		arena.seriesTargets = new[] { 1000, 2000, 3000 };
		arena.seriesRewards = new[] { 100, 200, 300 };
		TFLevelDefinition jump = LevelOf(Area(5, TFLevelManager.AreaType.custom, 50), 1);
		jump.SetUnlocked(true);
		// The jump is configurable and fills its gap with a bus 12 units wide, as the stadium
		// params set it.
		jump.gameObject.AddComponent<TFLevelConfigurable>();
		TFFillGapWithObjects fill = jump.gameObject.AddComponent<TFFillGapWithObjects>();
		fill.objectPrefab = new List<GameObject> { new GameObject("Bus") };
		fill.overrideObstacleWidths = new[] { 12f };
		Ride(Bike(0, 1, true));
		SocialRig.LogIn("100", "Ann", new Dictionary<string, string> { { "200", "Bob" } });
		// The challenge from Bob must have loaded before the menu opens.
		Assert.True(SocialRig.Until(() => DChallengeBase.weWereChallenged.Count == 1));

		GameObject background = new GameObject("CommonBackground");
		background.SetActive(false);
		Fill(background.AddComponent<FECommonBackground>(), "background", "triangleParent", "rootStripesRageSpline");
		background.SetActive(true);
		GameObject shop = new GameObject("Shop");
		shop.SetActive(false);
		Fill(shop.AddComponent<FEShop>(), "pages", "homeArea", "bikesArea");
		shop.SetActive(true);
		GameObject menu = new GameObject("MainMenu");
		Child(menu, "MainMenuContent");
		Fill(menu.AddComponent<FEMainMenuScreen>(), "challengesBadge");
		menu.AddComponent<UtilsLoadScene>().scenes = new[] { "SendChallenge" };
		EngineLoop.Step(1);
		FESendChallengeScreen list = ChallengeList();
		FELevelSelectMapScreen map = Map(5, TFLevelManager.AreaType.custom);
		FEMapStadiumFriends friends = map.stadiumFriends = Child<FEMapStadiumFriends>(map.gameObject, "StadiumFriends");
		// Rows of 1, 2 and 3 friends, named for example "Friend21" for the second row of two.
		Func<int, FEMapStadiumFriend[]> rows = n => Enumerable.Range(0, n).Select(i => Child<FEMapStadiumFriend>(friends.gameObject, "Friend" + n + i)).ToArray();
		(friends.friends1, friends.friends2, friends.friends3) = (rows(1), rows(2), rows(3));
		Fill(map, "encoreVisible", "dailyVisible", "dailyCoins", "dailyDay");
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.audioListener = Child<AudioListener>(null, "AudioListener");
		GameObject overlay = Stadium().gameObject;
		new GameObject("PowerUpSelect").AddComponent<UtilsScene>();
		GameObject challenges = Child(menu, "Challenges");
		challenges.AddComponent<UtilsHistoryGoToButton>().gotoScene = "SendChallenge";
		EngineLoop.Step(30);
		// Starts the history at the main menu, so the challenges button's transition has something
		// to come back to.
		UtilsHistory.Instance.ResetAndTransitionTo("MainMenu");
		EngineLoop.Step(30);

		challenges.SendMessage("OnRelease", null);
		EngineLoop.Step(60);
		Assert.Same(list.gameObject, UtilsHistory.Instance.CurrentHistory());
		// The setup button of Bob's challenge opens the stadium overlay for it.
		list.pages.GetComponentInChildren<FEChallengeListEntry>().SendMessage("OnSetup", null);
		EngineLoop.Step(90);
		Assert.Same(overlay, UtilsHistory.Instance.CurrentHistory());
		// The overlay shows the challenge title, not the daily one.
		Assert.Equal("ChallengeTitle", overlay.GetComponent<FELevelStadium>().title.Text);
		overlay.SendMessage("OnPlay", null);
		EngineLoop.Step(30);
		Assert.NotNull(jump.GetComponent<TFStadiumLevelDefinition>());
		// No daily-challenge component was added to the jump.
		Assert.Null(jump.GetComponent<TFDailyChallange>());
		NoErrors();
	}

	[Fact]
	public void AChallengeIsAnsweredOnlyByAHigherScoreOfTheChallengedPlayer()
	{
		SocialRig.Fresh("soc", () => Server.AddChallengeForTest("FB200", "FB100", 400, "LBleaderboard1,7_FB100,400"));
		Area(1, TFLevelManager.AreaType.endless, 10000);
		SocialRig.LogIn("100", "Ann", new Dictionary<string, string> { { "200", "Bob" } });
		Assert.True(SocialRig.Until(() => DChallengeFB.GetAllChallengeData().Count == 1));
		DChallengeFB challenge = DChallengeFB.GetAllChallengeData()[0];
		// The challenge is beaten only by a score strictly above 400.
		Assert.False(challenge.ConsiderNewScore(400, 0)); // a tie does not beat it
		Assert.Equal(DChallengeBase.States.Pending, challenge.GetState());
		Assert.True(challenge.ConsiderNewScore(401, 0));
		// GetScore stays the challenger's 400 after completion.
		Assert.Equal(400, challenge.GetScore());
		Assert.Equal(DChallengeBase.States.Completed, challenge.GetState());
		// Once completed, a later higher score no longer counts.
		Assert.False(challenge.ConsiderNewScore(500, 0));
		Assert.True(SocialRig.Until(() => Server.Challenges[0].ChallengedScore == 401));
		// Only the one completing score, 401, is sent to the server.
		Assert.Equal(1, Server.Received.Count(m => m.Contains("setChallengeScore")));
	}
}
