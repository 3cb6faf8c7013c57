/// <summary>
/// Where a back accessory goes instead of the back node.
/// </summary>
public enum ActorMeshAlternateBackAttachPoint
{
	None = 0,
	Waist = 1,
	Balloon = 2
}
