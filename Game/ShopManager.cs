/// <summary>
/// Keeps the local user's inventory limits in sync with the server. While the manager is alive, it
/// listens on "Network.$is" and copies each message's new size into the matching maximum on
/// UserInfo.Me, chosen by inventory type. MStart and MOnDestroy must register and remove the same
/// channel and handler so no stale callback remains.
/// </summary>
public class ShopManager : SingletonManagerBase<ShopManager>
{
	public override void MStart()
	{
		base.MStart();
		CoreMessageManager.AddListener<InventorySizeMessage>("Network.$is", OnInventorySizeUpdate);
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		CoreMessageManager.RemoveListener<InventorySizeMessage>("Network.$is", OnInventorySizeUpdate);
	}

	private void OnInventorySizeUpdate(InventorySizeMessage inMsg)
	{
		int newInventorySize = inMsg.NewInventorySize;
		switch (inMsg.InventoryType)
		{
		case InventoryType.Pet:
			UserInfo.Me.MaxPets = newInventorySize;
			break;
		case InventoryType.AvatarAccessory:
			UserInfo.Me.MaxClothingItems = newInventorySize;
			break;
		case InventoryType.DenAccessory:
			UserInfo.Me.MaxDenItems = newInventorySize;
			break;
		case InventoryType.Avatar:
			UserInfo.Me.MaxAvatars = newInventorySize;
			break;
		case InventoryType.DenAudio:
			UserInfo.Me.MaxDenAudio = newInventorySize;
			break;
		case InventoryType.DenRoom:
			UserInfo.Me.MaxDenRooms = newInventorySize;
			break;
		}
		// This is sent after every message, even when the type matches no case and no limit
		// changed.
		CoreMessageManager.SendMessageOld("OnInventorySizeUpdated");
	}
}
