/*
 * Chart data for parties, where each def names its level, image, localized name and calendar,
 * along with an always-active flag and a timer font color. IsAvailable uses the calendar to decide
 * whether the party runs today or tomorrow, and IsAvatarAllowed defers to the party's level def.
 */
using UnityEngine;


[System.Serializable]
public class PartyDef : BaseDef
{
    #region Member fields
    public string levelRef;
    public string imageRef;
    public string localizedName;
    public string calendarRef;

    public bool alwaysActive;

    public Color fontColorTimer;
    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        levelRef            = LoadString("LevelRef");
        imageRef            = LoadString("ImageRef");
        localizedName       = LoadString("LocalizedName");
        calendarRef         = LoadString("CalendarRef");

        alwaysActive        = LoadBool("AlwaysActive", false);
        fontColorTimer      = LoadColor("FontColorTimer");
    }

    #endregion

    public bool IsAvatarAllowed(string inAvatarDefId)
    {
        LevelDef levelDef = LevelChartData.GetDefWithDefID(levelRef);
        return levelDef.IsAvatarAllowed(inAvatarDefId);
    }

    /// <summary>
    /// A calendar ID that is not valid, or one with no calendar def, means the party is always
    /// available, while a calendar that is not of RANGE type gives false. Otherwise isForToday
    /// chooses between the calendar's today check and its tomorrow check.
    /// </summary>
    public bool IsAvailable(bool isForToday)
    {
        if (!isValidDefID(calendarRef))
        {
            return true;
        }

        CalendarDef calendarDef                     = CalendarChartData.GetDefWithDefID(calendarRef);

        if (calendarDef == null)
        {
            return true;
        }

        if (calendarDef.dateType != CalendarDef.EDate.RANGE)
        {
            return false;
        }

        if(isForToday)
        {
            return calendarDef.IsAvailable;
        }
        else
        {
            return calendarDef.IsAvailableTomorrow;
        }
    }
}


public class PartyChartData : ChartDataObject<PartyDef, PartyChartData>
{
}
