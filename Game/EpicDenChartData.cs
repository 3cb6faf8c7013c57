/*
 * Holds per-language lists of player names for an epic den, together with a calendar reference.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EpicDenDef : BaseDef
{
	public List<string>			playerNamesEN = new List<string>();
	public List<string>			playerNamesFR = new List<string>();
	public List<string>			playerNamesES = new List<string>();
	public List<string>			playerNamesDE = new List<string>();
	public List<string>			playerNamesPT = new List<string>();
	public string				calendarRef = string.Empty;
	
	public override void LoadEntry()
	{
		base.LoadEntry();
		// Each column is split on '|' into a list of names.
		playerNamesEN = LoadStringList( "EnUserNames", '|', false );
		playerNamesFR = LoadStringList( "FrUserNames", '|', false );
		playerNamesES = LoadStringList( "EsUserNames", '|', false );
		playerNamesDE = LoadStringList( "DeUserNames", '|', false );
		playerNamesPT = LoadStringList( "PtUserNames", '|', false );
		calendarRef = LoadString( "CalendarRef" );
	}
}

public class EpicDenChartData : ChartDataObject<EpicDenDef, EpicDenChartData>
{
}
