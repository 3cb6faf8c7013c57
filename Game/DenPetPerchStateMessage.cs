/// <summary>
/// Holds one perch change built by the caller rather than parsed from fields. The tag is set once
/// in the constructor. It is usually IssUserId as text, but when IssUserId equals
/// DenXtHandler.ASSIGNED_PERCH_USER_ID it becomes "invId" plus the pet inventory id, for example
/// "invId42". In that case entries are tagged per pet instead of per user.
/// </summary>
public class DenPetPerchStateMessage : Message, ITaggedMessage
{
    private string _tag = string.Empty;

    public DenPetPerchStateMessage(int inInventoryId, bool inAdded, int inPerchIndex, int inIssUserId, int inPetInventoryId, bool inIsTeleport)
    {
        InventoryId = inInventoryId;
        Added = inAdded;
        PerchIndex = inPerchIndex;
        IssUserId = inIssUserId;
        PetInventoryId = inPetInventoryId;
        IsTeleport = inIsTeleport;
        _tag = (IssUserId != DenXtHandler.ASSIGNED_PERCH_USER_ID) ? IssUserId.ToString() : "invId" + PetInventoryId.ToString();
    }

    public string GetTag()
    {
        return _tag;
    }

    public int InventoryId { get; private set; }
    public bool Added { get; private set; }
    public int PerchIndex { get; private set; }
    public int IssUserId { get; private set; }
    public int PetInventoryId { get; private set; }
	public bool IsTeleport { get; private set; }

}
