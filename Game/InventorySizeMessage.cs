/// <summary>
/// Reads an inventory type from entry 2 and its new size from entry 3.
/// </summary>
public class InventorySizeMessage : XtMessage
{
	public InventoryType InventoryType { get; private set; }

	public int NewInventorySize { get; private set; }

	public InventorySizeMessage(string[] inData)
		: base(inData)
	{
		int index = 2;
		InventoryType = (InventoryType)int.Parse(inData[index++]);
		NewInventorySize = int.Parse(inData[index++]);
	}
}
