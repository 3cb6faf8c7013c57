/*
 * Chart data for NPC dialogue, where each def lists localization def IDs for its lines and
 * calendar def IDs that gate when it may be shown. The two properties resolve those IDs into defs
 * on every read and do not cache them.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class NPCDialogueDef : BaseDef
{
    #region Member fields
    public List<string> localizationRefArray    = new List<string>();
    public List<string> calendarRefArray        = new List<string>();
    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        localizationRefArray    = LoadStringList("LocalizationRefArray");
        calendarRefArray        = LoadStringList("CalendarRefArray");
    }
    #endregion

    #region Getters / Setters
    public List<LocalizationDef> LocalizationRefArray
    {
        get
        {
            return LocalizationChartData.GetDefsWithDefIDs(localizationRefArray);
        }
    }
    
    public List<CalendarDef> CalendarRefArray
    {
        get
        {
            return CalendarChartData.GetDefsWithDefIDs(calendarRefArray);
        }
    }

    /// <summary>
    /// Returns true as soon as one non-null calendar reports available, and false for an empty or
    /// fully unresolved calendar list. Each access to CalendarRefArray resolves the IDs again.
    /// </summary>
    public bool IsAvailable
    {
        get
        {
            for(int i = 0;i<CalendarRefArray.Count;++i)
            {
                if(CalendarRefArray[i] == null)
                {
                    continue;
                }

                if(CalendarRefArray[i].IsAvailable)
                {
                    return true;
                }
            }
            return false;
        }
    }
    #endregion
}


public class NPCDialogueChartData : ChartDataObject<NPCDialogueDef, NPCDialogueChartData>
{
}
