/// <summary>
/// What an actor's mover is doing: walking in the world (the usual state), entering or leaving it,
/// sliding, parked on an animated transform, switching avatar, or in a hot spot.
/// </summary>
public enum ActorMoverState
{
	MoveInWorld = 0,
	WorldEnterTransition = 1,
	WorldExitTransition = 2,
	WorldExitTransitionNoSync = 3,
	SlideTransition = 4,
	Slide = 5,
	ParentedToAnimatedTransform = 6,
	Switch = 7,
	HotSpot = 8,
	Initializing = 9
}
