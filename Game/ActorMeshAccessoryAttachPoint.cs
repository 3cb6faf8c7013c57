/// <summary>
/// The body slot an accessory occupies (AvatarAccessoryDef columns AttachPoint, AttachPoint2, AttachPoint3).
/// None marks an unused second or third slot; All stands for every slot when clearing.
/// </summary>
public enum ActorMeshAccessoryAttachPoint
{
	None = 0,
	Head = 1,
	Face = 2,
	Neck = 3,
	Back = 4,
	Tail = 5,
	Feet = 6,
	All = 100
}
