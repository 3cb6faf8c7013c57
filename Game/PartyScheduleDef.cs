/*
 * Chart rows that point through ListRef to a list def of parties, and the "-1" default holds only
 * until LoadEntry runs.
 */
using UnityEngine;


[System.Serializable]
public class PartyScheduleDef : BaseDef
{
    public string partyListRef = "-1";

    public override void LoadEntry()
    {
        base.LoadEntry();

        partyListRef      = LoadString("ListRef");
    }
}


public class PartyScheduleChartData : ChartDataObject<PartyScheduleDef, PartyScheduleChartData>
{
}
