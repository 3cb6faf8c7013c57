/// <summary>
/// Copies the room name, def id, display name and display name def id from fields 2 to 5 as
/// strings, and field 6 sets RoomIsMinigame unless it is "0". Field 7 is optional: with eight or
/// more entries it is parsed as a LanguageId, otherwise Language is the enum's default value.
/// </summary>
public class BuddyRoomMessage : XtMessage {

    public BuddyRoomMessage(string[] inData) : base(inData, true) {

        RoomName = inData [2];
        RoomDefId = inData [3];
        RoomDisplayName = inData [4];
        RoomDisplayNameDefID = inData [5];
        RoomIsMinigame = (inData[6] != "0");
        Language = inData.Length > 7 ? (LanguageId)int.Parse(inData[7]) : default(LanguageId);
    }

    public string RoomName { get; private set; }
    public string RoomDefId { get; private set; }
    public string RoomDisplayName { get; private set; }
    public string RoomDisplayNameDefID { get; private set; }
    public bool RoomIsMinigame { get; private set; }
    public LanguageId Language { get; private set; }

}
