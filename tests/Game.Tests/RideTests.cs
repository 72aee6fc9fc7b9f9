using System;
using System.IO;
using UnityEngine;

// The ride's components as the level scene holds them, with the engine values that physics would
// produce (wheel contacts, velocities, collisions) set by the test: the bike controller's rules, the
// ragdoll head, and endless mode's collectables and danger sign.
[Collection("Engine")]
public class RideTests
{
	public RideTests()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "ride-" + Guid.NewGuid().ToString("N")));
	}

	// The bike as the level scene holds it: "ScooterSteve" with its rigidbody, body collider and
	// two wheel colliders.
	internal static CarControl Bike()
	{
		GameObject go = new GameObject("ScooterSteve");
		go.layer = 30;
		go.transform.rotation = Quaternion.Euler(0, 90, 0);	// rides along +x
		go.AddComponent<Rigidbody>();
		go.AddComponent<BoxCollider>();
		CarControl bike = go.AddComponent<CarControl>();
		bike.WheelFL.wheelCollider = Wheel(go, "WheelFL", 1f);
		bike.WheelRL.wheelCollider = Wheel(go, "WheelRL", -1f);
		return bike;
	}

	static WheelCollider Wheel(GameObject bike, string name, float z)
	{
		GameObject w = new GameObject(name);
		w.transform.parent = bike.transform;
		w.transform.localPosition = new Vector3(0, -0.5f, z);
		return w.AddComponent<WheelCollider>();
	}

	// Physics' part: the wheels touch the given ground, or nothing.
	internal static void Ground(CarControl bike, Collider ground)
	{
		foreach (CarControl.Wheel w in new[] { bike.WheelFL, bike.WheelRL })
		{
			if (ground == null)
				w.wheelCollider.groundHit = null;
			else
				w.wheelCollider.groundHit = new WheelHit { collider = ground, point = w.getWheelPosition(), normal = Vector3.up };
		}
	}

	internal static Collider Block(string name, Vector3 pos, Vector3 size)
	{
		BoxCollider c = new GameObject(name).AddComponent<BoxCollider>();
		c.transform.position = pos;
		c.size = size;
		return c;
	}

	static Collision Hit(Vector3 normal, Vector3 velocity)
	{
		Collision c = new Collision();
		c.contacts = new ContactPoint[] { new ContactPoint { normal = normal } };
		c.relativeVelocity = velocity;
		return c;
	}

	[Fact]
	public void HeldBike_BrakesUntilReleased_ThenMotorDrivesTheRearWheel()
	{
		CarControl bike = Bike();
		bike.motorMax = 200f;
		bike.motorForceFactor = 1.5f;
		bike.motorPerformancePeak = 0.5f;
		bike.HoldBike();
		bike.SetRevs(0.8f);
		EngineLoop.Step(1);
		Assert.Equal(0f, bike.WheelRL.getWheelCollider().motorTorque);
		Assert.Equal(bike.holdBrakeTorque, bike.WheelRL.getWheelCollider().brakeTorque);

		// Above the performance peak the motor gives its full torque, all on the rear wheel.
		bike.ReleaseBike(0.8f);
		EngineLoop.Step(1);
		Assert.Equal(300f, bike.WheelRL.getWheelCollider().motorTorque, 3);
		Assert.Equal(0f, bike.WheelFL.getWheelCollider().motorTorque);
		Assert.Equal(0f, bike.WheelRL.getWheelCollider().brakeTorque);

		// Below the peak the torque rises with the throttle; the brakes stop the motor.
		bike.motorInput = 0.25f;
		EngineLoop.Step(1);
		Assert.Equal(150f, bike.WheelRL.getWheelCollider().motorTorque, 3);
		bike.brakeForceFactor = 2f;
		bike.ApplyBrakes();
		EngineLoop.Step(1);
		Assert.Equal(0f, bike.WheelRL.getWheelCollider().motorTorque);
		Assert.Equal(200f, bike.WheelFL.getWheelCollider().brakeTorque, 3);

		// The tyre friction is set on both wheels.
		bike.ForwardWheelFriction.grip = 2f;
		EngineLoop.Step(1);
		Assert.Equal(2f, bike.WheelFL.getWheelCollider().forwardFriction.extremumValue);
	}

	[Fact]
	public void BikeState_RunUpAirAndJump()
	{
		CarControl bike = Bike();
		Collider road = Block("Road", new Vector3(0, -1, 0), new Vector3(100, 1, 1));
		Ground(bike, road);
		bike.HoldBike();
		Assert.Equal(default(BikeState), bike.GetBikeState());
		Assert.Equal(BikeState.RUNUP, bike.GetBikeState());

		// A held bike stays on the run-up; released, a hop off the run-up is "air".
		Ground(bike, null);
		EngineLoop.Step(1);
		Assert.Equal(BikeState.RUNUP, bike.GetBikeState());
		bike.ReleaseBike(0.7f);
		EngineLoop.Step(1);
		Assert.Equal(BikeState.air, bike.GetBikeState());
		Assert.True(bike.IsBikeOffTheGround());
		Ground(bike, road);
		EngineLoop.Step(1);
		Assert.Equal(BikeState.RUNUP, bike.GetBikeState());

		// Past the end of the run-up the jump stays JUMPING in the air and on landing.
		bike.HitEndOfRunUp();
		Assert.Equal(BikeState.JUMPING, bike.GetBikeState());
		Ground(bike, null);
		EngineLoop.Step(2);
		Assert.Equal(BikeState.JUMPING, bike.GetBikeState());
		Collider landing = Block("Landing", new Vector3(50, -1, 0), new Vector3(10, 1, 1));
		Ground(bike, landing);
		EngineLoop.Step(1);
		Assert.Equal(BikeState.JUMPING, bike.GetBikeState());
		Assert.Same(landing, bike.GetLandingCollider().collider);

		// Targets are along x: positive distance before, negative past.
		bike.transform.position = new Vector3(40, 0, 0);
		Assert.False(bike.HasBikeReachedTarget(new Vector3(45, 3, 0)));
		Assert.Equal(5f, bike.GetBikeDistanceToTarget(new Vector3(45, 3, 0)), 3);
		bike.transform.position = new Vector3(46, 0, 0);
		Assert.True(bike.HasBikeReachedTarget(new Vector3(45, 3, 0)));

		// Holding the bike for a new attempt starts from the run-up again.
		bike.HoldBike();
		Assert.Equal(BikeState.RUNUP, bike.GetBikeState());
	}

	[Fact]
	public void WallHit_IsACrashThatSettlesOnItsWheels()
	{
		CarControl bike = Bike();
		bike.ReleaseBike(1f);
		bike.HitEndOfRunUp();
		bike.rigidbody.velocity = new Vector3(20, 0, 0);

		// Scraping the ground upright is no crash; a face against the travel is a wall.
		bike.SendMessage("OnCollisionEnter", Hit(Vector3.up, Vector3.zero));
		Assert.False(bike.HasBikeBailed());
		bike.SendMessage("OnCollisionEnter", Hit(new Vector3(-1, 0, 0), Vector3.zero));
		Assert.Equal(BikeState.crashingIntoWall, bike.GetBikeState());
		Assert.True(bike.HasBikeBailed());

		Ground(bike, Block("Road", new Vector3(0, -1, 0), new Vector3(100, 1, 1)));
		EngineLoop.Step(30);
		Assert.Equal(BikeState.BikeState_Crash, bike.GetBikeState());
		Assert.True(bike.HasBikeBailed());
		Assert.False(bike.HasBikeStoppedSucessfuly());
	}

	[Fact]
	public void TippedOverBodyHit_IsCrashing()
	{
		CarControl bike = Bike();
		bike.ReleaseBike(1f);
		bike.HitEndOfRunUp();
		bike.transform.rotation = Quaternion.Euler(0, 90, 150);
		bike.SendMessage("OnCollisionEnter", Hit(Vector3.up, new Vector3(0, 5, 0)));
		Assert.Equal(BikeState.crashing, bike.GetBikeState());
	}

	[Fact]
	public void ReleasedBike_StandingStill_IsStuck_AndStoppedOnItsWheels()
	{
		CarControl bike = Bike();
		Ground(bike, Block("Road", new Vector3(0, -1, 0), new Vector3(100, 1, 1)));
		bike.HoldBike();
		EngineLoop.Step(60);
		Assert.False(bike.IsBikeStuck());		// held bikes are never stuck

		bike.ReleaseBike(0.5f);
		bike.rigidbody.velocity = new Vector3(10, 0, 0);
		EngineLoop.Step(60);
		Assert.False(bike.IsBikeStuck());
		Assert.True(bike.IsBikeMovingFwd());
		Assert.False(bike.HasBikeStoppedSucessfuly());

		bike.rigidbody.velocity = Vector3.zero;
		Assert.True(bike.HasBikeStoppedSucessfuly());
		EngineLoop.Step(5);
		Assert.False(bike.IsBikeStuck());
		EngineLoop.Step(60);
		Assert.True(bike.IsBikeStuck());
	}

	[Fact]
	public void AirDrag_AppliesInTheAirOnly_UntilReset()
	{
		CarControl bike = Bike();
		bike.airDrag = 0.4f;
		bike.frictionDrag = 0.1f;
		Ground(bike, Block("Road", new Vector3(0, -1, 0), new Vector3(100, 1, 1)));
		bike.ReleaseBike(1f);
		bike.SetAirDrag(0.05f);
		EngineLoop.Step(1);
		Assert.Equal(0.1f, bike.rigidbody.drag);

		Ground(bike, null);
		EngineLoop.Step(1);
		Assert.Equal(0.05f, bike.rigidbody.drag);
		bike.ResetAirDrag();
		EngineLoop.Step(1);
		Assert.Equal(0.4f, bike.rigidbody.drag);
		Assert.Equal(0.4f, bike.GetDefaultAirDrag());
	}

	[Fact]
	public void Endless_DangerSignStandsBeforeTheNextHazardAhead()
	{
		// The "Danger Ahead" sign moves before the nearest hazard still ahead of the bike.
		CarControl bike = Bike();
		bike.transform.position = new Vector3(100, 0, 0);
		new GameObject("Behind").AddComponent<EndlessHazard>().transform.position = new Vector3(90, 0, 0);
		new GameObject("Far").AddComponent<EndlessHazard>().transform.position = new Vector3(400, 0, 0);
		new GameObject("Next").AddComponent<EndlessHazard>().transform.position = new Vector3(250, 0, 0);
		GameObject sign = new GameObject("Danger Ahead");
		sign.transform.position = new Vector3(0, 7, 0);
		EndlessDanger danger = sign.AddComponent<EndlessDanger>();
		danger.distanceBefore = 20f;
		danger.SetDangerObject();
		Assert.Equal(new Vector3(230, 7, 0), sign.transform.position);
	}
}
