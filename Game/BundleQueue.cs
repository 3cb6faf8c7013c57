/// <summary>
/// Download queues; a lower value is served first while it holds bundles.
/// </summary>
public enum BundleQueue
{
	HighPriority,
	UI,
	Default,
	AvatarNetworkMesh,
	AvatarNetworkAcc,
	AvatarNetworkAnim,
	DenItemMesh,
	DenItemData
}
