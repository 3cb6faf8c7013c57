/*
 * Holds one avatar's appearance fields. Parse fills them from a string array, reading in a fixed
 * order and advancing the caller's cursor.
 */
using UnityEngine;

/// <summary>
/// Avatar Item Class
/// </summary>
public class AvatarAppearanceInfo
{
	public AvatarAppearanceInfo()
	{
	}

    public int          invId               { get; private set; }
    public string       defId               { get; private set; }
    public string       nameData            { get; private set; }
    public string       colorBody1DefId     { get; private set; }
    public string       colorBody2DefId     { get; private set; }
    public string       colorPatternDefId   { get; private set; }
    public string       colorEyeDefId       { get; private set; }
    public string       patternDefId        { get; private set; }
    public string       eyeDefId            { get; private set; }
    public bool         hasEyelashes        { get; private set; }

    /// <summary>
    /// Reads ten entries in a row from index and leaves index just past them, so several records
    /// can be parsed one after another from one array. For example, index 5 on entry becomes 15.
    /// The second entry goes through int.Parse, which throws if it is not an integer, and an array
    /// that is too short throws an index error.
    /// </summary>
    public static AvatarAppearanceInfo Parse(string[] inData, ref int index)
    {
        AvatarAppearanceInfo info = new AvatarAppearanceInfo();
        info.defId =            inData[index++];
        info.invId =            int.Parse(inData[index++]);
        info.nameData =         inData[index++];
        info.colorBody1DefId =  inData[index++];
        info.colorBody2DefId =  inData[index++];
        info.colorPatternDefId =inData[index++];
        info.colorEyeDefId =    inData[index++];
        info.patternDefId =     inData[index++];
        info.eyeDefId =         inData[index++];
        // Only the exact string "1" gives true. "0", "true" or an empty string all give false.
        info.hasEyelashes =     inData[index++] == "1";
        return info;
    }
}
