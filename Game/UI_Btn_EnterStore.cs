/*
 * Picks and shows the icon for a store-entry button according to the store type, then forwards
 * clicks to the parent entry script. Setup is a coroutine that resolves an ImageDef from chart
 * data by store type, assigns it to textureIcon, waits three frames, then locks the aspect ratio
 * and caps the width. For avatar stores, the image comes from the first available avatar in the
 * store's accessory list. Setup also stores the parent script so BtnClicked can call back into it,
 * so Setup must run before any click.
 */
using System;
using System.Collections;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_EnterStore : ManagedBehaviour
{
	public UITexture textureIcon;

	private UI_EnterStoreButton _parentScript;

	/// <summary>
	/// Only one branch runs per store type. Types not listed leave imDef null, so the icon is left
	/// unchanged and only the button-scale step at the end runs.
	/// </summary>
	public IEnumerator Setup(StoreManager.EStoreType inStoreType, UI_EnterStoreButton inParentScript)
	{
		_parentScript = inParentScript;
		AvatarDef avDef = null;
		ImageDef imDef = null;
		switch (inStoreType)
		{
		case StoreManager.EStoreType.TRAVELINGSALESMAN:
			imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("39784", true);
			textureIcon.transform.localPosition = new Vector3(-2.88f, 11.28f, 0f);
			textureIcon.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			break;
		case StoreManager.EStoreType.AVATAR:
			// With a 3D store manager, the avatar comes from the first entry of its accessory info
			// list, if that list has any entries. The 2D branch is only tried when no 3D manager
			// is set.
			if (inParentScript.storeManager3D != null)
			{
				if (inParentScript.storeManager3D.storeAccessoryInfo != null && inParentScript.storeManager3D.storeAccessoryInfo.Count > 0)
				{
					avDef = inParentScript.storeManager3D.storeAccessoryInfo[0].purchasableDef as AvatarDef;
				}
			}
			else if (inParentScript.storeManager2D != null)
			{
				StoreDef storeDef = ChartDataObject<StoreDef, StoreChartData>.GetDefWithDefID(inParentScript.storeManager2D.storeChartDefID, true);
				StoreAccessoriesDef storeAccessoriesDef = ChartDataObject<StoreAccessoriesDef, StoreAccessoriesChartData>.GetDefWithDefID(storeDef.storeAccessoryRef[0], true);
				// The 2D path starts from the second entry of the store's first accessory list,
				// not the first.
				avDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(storeAccessoriesDef.accessories[1], true);
				// If that avatar cannot be bought, the loop scans from index 2 onward for the
				// first def that exists and can be bought. If none is found, avDef keeps the
				// unavailable one, so its icon is still shown.
				if (!avDef.IsAvailableToBuy)
				{
					for (int j = 0; j < storeAccessoriesDef.accessories.Count; j++)
					{
						if (j == 0 || j == 1)
						{
							continue;
						}
						// Unlike the other lookups, this one passes false, and a null result is
						// simply skipped.
						AvatarDef candidateDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(storeAccessoriesDef.accessories[j], false);
						if (!(candidateDef == null))
						{
							if (candidateDef.IsAvailableToBuy)
							{
								avDef = candidateDef;
								break;
							}
						}
					}
				}
			}
			// avDef stays null when the 3D list is empty or neither manager is set, and then no
			// icon is assigned.
			if (avDef != null)
			{
				imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(avDef.iconDefID, true);
			}
			break;
		case StoreManager.EStoreType.AVATARACCESSORY:
			imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("29850", true);
			break;
		case StoreManager.EStoreType.PETACCESSORY:
			imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("29850", true);
			break;
		case StoreManager.EStoreType.DEN:
			imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("29851", true);
			break;
		case StoreManager.EStoreType.PACKSTATUS:
			imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("45624", true);
			break;
		case StoreManager.EStoreType.DENACCESSORY:
		{
			StoreDef storeDef;
			if (inParentScript.storeManager2D != null)
			{
				storeDef = ChartDataObject<StoreDef, StoreChartData>.GetDefWithDefID(inParentScript.storeManager2D.storeChartDefID, true);
			}
			else
			{
				storeDef = ChartDataObject<StoreDef, StoreChartData>.GetDefWithDefID(inParentScript.storeManager3D.storeChartDefID, true);
			}
			// The name checks run in order, so a name containing both Wallpaper and Flooring gets
			// the Wallpaper image. Any other name falls through to the last image.
			if (storeDef.defName.Contains("Wallpaper"))
			{
				imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("29848", true);
				break;
			}
			if (storeDef.defName.Contains("Flooring"))
			{
				imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("29847", true);
				break;
			}
			imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("29849", true);
			break;
		}
		case StoreManager.EStoreType.PET:
			imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("29565", true);
			break;
		case StoreManager.EStoreType.CURRENCYEXCHANGE:
		{
			// This case reads only the 2D manager's store def and picks one of two images by
			// comparing its ID.
			StoreDef storeDef2 = ChartDataObject<StoreDef, StoreChartData>.GetDefWithDefID(inParentScript.storeManager2D.storeChartDefID, true);
			if (storeDef2.defID == "39802")
			{
				imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("38944", true);
			}
			else
			{
				imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("29621", true);
			}
			break;
		}
		case StoreManager.EStoreType.DENMUSIC:
			imDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("32133", true);
			break;
		default:
			break;
		}
		// Icon sizing is skipped entirely when no ImageDef was resolved or the texture reference
		// is missing.
		if (imDef != null && textureIcon != null)
		{
			SharedUtils.SetIconUsingImageDef(imDef, textureIcon, null, false);
			// Sizing waits three frames after the icon is set. The width is then clamped, so 200
			// becomes 128 while 96 is kept, and the height follows the width.
			yield return null;
			yield return null;
			yield return null;
			textureIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			if (textureIcon.width > 128)
			{
				textureIcon.width = 128;
			}
		}
		// When a parent interactive button reports IsInDistance, the child UIButton's scale is
		// reset to CoreSharedUtils.One.
		if (gameObject.GetComponentInParent<UI_InteractiveButton>() != null && gameObject.GetComponentInParent<UI_InteractiveButton>().IsInDistance)
		{
			gameObject.GetComponentInChildren<UIButton>().gameObject.transform.localScale = CoreSharedUtils.One;
		}
	}

	public void BtnClicked()
	{
		// Relies on Setup having stored the parent script.
		_parentScript.BtnClicked_EnterStore();
	}
}
