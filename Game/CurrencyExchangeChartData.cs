/*
 * Purchasable def that also records the currency type and amount a purchase yields.
 */
using UnityEngine;
using System;

[Serializable]
public class CurrencyExchangeDef : PurchasableDef
{
	[Header( "Currency Result")]
	public int resultValue = 0;
	public CurrencyType resultCurrencyType = 0;
	
	public override void LoadEntry()
	{
		base.LoadEntry();
		resultValue				= LoadInt("ResultValue");
		// The loaded integer is cast directly to CurrencyType, so the chart's number must match an
		// enum value.
		resultCurrencyType		= (CurrencyType)LoadInt("ResultCurrencyType");
	}
}

public class CurrencyExchangeChartData : ChartDataObject<CurrencyExchangeDef, CurrencyExchangeChartData>
{
}
