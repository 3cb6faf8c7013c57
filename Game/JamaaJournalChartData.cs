/*
 * Describes a journal entry loaded from a chart row: a URL ref, a folder, ordered page names, an
 * optional movie on one page, and a date window that decides availability. IsAvailable checks the
 * current time against that window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class JamaaJournalDef : BaseDef
{
    public string urlRef;
    public string folderName;
    public List<string> pageList = new List<string>();

    protected Int64 _dateAdd;
    protected Int64 _dateRemove;
    
    public string movieRef;
    public int moviePageIndex;

    public Int64 DateAdd { get { return _dateAdd; } }
    public Int64 DateRemove { get { return _dateRemove; } }

    public override void LoadEntry()
    {
        base.LoadEntry();

        urlRef = LoadString("URLRef", "Missing");
        folderName = LoadString("FolderName", "Missing");

        // The page list is read from one comma-separated cell. If LoadString returns its "Missing"
        // fallback, the list holds that single word.
        string strPageList = LoadString("PageList", "Missing");
        pageList = SplitStringToStrings( strPageList );

        _dateAdd = LoadDate("DateAdd");
        _dateRemove = LoadDate("DateRemove");
        // A remove date above 0 is pushed later by Constants.Date._10_DAYS_TICKS; a remove date of
        // 0 stays 0.
        if (_dateRemove > 0)
        {
            _dateRemove += Constants.Date._10_DAYS_TICKS;
        }

        movieRef = LoadString("MovieRef", "Missing");
        moviePageIndex = LoadInt("MoviePageIndex");
    }

    List<string> SplitStringToStrings( string inString )
    {
        List<string> newStringValues = new List<string>();
        // Splits on commas only, without trimming, so "a, b" gives "a" and " b", and an empty
        // string gives one empty entry.
        string[] splitString = inString.Split(',');

        if (splitString != null)
        {
            for (int i = 0; i < splitString.Length; ++i)
            {
                newStringValues.Add( splitString[i] );
            }
        }

        return newStringValues;
    }

    public bool IsAvailable
    {
        get
        {
            // Compares the current time in ticks with the add and remove dates through
            // DateUtils.IsDateInRange.
            Int64 timeNow = DateUtils.Now.Ticks;
            return DateUtils.IsDateInRange(timeNow, _dateAdd, _dateRemove);
        }
    }
}

public class JamaaJournalChartData : ChartDataObject<JamaaJournalDef, JamaaJournalChartData>
{

}
