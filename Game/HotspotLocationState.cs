/// <summary>
/// Parses one hotspot location record from a split server message, advancing the shared offset. An
/// empty slot (invId 0) uses two fields and an occupied one uses seven; for example, an occupied
/// record starting at offset 3 leaves the offset at 10.
/// </summary>
public class HotspotLocationState
{
	public string hotspotLocationDefId;
	public int invId;
	public string denItemDefId;
	public string color1DefId;
	public string color2DefId;
	public string color3DefId;
	public string color4DefId;

	public static HotspotLocationState FromServerMessage(string[] inData, ref int inOffset)
	{
		HotspotLocationState ret = new HotspotLocationState();
		ret.hotspotLocationDefId = inData[inOffset++];
		ret.invId = int.Parse(inData[inOffset++]);
		if(ret.invId != 0)
		{
			ret.denItemDefId = inData[inOffset++];
			ret.color1DefId = inData[inOffset++];
			ret.color2DefId = inData[inOffset++];
			ret.color3DefId = inData[inOffset++];
			ret.color4DefId = inData[inOffset++];
		}

		return ret;
	}
}
