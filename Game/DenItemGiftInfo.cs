/// <summary>
/// Den accessory gift that reads the four shared color def ids.
/// </summary>
public class DenItemGiftInfo : FourColorGiftInfo
{
}
