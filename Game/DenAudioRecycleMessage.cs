/*
 * Reads the new gem balance at field 2, then takes every remaining field as a recycled audio
 * inventory id until the array ends. The list is empty when field 2 is the last field.
 */
using System.Collections.Generic;

public class DenAudioRecycleMessage : XtMessage, ISuccessMessage, ICurrencyMessage
{
    public DenAudioRecycleMessage(string[] inData) : base(inData, true)
    {
        int i = 2;
        CurrencyBalance = int.Parse(inData[i++]);

        RecycledAudioInvIds = new List<int>();
        while (i < inData.Length)
        {
            RecycledAudioInvIds.Add(int.Parse(inData[i++]));
        }
    }

    /// <summary>
    /// Success is fixed at true, because no field is read for it.
    /// </summary>
    public bool Success { get { return true; } }

    public int CurrencyBalance { get; private set; }
    public CurrencyType CurrencyType { get { return CurrencyType.Gems; } }

    public List<int> RecycledAudioInvIds { get; private set; }
}
