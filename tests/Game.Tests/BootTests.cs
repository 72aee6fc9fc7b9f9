using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using static TestScene;

// The boot and the framework through the game's classes: boot, splash and device gate; screen
// navigation; support email; analytics.
[Collection("Engine")]
public class BootTests
{
	public BootTests()
	{
		Fresh("boot");
		SdkStandIns.ResetForTest();
	}

	// The splash as the first scene holds it (made inactive, woken once every field is set).
	static SplashScreen Splash()
	{
		GameObject go = new GameObject("SplashScreen");
		go.SetActive(false);
		SplashScreen splash = go.AddComponent<SplashScreen>();
		splash.loadScene = "MainMenu";
		Fill(splash, "smallFont", "message", "notSupported");
		splash.notSupportedReason = Child<CCText>(splash.notSupported, "Reason");
		return splash;
	}

	static void Boot<T>() where T : MonoBehaviour
	{
		new GameObject(typeof(T).Name).AddComponent<T>();
	}

	[Fact]
	public void Boot_ShowsTheSplashLoadsTheFrontEndAndFadesOut()
	{
		Boot<RenrivanTF>();
		Boot<RenrivanGame>();
		Boot<TFStartup>();
		Boot<InitAdvertising>();
		Boot<FirstScene>();
		SplashScreen splash = Splash();
		splash.gameObject.SetActive(true);
		EngineLoop.Step(10);

		Assert.Contains("MainMenu", Application.LoadedScenes);
		Assert.False(splash.notSupported.activeSelf);
		// A loading tip takes the place of the small text once changeMessageEvery has passed.
		EngineLoop.Step(150);
		Assert.True(splash.message.gameObject.activeSelf);
		Assert.False(string.IsNullOrEmpty(splash.message.Text));

		// The front end, once loaded, asks for the splash to close (FEMainMenuScreen.OnLoaded) and
		// finishes its load, setting PlayMaker's global EndlessMode last.
		new GameObject("GUI_Camera").AddComponent<Camera>();
		SceneRoot<FEMainMenuScreen>("MainMenu").AddComponent<UtilsLoadScene>();
		EngineLoop.Step(90);
		Assert.True(FirstScene.IsSplashClosed());
		Assert.True(splash == null);
		Assert.Contains(FlurryAndroid.LoggedEvents, e => e.Name == "HideSplash");
		Assert.True(HutongGames.PlayMaker.FsmVariables.GlobalVariables.GetFsmBool("EndlessMode").Value);
	}

	[Fact]
	public void DeviceGate_RefusesADeviceWithTooLittleMemory()
	{
		SystemInfo.systemMemorySize = 256;
		SplashScreen splash = Splash();
		splash.gameObject.SetActive(true);
		EngineLoop.Step(10);

		Assert.DoesNotContain("MainMenu", Application.LoadedScenes);
		Assert.True(splash.notSupported.activeSelf);
		Assert.Equal("256", splash.notSupportedReason.Text);
		Assert.False(splash.message.gameObject.activeSelf);
	}

	[Fact]
	public void Navigation_ButtonsSlideToTheScreenAndBack()
	{
		GameObject menu = SceneRoot<FEScreenTransition>("MainMenu");
		GameObject shop = SceneRoot<FEScreenTransition>("Shop");
		GameObject buttons = new GameObject("Buttons");
		buttons.AddComponent<UtilsHistoryGoToButton>().gotoScene = "Shop";
		buttons.AddComponent<UtilsHistoryBackButton>();
		UtilsHistory.Instance.ResetAndTransitionTo("MainMenu");
		EngineLoop.Step(30);

		buttons.GetComponent<UtilsHistoryGoToButton>().OnRelease(null);
		EngineLoop.Step(60);
		Assert.Same(shop, UtilsHistory.Instance.CurrentHistory());
		Assert.Equal(0f, shop.transform.position.x, 3);
		Assert.Equal(-3200f, menu.transform.position.x, 3);
		Assert.False(menu.transform.GetChild(0).gameObject.activeSelf);

		buttons.GetComponent<UtilsHistoryBackButton>().OnRelease(null);
		EngineLoop.Step(60);
		Assert.Same(menu, UtilsHistory.Instance.CurrentHistory());
		Assert.Equal(0f, menu.transform.position.x, 3);
		Assert.Equal(3200f, shop.transform.position.x, 3);
		Assert.True(menu.transform.GetChild(0).gameObject.activeSelf);
	}

	// Play on the menu loads its level and the menu goes with the change; a second Play tapped
	// meanwhile goes with it too, and the level's own loader still loads the next scene.
	[Fact]
	public void Play_LoadsTheLevel_AndTheNextLoadIsNotHeldUp()
	{
		GameObject menu = new GameObject("MainMenu");
		foreach (string level in new[] { "Level1", "Level2" })
		{
			GameObject play = Child(menu, "Play" + level);
			play.AddComponent<FEButtonPlay>().stateMachine = play.AddComponent<PlayMakerFSM>();
			play.AddComponent<TFLoad>().scene = level;
			play.SendMessage("OnRelease", null);
		}
		EngineLoop.Step(60);
		Assert.Equal(new[] { "Level1" }, Application.LoadedScenes);
		Assert.True(menu == null);

		TFLoad back = new GameObject("Back").AddComponent<TFLoad>();
		back.scene = "MainMenu";
		back.loadOnRelease = true;
		back.SendMessage("OnRelease", null);
		EngineLoop.Step(60);
		Assert.Equal(new[] { "Level1", "MainMenu" }, Application.LoadedScenes);
	}

	[Fact]
	public void SupportEmail_OpensTheMailWithSignedDiagnostics()
	{
		GameObject button = new GameObject("EmailSupport");
		FEEmailSupport support = button.AddComponent<FEEmailSupport>();
		EngineLoop.Step(1);
		button.SendMessage("OnRelease", null);

		string url = Application.OpenedURLs.Last();
		Assert.StartsWith("mailto:" + support.email + "?subject=", url);
		string body = Uri.UnescapeDataString(url.Substring(url.IndexOf("&body=") + 6));
		int start = body.IndexOf("|DiagStart|");
		int end = body.IndexOf("|DiagEnd|");
		Assert.True(start >= 0 && end > start);
		Assert.Contains(SystemInfo.deviceModel, body);
		// The block ends with the SHA-1 of the diagnostics and "Support", in hex.
		string diag = body.Substring(start, end - 40 - start);
		string hash = Convert.ToHexString(SHA1.HashData(Encoding.ASCII.GetBytes(diag + "Support"))).ToLowerInvariant();
		Assert.Equal(hash, body.Substring(end - 40, 40));
	}

	[Fact]
	public void Metrics_ScreensAndOnceOnlyEventsReachTheAnalytics()
	{
		Boot<TFStartup>();
		new GameObject("MainMenu").AddComponent<UtilsScene>();
		new GameObject("Shop").AddComponent<UtilsScene>();
		EngineLoop.Step(2);
		Assert.True(TFMetrics.IsFlurryConnected());

		UtilsHistory.Instance.ResetAndTransitionTo("MainMenu");
		UtilsHistory.Instance.GoTo("Shop");
		EngineLoop.Step(30);
		// Once-only events are kept as done in the saved progress, which lives as long as the process.
		string once = "Once" + Guid.NewGuid().ToString("N");
		TFMetrics.LogOnceOnly(once);
		TFMetrics.LogOnceOnly(once);

		string[] names = FlurryAndroid.LoggedEvents.Select(e => e.Name).ToArray();
		Assert.True(Array.IndexOf(names, "MainMenu") >= 0 && Array.IndexOf(names, "MainMenu") < Array.IndexOf(names, "Shop"));
		Assert.True(FlurryAndroid.LoggedEvents.First(e => e.Name == "Shop").Timed);
		Assert.Single(names, once);
		Assert.Equal(1, TDPlayerPrefs.GetInt("LOO" + once));
		Assert.Contains("MainMenu", FlurryAndroid.EndedTimedEvents);
	}
}
