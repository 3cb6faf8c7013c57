using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The bundles part of the prefabs: the bundle list window (a button a bundle, which opens its
	/// details) and the details window (a bundle's price and Buy; an in-app offer's Buy).
	/// </summary>
	public static partial class Prefabs
	{
		static partial void AddDenShopBundleLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts)
		{
			ioLayouts.Add("ui_window_bundles", inName => NewWindow<UI_Window_Bundles>(inName, list =>
				list.bundlePrefab.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(list.bundlePrefab, "BtnClicked_Bundle"))));
			ioLayouts.Add("ui_window_iap_details", inName => NewWindow<UI_Window_IAP_Details>(inName, details =>
			{
				// The bundle group shows the price in its first label.
				Scenes.NewChild<UILabel>(details.groupBundles, "Price");
				Scenes.NewChild<UIButton>(details.groupBundles, "Buy").onClick.Add(new EventDelegate(details, "BtnClicked_BuyBundle"));
				Scenes.NewChild<UIButton>(details.groupIAP, "BuyIAP").onClick.Add(new EventDelegate(details, "BtnClicked_BuyIAP"));
			}));
		}
	}
}
