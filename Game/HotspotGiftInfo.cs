/// <summary>
/// Hotspot gift that reads the four shared color def ids; its def comes from the den accessory
/// chart.
/// </summary>
public class HotspotGiftInfo : FourColorGiftInfo
{
}
