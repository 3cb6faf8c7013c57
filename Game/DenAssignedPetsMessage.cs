/// <summary>
/// Reads a count at field 2, then has each DenAssignedPetItemState parse its own fields through the
/// shared cursor i, so each one starts where the previous one stopped.
/// </summary>
public class DenAssignedPetsMessage : XtMessage
{
    public DenAssignedPetsMessage(string[] inData) : base(inData, true)
    {
        int i = 2;
        int count = int.Parse(inData[i++]);
        States = new DenAssignedPetItemState[count];

        for (int j = 0; j < count; j++)
        {
            States[j] = new DenAssignedPetItemState(inData, ref i);
        }
    }

    public DenAssignedPetItemState[] States { get; private set; }
}
