/// <summary>
/// How a mover picks its next position: a nav-mesh path to a tapped point, the queue of network
/// update nodes, following a target smoothly, or steering at a target.
/// </summary>
public enum ActorMoverNavType
{
	StandardPathFind = 0,
	NetworkQueue = 1,
	SmoothFollowTarget = 2,
	Targeting = 3
}
