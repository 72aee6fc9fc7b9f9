using System;
using System.Collections.Generic;
using UnityEngine;

// The scene and screen framework (UtilsScene, UtilsLoadScene, UtilsHistory) and the rules the boot
// and the screen navigation rest on.
[Collection("Engine")]
public class FrameworkTests
{
	public FrameworkTests()
	{
		TestScene.Fresh("fw");
	}

	/// <summary>Records the screen messages a scene root gets.</summary>
	public class ScreenMessages : MonoBehaviour
	{
		public List<string> got = new List<string>();
		void OnEnter() { got.Add("OnEnter"); }
		void OnBeginLeave() { got.Add("OnBeginLeave"); }
		void OnLeave() { got.Add("OnLeave"); }
		void OnLoaded() { got.Add("OnLoaded"); }
	}

	static GameObject Scene(string name)
	{
		return TestScene.SceneRoot<ScreenMessages>(name);
	}

	static GameObject Content(GameObject scene)
	{
		return scene.transform.GetChild(0).gameObject;
	}

	[Fact]
	public void CallWhenLoaded_WaitsForEveryNamedScene()
	{
		List<object> calls = new List<object>();
		Scene("CommonBackground");
		UtilsScene.CallWhenLoaded(new string[] { "CommonBackground", "LevelDefinitions" }, calls.Add, "map");
		EngineLoop.Step(5);
		Assert.Empty(calls);

		Scene("LevelDefinitions");
		Assert.Equal(new object[] { "map" }, calls);

		// Asked when every scene is there already, it calls back at once.
		UtilsScene.CallWhenLoaded("LevelDefinitions", calls.Add);
		Assert.Equal(2, calls.Count);
	}

	[Fact]
	public void GoBack_ReturnsToTheScreenBefore()
	{
		GameObject menu = Scene("MainMenu");
		GameObject shop = Scene("Shop");
		Scene("Options");
		List<string> started = new List<string>();
		UtilsHistory.GoToStart onStart = started.Add;
		UtilsHistory.doGoToStartEvent += onStart;
		try
		{
			UtilsHistory history = UtilsHistory.Instance;
			history.ResetAndTransitionTo("MainMenu");
			EngineLoop.Step(30);
			history.GoTo("Shop", 0f, 0.5f);
			Assert.True(UtilsHistory.HistoryHasQueuedOperations());
			history.GoTo("Options");
			EngineLoop.Step(60);
			Assert.Equal("Options", history.CurrentHistory().name);
			Assert.False(UtilsHistory.HistoryHasQueuedOperations());

			history.GoBack();
			EngineLoop.Step(30);
			Assert.Same(shop, history.CurrentHistory());
			Assert.Equal(-1f, history.LastMoveDirection);
			Assert.Equal("Options", history.HidingScene.name);
			history.GoBack(0f, 0.5f);
			EngineLoop.Step(30);

			Assert.Same(menu, history.CurrentHistory());
			Assert.Equal(new[] { "MainMenu", "Shop", "Options", "Shop", "MainMenu" }, started);
			// The screen left was told and hidden; the one shown again has its content back.
			Assert.Equal(new[] { "OnEnter", "OnBeginLeave", "OnLeave", "OnEnter", "OnBeginLeave", "OnLeave" }, shop.GetComponent<ScreenMessages>().got);
			Assert.False(Content(shop).activeSelf);
			Assert.True(Content(menu).activeSelf);

			// With only the first screen left there is nothing to go back to.
			history.GoBack();
			EngineLoop.Step(30);
			Assert.Same(menu, history.CurrentHistory());
		}
		finally
		{
			UtilsHistory.doGoToStartEvent -= onStart;
		}
	}

	[Fact]
	public void ScreenEvents_ReachTheSceneFsm()
	{
		RenrivanGame.Init();
		GameObject menu = Scene("MainMenu");
		GameObject shop = Scene("Shop");
		PlayMakerFSM fsm = shop.AddComponent<PlayMakerFSM>();
		fsm.Fsm.ActiveStateName = "Hidden";
		UtilsHistory.Instance.ResetAndTransitionTo("MainMenu/Shop");
		EngineLoop.Step(30);
		UtilsHistory.Instance.GoBack();
		EngineLoop.Step(30);

		Assert.Equal(new[] { "OnEnter", "AllUtilsLoadSceneDone", "OnBeginLeave", "AllUtilsLoadSceneDone", "OnLeave" }, fsm.Fsm.ReceivedEvents);
		Assert.Same(menu, UtilsHistory.Instance.CurrentHistory());
	}

	[Fact]
	public void LoadScene_LoadsEachSceneThenTellsAllLoaded()
	{
		GameObject menu = Scene("MainMenu");
		List<object> calls = new List<object>();
		int allLoaded = 0;
		UtilsLoadScene.AllUtilsLoadSceneLoaded onAll = () => allLoaded++;
		UtilsLoadScene.allUtilsLoadSceneLoadedEvent += onAll;
		try
		{
			UtilsLoadScene loader = menu.AddComponent<UtilsLoadScene>();
			loader.scenes = new string[] { "CommonBackground", "MainMenu/Shop" };   // an entry may be a history path
			Assert.False(UtilsLoadScene.AllLoaded());
			UtilsScene.CallWhenLoaded("AllLoaded", calls.Add);
			EngineLoop.Step(30);

			Assert.True(UtilsLoadScene.AllLoaded());
			Assert.Contains("CommonBackground", Application.LoadedScenes);
			Assert.Contains("Shop", Application.LoadedScenes);
			Assert.True(UtilsLoadScene.LoadedByUtilsLoadScene("Shop"));
			Assert.Equal(1, allLoaded);
			Assert.Single(calls);
			Assert.Equal(new[] { "OnLoaded" }, menu.GetComponent<ScreenMessages>().got);

			// OnLoaded goes to each scene once, however often all-loaded is sent.
			UtilsScene.SendAllLoaded();
			Assert.Single(menu.GetComponent<ScreenMessages>().got);
		}
		finally
		{
			UtilsLoadScene.allUtilsLoadSceneLoadedEvent -= onAll;
		}
	}

	[Fact]
	public void BroadcastTweenTo_CallsBackOnceWhenTheLastTweenEnds()
	{
		// Two panels that have a "GoalsHide" position, as the HUD holds them; the game waits on the callback.
		List<object> calls = new List<object>();
		UtilsMultiTransform[] panels = new UtilsMultiTransform[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject hide = new GameObject("GoalsHide");
			hide.transform.position = new Vector3(0, 100 * (i + 1), 0);
			panels[i] = new GameObject("Panel" + i).AddComponent<UtilsMultiTransform>();
			panels[i].transforms = new Transform[] { hide.transform };
		}
		UtilsMultiTransform.BroadcastTweenTo("GoalsHide", calls.Add, "next", 0.5f, GoEaseType.QuartOut, 1f);
		EngineLoop.Step(30);
		Assert.Empty(calls);
		EngineLoop.Step(20);

		Assert.Equal(new object[] { "next" }, calls);
		Assert.Equal(200f, panels[1].transform.position.y, 3);
		// Nobody holding the position: the caller is not left waiting.
		UtilsMultiTransform.BroadcastTweenTo("Nowhere", calls.Add, "none", 0f, GoEaseType.Linear, 1f);
		Assert.Equal(2, calls.Count);
	}
}
