/// <summary>
/// Base for gifts that carry four color def ids, read in order right after the base GiftInfo fields
/// and advancing the shared index by four.
/// </summary>
public class FourColorGiftInfo : GiftInfo
{
	public string color1DefId { get; protected set; }

	public string color2DefId { get; protected set; }

	public string color3DefId { get; protected set; }

	public string color4DefId { get; protected set; }

	public override void Read(string[] inData, ref int inStartIndex)
	{
		base.Read(inData, ref inStartIndex);
		color1DefId = inData[inStartIndex++];
		color2DefId = inData[inStartIndex++];
		color3DefId = inData[inStartIndex++];
		color4DefId = inData[inStartIndex++];
	}
}
