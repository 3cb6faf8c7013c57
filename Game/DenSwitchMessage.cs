/// <summary>
/// Looks up the den def named in field 2 in DenChartData and parses the inventory id from field 3.
/// </summary>
public class DenSwitchMessage : XtMessage, IInventoryIDMessage
{
	public DenSwitchMessage(string[] inData) : base(inData, true)
    {
		DenRoomDef = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(inData[2]);
		InventoryID = int.Parse(inData[3]);
	}

	public DenDef DenRoomDef { get; private set; }
	public int InventoryID { get; private set; }
}
