/// <summary>
/// Parses one gift from a server string array, advancing a shared ref index as each field is
/// consumed. Create reads an inventory type, picks the matching subclass, sets the type and only
/// then calls Read, because Read's def lookup depends on that type. Read takes the item def id,
/// gift id, sender type, sender id and item inventory id in that order. It then fetches the item's
/// def from the chart for that type; hotspots use the den accessory chart and unlisted types get a
/// null def. A gift counts as redeemed once its item inventory id is positive.
/// </summary>
public class GiftInfo
{
	public InventoryType itemInvType { get; protected set; }

	public string itemDefId { get; protected set; }

	public int id { get; protected set; }

	public GiftFromType fromType { get; protected set; }

	public int fromId { get; protected set; }

	public int itemInvId { get; set; }

	public bool isRedeemed => itemInvId > 0;

	public BaseDef itemDef { get; protected set; }

	public GiftInfo()
	{
	}

	public GiftInfo(string[] inData, ref int inStartIndex)
	{
		Read(inData, ref inStartIndex);
	}

	/// <summary>
	/// Example: called with index 4, the type is read at 4 and the base fields at 5 to 9. For a
	/// four-color gift the colors are read at 10 to 13, leaving the index at 14.
	/// </summary>
	public static GiftInfo Create(string[] inData, ref int inStartIndex)
	{
		GiftInfo giftInfo = null;
		InventoryType inventoryType = (InventoryType)int.Parse(inData[inStartIndex++]);
		switch (inventoryType)
		{
		case InventoryType.AvatarAccessory:
			giftInfo = new ClothingGiftInfo();
			break;
		case InventoryType.DenAccessory:
			giftInfo = new DenItemGiftInfo();
			break;
		case InventoryType.Hotspot:
			giftInfo = new HotspotGiftInfo();
			break;
		case InventoryType.Currency:
			giftInfo = new CurrencyGiftInfo();
			break;
		case InventoryType.Pet:
			giftInfo = new PetGiftInfo();
			break;
		default:
			giftInfo = new GiftInfo();
			break;
		}
		if (giftInfo != null)
		{
			giftInfo.itemInvType = inventoryType;
			giftInfo.Read(inData, ref inStartIndex);
		}
		return giftInfo;
	}

	public virtual void Read(string[] inData, ref int inStartIndex)
	{
		itemDefId = inData[inStartIndex++];
		id = int.Parse(inData[inStartIndex++]);
		fromType = (GiftFromType)int.Parse(inData[inStartIndex++]);
		fromId = int.Parse(inData[inStartIndex++]);
		itemInvId = int.Parse(inData[inStartIndex++]);
		switch (itemInvType)
		{
		case InventoryType.AvatarAccessory:
			itemDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(itemDefId);
			break;
		case InventoryType.DenAccessory:
			itemDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(itemDefId);
			break;
		case InventoryType.Hotspot:
			itemDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(itemDefId);
			break;
		case InventoryType.DenRoom:
			itemDef = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(itemDefId);
			break;
		case InventoryType.Avatar:
			itemDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(itemDefId);
			break;
		case InventoryType.EBook:
			itemDef = ChartDataObject<EBookDef, EBookChartData>.GetDefWithDefID(itemDefId);
			break;
		case InventoryType.DenAudio:
			itemDef = ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefWithDefID(itemDefId);
			break;
		case InventoryType.Pet:
			itemDef = ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID(itemDefId);
			break;
		default:
			itemDef = null;
			break;
		}
	}
}
