/*
 * Fills a shop tile for either a real-money IAPDef or a currency-priced BundlePackDef and routes
 * taps to the details window. Setup(IAPDef) shows the store price, promo art, bonus labels and a
 * title chosen by membership duration. Setup(BundlePackDef) shows the cost with a currency icon
 * and the default title. SetTitle activates only the child title object whose type matches and
 * gives it the text. Each Setup stores its def, and the click handler checks the IAP def before
 * the bundle def.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_IAP : ManagedBehaviour
{
	[Header("StoreStatus")]
	public UI_Btn_Master.ObjectStoreStatus status;

	[Header("References")]
	public UILabel labelPrice;

	public UITexture textureBundleIcon;

	public GameObject groupLoading;

	public GameObject groupPriceTag;

	public GameObject groupPriceTagSapphireIcon;

	public UISprite spriteNameBG;

	public GameObject[] groupIAPMessage;

	public GameObject[] groupBonusMessage;

	public GameObject groupMembershipIncluded;

	public GameObject groupSapphiresOnly;

	private IAPDef _iapDef;

	private BundlePackDef _bundlePackDef;

	[Header("Promo")]
	public GameObject groupIsPromo;

	public UITexture textureFG;

	/// <summary>
	/// Collected in MStart from active children only. If SetTitle runs before MStart, it collects
	/// them itself, including inactive ones.
	/// </summary>
	[Header("Titles")]
	private UI_Btn_IAP_Title[] titleObjects;

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		textureBundleIcon.mainTexture = null;
	}

	public override void MStart()
	{
		base.MStart();
		titleObjects = GetComponentsInChildren<UI_Btn_IAP_Title>();
	}

	public void Setup(IAPDef inDef)
	{
		// With a null def, the steps inside are skipped, but the membership groups below are still
		// toggled using any previously stored _iapDef.
		if (inDef != null)
		{
			_iapDef = inDef;
			// Product may be null, and then the price label keeps its previous text.
			Product product = inDef.Product;
			SharedUtils.SetActiveUI(groupPriceTagSapphireIcon, false);
			SharedUtils.SetActiveUI(groupIsPromo, inDef.isPromotion);
			if (inDef.isPromotion)
			{
				SharedUtils.SetIconUsingImageDefID("43848", textureFG, SharedUtils.EImageQuality.DeviceHigh, null, false, true, true);
				UITweener component = textureFG.GetComponent<UITweener>();
				if ((bool)component)
				{
					component.enabled = true;
				}
			}
			if (product != null)
			{
				labelPrice.text = product.metadata.localizedPriceString;
			}
			// The name passed is the sapphire count, a space, then a localized string. For
			// example, 500 sapphires gives "500 " followed by that string.
			SetTitle(inDef.membershipDuration, inDef.sapphires + " " + LocalizationChartData.GetString("19074"), inDef.marketingMessage);
			SharedUtils.SetIconUsingImageDefID(inDef.iconImageRef, textureBundleIcon, SharedUtils.EImageQuality.DeviceHigh, null, true, true, true);
			// A bonus message of "-1" means no bonus, and every bonus group is then hidden.
			bool hasBonus = inDef.bonusMessage != "-1";
			for (int i = 0; i < groupBonusMessage.Length; i++)
			{
				SharedUtils.SetActiveUI(groupBonusMessage[i], hasBonus);
				if (hasBonus)
				{
					UILabel bonusLabel = groupBonusMessage[i].gameObject.GetComponentInChildren<UILabel>();
					if ((bool)bonusLabel)
					{
						bonusLabel.text = LocalizationChartData.GetString(inDef.bonusMessage);
					}
				}
			}
		}
		bool includesMembership = SharedUtils.IAPIncludesMembership(_iapDef);
		SharedUtils.SetActiveUI(groupMembershipIncluded, includesMembership);
		SharedUtils.SetActiveUI(groupSapphiresOnly, !includesMembership);
	}

	public void SetTitle(int inDuration, string inName, string inMessage)
	{
		string text = inMessage;
		UI_Btn_IAP_Title.Type type = UI_Btn_IAP_Title.Type.DEFAULT;
		UI_Btn_IAP_Title selectedTitle = null;
		// Durations 1, 3, 6 and 12 map to SMALL, MEDIUM, LARGE and XL with fixed localized
		// messages. For duration 1, the message also depends on whether sapphires is at most 100.
		// Any other duration, including the 0 used for bundles, keeps DEFAULT and the caller's
		// message.
		switch (inDuration)
		{
		case 1:
			type = UI_Btn_IAP_Title.Type.SMALL;
			if (_iapDef.sapphires <= 100)
			{
				text = LocalizationChartData.GetString("45542");
			}
			else
			{
				text = LocalizationChartData.GetString("36749");
			}
			break;
		case 3:
			type = UI_Btn_IAP_Title.Type.MEDIUM;
			text = LocalizationChartData.GetString("36750");
			break;
		case 6:
			type = UI_Btn_IAP_Title.Type.LARGE;
			text = LocalizationChartData.GetString("36751");
			break;
		case 12:
			type = UI_Btn_IAP_Title.Type.XL;
			text = LocalizationChartData.GetString("45543");
			break;
		default:
			type = UI_Btn_IAP_Title.Type.DEFAULT;
			break;
		}
		if (titleObjects == null)
		{
			titleObjects = GetComponentsInChildren<UI_Btn_IAP_Title>(true);
		}
		UI_Btn_IAP_Title[] array = titleObjects;
		foreach (UI_Btn_IAP_Title title in array)
		{
			bool isMatch = title.type == type;
			SharedUtils.SetActiveUI(title, isMatch);
			if (isMatch)
			{
				selectedTitle = title;
			}
		}
		// If no child has the chosen type, every title ends up hidden and no label is set.
		if (selectedTitle != null)
		{
			selectedTitle.SetLabel(inName, text);
		}
	}

	public void Setup(BundlePackDef inDef)
	{
		if (inDef != null)
		{
			labelPrice.width = 120;
			labelPrice.text = inDef.GetCost().ToString();
			SetTitle(0, LocalizationChartData.GetString(inDef.localizedNameID), string.Empty);
			SharedUtils.SetActiveUI(groupPriceTagSapphireIcon, true);
			_bundlePackDef = inDef;
			UISprite currencySprite = groupPriceTagSapphireIcon.GetComponentInChildren<UISprite>();
			if ((bool)currencySprite)
			{
				SharedUtils.SetCurrencyIcon(inDef.CurrencyType, currencySprite, 0);
			}
			SharedUtils.SetIconUsingImageDefID(inDef.imageIconRef, textureBundleIcon, SharedUtils.EImageQuality.DeviceHigh, null, true, true, true);
		}
	}

	public void BtnClicked_BundleItem()
	{
		if (_iapDef != null)
		{
			// For an auto-renewing subscription that IAPManager reports may already be active on
			// the OS account, a popup is queued instead of opening the details window.
			if (_iapDef.iapType == IAPDef.EIAPType.AUTOMATICALLY_RENEWABLE_SUBSCRIPTION && SingletonManagerBase<IAPManager>.instance.IsSubscriptionPotentiallyActiveOnOSAccount())
			{
				string empty = string.Empty;
				empty = LocalizationChartData.Format("47598");
				AJPWWindowManager.QueuePopupOK(empty, LocalizationChartData.Format("45844"), null, null);
			}
			else
			{
				UI_Window_IAP_Details.Open(_iapDef);
			}
		}
		else if (_bundlePackDef != null)
		{
			UI_Window_IAP_Details.Open(_bundlePackDef);
		}
	}

	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}
}
