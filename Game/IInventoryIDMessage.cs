/// <summary>
/// Read-only access to the inventory ID that a message carries.
/// </summary>
public interface IInventoryIDMessage
{
	int InventoryID { get; }
}
