/*
 * Holds an avatar definition id paired with a date and time, both as public fields.
 */
using System;

public class TreasureHuntInfo
{
	public TreasureHuntInfo()
	{
	}

	public TreasureHuntInfo(string inAvDefId, DateTime inDateTime)
	{
		avatarDefId = inAvDefId;
		dateTime = inDateTime;
	}
		
	public string avatarDefId;
	public DateTime dateTime;
}
