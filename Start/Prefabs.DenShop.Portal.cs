using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The den items' data assets ("&lt;bundle&gt;Data", DenAccessoryDataObject) and the portal's parts: a den
	/// item tagged interactive (the hotspot lamp, the portal) loads its data before it is placed. The
	/// portal's data holds its two pieces, a tap button above it (which opens the portal window in my
	/// den) and a trigger that a player walks into; the other items' data holds nothing. The tap
	/// button's prefab ("/UI/PrefabTouch/") is a UI_Touch whose button calls it back: a world button
	/// on the 3D UI layer (as the store entrances' buttons), tapped through a collider its texture's size.
	/// </summary>
	public static partial class Prefabs
	{
		static partial void AddDenShopPortalLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts)
		{
			ioLayouts.Add("prefabtouch", inName =>
			{
				GameObject prefab = NewPrefab(inName);
				prefab.layer = GetLayer.UI3D();
				UI_Touch touch = prefab.AddComponent<UI_Touch>();
				WindowClassMap.AddBlankParts(touch);
				prefab.AddComponent<UIButton>().onClick.Add(new EventDelegate(touch, "BtnClicked_Callback"));
				BoxCollider box = prefab.AddComponent<BoxCollider>();
				box.size = new Vector3(touch.uiTexture.width, touch.uiTexture.height, 1f);
				box.isTrigger = true;
				return prefab;
			});
		}

		/// <summary>A den item's data asset by its name: the portal's pieces for "PortalData", else empty data.</summary>
		private static DenAccessoryDataObject DenItemData(string inAssetName)
		{
			DenAccessoryDataObject data = ScriptableObject.CreateInstance<DenAccessoryDataObject>();
			data.name = inAssetName;
			if (string.Equals(inAssetName, "PortalData", StringComparison.OrdinalIgnoreCase))
			{
				data.portalInfo.portalTouchable = new[] { new DenAccessoryDataObject.PortalPiece { prefab = NewPrefab("PortalTouchable"), position = new Vector3(0f, 2.5f, 0f) } };
				data.portalInfo.portalTrigger = new[] { new DenAccessoryDataObject.PortalPiece { position = new Vector3(0f, 1f, 0f), size = new Vector3(1.5f, 2f, 1.5f) } };
			}
			return data;
		}
	}
}
