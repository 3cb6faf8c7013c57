/// <summary>
/// How long an accessory stays shown as detail is dropped (AvatarAccessoryDef column LODPriority).
/// </summary>
public enum ActorMeshAccessoryLODPriority
{
	Always = 0,
	High = 1,
	Low = 2
}
