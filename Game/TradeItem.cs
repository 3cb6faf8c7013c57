
/// <summary>
/// TradeItem flattens an owned purchased item into a type tag, a def id, an inventory id and up to
/// four color ids. CreateFromInfo chooses the tag from the runtime type. It checks ClothingInfo
/// first, then DenAccessoryInfo, then DenAudioItemInfo. Any other type keeps the enum default and
/// null colors. ShopItem holds only a numeric def id.
/// </summary>
public class TradeItem
{
    public int invId;
    public TradeItemType type;
    public string defId;
    public string color1DefID;
    public string color2DefID;
    public string color3DefID;
    public string color4DefID;

    public TradeItem()
    {
    }

	public TradeItem(TradeItemType inType, string inDefID, int inInvId, string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID)
    {
        type = inType;
        defId = inDefID;
        invId = inInvId;
        color1DefID = inColor1DefID;
        color2DefID = inColor2DefID;
        color3DefID = inColor3DefID;
        color4DefID = inColor4DefID;
    }

	public static TradeItem CreateFromInfo(PurchasedItemInfo inInfo)
    {
        TradeItem result = new TradeItem();
        // inInfo.def must be set, or reading defID here throws before any type check runs.
        result.defId = inInfo.def.defID;
        result.invId = inInfo.invId;
        
        ClothingInfo clothingInfo = inInfo as ClothingInfo;
        DenAccessoryInfo denInfo = inInfo as DenAccessoryInfo;
        DenAudioItemInfo audioInfo = inInfo as DenAudioItemInfo;

        if (clothingInfo != null)
        {
            // Only clothing whose def is an AvatarAccessoryDef marked as a pet accessory becomes
            // PetAccessory. All other clothing, including clothing whose def is not an
            // AvatarAccessoryDef, is tagged AvatarAccessory.
            if ((clothingInfo.def as AvatarAccessoryDef) != null && (clothingInfo.def as AvatarAccessoryDef).isPetAccessory)
            {
                result.type = TradeItemType.PetAccessory;
            }
            else
            {
                result.type = TradeItemType.AvatarAccessory;
            }
            result.color1DefID = clothingInfo.color1DefID;
            result.color2DefID = clothingInfo.color2DefID;
            result.color3DefID = clothingInfo.color3DefID;
            result.color4DefID = clothingInfo.color4DefID;
        }
        else if (denInfo != null)
        {
            result.type = TradeItemType.DenAccessory;
            result.color1DefID = denInfo.color1DefID;
            result.color2DefID = denInfo.color2DefID;
            result.color3DefID = denInfo.color3DefID;
            result.color4DefID = denInfo.color4DefID;
        }
        else if (audioInfo != null)
        {
            // Audio items carry no colors, so the four color ids stay null.
            result.type = TradeItemType.DenAudio;
        }

        return result;
    }
}

public class ShopItem
{
    public int defId;

    public ShopItem()
    {
    }
}
