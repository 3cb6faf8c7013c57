/// <summary>
/// Named model nodes where foot and hand effects are attached (the name is the node's name).
/// </summary>
public enum ActorMeshFootFXNode
{
	LFoot_FX_Attach = 0,
	RFoot_FX_Attach = 1,
	LHand_FX_Attach = 2,
	RHand_FX_Attach = 3
}
