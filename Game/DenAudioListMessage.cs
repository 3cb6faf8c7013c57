/// <summary>
/// First clears the local user's denAudio. It then reads a count and that many pairs of inventory
/// id and def id into two parallel arrays, where the same index refers to the same entry. Each def
/// slot holds whatever the chart lookup returns for that id.
/// </summary>
public class DenAudioListMessage : XtMessage
{
    public DenAudioListMessage(string[] inData) : base(inData, true)
    {
		UserInfo.Me.User.denAudio.Clear();

        int i = 2;
        int count = int.Parse(inData[i++]);

		DenAudioDefs = new DenAudioDef[count];
		DenAudioInvIds = new int[count];

        for (int j = 0; j < count; j++)
        {
            DenAudioInvIds[j] = int.Parse(inData[i++]);
			DenAudioDefs[j] = ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefWithDefID(inData[i++]);
        }
    }
    
    public int[] DenAudioInvIds { get; private set; }
    public DenAudioDef[] DenAudioDefs { get; private set; }
}
