/*
 * Holds one notification's chart row: message and button text refs, importance, calendar ref, hour
 * of day and sound name.
 */
using System;

[Serializable]
public class NotificationDef : BaseDef
{
    public string			localizedMessageRefID;
    public string			localizedButtonRefID;
    public int				importance;
    public string			calendarRefID;
    public int				hourOfDay;
    public string			soundName;
	
    /// <summary>
    /// Copies each named column into its field after the base entry has loaded.
    /// </summary>
    public override void LoadEntry()
    {
        base.LoadEntry();
        localizedMessageRefID	= LoadString("LocalizedMessageRef");
        localizedButtonRefID	= LoadString("LocalizedButtonRef");
        importance				= LoadInt("Importance");
        calendarRefID			= LoadString("CalendarRef");
        hourOfDay				= LoadInt("HourOfDay");
        soundName				= LoadString("SoundName");
	}
}
