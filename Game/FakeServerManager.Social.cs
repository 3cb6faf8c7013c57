using LitJson;

/// <summary>
/// The offline server's social answers: achievement progress ("qpr", "qpsp" → "qu" for each
/// achievement of the Achievements chart that the request's tags trigger) and collecting a
/// completed one ("qc"), kept in the local save as def id → [progress, status]; a player's profile
/// ("ag": only the local player is found offline); the daily gift ("gd") and the gifts waiting in the
/// save ("gr" takes one, or declines and recycles it).
/// </summary>
public partial class FakeServerManager
{
	partial void HandleSocial(string inCmd, string[] inParams, ref bool ioHandled)
	{
		if (ioHandled)
		{
			return;
		}
		switch (inCmd)
		{
			case "qpr":
			case "qpsp":
				HandleAchievementProgress(inParams, inCmd == "qpsp");
				ioHandled = true;
				break;
			case "qc":
				HandleAchievementCollect(Param(inParams, 0));
				ioHandled = true;
				break;
			case "ag":
				HandleAvatarGet(Param(inParams, 0));
				ioHandled = true;
				break;
			case "gd":
				HandleDailyGift();
				ioHandled = true;
				break;
			case "gr":
				HandleGiftRedeem(Param(inParams, 0), Param(inParams, 1) == "1");
				ioHandled = true;
				break;
		}
	}

	/// <summary>
	/// "ag" user name, search flag: the player's profile (online, his current avatar's look and the
	/// clothing it wears, no pet, his level, no pack); a showcase den's owner (the chart's) is found
	/// offline with no avatar, as the server stand-in finds him; any other name is not found (3).
	/// </summary>
	private void HandleAvatarGet(string inUserName)
	{
		JsonData avatars = Avatars;
		string userName = (string)Save["userName"];
		if (IsShowcaseOwner(inUserName))
		{
			Reply("ag", FROM_SERVER, inUserName, "0", ((int)AccountType.NonMember).ToString(), "0", ((int)UserNameStatus.Moderated).ToString(), "0",
				"-1", "0", inUserName, "-1", "-1", "-1", "-1", "-1", "-1", "0", "0", "0", "0", "0");
			return;
		}
		if (avatars.Count == 0 || !string.Equals(inUserName, userName, System.StringComparison.OrdinalIgnoreCase))
		{
			Reply("ag", FROM_SERVER, inUserName, "3");
			return;
		}
		JsonData av = avatars[0];
		System.Collections.Generic.List<string> reply = new System.Collections.Generic.List<string> { "ag", FROM_SERVER, userName, "1",
			((int)AccountType.NonMember).ToString(), "0", ((int)UserNameStatus.Moderated).ToString(), "0",
			(string)av["defId"], av["invId"].ToString(), (string)av["name"], (string)av["c1"], (string)av["c2"], (string)av["cp"],
			(string)av["ce"], (string)av["pattern"], (string)av["eye"], (string)av["lashes"], "0" };
		int worn = 0;
		JsonData items = List("items");
		for (int k = 0; k < items.Count; k++)
		{
			string wornBy = items[k].Keys.Contains("wornBy") ? (string)items[k]["wornBy"] : string.Empty;
			if ((string)items[k]["kind"] == "clothing" && System.Array.IndexOf(wornBy.Split('|'), av["invId"].ToString()) >= 0)
			{
				reply.Add((string)items[k]["defId"]);
				reply.AddRange(ClothingColors((string)items[k]["defId"], items[k].Keys.Contains("color") ? (string)items[k]["color"] : null));
				worn++;
			}
		}
		reply[18] = worn.ToString();
		int perLevel = GlobalChartData.GetIntWithDefID(POINTS_PER_LEVEL_ID, 0);
		int level = perLevel > 0 && Save.Keys.Contains("xp") ? (int)Save["xp"] / perLevel : 0;
		reply.AddRange(new[] { "0", level.ToString(), "0" });
		Reply(reply.ToArray());
	}

	/// <summary>
	/// "gd": today's row of the daily gift chart, once (its user var bit marks it taken): its gems and
	/// sapphires at once, its clothing or den item as a gift waiting ("gp"); answered with the gift id
	/// ("-1" for none), or "0" when there is no gift today or it was taken.
	/// </summary>
	private void HandleDailyGift()
	{
		DailyGiftDef today = DailyGiftChartData.GetDailyGiftForToday();
		JsonData vars = Save["userVars"];
		int flags = today != null && vars.Keys.Contains(today.userVarDefId) ? (int)vars[today.userVarDefId] : 0;
		if (today == null || (flags & (1 << today.userVarBit)) != 0)
		{
			Reply("gd", FROM_SERVER, "0");
			return;
		}
		vars[today.userVarDefId] = flags | (1 << today.userVarBit);
		Reply("zs", FROM_SERVER, today.userVarDefId, vars[today.userVarDefId].ToString());
		Save["gems"] = (int)Save["gems"] + today.gems;
		Save["sapphires"] = (int)Save["sapphires"] + today.sapphires;
		if (today.gems > 0)
		{
			Reply("cu", FROM_SERVER, ((int)CurrencyType.Gems).ToString(), Save["gems"].ToString());
		}
		if (today.sapphires > 0)
		{
			Reply("cu", FROM_SERVER, ((int)CurrencyType.Sapphires).ToString(), Save["sapphires"].ToString());
		}
		JsonData gift = null;
		if (BaseDef.isValidDefID(today.avatarAccessoryDefId))
		{
			gift = AddGift(InventoryType.AvatarAccessory, today.avatarAccessoryDefId);
		}
		if (BaseDef.isValidDefID(today.denAccessoryDefId))
		{
			gift = AddGift(InventoryType.DenAccessory, today.denAccessoryDefId);
		}
		Store();
		Reply("gd", FROM_SERVER, "1", gift != null ? gift["id"].ToString() : "-1");
	}

	private JsonData AddGift(InventoryType inType, string inDefId)
	{
		JsonData gift = new JsonData();
		gift["id"] = NextInvId();
		gift["type"] = (int)inType;
		gift["defId"] = inDefId;
		List("gifts").Add(gift);
		JsonData pushed = new JsonData();
		pushed.Add(gift);
		Reply(GiftList("gp", pushed));
		return gift;
	}

	/// <summary>
	/// "gl"/"gp": the count, then per gift its type, def id, gift id, from (the daily gift), no item
	/// yet and four colours for clothing and den items.
	/// </summary>
	private static string[] GiftList(string inCmd, JsonData inGifts)
	{
		System.Collections.Generic.List<string> reply = new System.Collections.Generic.List<string> { inCmd, FROM_SERVER, inGifts.Count.ToString() };
		for (int k = 0; k < inGifts.Count; k++)
		{
			reply.AddRange(new[] { inGifts[k]["type"].ToString(), (string)inGifts[k]["defId"], inGifts[k]["id"].ToString(),
				((int)GiftFromType.DailyGift).ToString(), "-1", "-1", "-1", "-1", "-1", "-1" });
		}
		return reply.ToArray();
	}

	/// <summary>
	/// "gr" gift id, accept: the gift becomes an item of the save ("gr" gift id, item inv id), or is
	/// recycled (its recycle value in gems, "cu", then the gifts left as "gl").
	/// </summary>
	private void HandleGiftRedeem(string inGiftId, bool inAccept)
	{
		JsonData gifts = List("gifts");
		for (int k = 0; k < gifts.Count; k++)
		{
			if (gifts[k]["id"].ToString() != inGiftId)
			{
				continue;
			}
			JsonData gift = gifts[k];
			RemoveAt(gifts, k);
			string kind = (int)gift["type"] == (int)InventoryType.AvatarAccessory ? "clothing" : "denItem";
			if (!inAccept)
			{
				PurchasableDef def = ItemDef(kind, (string)gift["defId"]);
				Save["gems"] = (int)Save["gems"] + (def != null ? def.RecycleValue : 0);
				Store();
				Reply("cu", FROM_SERVER, ((int)CurrencyType.Gems).ToString(), Save["gems"].ToString());
				Reply(GiftList("gl", gifts));
				return;
			}
			JsonData item = new JsonData();
			item["invId"] = NextInvId();
			item["kind"] = kind;
			item["defId"] = (string)gift["defId"];
			item["color"] = "0";
			List("items").Add(item);
			Store();
			Reply("gr", FROM_SERVER, inGiftId, item["invId"].ToString());
			return;
		}
	}

	private JsonData Achievements
	{
		get
		{
			if (!Save.Keys.Contains("achievements"))
			{
				JsonData achievements = new JsonData();
				achievements.SetJsonType(JsonType.Object);
				Save["achievements"] = achievements;
			}
			return Save["achievements"];
		}
	}

	/// <summary>
	/// qpr: tag count, tags, amount, def id ("-1": every achievement with one of the tags, else only
	/// that def or those naming it among their triggers). qpsp sets the progress instead of adding.
	/// </summary>
	private void HandleAchievementProgress(string[] inParams, bool inSetProgress)
	{
		int count;
		int.TryParse(Param(inParams, 0), out count);
		System.Collections.Generic.List<string> tags = new System.Collections.Generic.List<string>();
		for (int i = 0; i < count; i++)
		{
			tags.Add(Param(inParams, 1 + i));
		}
		int amount;
		int.TryParse(Param(inParams, count + 1), out amount);
		string defId = Param(inParams, count + 2);
		foreach (AchievementsDef def in ChartDataObject<AchievementsDef, AchievementsChartData>.instance.defList)
		{
			if (!def.triggerDefIDs.Exists(tags.Contains) || (defId != "-1" && def.defID != defId && !def.triggerDefIDs.Contains(defId)))
			{
				continue;
			}
			if (!Achievements.Keys.Contains(def.defID))
			{
				JsonData fresh = new JsonData();
				fresh.Add(0);
				fresh.Add(0);
				Achievements[def.defID] = fresh;
			}
			JsonData state = Achievements[def.defID];
			if ((int)state[1] != 0)
			{
				continue;
			}
			int progress = inSetProgress ? System.Math.Max((int)state[0], amount) : (int)state[0] + amount;
			state[0] = System.Math.Min(progress, def.targetValueInt);
			state[1] = (int)state[0] >= def.targetValueInt ? 1 : 0;
			Reply("qu", FROM_SERVER, def.defID, state[0].ToString(), def.targetValueInt.ToString(), state[1].ToString());
		}
		Store();
	}

	private void HandleAchievementCollect(string inDefId)
	{
		bool completed = Achievements.Keys.Contains(inDefId) && (int)Achievements[inDefId][1] == 1;
		if (completed)
		{
			Achievements[inDefId][1] = 2;
			Store();
		}
		Reply("qc", FROM_SERVER, inDefId, completed ? "1" : "0");
	}
}
