/// <summary>
/// State of the bike's physics controller, as CarControl.GetBikeState() reports it (TFBike.BikeState
/// belongs to the older TFBike). RUNUP is the default state: the bike is held at the start or rides
/// the run-up.
/// </summary>
public enum BikeState
{
	RUNUP,				// held at the start, or riding the run-up
	JUMPING,			// past the end of the run-up: the jump, on the ground or in the air
	InAir,				// not reported by CarControl: the airborne part of a jump stays JUMPING
	air,				// off the ground before the end of the run-up
	crashing,			// the bike's body hit the ground while tipped over
	crashingIntoWall,	// the bike's body hit a wall ahead of it
	BikeState_Crash,	// a crashed bike that has settled back on a wheel
}
