using System;
using System.IO;
using UnityEngine;

// The ride as the game's classes drive it (power-ups, coins, the ragdoll, endless mode), in a level
// scene built by the test, with the engine values physics would produce set by the test.
[Collection("Engine")]
public class RideGameTests
{
	public RideGameTests()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "ridegame-" + Guid.NewGuid().ToString("N")));
		TDPlayerPrefs.filename = Path.Combine(Application.persistentDataPath, "TDPlayerPrefs.dat");
		TDPlayerPrefs.DeleteAll();
		Time.timeScale = 1f;
	}

	// The level scene's power-up manager with the four power-ups.
	internal static TFPowerUpManager PowerUps()
	{
		GameObject go = new GameObject("PowerUps");
		go.SetActive(false);
		TFPowerUpManager mgr = go.AddComponent<TFPowerUpManager>();
		for (int i = 0; i < mgr.powerUps.Length; i++)
		{
			mgr.powerUps[i] = new TFPowerUpManager.PowerUpDefinition { type = (TFPowerUpBase.powerUpType)i, cost = 100 };
		}
		go.SetActive(true);
		return TFPowerUpManager.Instance;
	}

	[Fact]
	public void PowerUp_SlowMo_SlowsTimeWhileHeld_AndChargesOneOwnedOnce()
	{
		// An equipped slow-mo on the bike; the owned count goes down on its first use only.
		PowerUps().RewardPowerUps(TFPowerUpBase.powerUpType.slowmo, 2);
		CarControl bike = RideTests.Bike();
		TFPowerUpSlowMo slowMo = bike.gameObject.AddComponent<TFPowerUpSlowMo>();
		slowMo.Activate(true);
		EngineLoop.Step(1);

		slowMo.PowerUpBtnPressed();
		Assert.True(Time.timeScale < 1f);
		Assert.Equal(1, TFPowerUpManager.Instance.GetNumPowerUpsOwned(TFPowerUpBase.powerUpType.slowmo));
		EngineLoop.Step(10);
		slowMo.PowerUpBtnReleased();
		Assert.Equal(1f, Time.timeScale);
		slowMo.PowerUpBtnPressed();
		Assert.Equal(1, TFPowerUpManager.Instance.GetNumPowerUpsOwned(TFPowerUpBase.powerUpType.slowmo));

		// Held until the tank is empty, time comes back to normal; a pick-up refills it.
		EngineLoop.Step(200);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(slowMo.CanBeUsed());
		slowMo.ReFuel();
		Assert.True(slowMo.CanBeUsed());
		slowMo.Stop();
	}

	[Fact]
	public void PowerUp_Rocket_FiresAShortBurstOnEachTap()
	{
		PowerUps().RewardPowerUps(TFPowerUpBase.powerUpType.rocket, 1);
		CarControl bike = RideTests.Bike();
		CarVisuals visuals = bike.gameObject.AddComponent<CarVisuals>();
		visuals.rocket = new GameObject("RocketFlame").AddComponent<ParticleSystem>();
		TFPowerUpRocket rocket = bike.gameObject.AddComponent<TFPowerUpRocket>();
		EngineLoop.Step(1);

		// Each tap lights the flame for a moment; one power-up is spent for the run.
		for (int tap = 0; tap < 2; tap++)
		{
			rocket.PowerUpBtnPressed();
			rocket.PowerUpBtnReleased();
			Assert.True(visuals.rocket.isPlaying);
			EngineLoop.Step(30);
			Assert.False(visuals.rocket.isPlaying);
		}
		Assert.Equal(0, TFPowerUpManager.Instance.GetNumPowerUpsOwned(TFPowerUpBase.powerUpType.rocket));
	}

	[Fact]
	public void PowerUp_Stabilize_KeepsTheBikeFlat_OncePerRun()
	{
		PowerUps().RewardPowerUps(TFPowerUpBase.powerUpType.stabalize, 1);
		CarControl bike = RideTests.Bike();
		TFBikeRotation rotation = bike.gameObject.AddComponent<TFBikeRotation>();
		TFPowerUpStabilize stabilize = bike.gameObject.AddComponent<TFPowerUpStabilize>();
		EngineLoop.Step(1);
		float defaultDrag = bike.rigidbody.angularDrag;
		bike.rigidbody.angularVelocity = new Vector3(0, 0, 5);

		stabilize.PowerUpBtnPressed();
		Assert.Equal(0, TFPowerUpManager.Instance.GetNumPowerUpsOwned(TFPowerUpBase.powerUpType.stabalize));
		EngineLoop.Step(2);
		Assert.True(rotation.stabalize);
		Assert.Equal(2f, bike.rigidbody.angularDrag);
		Assert.False(stabilize.PowerUpExpired());

		// Once the spin has died down the bike rotation lets go; the power-up is spent.
		bike.rigidbody.angularVelocity = Vector3.zero;
		EngineLoop.Step(2);
		Assert.False(rotation.stabalize);
		Assert.Equal(defaultDrag, bike.rigidbody.angularDrag);
		Assert.True(stabilize.PowerUpExpired());
		Assert.False(stabilize.CanBeUsed());
	}

	[Fact]
	public void EndlessCoin_CollectedOnceByTheBike_GoesToThePayout()
	{
		// A coin the terrain placed, touched by the bike (layer 30).
		int events = 0;
		EndlessCoins.CoinCollected listener = () => events++;
		EndlessCoins.CoinCollectedEvent += listener;
		try
		{
			GameObject coin = new GameObject("Coin");
			coin.AddComponent<SphereCollider>().isTrigger = true;
			coin.AddComponent<EndlessCoins>();
			coin.SendMessage("Reset", 0.5f);
			Collider bikeCollider = RideTests.Bike().collider;
			int before = FEResultsScreen.Instance.GetNumCoinsPickedUp();

			coin.SendMessage("OnTriggerEnter", bikeCollider);
			coin.SendMessage("OnTriggerEnter", bikeCollider);
			Assert.Equal(before + 1, FEResultsScreen.Instance.GetNumCoinsPickedUp());
			Assert.Equal(1, events);
			Assert.Equal(Vector3.zero, coin.transform.localScale);

			// Re-used by the terrain, it can be collected again; other layers don't collect it.
			coin.SendMessage("Reset", 0.5f);
			coin.SendMessage("OnTriggerEnter", RideTests.Block("Rock", Vector3.zero, Vector3.one));
			Assert.Equal(1, events);
			coin.SendMessage("OnTriggerEnter", bikeCollider);
			Assert.Equal(2, events);
		}
		finally
		{
			EndlessCoins.CoinCollectedEvent -= listener;
		}
	}

	[Fact]
	public void DebugButton_TogglesTheBikesTelemetry()
	{
		// The debug button shows the bike's speed and acceleration on its telemetry display.
		CarControl bike = RideTests.Bike();
		CarTelemetry telemetry = bike.gameObject.AddComponent<CarTelemetry>();
		telemetry.display = new GameObject("Telemetry").AddComponent<TextMesh>();
		GameObject button = new GameObject("DebugButton");
		button.AddComponent<FEDebugControl>();
		EngineLoop.Step(1);
		Assert.Equal(string.Empty, telemetry.display.text);

		button.SendMessage("OnRelease", null);
		bike.rigidbody.velocity = new Vector3(10, 0, 0);
		EngineLoop.Step(1);
		Assert.Equal(22.37f, telemetry.GetSpeedMPH(), 2);
		Assert.StartsWith("22.4 mph", telemetry.display.text);
		EngineLoop.Step(1);
		Assert.Equal(0f, telemetry.GetAcceleration());

		button.SendMessage("OnRelease", null);
		EngineLoop.Step(1);
		Assert.Equal(string.Empty, telemetry.display.text);
	}

	[Fact]
	public void Throttle_FollowsTheFingerDraggedUp_UntilLifted()
	{
		// The rev counter's throttle under the GUI camera (one world unit a pixel, centred).
		TestScene.TouchInput();
		GameObject pedal = new GameObject("Throttle");
		pedal.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		TFThrottle throttle = pedal.AddComponent<TFThrottle>();
		throttle.dragDistance = 200f;

		for (int y = 0; y <= 100; y += 20)
		{
			Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(640, 360 + y), phase = TouchPhase.Moved } };
			EngineLoop.Step(1);
		}
		Assert.True(throttle.IsDragging());
		Assert.Equal(0.5f, throttle.GetThrottle(), 2);

		// Reseeded by the rev counter, it carries on from there; lifting the finger lets go.
		throttle.SetThrottle(0.2f);
		Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(640, 360 + 140), phase = TouchPhase.Moved } };
		EngineLoop.Step(1);
		Assert.Equal(0.4f, throttle.GetThrottle(), 2);
		Input.touches = new Touch[0];
		EngineLoop.Step(1);
		Assert.False(throttle.IsDragging());
		throttle.Reset();
		Assert.Equal(0f, throttle.GetThrottle());
	}

	[Fact]
	public void RagdollHeadInTheSea_Floats()
	{
		// The ragdoll's head falls into the sea: TFOcean makes it float.
		GameObject sea = new GameObject("Sea");
		sea.AddComponent<BoxCollider>().size = new Vector3(100, 10, 10);
		sea.transform.position = new Vector3(0, -5, 0);
		TFOcean ocean = sea.AddComponent<TFOcean>();
		ocean.waterSplashPrefab = ocean.smallSplashPrefab = ocean.steamPrefab = new GameObject("Splash");
		GameObject head = new GameObject("Head");
		head.AddComponent<SphereCollider>();
		head.AddComponent<Rigidbody>().velocity = new Vector3(0, -10, 0);
		head.AddComponent<TFRagdollHead>();
		head.transform.position = new Vector3(0, -3, 0);
		EngineLoop.Step(1);

		sea.SendMessage("OnTriggerEnter", head.collider);
		BuoyancyForBike buoyancy = head.GetComponent<BuoyancyForBike>();
		Assert.NotNull(buoyancy);
		Assert.Equal(-1.5f, buoyancy.waterLevel, 3);
		EngineLoop.Step(60);
		Assert.True(head.rigidbody.velocity.magnitude < 1f);
	}

	[Fact]
	public void RagdollHead_ReportsTheDropOnce_AndStopsFallingWhenStill()
	{
		GameObject head = new GameObject("Head");
		head.AddComponent<Rigidbody>().velocity = new Vector3(0, -8, 0);
		TFRagdollHead ragdollHead = head.AddComponent<TFRagdollHead>();
		float dropped = -1f;
		int calls = 0;
		TFRagdollHead.RagdollLanded listener = d => { dropped = d; calls++; };
		TFRagdollHead.RagdollLandedEvent += listener;
		try
		{
			head.transform.position = new Vector3(0, 12, 0);
			ragdollHead.SetStartFallPosition();
			head.transform.position = new Vector3(3, 2, 0);
			head.SendMessage("OnCollisionEnter", new Collision());
			head.SendMessage("OnCollisionEnter", new Collision());
			Assert.Equal(1, calls);
			Assert.Equal(10f, dropped, 3);

			EngineLoop.Step(20);
			Assert.False(ragdollHead.HasStoppedFalling());
			head.rigidbody.velocity = Vector3.zero;
			EngineLoop.Step(40);
			Assert.True(ragdollHead.HasStoppedFalling());

			ragdollHead.Reset();
			Assert.False(ragdollHead.HasStoppedFalling());
		}
		finally
		{
			TFRagdollHead.RagdollLandedEvent -= listener;
		}
	}
}
