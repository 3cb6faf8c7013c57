/// <summary>
/// Kind of one "au" node; its number is the first field of the node on the wire.
/// </summary>
public enum AvatarUpdateType
{
	InitPosition = 0,
	Move = 1,
	Rotate = 2,
	Action = 3,
	Slide = 4,
	SlideAction = 5,
	Teleporter = 6,
	ActionSlide = 7,
	Position = 8,
	Destroy = 9
}
