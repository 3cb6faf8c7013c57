/// <summary>
/// Reads every field from index 2 to the end as a deleted message id.
/// </summary>
public class JagDeleteXtMessage : XtMessage
{
    public JagDeleteXtMessage(string[] inData)
        : base(inData, true)
    {
        int i = 2;
        // With 5 fields, count is 3 and the ids come from indices 2, 3 and 4.
        int count = inData.Length - i;
        this.DeletedMessageIDs = new int[count];
        for (int j = 0; j < count; j++)
        {
            this.DeletedMessageIDs[j] = int.Parse(inData[i++]);
        }
        // Success depends only on the first id being nonzero.
        this.Success = (this.DeletedMessageIDs[0] != 0);
    }

    public bool Success { get; private set; }

    public int[] DeletedMessageIDs { get; private set; }
}
