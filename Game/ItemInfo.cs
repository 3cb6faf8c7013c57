
/// <summary>
/// Item records form one class tree under ItemInfo, and each level adds its own fields. CopyInto
/// fills an existing target rather than returning a new one. Each override first calls the base
/// version, so the copy runs from the root fields outward. It then casts the target to its own type
/// and copies the fields it adds. A target whose runtime type is not at least the caller's type
/// makes that cast throw InvalidCastException.
/// </summary>
public class ItemInfo
{
    public BaseDef def;

    public ItemInfo()
    {

    }

    /// <summary>
    /// The caller supplies the target, and only def is copied at this level. Fields of subclasses
    /// without an override are not copied.
    /// </summary>
    public virtual void CopyInto(ItemInfo inCopy)
    {
        inCopy.def = def;
    }
}

public class InventoryItemInfo : ItemInfo
{
    public int invId;

    public InventoryItemInfo()
    {

    }

    public override void CopyInto(ItemInfo inCopy)
    {
        base.CopyInto(inCopy);
        // Runs after the base copy. If inCopy is a plain ItemInfo, this cast throws after def has
        // already been written.
        var copy = ((InventoryItemInfo)inCopy);
        copy.invId = invId;
    }
}

public class PurchasedItemInfo : InventoryItemInfo
{
    public int cost;

    /// <summary>
    /// Nothing is stored here: the value is read from def each time, so def must be a
    /// PurchasableDef. Otherwise the cast throws.
    /// </summary>
    public CurrencyType currency
    {
        get { return ((PurchasableDef)def).CurrencyType; }
    }

    public PurchasedItemInfo()
    {

    }

    public override void CopyInto(ItemInfo inCopy)
    {
        base.CopyInto(inCopy);
        var copy = ((PurchasedItemInfo)inCopy);
        copy.cost = cost;
    }
}

public class UserVarInfo : ItemInfo
{
    public string value;
    public double timeStamp;

    public UserVarInfo()
    {

    }
}

public class DenAccessoryInfo : PurchasedItemInfo
{
    public string color1DefID;
    public string color2DefID;
    public string color3DefID;
    public string color4DefID;

    public int portalDbUserId;
    public string portalUsername;

    public DenAccessoryInfo()
    {
    }
}

public class ClothingInfo : PurchasedItemInfo
{
    public string color1DefID;
    public string color2DefID;
    public string color3DefID;
    public string color4DefID;

    public ClothingInfo()
    {

    }

    public override void CopyInto(ItemInfo inCopy)
    {
        base.CopyInto(inCopy);
        // The four color ids are strings, so the copy shares the same string references.
        var copy = (ClothingInfo)inCopy;
        copy.color1DefID = color1DefID;
        copy.color2DefID = color2DefID;
        copy.color3DefID = color3DefID;
        copy.color4DefID = color4DefID;
    }
}

public class EyeAndPatternItemInfo : PurchasedItemInfo
{
    public EyeAndPatternItemInfo()
    {

    }
}

public class DenRoomItemInfo : PurchasedItemInfo
{
    public int audioInvId;
    public DenRoomItemInfo()
    {

    }
}

public class AvatarItemInfo : PurchasedItemInfo
{
    public AvatarItemInfo()
    {
    }
}

public class DenAudioItemInfo : PurchasedItemInfo
{
    public DenAudioItemInfo()
    {
    }
}

public class HotspotItemInfo : PurchasedItemInfo
{
    public string color1DefID;
    public string color2DefID;
    public string color3DefID;
    public string color4DefID;

    public HotspotItemInfo()
    {
    }
}

public class AchievementInfo : ItemInfo
{
    public int progress;

    public AchievementInfo()
    {

    }
}
