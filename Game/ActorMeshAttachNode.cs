/// <summary>
/// Named nodes of an actor model. Each name is the node's name in the model; values run 0, 1, 2 ...
/// without gaps because ActorMesh indexes its node array by value (10 is the chat bubble node, 11
/// the persistent emote node).
/// </summary>
public enum ActorMeshAttachNode
{
	Head = 0,
	Face = 1,
	Back = 2,
	Neck = 3,
	Tail = 4,
	Hip = 5,
	Balloon = 6,
	LFoot_Accessory_Attach = 7,
	RFoot_Accessory_Attach = 8,
	LargeBackpack = 9,
	ChatBubble = 10,
	PersistentEmote = 11,
	SmallBackpack = 12
}
