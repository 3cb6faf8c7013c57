using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Buying, inventories and item questions.
/// </summary>
public partial class SharedUtils
{
	#region Buying

	/// <summary>
	/// Sends the buy request that fits the item; the server's reply (Network.ib, dib, drb, dmb,
	/// dob, ipb, pb, ab, #sb) and the currency update finish the purchase.
	/// </summary>
	public static void GiveItem(PurchasableDef inDef, string inStoreDefID, int inColorIndex, PetInfo inPetInfo, string inNameDefID1, string inNameDefID2)
	{
		if (inDef == null)
		{
			Dbg.LogError("GiveItem: no item");
			return;
		}

		string storeDefID = inStoreDefID ?? string.Empty;
		int colorIndex = Mathf.Max(0, inColorIndex);

		AvatarAccessoryDef accessoryDef = inDef as AvatarAccessoryDef;
		if (accessoryDef != null)
		{
			if (accessoryDef.isPetAccessory)
			{
				ClothingXtHandler.RequestPetClothingBuy(storeDefID, inDef.defID, colorIndex);
			}
			else
			{
				ClothingXtHandler.RequestClothingBuy(storeDefID, inDef.defID, colorIndex);
			}
			return;
		}

		DenAccessoryDef denAccessoryDef = inDef as DenAccessoryDef;
		if (denAccessoryDef != null)
		{
			if (denAccessoryDef.hotSpotItem)
			{
				DenXtHandler.BuyHotspotItem(inDef.defID, colorIndex);
			}
			else
			{
				DenXtHandler.BuyDenAccessory(storeDefID, inDef.defID, colorIndex);
			}
			return;
		}

		if (inDef is DenDef)
		{
			DenXtHandler.BuyDenRoom(storeDefID, inDef.defID);
			return;
		}

		if (inDef is DenAudioDef)
		{
			DenXtHandler.BuyDenAudio(storeDefID, inDef.defID);
			return;
		}

		if (inDef is PackStatusDef)
		{
			PackXtHandler.RequestPackStatusBuy(inDef.defID);
			return;
		}

		AvatarDef avatarDef = inDef as AvatarDef;
		if (avatarDef != null)
		{
			if (avatarDef.isPet)
			{
				PetInfo pet = inPetInfo;
				PetXtHandler.BuyPet(storeDefID, inDef.defID,
					inNameDefID1 ?? string.Empty, inNameDefID2 ?? string.Empty,
					pet != null ? pet.colorBody1DefID : string.Empty,
					pet != null ? pet.colorBody2DefID : string.Empty,
					pet != null ? pet.colorEyeDefID : string.Empty,
					pet != null ? pet.eyeDefID : string.Empty);
			}
			else
			{
				AvatarXtHandler.RequestAvatarAdd(inDef.defID, inNameDefID1 ?? string.Empty, inNameDefID2 ?? string.Empty, string.Empty);
			}
			return;
		}

		Dbg.LogError("GiveItem: " + inDef.GetType().Name + " " + inDef.defID + " cannot be bought in a store");
	}

	/// <summary>
	/// Tells the player how much of the currency is missing for the item.
	/// </summary>
	public static void ShowCantAffordPopup(int inCost, CurrencyType inCurrency, string inLocalizedNameID = null, bool inIsExchange = false)
	{
		int shortfall = Mathf.Max(0, inCost - UserInfo.Me.GetCurrency(inCurrency));
		string message = string.Format(LocalizationChartData.GetString("17393"),
			BaseDef.isValidDefID(inLocalizedNameID) ? LocalizationChartData.GetString(inLocalizedNameID) : string.Empty, FormatNumber(shortfall), inCurrency.ToString());

		switch (inCurrency)
		{
			case CurrencyType.Sapphires:
				AJPWWindowManager.QueuePopupNeedSapphires(message, LocalizationChartData.GetString("28960"));
				break;
			case CurrencyType.Tickets:
				AJPWWindowManager.QueuePopupNeedTickets(message, LocalizationChartData.GetString("38738"));
				break;
			default:
				AJPWWindowManager.QueuePopupNeedGems(message, LocalizationChartData.GetString("26500"));
				break;
		}
	}

	/// <summary>
	/// Whether memberships are on sale: some in-app product grants one and the account may buy it
	/// (guests first have to register).
	/// </summary>
	public static bool MembershipAvailable
	{
		get
		{
			if (UserInfo.Me == null || UserInfo.Me.IsGuest)
			{
				return false;
			}

			List<IAPDef> defs = ChartDataObject<IAPDef, IAPChartData>.instance.defList;
			for (int i = 0; i < defs.Count; i++)
			{
				if (defs[i].IncludesMembership)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// List def (ListChartData) of the localisation ids of the membership benefits, in order.
	/// </summary>
	public static string MembershipBenefitsListDefID = "MembershipBenefits";

	/// <summary>
	/// Fills the table with one row per membership benefit (the row's label gets the text; its
	/// icon is sized to inIconSize, or hidden with inHideIcons). With an in-app product, a benefits row is shown only if the product
	/// grants a membership.
	/// </summary>
	public static void SpawnMembershipBenefits(UITable inTable, GameObject inRowPrefab, int inIconSize, bool inHideIcons, IAPDef inIAPDef)
	{
		if (inTable == null || inRowPrefab == null)
		{
			return;
		}

		DestroyChildren(inTable.transform);
		if (inIAPDef != null && !inIAPDef.IncludesMembership)
		{
			return;
		}

		List<string> benefits = ListChartData.GetLocalizedStringsFromListWithDefID(MembershipBenefitsListDefID);
		for (int i = 0; i < benefits.Count; i++)
		{
			GameObject row = (GameObject)Instance(inRowPrefab);
			row.transform.SetParentUI(inTable.transform);
			row.name = i.ToString("00") + "_" + inRowPrefab.name;

			UILabel label = row.GetComponentInChildren<UILabel>(true);
			if (label != null)
			{
				label.text = benefits[i];
			}

			UIBasicSprite icon = row.GetComponentInChildren<UIBasicSprite>(true);
			if (icon != null)
			{
				SetWidgetSize(icon, inIconSize);
				SetActiveUI(icon.gameObject, !inHideIcons);
			}
			SetActiveUI(row, true);
		}
		inTable.repositionNow = true;
	}

	public static bool IAPIncludesMembership(IAPDef inDef)
	{
		return inDef != null && inDef.IncludesMembership;
	}

	/// <summary>
	/// Whether the calendar def says today is on; a missing def is off.
	/// </summary>
	public static bool CalendarDateIsAvailable(string inCalendarDefID)
	{
		if (!BaseDef.isValidDefID(inCalendarDefID))
		{
			return false;
		}

		CalendarDef def = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(inCalendarDefID, true);
		return def != null && def.IsAvailable;
	}

	/// <summary>
	/// Level of the summer carnival.
	/// </summary>
	public const string CarnivalLevelID = "37842";

	/// <summary>
	/// Tickets are shown while the player is at the carnival or still holds tickets.
	/// </summary>
	public static bool IsSummerCarnival()
	{
		RoomManager rooms = RoomManager.instance;
		if (rooms != null && rooms.CurrentLevelID == CarnivalLevelID)
		{
			return true;
		}
		return UserInfo.Me != null && UserInfo.Me.Tickets > 0;
	}

	#endregion

	#region Item questions

	/// <summary>
	/// The purchasable def with this id in any item chart, or null.
	/// </summary>
	public static PurchasableDef GetPurchasableDefFromDefID(string inDefID)
	{
		if (!BaseDef.isValidDefID(inDefID))
		{
			return null;
		}

		PurchasableDef def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inDefID, true);
		if (def == null) def = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(inDefID, true);
		if (def == null) def = ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefWithDefID(inDefID, true);
		if (def == null) def = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(inDefID, true);
		if (def == null) def = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(inDefID, true);
		if (def == null) def = ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID(inDefID, true);
		if (def == null) def = ChartDataObject<PackStatusDef, PackStatusChartData>.GetDefWithDefID(inDefID, true);
		return def;
	}

	/// <summary>
	/// Whether the item costs sapphires.
	/// </summary>
	public static bool IsSapphireItem(PurchasableDef inDef)
	{
		return inDef != null && inDef.CurrencyType == CurrencyType.Sapphires;
	}

	public static bool IsSapphireItem(UI_Trade_Item inItem)
	{
		return inItem != null && IsSapphireItem(inItem.def);
	}

	/// <summary>
	/// Whether the item is a piece of a clothing set.
	/// </summary>
	public static bool IsSetItem(PurchasableDef inDef)
	{
		AvatarAccessoryDef accessory = inDef as AvatarAccessoryDef;
		return accessory != null && BaseDef.isValidDefID(accessory.belongsToSet);
	}

	public static bool IsSetItem(UI_Trade_Item inItem)
	{
		return inItem != null && IsSetItem(inItem.def);
	}

	/// <summary>
	/// Whether a den item carries a data object in its bundle ("&lt;bundle&gt;/Data"): pet toys and
	/// items tagged interactive do.
	/// </summary>
	public static bool DenAccDefHasData(DenAccessoryDef inDef)
	{
		if (inDef == null)
		{
			return false;
		}

		return (inDef.allowedPetIDs != null && inDef.allowedPetIDs.Count > 0) ||
			(!string.IsNullOrEmpty(inDef.bundleTag) && inDef.bundleTag.CaseInsensitiveContains("interactive"));
	}

	private static readonly Regex _itemLinkPattern = new Regex(@"\[item:(\d+)\]");

	/// <summary>
	/// Chat text may carry one item link "[item:&lt;defID&gt;]". When it does, the link's item is
	/// given back and the link is replaced by the item's name (coloured when inColorName).
	/// </summary>
	public static bool GetMessageAndGetPurchasableFromMessage(string inMessage, out PurchasableDef outDef, out string outMessage, bool inColorName = true)
	{
		outDef = null;
		outMessage = inMessage;
		if (string.IsNullOrEmpty(inMessage))
		{
			return false;
		}

		Match match = _itemLinkPattern.Match(inMessage);
		if (!match.Success)
		{
			return false;
		}

		outDef = GetPurchasableDefFromDefID(match.Groups[1].Value);
		if (outDef == null)
		{
			return false;
		}

		string name = LocalizationChartData.GetString(outDef.localizedNameID);
		if (inColorName)
		{
			name = "[" + ColorUtility.ToHtmlStringRGB(colorIsSapphireLabel) + "]" + name + "[-]";
		}
		outMessage = inMessage.Substring(0, match.Index) + name + inMessage.Substring(match.Index + match.Length);
		return true;
	}

	#endregion

	#region Inventories

	/// <summary>
	/// "held/limit" for one kind of inventory, e.g. "12/100".
	/// </summary>
	public static string GetInventoryCountString(EInventoryType inType)
	{
		UserInfo me = UserInfo.Me;
		int count = 0;
		int max = 0;
		switch (inType)
		{
			case EInventoryType.AVATAR:
				count = me.AvatarList.Count; max = me.MaxAvatars;
				break;
			case EInventoryType.AVATAR_ACC:
				count = me.avatarAccessories.Count; max = me.MaxClothingItems;
				break;
			case EInventoryType.PET:
				count = me.Pets.Count; max = me.MaxPets;
				break;
			case EInventoryType.PET_ACC:
				count = me.petClothing.Count; max = me.MaxClothingItems;
				break;
			case EInventoryType.DEN:
				count = me.denRooms.Count; max = me.MaxDenRooms;
				break;
			case EInventoryType.DEN_ACC:
				count = me.denAccessories.Count; max = me.MaxDenItems;
				break;
			case EInventoryType.DEN_AUDIO:
				count = me.denAudio.Count; max = me.MaxDenAudio;
				break;
			case EInventoryType.HOTSPOT:
				count = me.hotspotItems.Count; max = me.MaxDenItems;
				break;
			default:
				return string.Empty;
		}
		return count + "/" + max;
	}

	/// <summary>
	/// Clothing the player holds with the sort tag (all clothing for an empty tag).
	/// </summary>
	public static List<ClothingInfo> GetAvatarItems(string inSortID = null)
	{
		return FilterBySortTag(UserInfo.Me.avatarAccessories, inSortID);
	}

	/// <summary>
	/// Clothing usable in Best Dressed: the contest's own, every avatar clothing the charts define in
	/// place of the player's, sets excluded (a set piece alone would give the set bonus away).
	/// Each piece's invId is its place in the whole list, the index the players' "pi" messages send.
	/// </summary>
	public static List<ClothingInfo> GetAvatarItemsBestDressed(string inSortID = null)
	{
		List<ClothingInfo> result = new List<ClothingInfo>();
		foreach (AvatarAccessoryDef def in AvatarAccessoryChartData.instance.defList)
		{
			if (!IsSetItem(def))
			{
				ClothingInfo info = StoreManager.GetAvatarAccessoryInfo(def);
				info.invId = result.Count;
				result.Add(info);
			}
		}
		return FilterBySortTag(result, inSortID);
	}

	public static List<ClothingInfo> GetPetItems(string inSortID = null)
	{
		return FilterBySortTag(UserInfo.Me.petClothing, inSortID);
	}

	public static List<DenAccessoryInfo> GetDenItems(string inSortID = null)
	{
		return FilterBySortTag(UserInfo.Me.denAccessories, inSortID);
	}

	public static int GetAvatarItemCountWithSortTag(List<PurchasableDef> inDefs, string inSortID)
	{
		return CountWithSortTag(inDefs, inSortID, def => def is AvatarAccessoryDef && !((AvatarAccessoryDef)def).isPetAccessory);
	}

	public static int GetPetItemCountWithSortTag(List<PurchasableDef> inDefs, string inSortID)
	{
		return CountWithSortTag(inDefs, inSortID, def => def is AvatarAccessoryDef && ((AvatarAccessoryDef)def).isPetAccessory);
	}

	public static int GetDenItemCountWithSortTag(List<PurchasableDef> inDefs, string inSortID)
	{
		return CountWithSortTag(inDefs, inSortID, def => def is DenAccessoryDef);
	}

	private static int CountWithSortTag(List<PurchasableDef> inDefs, string inSortID, Predicate<PurchasableDef> inKind)
	{
		int count = 0;
		if (inDefs == null)
		{
			return count;
		}

		for (int i = 0; i < inDefs.Count; i++)
		{
			if (inDefs[i] != null && inKind(inDefs[i]) && HasSortTag(inDefs[i], inSortID))
			{
				count++;
			}
		}
		return count;
	}

	private static List<T> FilterBySortTag<T>(List<T> inItems, string inSortID) where T : ItemInfo
	{
		List<T> result = new List<T>();
		if (inItems == null)
		{
			return result;
		}

		for (int i = 0; i < inItems.Count; i++)
		{
			if (inItems[i] != null && inItems[i].def != null && HasSortTag(inItems[i].def, inSortID))
			{
				result.Add(inItems[i]);
			}
		}
		return result;
	}

	/// <summary>
	/// Whether the item's def carries the sort tag; an empty tag matches every item.
	/// </summary>
	private static bool HasSortTag(BaseDef inDef, string inSortID)
	{
		if (!BaseDef.isValidDefID(inSortID))
		{
			return true;
		}

		List<string> tags = null;
		if (inDef is AvatarAccessoryDef)
		{
			tags = ((AvatarAccessoryDef)inDef).sortTags;
		}
		else if (inDef is DenAccessoryDef)
		{
			tags = ((DenAccessoryDef)inDef).sortTags;
		}
		return tags != null && tags.Contains(inSortID);
	}

	#endregion
}
