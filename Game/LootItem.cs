
/// <summary>
/// Plain data holders for one prize entry and one spin result. They have public fields and no
/// behavior.
/// </summary>
public class PrizeInfo
{
    public string prizeDefId;
    public int chestIndex;
    public int chestType;
    public string chestContents;

    public PrizeInfo()
    {
    }
}

public class SpinResult
{
    public string prizeChestDefId;
    public EChestType chestType;
    public int gems;
    public int[] giftIds;

    public SpinResult()
    {            
    }
}
