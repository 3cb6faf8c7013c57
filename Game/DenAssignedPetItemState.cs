/*
 * State of one pet assigned to a den item, stored as a flat list of strings. The order is:
 * inventory id, then a "1" or "0" in-use flag, then, only when in use, pet data, three packed
 * position values and a packed rotation. One constructor reads this format from a shared array and
 * cursor; AddToServerResponse appends to a request list, and Update copies a newer placement.
 */
using System.Collections.Generic;
using UnityEngine;

public class DenAssignedPetItemState
{
    public int invId;
    public bool inUse;
    public PetInfo petInfo;
    public Vector3 position;
    public Vector3 rotation;

    public DenAssignedPetItemState(int invId, bool inUse, PetInfo petInfo, Vector3 position, Vector3 rotation)
    {
        this.invId = invId;
        this.inUse = inUse;
        this.petInfo = petInfo;
        this.position = position;
        this.rotation = rotation;
    }

    /// <summary>
    /// The index is advanced past exactly the fields read, so the caller can go on parsing the next
    /// record from the same array.
    /// </summary>
    public DenAssignedPetItemState(string[] data, ref int index)
    {
        invId = int.Parse(data[index++]);
        inUse = data[index++] == "1";
        // When not in use, petInfo stays null and position and rotation stay zero.
        if (inUse)
        {
            petInfo = new PetInfo(data, ref index);
            short positionX = short.Parse(data[index++]);
            short positionY = short.Parse(data[index++]);
            short positionZ = short.Parse(data[index++]);
            // Positions arrive as shorts and are turned into floats by DenItemState, the inverse
            // of what AddToServerResponse writes.
            position = new Vector3(DenItemState.PositionShortToFloat(positionX), DenItemState.PositionShortToFloat(positionY), DenItemState.PositionShortToFloat(positionZ));
            rotation = DenItemState.UnpackRotation(int.Parse(data[index++]));
        }
    }

    /// <summary>
    /// Writes the pet info's inventory id rather than the invId field when pet info is present,
    /// and writes no pet info fields.
    /// </summary>
    public void AddToServerResponse(ref List<string> request)
    {
        request.Add(petInfo != null ? petInfo.invId.ToString() : invId.ToString());
        request.Add(inUse ? "1" : "0");
        if (inUse)
        {
            request.Add(DenItemState.PositionFloatToShort(position.x).ToString());
            request.Add(DenItemState.PositionFloatToShort(position.y).ToString());
            request.Add(DenItemState.PositionFloatToShort(position.z).ToString());
            request.Add(DenItemState.PackRotation(rotation).ToString());
        }
    }

    /// <summary>
    /// Only the placement is copied; invId, inUse and petInfo keep their current values.
    /// </summary>
    public void Update(DenAssignedPetItemState newState)
    {
        position = newState.position;
        rotation = newState.rotation;
    }

}
