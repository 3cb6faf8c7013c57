using System;
using UnityEngine;

/// <summary>
/// A chart row that can be bought: its price and currency, recycle value, members-only flag, store
/// status and the calendar that says when it is in the store.
/// </summary>
[Serializable]
public abstract class PurchasableDef : BundledDef
{
	public string localizedNameID;
	public int cost;
	public CurrencyType currencyType;
	public int recycleValue;
	public bool membersOnly;
	public bool cantTrade;
	public bool cantRecycle;
	public PurchasableDefStatus status;
	public string storeCalendarRef;
	public bool isRare;
	public Vector3 uiPosition;
	public Vector3 uiRotation;
	public float uiScale = 1f;

	/// <summary>
	/// Bought with sapphires (the premium in-game currency).
	/// </summary>
	public bool IsPremium
	{
		get { return currencyType == CurrencyType.Sapphires; }
	}

	public bool IsTicket
	{
		get { return currencyType == CurrencyType.Tickets; }
	}

	public bool IsNew
	{
		get { return GetStoreStatus() == PurchasableDefStatus.New; }
	}

	/// <summary>
	/// In the store now and not a developer-only row.
	/// </summary>
	public virtual bool IsAvailableToBuy
	{
		get { return status != PurchasableDefStatus.Dev && IsAvailable; }
	}

	/// <summary>
	/// Days before leaving the store from which an item shows as leaving soon.
	/// </summary>
	public const int LEAVING_SOON_DAYS = 7;

	/// <summary>
	/// Leaves the store within LEAVING_SOON_DAYS.
	/// </summary>
	public bool IsLeavingSoon
	{
		get
		{
			int days = DaysUntilLeavesStore;
			return days >= 0 && days <= LEAVING_SOON_DAYS;
		}
	}

	/// <summary>
	/// The status to show in the store: an item about to leave shows as Endangered.
	/// </summary>
	public PurchasableDefStatus GetStoreStatus()
	{
		if (status == PurchasableDefStatus.Normal && IsLeavingSoon)
		{
			return PurchasableDefStatus.Endangered;
		}
		return status;
	}

	public CurrencyType CurrencyType
	{
		get { return currencyType; }
	}

	public int RecycleValue
	{
		get { return recycleValue; }
	}

	public virtual int GetCost()
	{
		return cost;
	}

	public virtual bool canTrade
	{
		get { return !cantTrade; }
	}

	public virtual bool canRecycle
	{
		get { return !cantRecycle; }
	}

	/// <summary>
	/// Always in the store without a calendar; otherwise while its calendar is on.
	/// </summary>
	public virtual bool IsAvailable
	{
		get
		{
			if (!isValidDefID(storeCalendarRef))
			{
				return true;
			}
			CalendarDef cal = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(storeCalendarRef, true);
			return cal == null || cal.IsAvailable;
		}
	}

	/// <summary>
	/// Whole days until the store calendar ends; -1 when the item does not leave.
	/// </summary>
	public int DaysUntilLeavesStore
	{
		get
		{
			if (!isValidDefID(storeCalendarRef))
			{
				return -1;
			}
			CalendarDef cal = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(storeCalendarRef, true);
			if (cal == null || cal.RangeEnd <= 0)
			{
				return -1;
			}
			TimeSpan left = new DateTime(cal.RangeEnd) - DateTime.Now;
			return Math.Max(0, (int)left.TotalDays);
		}
	}

	public override void LoadEntry()
	{
		base.LoadEntry();
		localizedNameID = LoadString("LocalizedName");
		cost = LoadInt("Cost");
		if (cost < 0)
		{
			cost = 0;
		}
		int currency = LoadInt("CurrencyType");
		currencyType = currency < 0 ? CurrencyType.Gems : (CurrencyType)currency;
		recycleValue = Math.Max(0, LoadInt("RecycleValue"));
		membersOnly = LoadBool("MembersOnly");
		cantTrade = LoadBool("CantTrade");
		cantRecycle = LoadBool("CantRecycle");
		int statusValue = LoadInt("Status");
		status = statusValue < 0 ? PurchasableDefStatus.Normal : (PurchasableDefStatus)statusValue;
		storeCalendarRef = LoadString("StoreCalendarRef");
		isRare = LoadBool("IsRare");
		uiPosition = LoadVector3("UIPosition");
		uiRotation = LoadVector3("UIRotation");
		uiScale = LoadFloat("UIScale");
		if (uiScale <= 0f)
		{
			uiScale = 1f;
		}
	}
}
