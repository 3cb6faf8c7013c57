/// <summary>
/// Reads two flags, each true only when exactly "1": loot at index 2 and gem tree at index 3.
/// </summary>
public class PackLootAvailableMessage : XtMessage
{
    public PackLootAvailableMessage(string[] data)
        : base(data, true)
    {
        this.LootAvailable = (data[2] == "1");
        this.GemTreeAvailable = (data[3] == "1");
    }

    public bool LootAvailable { get; private set; }

    public bool GemTreeAvailable { get; private set; }
}
