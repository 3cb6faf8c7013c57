/*
 * Sends gift, code and daily gift redemption requests and handles the server's gift replies,
 * keeping UserInfo.Me.gifts, keyed by gift id, in step with list, push and redeem messages.
 * ActuallyRedeem turns gifts that carry an item inventory id into local inventory entries:
 * accessory, den item, den room or avatar. A coroutine defers this until the user record exists.
 * Spin, code and daily gift replies are parsed into dictionary messages for listeners.
 */
using System.Collections;
using System.Collections.Generic;

public class GiftHandler : XtHandlerBase
{
    private static Dictionary<string, int> sExtMessageSlotDict = null;

    public static void RedeemGift(int inGiftId, bool inAccept)
	{
		List<string> parms = new List<string>();
		parms.Add(inGiftId.ToString());
		parms.Add(inAccept ? "1" : "0");

		NetworkManager.MakeRequest("gr", parms.ToArray(), detachFromCPRWebView: true, directlyToQueue: false, forceSend: true);
	}

	public static void RedeemCode(string inCode)
	{
		List<string> parms = new List<string>();
		parms.Add(inCode);

		NetworkManager.MakeRequest("gc", parms.ToArray(), detachFromCPRWebView: true, directlyToQueue: false, forceSend: true);
	}

	public static void RedeemDailyGift()
	{
		List<string> parms = new List<string>();
		NetworkManager.MakeRequest("gd", parms.ToArray(), detachFromCPRWebView: true, directlyToQueue: false, forceSend: true);
	}

	public override void HandleMessage (string[] inData)
	{
		switch (inData[0])
		{
			case "gl":
			HandleList(inData);
			break;
			
			case "gp":
			HandlePush(inData);
			break;
			
			case "gr":
			HandleRedeem(inData);
			break;

			case "gc":
			HandleCodeRedemption(inData);
			break;

			case "gs":
			HandleDailySpin(inData);
			break;

			case "gd":
			HandleDailyGift(inData);
			break;
		}
	}

	private static void HandleList(string[] inData)
	{
		// A full list replaces the stored gifts, so Clear runs before parsing.
		UserInfo.Me.gifts.Clear();

		// Index 2 holds the gift count, and GiftInfo.Create consumes each gift's fields from index
		// 3 on, advancing index by reference.
		int index = 2;
		int giftCount = int.Parse(inData[index++]);
		for (int i = 0; i < giftCount; ++i)
		{
			GiftInfo newGift = GiftInfo.Create(inData, ref index);
			UserInfo.Me.gifts.Add(newGift.id, newGift);

			// A non-negative itemInvId marks a gift already bound to an inventory item, which is
			// added to local inventory right away.
			if (newGift.itemInvId >= 0)
			{
				Redeem(newGift, false);
			}
		}

		MessageDispatcher.SendMessage("Nework.gl");
	}

	private static void HandlePush(string[] inData)
	{
		int index = 2;
		int giftCount = int.Parse(inData[index++]);
		GiftInfo[] gifts = new GiftInfo[giftCount];
		for (int i = 0; i < giftCount; ++i)
		{
			GiftInfo newGift = GiftInfo.Create(inData, ref index);
			gifts[i] = newGift;
			// Unlike HandleList, pushed gifts are added without clearing, and Dictionary.Add
			// throws if a pushed id is already stored.
			UserInfo.Me.gifts.Add(newGift.id, newGift);

			if (newGift.itemInvId >= 0)
			{
				Redeem(newGift, true);
			}
		}

		bool levelIsLogin = SingletonManagerBase<LevelManager>.instance.currentLevelDef != null && 
				!(SingletonManagerBase<LevelManager>.instance.currentLevelDef.levelType == ELevelType.MENU_LOGIN);

		if (levelIsLogin)
			MessageDispatcher.SendMessage("Nework.gp", (object)gifts);
	}

	private void HandleRedeem(string[] inData)
	{
		int index = 2;
		int giftId = int.Parse(inData[index++]);
		int itemInvId = int.Parse(inData[index++]);

		GiftInfo gift;
		// Only a known gift is redeemed: it takes the item inventory id from the reply and is then
		// dropped from the stored gifts. Unknown ids are ignored.
		if (UserInfo.Me.gifts.TryGetValue(giftId, out gift))
		{
			gift.itemInvId = itemInvId;
			Redeem(gift, false);
			UserInfo.Me.gifts.Remove(giftId);
		}
	}

	/// <summary>
	/// Redeems at once if the user record exists; otherwise it starts RedeemRoutine, which polls
	/// once per frame until the record appears.
	/// </summary>
	private static void Redeem(GiftInfo inGift, bool inIsPush)
	{
		// needed to wait for the user info to arrive
		if (UserInfo.Me.User == null)
			GCR.instance.StartCoroutine(RedeemRoutine(inGift, inIsPush));
		else
			ActuallyRedeem(inGift, inIsPush);
	}

	private static IEnumerator RedeemRoutine(GiftInfo inGift, bool inIsPush)
	{
		// Waits frame by frame with no timeout.
		while(UserInfo.Me.User == null)
		{
			yield return null;
		}
		ActuallyRedeem(inGift, inIsPush);
	}
	
	private static void ActuallyRedeem(GiftInfo inGift, bool inIsPush)
	{
		InventoryItemInfo itemInfo = null;
		// Each case first looks up the inventory id in the user's inventory, so a gift redeemed
		// twice does not add a duplicate item.
		switch (inGift.itemInvType)
		{
			case InventoryType.AvatarAccessory:
				if (UserInfo.Me.User.GetAvatarAccessoryByInvId(inGift.itemInvId) == null)
				{
					// Accessory gifts must be ClothingGiftInfo; the as cast gives null for any
					// other type.
					var clothingGift = inGift as ClothingGiftInfo;
					
					var clothing = new AvatarAccessoryInfo();
					itemInfo = clothing;
					clothing.cost = 0;
					clothing.color1DefID = clothingGift.color1DefId;
					clothing.color2DefID = clothingGift.color2DefId;
					clothing.color3DefID = clothingGift.color3DefId;
					clothing.color4DefID = clothingGift.color4DefId;
					UserInfo.Me.User.avatarAccessories.Add(clothing);

					MessageDispatcher.SendMessage(DictionaryMessage.Create("OnInventoryUpdate", "message", "avatarAccessory"));
				}
				break;
			
			case InventoryType.DenAccessory:
				if (UserInfo.Me.User.GetDenAccessoryByInvId(inGift.itemInvId) == null)
				{
					var denItemGift = inGift as DenItemGiftInfo;
					
					var denItem = new DenAccessoryInfo();
					itemInfo = denItem;
					denItem.cost = 0;
					denItem.color1DefID = denItemGift.color1DefId;
					denItem.color2DefID = denItemGift.color2DefId;
					denItem.color3DefID = denItemGift.color3DefId;
					denItem.color4DefID = denItemGift.color4DefId;
					UserInfo.Me.User.denAccessories.Add(denItem);

					MessageDispatcher.SendMessage(DictionaryMessage.Create("OnInventoryUpdate", "message", "denItem"));
				}
				break;
			
			case InventoryType.DenRoom:
				var userDenRoom = UserInfo.Me.User.denRooms.Find(delegate(DenRoomItemInfo dr) { return dr.invId == inGift.itemInvId; });
				if (userDenRoom == null)
				{
					var denRoom = new DenRoomItemInfo();  
					itemInfo = denRoom;
					UserInfo.Me.User.denRooms.Add(denRoom);
					
					// need to update the purchase button on den room screen
					MessageDispatcher.SendMessage(DictionaryMessage.Create("OnInventoryUpdate", "message", "den"));
				}
				break;
			
			case InventoryType.Avatar:
				if (UserInfo.Me.User.GetAvatarByInvId(inGift.itemInvId) == null)
				{
					// The new avatar gets the default look for the gift's AvatarDef and takes that
					// def's redemption name.
					AvatarDef newAvatarDef = inGift.itemDef as AvatarDef;

					// add the new avatar
					AvatarInfo newAvatar = AvatarInfo.CreateAvatar(UserInfo.Me.User, inGift.itemInvId);
					newAvatar.DefaultLook(newAvatarDef);
					newAvatar.LocalizedName = newAvatarDef.redemptionNameDefId;

					itemInfo = newAvatar;
					
					// since we're automatically redeeming the purchase, we want to get this message to the UI
					if(inIsPush)
					{
						UI_Popup_Gift.avInfo = newAvatar;
					}
				}
				break;
		}
		
		// invId and def are set after the switch for each newly created item, and left untouched
		// when the inventory already held it.
		if (itemInfo != null)
		{
			itemInfo.invId = inGift.itemInvId;
			itemInfo.def = inGift.itemDef;
		}
	}

	private void HandleCodeRedemption(string[] inData)
	{
		MessageDispatcher.SendDictionaryMessage("Network.gc",
			"message", inData[2],
			"id"		, inData[3]);
	}

	private void HandleDailySpin(string[] inData)
	{
		// Success means exactly the string "1" at index 2; anything else sends a null spinResult.
		bool success = (inData[2] == "1");

		SpinResult spinResult = null;
		if (success)
		{
			spinResult = new SpinResult();
			spinResult.prizeChestDefId = inData[3];
			spinResult.chestType = (EChestType)int.Parse(inData[4]);
			// Accessory chests list gift ids, with the count at index 5 and the ids from index 6,
			// so "2","41","42" gives giftIds {41, 42}; other chest types carry a gem amount at
			// index 5.
			if (spinResult.chestType == EChestType.AVATAR_ACCESSORY || spinResult.chestType == EChestType.DEN_ACCESSORY)
			{
				int giftCount = int.Parse(inData[5]);
				spinResult.giftIds = new int[giftCount];
				for (int i = 0; i < giftCount; ++i)
				{
					spinResult.giftIds[i] = int.Parse(inData[6 + i]);
				}
			}
			else
			{
				spinResult.gems = int.Parse(inData[5]);
			}
		}

		MessageDispatcher.SendDictionaryMessage("Network.gs",
			"success", success,
			"spinResult", spinResult);
	}

	private void HandleDailyGift(string[] inData)
	{
		// On success the gift id at index 3 is forwarded; a failure sends only the flag.
		bool success = (inData[2] == "1");
		if (success)
		{
			int giftId = int.Parse(inData[3]);

			MessageDispatcher.SendDictionaryMessage("Network.gd",
			                                        "success", true,
			                                        "id", giftId);
		}
		else
		{
			MessageDispatcher.SendDictionaryMessage("Network.gd",
			                                        "success", false);
		}
	}
}
