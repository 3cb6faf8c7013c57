/// <summary>
/// Avatar accessory gift that reads the four shared color def ids.
/// </summary>
public class ClothingGiftInfo : FourColorGiftInfo
{
}
