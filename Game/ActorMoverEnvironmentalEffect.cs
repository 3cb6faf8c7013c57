/// <summary>
/// An effect the environment leaves on an avatar; sent with "aue" and carried in "ac".
/// </summary>
public enum ActorMoverEnvironmentalEffect
{
	None = 0,
	Muddy = 1
}
