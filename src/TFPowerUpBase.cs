using UnityEngine;

/// <summary>
/// Base for every power-up; the manager and the pick-ups work through these overrides.
/// </summary>
public abstract class TFPowerUpBase : MonoBehaviour {

	/// <summary>
	/// The numeric values index powerUpNames, so their order must match that array.
	/// </summary>
	public enum powerUpType
	{
		magnet = 0,
		slowmo,
		rocket,
		stabalize,
		
		max,
	};
	
	public enum btnAvailability
	{
		none = 0,
		always,
		fromRamp,
		fromJump,
	}
	
	/// <summary>
	/// Indexed by powerUpType, in enum order; max reads slot 4.
	/// </summary>
	private static string[] powerUpNames = {"Title_Magnet", "Title_Slowmo", "Title_Rocket", "Title_Stabalize", "Title_Parachute", "Title_Memory"};

	// Use this for initialization
	void Start () {
	
	}
		
	// Update is called once per frame
	void Update () {
	
	}
	
	public static string GetPowerUpString(powerUpType powerUp) {
		return Language.Get( powerUpNames[(int)powerUp] );	
	}
	
	/// <summary>
	/// The progress defaults suit power-ups with no gauge.
	/// </summary>
	public virtual bool PowerUpExpired() { return false; } // Defaults to powerups having infinite life 
	public virtual bool DisplayProgress() { return false; }
	public virtual float GetProgress() { return 0.0f; }
	
	public virtual void Stop() {}
	
	// helper functions for calling application code to do stuff to the PowerUp
	public abstract powerUpType GetPowerUpType();
	public abstract void Reset();
	public abstract void PowerUpBtnPressed();
	public abstract void PowerUpBtnReleased();
	public abstract bool IsOneShotOnly();
	public abstract btnAvailability GetAvailability();
    public abstract void RiderCrashed();
	
	/// <summary>
	/// Activate and IsActivated only keep this flag; subclasses decide what it means.
	/// </summary>
	private bool powerUpActive = false;
	
	public virtual void Activate( bool activate ) {
		powerUpActive = activate;
	}
	
	public virtual bool IsActivated() {
		return powerUpActive;
	}
		
	public virtual void ReFuel() {}

    public virtual bool CanBeUsed() { return true; }
}
