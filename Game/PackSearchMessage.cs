/// <summary>
/// Parses a count at index 2, then that many pack records read back to back.
/// </summary>
public class PackSearchMessage : XtMessage
{
    public PackSearchMessage(string[] data)
        : base(data, true)
    {
        int index = 2;
        this.Packs = new PackInfo[int.Parse(data[index++])];
        for (int i = 0; i < this.Packs.Length; i++)
        {
            // Each PackInfo moves the shared index past its own record.
            this.Packs[i] = new PackInfo(data, ref index);
        }
    }

    public PackInfo[] Packs { get; private set; }
}
