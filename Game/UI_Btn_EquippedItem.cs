/*
 * Represents one equipped clothing item. Setup stores the info and shows its localized name and a
 * category icon, and clicks pass the stored info to the equipped-items window until a disable
 * clears it.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_EquippedItem : ManagedBehaviour
{
	private ClothingInfo _avatarAccessoryInfo;

	public UILabel labelName;

	public UITexture textureCategory;

	public void Setup(ClothingInfo inAvatarAccessoryInfo)
	{
		_avatarAccessoryInfo = inAvatarAccessoryInfo;
		PurchasableDef purchasableDef = inAvatarAccessoryInfo.def as PurchasableDef;
		if (purchasableDef != null)
		{
			labelName.text = LocalizationChartData.GetString(purchasableDef.localizedNameID);
		}
		ImageDef id = null;
		AvatarAccessoryDef avatarAccessoryDef = inAvatarAccessoryInfo.def as AvatarAccessoryDef;
		// The icon comes from the first sort tag whose def exists and whose ID is not 2212. If
		// none qualifies, id stays null when it is passed on to SetIconUsingImageDef.
		for (int i = 0; i < avatarAccessoryDef.sortTags.Count; i++)
		{
			string defID = avatarAccessoryDef.sortTags[i];
			AvatarAccessorySortDef sortDef = ChartDataObject<AvatarAccessorySortDef, AvatarAccessorySortChartData>.GetDefWithDefID(defID, true);
			if (sortDef != null && sortDef.defID != "2212")
			{
				id = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(sortDef.imageRef, true);
				break;
			}
		}
		SharedUtils.SetIconUsingImageDef(id, textureCategory, null, true);
	}

	public override void MOnDisable()
	{
		base.MOnDisable();
		// With the info cleared, a click after disable does nothing.
		_avatarAccessoryInfo = null;
		textureCategory.mainTexture = null;
	}

	public void BtnClicked()
	{
		if (_avatarAccessoryInfo != null)
		{
			UI_Window_EquippedItems.instance.ClickedItem(_avatarAccessoryInfo);
		}
	}
}
