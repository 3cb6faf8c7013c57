/// <summary>
/// Room join destinations; None is 0, then World, Den and Hideout.
/// </summary>
public enum RoomJoinType
{
	None = 0,
	World,
	Den,
	Hideout
}
