/// <summary>
/// Holds only the audio def id from field 2.
/// </summary>
public class DenAudioSwitchMessage : XtMessage
{
    public DenAudioSwitchMessage(string[] inData) : base(inData, true)
    {
        AudioDefID = inData[2];
    }

    public string AudioDefID { get; private set; }
}
