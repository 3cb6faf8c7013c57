/*
 * Fills one recycle-list row from a purchased item, putting the definition's localized name and
 * its formatted recycle value into two labels.
 */
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_BatchRecycleItem : ManagedBehaviour
{
	public UILabel labelName;
	public UILabel labelRecycleCost;
	
	public void Setup(PurchasedItemInfo inPurchasedItemInfo)
	{
		PurchasableDef purchasableDef = inPurchasedItemInfo.def as PurchasableDef;
		
		this.labelName.text = LocalizationChartData.GetString(
			purchasableDef.localizedNameID
			);
		
		this.labelRecycleCost.text = SharedUtils.FormatNumber(
			purchasableDef.RecycleValue
			);
	}
}
