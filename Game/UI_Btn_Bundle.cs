/*
 * Bundle-offer button: Setup fills its icon, localized name and optional rotating marketing text
 * from a BundlePackDef, and a click opens the purchase details window for that same def.
 */
using UnityEngine;

public class UI_Btn_Bundle : MonoBehaviour
{
	private BundlePackDef _bundlePackDef;

	public UITexture texture;

	public UILabel labelBundleName;

	public GameObject groupMarketingMessage;

	private UILabel _labelMarketingMessage;

	public void Setup(BundlePackDef inBundlePackDef, bool inSetSelected)
	{
		_bundlePackDef = inBundlePackDef;
		SharedUtils.SetIconUsingImageDefID(_bundlePackDef.imageIconRef, texture, SharedUtils.EImageQuality.DeviceHigh, null, true, true, true);
		labelBundleName.text = LocalizationChartData.GetString(inBundlePackDef.localizedNameID);
		SetSelected(inSetSelected);
		// The marketing group shows only when the list is non-empty and its first entry is not the
		// string "-1"; in that case the child slideshow gets the whole list.
		bool showMarketingMessage = _bundlePackDef.marketingMessages.Count > 0 && _bundlePackDef.marketingMessages[0] != "-1";
		SharedUtils.SetActiveUI(groupMarketingMessage, showMarketingMessage);
		if (showMarketingMessage)
		{
			GetComponentInChildren<UI_StringSlideshow>().Setup(_bundlePackDef.marketingMessages);
		}
	}

	public void SetSelected(bool inValue)
	{
	}

	public void BtnClicked_Bundle()
	{
		UI_Window_IAP_Details.Open(_bundlePackDef);
	}
}
