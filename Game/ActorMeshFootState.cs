/// <summary>
/// Whether a foot is on the ground or in the air, for footstep effects.
/// </summary>
public enum ActorMeshFootState
{
	Planted = 0,
	Lifted = 1
}
