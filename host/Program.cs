// The start: does the engine's part for the game's first scene. It creates the scene's root objects
// with the game's boot components on them (fields set as the scene sets them), runs frames until the
// front end has loaded or a frame limit passes, and ends. Debug output is the engine log (stdout).
using System;
using System.IO;
using ScoreServer;
using UnityEngine;

static class Program
{
	// The front end, which the splash loads; the game loads it elsewhere as UtilsHistory.GetSceneName("MainMenu").
	const string FrontEnd = "MainMenu";
	const int FrameLimit = 600;
	static SplashScreen splashScreen;

	static int Main()
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_PATH")))
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-data"));
		}
		using (ScoreServerStandIn server = new ScoreServerStandIn())
		{
			server.Start();
			// The host name of the game's score server (UServerConnectionBase.serverURL).
			server.ServeHost("scores.example");
			Debug.Log("Score server stand-in on 127.0.0.1:" + server.Port);

			GameObject[] roots = CreateFirstScene();
			// As a scene load does: every object exists before the first Awake.
			foreach (GameObject root in roots)
			{
				root.SetActive(true);
			}

			EngineLoop.Step(1);
			Debug.Log(splashScreen != null && splashScreen.gameObject.activeInHierarchy ? "Splash shown" : "No splash");
			int frame = 1;
			while (frame < FrameLimit && !Application.LoadedScenes.Contains(FrontEnd))
			{
				EngineLoop.Step(1);
				frame++;
			}
			EngineLoop.Step(30);
			bool loaded = Application.LoadedScenes.Contains(FrontEnd);
			Debug.Log(loaded ? "Front end " + FrontEnd + " loaded after " + frame + " frames" : "Front end not loaded after " + frame + " frames");
			return loaded ? 0 : 1;
		}
	}

	static GameObject NewRoot(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static GameObject NewChild(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static GameObject[] CreateFirstScene()
	{
		GameObject renrivanTF = NewRoot("RenrivanTF");
		renrivanTF.AddComponent<RenrivanTF>();
		GameObject renrivanGame = NewRoot("RenrivanGame");
		renrivanGame.AddComponent<RenrivanGame>();
		GameObject startup = NewRoot("TFStartup");
		startup.AddComponent<TFStartup>();
		GameObject advertising = NewRoot("InitAdvertising");
		advertising.AddComponent<InitAdvertising>();

		GameObject first = NewRoot("FirstScene");
		first.AddComponent<FirstScene>();

		GameObject splash = NewRoot("SplashScreen");
		splashScreen = splash.AddComponent<SplashScreen>();
		splashScreen.loadScene = FrontEnd;
		splashScreen.smallFont = NewChild("SmallFont", splash).AddComponent<CCText>();
		splashScreen.message = NewChild("Message", splash).AddComponent<CCText>();
		splashScreen.notSupported = NewChild("NotSupported", splash);
		splashScreen.notSupportedReason = NewChild("Reason", splashScreen.notSupported).AddComponent<CCText>();
		splashScreen.normalLogo = NewChild("NormalLogo", splash);
		splashScreen.endlessLogo = NewChild("EndlessLogo", splash);

		return new GameObject[] { renrivanTF, renrivanGame, startup, advertising, first, splash };
	}
}
