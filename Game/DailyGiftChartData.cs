/*
 * Defines dated daily gifts and their rewards. Each gift tracks redemption through one
 * user-variable bit. GetDailyGiftForToday returns the first gift in list order whose date window
 * holds the current time.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DailyGiftDef : BaseDef
{
	protected long _dateAdd;
	protected long _dateRemove;
	public long DateAdd
	{
		get {return _dateAdd;}
	}
	public long DateRemove
	{
		get {return _dateRemove;}
	}

	public string userVarDefId;
	public int userVarBit;

	public int		gems;
	public int		sapphires;
	public string avatarAccessoryDefId;
	public string denAccessoryDefId;

	public List<string> defNames = new List<string>();

	public override void LoadEntry()
	{
		base.LoadEntry();
		
		_dateAdd = LoadDate("DateAdd");
		_dateRemove = LoadDate("DateRemove");
		if(_dateRemove > 0)
		{
			// The removal bound moves one day later, so the window reaches a full day beyond the
			// loaded removal date.
			_dateRemove += TimeSpan.TicksPerDay;
		}
		userVarDefId = LoadString("UserVar", "Missing");
		userVarBit = LoadInt("UserVarBit");
		defNames = LoadStringList("DefNames", false);
		gems = LoadInt("Gems");
		sapphires = LoadInt("Sapphires");
		avatarAccessoryDefId = LoadString ("AvatarAccessory", "Missing");
		denAccessoryDefId = LoadString ("DenAccessory", "Missing");
	}

	public bool IsToday
	{
		get
		{
			// A value of zero or less means no bound on that side, so a gift with neither date is
			// always current.
			if( _dateAdd<=0 && _dateRemove<=0 )
			{
				return true;
			}
			long userTime = DateUtils.Now.Ticks;
			if( _dateAdd<=0 )
			{
				return userTime < _dateRemove;
			}
			if( _dateRemove<=0 )
			{
				return userTime >= _dateAdd;
			}
			return DateUtils.IsDateInRange( userTime, _dateAdd, _dateRemove );
		}
	}

	public bool IsRedeemed
	{
		get
		{
			return UserInfo.Me.GetUserVarBit( userVarDefId, userVarBit ); 
		}
	}
}

public class DailyGiftChartData : ChartDataObject<DailyGiftDef, DailyGiftChartData>
{

	public static DailyGiftDef GetDailyGiftForToday()
	{
		// The first match in defList order wins; null comes back when no gift is current.
		for( int i=0; i<instance.defList.Count; i++ )
		{
			if( instance.defList[i].IsToday )
			{
				return instance.defList[i];
			}
		}
		return null;
	}
}
