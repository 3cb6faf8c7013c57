/// <summary>
/// Gift that reads three trait def ids, then a favorite toy and a favorite food def id, after the
/// base fields.
/// </summary>
public class PetGiftInfo : GiftInfo
{
	public string trait1DefId;

	public string trait2DefId;

	public string trait3DefId;

	public string favoriteToyDefId;

	public string favoriteFoodDefId;

	public override void Read(string[] inData, ref int inStartIndex)
	{
		base.Read(inData, ref inStartIndex);
		trait1DefId = inData[inStartIndex++];
		trait2DefId = inData[inStartIndex++];
		trait3DefId = inData[inStartIndex++];
		favoriteToyDefId = inData[inStartIndex++];
		favoriteFoodDefId = inData[inStartIndex++];
	}
}
