/*
 * Reads a flag at field 2, then reads the remaining fields in groups of five: inventory id, added
 * flag, perch index, ISS user id and pet inventory id. Each group becomes a
 * DenPetPerchStateMessage, and every entry receives the field 2 flag as its IsTeleport value.
 */
using System.Collections.Generic;

public class DenPetPerchStatesMessage : XtMessage
{
	public DenPetPerchStatesMessage(string[] inData) : base(inData, true)
    {
        bool inAssignedMode = (inData[2] == "1");
        PerchInfos = new List<DenPetPerchStateMessage>();
        int i = 3;
        // Fields must come in complete groups of five; a partial group reads past the end of the
        // array and throws.
        while (i < inData.Length)
        {
            int inventoryID = int.Parse(inData[i++]);
            bool added = inData[i++] == "1" ? true : false;
            int perchIndex = int.Parse(inData[i++]);
            int issUserId = int.Parse(inData[i++]);
            int invId = int.Parse(inData[i++]);

            PerchInfos.Add(new DenPetPerchStateMessage(inventoryID, added, perchIndex, issUserId, invId, inAssignedMode));
        }
    }

	public List<DenPetPerchStateMessage> PerchInfos { get; private set; }
}
