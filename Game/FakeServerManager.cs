using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The game's own offline server, in the same process (NetworkManager's FakeServer mode). It keeps
/// one local account in the local save (PlayerPrefs "FakeServer.Save": name, currencies, avatars,
/// user vars) and answers the requests the offline game sends with the replies the router expects,
/// built from the request, the charts and that save. Replies are delivered on the next frame, like
/// a server's.
/// </summary>
public partial class FakeServerManager : SingletonManagerBase<FakeServerManager>
{
	public const string SAVE_KEY = "FakeServer.Save";
	private const string FROM_SERVER = "-1";
	private const int OFFLINE_ROOM_ID = 1;
	/// <summary>
	/// What a new offline account starts with, so the offline game can buy an avatar.
	/// </summary>
	public const int STARTING_GEMS = 1000;
	/// <summary>
	/// The tutorial level the client joins after a tutorial room reply (Xt.RoomHandler).
	/// </summary>
	private const string TUTORIAL_LEVEL_ID = "18713";

	public int dummyCount;
	public bool dummyPets;
	public bool dummyAccessories;
	public bool showFPS;

	private bool _connected;
	private bool _loggedIn;
	private JsonData _save;
	private readonly Queue<string[]> _replies = new Queue<string[]>();
	private readonly Queue<Action> _events = new Queue<Action>();

	public bool IsConnected
	{
		get { return _connected; }
	}

	public bool IsLoggedIn
	{
		get { return _loggedIn; }
	}

	public override void MUpdate()
	{
		Flush();
	}

	/// <summary>
	/// Delivers what the server has to say since the last frame: connection events, then replies.
	/// </summary>
	public void Flush()
	{
		while (_events.Count > 0)
		{
			_events.Dequeue()();
		}
		while (_replies.Count > 0)
		{
			string[] reply = _replies.Dequeue();
			if (NetworkManager.instance == null)
			{
				continue;
			}
			// A handler's failure is reported and does not stop the replies after it.
			try
			{
				NetworkManager.instance.OnStrMessageReceived(reply);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	public void Connect()
	{
		_connected = true;
		_events.Enqueue(() => CoreMessageManager.SendMessageOld("Network.OnSfsConnected", "success", true));
	}

	public void Disconnect()
	{
		if (!_connected)
		{
			return;
		}
		_connected = false;
		_loggedIn = false;
		_replies.Clear();
		_events.Enqueue(() => CoreMessageManager.SendMessageOld("Network.OnSfsConnectionLost", "reason", "manual"));
	}

	/// <summary>
	/// Logs into the local account (made on first use, named after inUserName when one is given) and
	/// hands its login parameters to NetworkManager.
	/// </summary>
	public void Login(string inUserName, string inPassword)
	{
		JsonData save = Save;
		if (!string.IsNullOrEmpty(inUserName) && (string)save["userName"] != inUserName && save["avatars"].Count == 0)
		{
			save["userName"] = inUserName;
		}
		save["numLogins"] = (int)save["numLogins"] + 1;
		Store();

		JsonData login = new JsonData();
		login["jamaaTime"] = (long)(DateTime.UtcNow - new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		login["userName"] = (string)save["userName"];
		login["dbUserId"] = 1;
		login["sfsUserId"] = 1;
		login["uuid"] = (string)save["uuid"];
		login["accountType"] = (int)AccountType.NonMember;
		login["isGuest"] = 0;
		login["userNameStatus"] = (int)UserNameStatus.Moderated;
		login["numLogins"] = (int)save["numLogins"];
		login["pendingFlags"] = (int)AccountPendingFlag.TutorialCompleted;
		login["chatType"] = (int)AccountChatType.NoChat;
		login["gems"] = (int)save["gems"];
		login["sapphires"] = (int)save["sapphires"];
		login["tickets"] = (int)save["tickets"];
		login["userVars"] = save["userVars"];
		_loggedIn = true;
		_events.Enqueue(() =>
		{
			if (NetworkManager.instance != null)
			{
				NetworkManager.instance.OnLoginParamsReceived(login);
			}
		});
		// Offline there are no buddies and nobody is blocked.
		Reply("bul", FROM_SERVER, "0", "0");
		Reply("bll", FROM_SERVER, "0");
		// The gifts still waiting (FakeServerManager.Social.cs).
		if (List("gifts").Count > 0)
		{
			Reply(GiftList("gl", List("gifts")));
		}
		PushInventory();
		// The in-app products on offer (every row of the chart).
		List<string> products = new List<string> { "yil", FROM_SERVER };
		foreach (IAPDef iap in ChartDataObject<IAPDef, IAPChartData>.instance.defList)
		{
			products.Add(iap.defID);
		}
		Reply(products.ToArray());
	}

	/// <summary>
	/// A room message (the text, "%", the chat type): nobody else is in an offline room, so it
	/// comes back to its sender alone, as room chat from the sender ("uc": the sender's user id 1,
	/// the text, the type), which is how an emote is worn.
	/// </summary>
	public void SendMessage(string inMessage, int inRoomId)
	{
		int cut = inMessage.LastIndexOf('%');
		if (_loggedIn && cut >= 0)
		{
			Reply("uc", FROM_SERVER, "1", inMessage.Substring(0, cut), inMessage.Substring(cut + 1));
		}
	}

	/// <summary>
	/// Answers one request (see the Handle* methods); a command the offline game does not use gets
	/// no reply.
	/// </summary>
	public void MakeRequest(string inCmd, string[] inParams, bool inIsWorld, bool inUseSubRoom, bool inRestartKeepAlive)
	{
		if (!_connected)
		{
			return;
		}
		string[] p = inParams ?? new string[0];
		switch (inCmd)
		{
			case "al":
				HandleAvatarList(p);
				break;
			case "ad":
				HandleAvatarData(p);
				break;
			case "rj":
				HandleRoomJoin(p);
				break;
			case "dj":
				HandleDenJoin(p);
				break;
			case "sj":
				HandlePartyJoin(p);
				break;
			case "zg":
				HandleUserVarsGet();
				break;
			case "zs":
				HandleUserVarSet(p);
				break;
			case "fcc":
				Reply("fcc", FROM_SERVER);
				break;
			case "fjt":
				Reply("fjt", FROM_SERVER, ((long)(DateTime.UtcNow - new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString());
				break;
			case "rjt":
				// The tutorial room exists offline when its level is in the chart.
				Reply("rjt", FROM_SERVER, ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(TUTORIAL_LEVEL_ID, true) != null ? "1" : "0");
				break;
			case "utc":
				break;
			case "ab":
				HandleAvatarBuy(p);
				break;
			case "as":
				HandleAvatarSwitch(p);
				break;
			case "ib":
				HandleItemBuy("ib", "clothing", p, ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(Param(p, 1), true), false);
				break;
			case "ipb":
				HandleItemBuy("ipb", "petClothing", p, ChartDataObject<AvatarAccessoryDef, PetAccessoryChartData>.GetDefWithDefID(Param(p, 1), true), false);
				break;
			case "dib":
				HandleItemBuy("dib", "denItem", p, ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(Param(p, 1), true), true);
				break;
			case "drb":
				HandleItemBuy("drb", "denRoom", p, ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(Param(p, 1), true), false);
				break;
			case "dmb":
				HandleItemBuy("dmb", "denAudio", p, ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefWithDefID(Param(p, 1), true), false);
				break;
			case "ir":
				HandleRecycle("ir", "clothing", p);
				break;
			case "ipr":
				HandleRecycle("ipr", "petClothing", p);
				break;
			case "dir":
				HandleRecycle("dir", "denItem", p);
				break;
			case "pb":
				HandlePetBuy(p);
				break;
			case "ps":
				HandlePetSwitch(p);
				break;
			case "prn":
				HandlePetRename(p);
				break;
			case "pr":
				HandlePetRecycle(p);
				break;
			case "$cx":
				HandleCurrencyExchange(p);
				break;
			case "$bb":
				HandleBundleBuy(p);
				break;
			case "yiv":
				HandleReceipt(p);
				break;
			case "ydr":
				break;
			case "gs":
				HandleDailySpin();
				break;
			case "el":
				Reply("el", FROM_SERVER, "0");
				break;
			case "arn":
				HandleAvatarRename(p);
				break;
			case "ipu":
				HandlePetClothingUse(p);
				break;
			case "dps":
				Save["denLocked"] = Param(p, 0) == "1" ? 1 : 0;
				Store();
				break;
			case "dpg":
				Reply("dpg", FROM_SERVER, Param(p, 0), Save.Keys.Contains("denLocked") ? Save["denLocked"].ToString() : "0");
				break;
			case "mj":
				Reply("mj", FROM_SERVER, "1");
				NewGemSerial();
				break;
			case "mg":
				HandleGems(p);
				break;
			case "mpc":
				HandlePayment(p);
				break;
			default:
				bool handled = false;
				HandleDen(inCmd, p, ref handled);
				HandleWorld(inCmd, p, ref handled);
				HandleSocial(inCmd, p, ref handled);
				HandleMiniGames(inCmd, p, ref handled);
				HandleScreens(inCmd, p, ref handled);
				if (!handled)
				{
					Dbg.Log("FakeServerManager: no offline answer for " + inCmd);
				}
				break;
		}
	}

	/// <summary>
	/// The den answers (FakeServerManager.Den.cs, written by the den part) set ioHandled.
	/// </summary>
	partial void HandleDen(string inCmd, string[] inParams, ref bool ioHandled);

	/// <summary>
	/// The answers of the other parts, one file each (FakeServerManager.World.cs, .Social.cs,
	/// .MiniGames.cs, .Screens.cs); each sets ioHandled when it answers and leaves it when already set.
	/// </summary>
	partial void HandleWorld(string inCmd, string[] inParams, ref bool ioHandled);

	partial void HandleSocial(string inCmd, string[] inParams, ref bool ioHandled);

	partial void HandleMiniGames(string inCmd, string[] inParams, ref bool ioHandled);

	partial void HandleScreens(string inCmd, string[] inParams, ref bool ioHandled);

	private void Reply(params string[] inData)
	{
		_replies.Enqueue(inData);
	}

	#region Local save

	private JsonData Save
	{
		get
		{
			if (_save == null)
			{
				string text = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
				_save = string.IsNullOrEmpty(text) ? NewSave() : JsonMapper.ToObject(text);
			}
			return _save;
		}
	}

	private void Store()
	{
		// Written afresh: JsonData.ToJson() keeps its first text, and a change inside a nested
		// value (a user var, an avatar) does not clear it.
		JsonWriter writer = new JsonWriter();
		_save.ToJson(writer);
		PlayerPrefs.SetString(SAVE_KEY, writer.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Forgets the cached save (after a test or another process changed it).
	/// </summary>
	public void ReloadSave()
	{
		_save = null;
	}

	private static JsonData NewSave()
	{
		JsonData save = new JsonData();
		save["userName"] = "Offline";
		save["uuid"] = Guid.NewGuid().ToString();
		save["numLogins"] = 0;
		save["gems"] = STARTING_GEMS;
		save["sapphires"] = 0;
		save["tickets"] = 0;
		save["nextInvId"] = 1;
		JsonData avatars = new JsonData();
		avatars.SetJsonType(JsonType.Array);
		save["avatars"] = avatars;
		JsonData vars = new JsonData();
		vars.SetJsonType(JsonType.Object);
		save["userVars"] = vars;
		return save;
	}

	/// <summary>
	/// The account's avatars; the first login makes one from the first avatar of the chart, with
	/// that avatar's default look and name.
	/// </summary>
	private JsonData Avatars
	{
		get
		{
			JsonData avatars = Save["avatars"];
			if (avatars.Count == 0)
			{
				List<AvatarDef> defs = ChartDataObject<AvatarDef, AvatarChartData>.instance.defList;
				if (defs.Count > 0)
				{
					AvatarInfo look = AvatarInfo.CreateDefault(defs[0]);
					JsonData av = new JsonData();
					int invId = (int)Save["nextInvId"];
					Save["nextInvId"] = invId + 1;
					av["invId"] = invId;
					av["defId"] = defs[0].defID;
					av["name"] = look != null && !string.IsNullOrEmpty(look.LocalizedName) ? look.LocalizedName : defs[0].defName;
					av["c1"] = look != null ? look.colorBody1DefID ?? "-1" : "-1";
					av["c2"] = look != null ? look.colorBody2DefID ?? "-1" : "-1";
					av["cp"] = look != null ? look.colorPatternDefID ?? "-1" : "-1";
					av["ce"] = look != null ? look.colorEyeDefID ?? "-1" : "-1";
					av["pattern"] = look != null ? look.patternDefID ?? "-1" : "-1";
					av["eye"] = look != null ? look.eyeDefID ?? "-1" : "-1";
					av["lashes"] = look != null && look.hasEyelashes ? "1" : "0";
					avatars.Add(av);
					Store();
				}
			}
			return avatars;
		}
	}

	#endregion

	#region Answers

	/// <summary>
	/// "al" user name: the avatar list of that user (only the local account exists offline).
	/// </summary>
	private void HandleAvatarList(string[] inParams)
	{
		string userName = inParams.Length > 0 ? inParams[0] : (string)Save["userName"];
		List<string> reply = new List<string> { "al", FROM_SERVER, userName };
		JsonData avatars = Avatars;
		reply.Add(avatars.Count.ToString());
		for (int i = 0; i < avatars.Count; i++)
		{
			reply.Add(avatars[i]["invId"].ToString());
			reply.Add((string)avatars[i]["name"]);
		}
		Reply(reply.ToArray());
	}

	/// <summary>
	/// "ad" user name, avatar inventory id, batch mark: that avatar's look (and after the last, the items).
	/// </summary>
	private void HandleAvatarData(string[] inParams)
	{
		int invId = inParams.Length > 1 ? int.Parse(inParams[1]) : 0;
		JsonData avatars = Avatars;
		for (int i = 0; i < avatars.Count; i++)
		{
			JsonData av = avatars[i];
			if ((int)av["invId"] != invId)
			{
				continue;
			}
			Reply("ad", FROM_SERVER, (string)Save["userName"], ((int)UserNameStatus.Moderated).ToString(), "0",
				(string)av["defId"], invId.ToString(), (string)av["name"],
				(string)av["c1"], (string)av["c2"], (string)av["cp"], (string)av["ce"],
				(string)av["pattern"], (string)av["eye"], (string)av["lashes"]);
			// The last avatar of a list asks for the items too: the clothing (with the avatars
			// wearing it, now all known) and the saved outfits.
			if (Param(inParams, 2) == ((int)AvatarDataItemListRequest.Last).ToString())
			{
				PushInventory();
				PushOutfits();
			}
			return;
		}
	}

	/// <summary>
	/// "rj" room name, from-buddy-card flag. The room name is a level's def name (with '.' for
	/// '/') followed by "#shard" or "|tutorial" + user; an unknown level is refused.
	/// </summary>
	private void HandleRoomJoin(string[] inParams)
	{
		string roomName = inParams.Length > 0 ? inParams[0] : string.Empty;
		string levelName = roomName.Split('#', '|')[0];
		int shard = 0;
		int hash = roomName.IndexOf('#');
		if (hash >= 0)
		{
			int.TryParse(roomName.Substring(hash + 1), out shard);
			if (shard < 0)
			{
				shard = 0;
			}
		}
		LevelDef def = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefName(levelName.Replace('.', '/'));
		if (def == null)
		{
			def = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(levelName, true);
		}
		if (def == null)
		{
			Reply("rj", FROM_SERVER, "0", "BSJ");
			return;
		}
		string joinedName = levelName + "#" + shard;
		JsonData avatars = Avatars;
		string avatarInvId = avatars.Count > 0 ? avatars[0]["invId"].ToString() : "0";
		Reply("rj", FROM_SERVER, "1", joinedName, def.defID, OFFLINE_ROOM_ID.ToString(),
			BaseDef.isValidDefID(def.localizedNameID) ? LocalizationChartData.GetString(def.localizedNameID) : levelName, def.localizedNameID, avatarInvId);
	}

	/// <summary>
	/// "dj" room name ("den" + owner), language flag, invisible flag, portal id. Offline only the
	/// account's own den exists: its level is its chosen den room's (dc), else the first den room's of the
	/// chart; the den as it was left follows.
	/// </summary>
	private void HandleDenJoin(string[] inParams)
	{
		string roomName = Param(inParams, 0);
		string owner = roomName.StartsWith("den") ? roomName.Substring(3) : roomName;
		List<DenDef> dens = ChartDataObject<DenDef, DenChartData>.instance.defList;
		JsonData room = Save.Keys.Contains("activeDenRoom") ? FindItem((string)Save["activeDenRoom"]) : null;
		DenDef den = room != null ? ChartDataObject<DenDef, DenChartData>.GetDefWithDefID((string)room["defId"], true) : dens.Count > 0 ? dens[0] : null;
		LevelDef level = den != null ? ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(den.levelRef, true) : null;
		if (level == null || !string.Equals(owner, (string)Save["userName"], StringComparison.OrdinalIgnoreCase))
		{
			Reply("rj", FROM_SERVER, "0", "BSJ");
			return;
		}
		JsonData avatars = Avatars;
		Reply("rj", FROM_SERVER, "1", "den" + owner, level.defID, (OFFLINE_ROOM_ID + 1).ToString(), owner, "-1",
			avatars.Count > 0 ? avatars[0]["invId"].ToString() : "0");
		PushDen();
	}

	/// <summary>
	/// "sj" party def id[, ignore availability]: joins the party's level when the party is on
	/// (or availability is ignored).
	/// </summary>
	private void HandlePartyJoin(string[] inParams)
	{
		PartyDef party = ChartDataObject<PartyDef, PartyChartData>.GetDefWithDefID(Param(inParams, 0), true);
		LevelDef level = party != null ? ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(party.levelRef, true) : null;
		if (level == null)
		{
			Reply("rj", FROM_SERVER, "0", "BSJ");
			return;
		}
		HandleRoomJoin(new string[] { level.defName.Replace('/', '.') + "#0", "0" });
	}

	/// <summary>
	/// "zg": every user var of the account.
	/// </summary>
	private void HandleUserVarsGet()
	{
		JsonData vars = Save["userVars"];
		List<string> reply = new List<string> { "zg", FROM_SERVER, vars.Count.ToString() };
		foreach (string key in vars.Keys)
		{
			reply.Add(key);
			reply.Add(string.Empty);
			reply.Add(vars[key].ToString());
		}
		Reply(reply.ToArray());
	}

	/// <summary>
	/// "zs" var id, value, bit state: changes the var by its chart type and answers the new value.
	/// </summary>
	private void HandleUserVarSet(string[] inParams)
	{
		if (inParams.Length < 2)
		{
			return;
		}
		string id = inParams[0];
		int value = int.Parse(inParams[1]);
		bool bitState = inParams.Length < 3 || inParams[2] != "0";
		JsonData vars = Save["userVars"];
		int old = vars.Keys.Contains(id) ? (int)vars[id] : 0;
		int result = UserInfo.ApplyUserVar(UserInfo.GetUserVarType(id), old, value, bitState);
		vars[id] = result;
		Store();
		Reply("zs", FROM_SERVER, id, result.ToString());
	}

	/// <summary>
	/// "ab" three name ids, avatar def id: buys that avatar with the account's currency (the chart's
	/// price, in gems once more for each copy owned), names it from the name ids and gives it the
	/// def's default look.
	/// </summary>
	private void HandleAvatarBuy(string[] inParams)
	{
		AvatarDef def = inParams.Length > 3 ? ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(inParams[3], true) : null;
		if (def == null)
		{
			Reply("ab", FROM_SERVER, "0");
			return;
		}
		string key = CurrencyKey(def.CurrencyType);
		int balance = (int)Save[key];
		int cost = def.GetCost();
		// In gems once more for each copy owned, as the avatar store shows the price.
		for (int i = 0; def.CurrencyType == CurrencyType.Gems && i < Save["avatars"].Count; i++)
		{
			cost += (string)Save["avatars"][i]["defId"] == def.defID ? def.GetCost() : 0;
		}
		if (balance < cost)
		{
			Reply("ab", FROM_SERVER, "0");
			return;
		}
		List<string> names = new List<string>();
		for (int i = 0; i < 3; i++)
		{
			if (BaseDef.isValidDefID(inParams[i]))
			{
				names.Add(inParams[i]);
			}
		}
		AvatarInfo look = AvatarInfo.CreateDefault(def);
		JsonData av = new JsonData();
		int invId = (int)Save["nextInvId"];
		Save["nextInvId"] = invId + 1;
		av["invId"] = invId;
		av["defId"] = def.defID;
		av["name"] = names.Count > 0 ? string.Join("|", names.ToArray()) : def.defName;
		av["c1"] = look.colorBody1DefID ?? "-1";
		av["c2"] = look.colorBody2DefID ?? "-1";
		av["cp"] = look.colorPatternDefID ?? "-1";
		av["ce"] = look.colorEyeDefID ?? "-1";
		av["pattern"] = look.patternDefID ?? "-1";
		av["eye"] = look.eyeDefID ?? "-1";
		av["lashes"] = look.hasEyelashes ? "1" : "0";
		Save["avatars"].Add(av);
		Save[key] = balance - cost;
		Store();
		Reply("ab", FROM_SERVER, "1", invId.ToString(), def.defID, (string)av["name"]);
		Reply("cu", FROM_SERVER, ((int)def.CurrencyType).ToString(), (balance - cost).ToString());
	}

	/// <summary>
	/// "as" avatar inventory id: makes that avatar the current one (first in the list).
	/// </summary>
	private void HandleAvatarSwitch(string[] inParams)
	{
		int invId;
		JsonData avatars = Avatars;
		if (inParams.Length < 1 || !int.TryParse(inParams[0], out invId))
		{
			Reply("as", FROM_SERVER, "0");
			return;
		}
		for (int i = 0; i < avatars.Count; i++)
		{
			if ((int)avatars[i]["invId"] == invId)
			{
				JsonData av = avatars[i];
				RemoveAt(avatars, i);
				JsonData reordered = new JsonData();
				reordered.SetJsonType(JsonType.Array);
				reordered.Add(av);
				for (int n = 0; n < avatars.Count; n++)
				{
					reordered.Add(avatars[n]);
				}
				Save["avatars"] = reordered;
				Store();
				Reply("as", FROM_SERVER, "1", "1", invId.ToString());
				return;
			}
		}
		Reply("as", FROM_SERVER, "0");
	}

	private static string Param(string[] inParams, int inIndex)
	{
		return inParams.Length > inIndex ? inParams[inIndex] : string.Empty;
	}

	private JsonData List(string inKey)
	{
		if (!Save.Keys.Contains(inKey))
		{
			JsonData list = new JsonData();
			list.SetJsonType(JsonType.Array);
			Save[inKey] = list;
		}
		return Save[inKey];
	}

	private int NextInvId()
	{
		int invId = (int)Save["nextInvId"];
		Save["nextInvId"] = invId + 1;
		return invId;
	}

	/// <summary>
	/// Takes inCost of inType from the save; false (nothing taken) when the balance is short.
	/// </summary>
	private bool Pay(CurrencyType inType, int inCost)
	{
		string key = CurrencyKey(inType);
		int balance = (int)Save[key];
		if (inCost < 0 || balance < inCost)
		{
			return false;
		}
		Save[key] = balance - inCost;
		return true;
	}

	private int Balance(CurrencyType inType)
	{
		return (int)Save[CurrencyKey(inType)];
	}

	/// <summary>
	/// "ib"/"ipb"/"dib"/"drb"/"dmb" store def id, item def id[, color index]: buys the item at its
	/// chart price and keeps it in the save under a new inventory id.
	/// </summary>
	private void HandleItemBuy(string inCmd, string inKind, string[] inParams, PurchasableDef inDef, bool inFailWithBalance)
	{
		if (inDef == null || !Pay(inDef.CurrencyType, inDef.GetCost()))
		{
			if (inFailWithBalance)
			{
				CurrencyType failType = inDef != null ? inDef.CurrencyType : CurrencyType.Gems;
				Reply(inCmd, FROM_SERVER, "0", Balance(failType).ToString(), ((int)failType).ToString(), "0");
			}
			else
			{
				Reply(inCmd, FROM_SERVER, "0");
			}
			return;
		}
		JsonData item = new JsonData();
		int invId = NextInvId();
		item["invId"] = invId;
		item["kind"] = inKind;
		item["defId"] = inDef.defID;
		item["color"] = Param(inParams, 2);
		List("items").Add(item);
		Store();
		string balance = Balance(inDef.CurrencyType).ToString();
		string type = ((int)inDef.CurrencyType).ToString();
		if (inCmd == "dmb")
		{
			Reply(inCmd, FROM_SERVER, "1", type, balance, invId.ToString(), inDef.defID);
		}
		else
		{
			Reply(inCmd, FROM_SERVER, "1", balance, type, invId.ToString());
		}
	}

	/// <summary>
	/// "ir"/"ipr"/"dir" inventory ids: removes those items and pays their recycle value in gems.
	/// </summary>
	private void HandleRecycle(string inCmd, string inKind, string[] inParams)
	{
		JsonData items = List("items");
		List<string> removed = new List<string>();
		// Den items come as a count and one "id%id..." field.
		string[] ids = inCmd == "dir" ? Param(inParams, 1).Split(new char[] { '%' }, StringSplitOptions.RemoveEmptyEntries) : inParams;
		foreach (string id in ids)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i]["invId"].ToString() != id || (string)items[i]["kind"] != inKind)
				{
					continue;
				}
				PurchasableDef def = ItemDef(inKind, (string)items[i]["defId"]);
				if (def != null)
				{
					Save["gems"] = (int)Save["gems"] + def.RecycleValue;
				}
				removed.Add(id);
				RemoveAt(items, i);
				break;
			}
		}
		Store();
		List<string> reply = new List<string> { inCmd, FROM_SERVER, Save["gems"].ToString() };
		reply.AddRange(removed);
		Reply(reply.ToArray());
	}

	private static PurchasableDef ItemDef(string inKind, string inDefId)
	{
		switch (inKind)
		{
			case "clothing":
				return ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inDefId, true);
			case "petClothing":
				return ChartDataObject<AvatarAccessoryDef, PetAccessoryChartData>.GetDefWithDefID(inDefId, true);
			case "denItem":
			case "hotspot":
				return ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(inDefId, true);
			case "denRoom":
				return ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(inDefId, true);
			case "denAudio":
				return ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefWithDefID(inDefId, true);
			case "pet":
				return ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID(inDefId, true);
		}
		return null;
	}

	/// <summary>
	/// A JSON array without one element (LitJson arrays cannot remove in place).
	/// </summary>
	private static void RemoveAt(JsonData inArray, int inIndex)
	{
		List<JsonData> keep = new List<JsonData>();
		for (int i = 0; i < inArray.Count; i++)
		{
			if (i != inIndex)
			{
				keep.Add(inArray[i]);
			}
		}
		inArray.Clear();
		inArray.SetJsonType(JsonType.Array);
		foreach (JsonData d in keep)
		{
			inArray.Add(d);
		}
	}

	private JsonData FindPet(string inInvId)
	{
		JsonData pets = List("pets");
		for (int i = 0; i < pets.Count; i++)
		{
			if (pets[i]["invId"].ToString() == inInvId)
			{
				return pets[i];
			}
		}
		return null;
	}

	/// <summary>
	/// "pb" store def id, pet def id, name 1, name 2, colour 1, colour 2, eye colour, eye.
	/// </summary>
	private void HandlePetBuy(string[] inParams)
	{
		AvatarDef def = ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID(Param(inParams, 1), true);
		if (def == null || !Pay(def.CurrencyType, def.GetCost()))
		{
			Reply("pb", FROM_SERVER, "0");
			return;
		}
		JsonData pet = new JsonData();
		int invId = NextInvId();
		pet["invId"] = invId;
		pet["defId"] = def.defID;
		pet["name"] = Param(inParams, 2) + "|" + Param(inParams, 3);
		pet["created"] = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		pet["look"] = string.Join(",", Param(inParams, 4), Param(inParams, 5), Param(inParams, 6), Param(inParams, 7));
		List("pets").Add(pet);
		Store();
		// The new pet's three traits, favourite toy (a plain den item) and food: the charts' first.
		List<PetTraitDef> traits = ChartDataObject<PetTraitDef, PetTraitChartData>.instance.defList;
		DenAccessoryDef toy = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.instance.defList.Find(d => d.itemType == DenAccessoryDef.EItemType.GENERIC && !d.hotSpotItem);
		List<PetFoodDef> foods = ChartDataObject<PetFoodDef, PetFoodChartData>.instance.defList;
		Reply("pb", FROM_SERVER, "1", Balance(def.CurrencyType).ToString(), ((int)def.CurrencyType).ToString(),
			invId.ToString(), def.defID, (string)pet["name"], pet["created"].ToString(),
			Param(inParams, 4), Param(inParams, 5), Param(inParams, 6), Param(inParams, 7),
			traits.Count > 0 ? traits[0].defID : "-1", traits.Count > 1 ? traits[1].defID : "-1", traits.Count > 2 ? traits[2].defID : "-1",
			toy != null ? toy.defID : "-1", foods.Count > 0 ? foods[0].defID : "-1");
	}

	private void HandlePetSwitch(string[] inParams)
	{
		string invId = Param(inParams, 0);
		if (invId != "0" && FindPet(invId) == null)
		{
			Reply("ps", FROM_SERVER, "0");
			return;
		}
		Save["currentPet"] = invId;
		Store();
		Reply("ps", FROM_SERVER, "1", "1", invId);
	}

	private void HandlePetRename(string[] inParams)
	{
		JsonData pet = FindPet(Param(inParams, 0));
		if (pet == null)
		{
			Reply("prn", FROM_SERVER, "0");
			return;
		}
		pet["name"] = Param(inParams, 1) + "|" + Param(inParams, 2);
		Store();
		Reply("prn", FROM_SERVER, "1", Param(inParams, 0), (string)pet["name"]);
	}

	private void HandlePetRecycle(string[] inParams)
	{
		JsonData pets = List("pets");
		for (int i = 0; i < pets.Count; i++)
		{
			if (pets[i]["invId"].ToString() != Param(inParams, 0))
			{
				continue;
			}
			PurchasableDef def = ItemDef("pet", (string)pets[i]["defId"]);
			if (def != null)
			{
				Save["gems"] = (int)Save["gems"] + def.RecycleValue;
			}
			RemoveAt(pets, i);
			Store();
			Reply("pr", FROM_SERVER, "1", Param(inParams, 0), Save["gems"].ToString());
			return;
		}
		Reply("pr", FROM_SERVER, "0", Param(inParams, 0));
	}

	/// <summary>
	/// "$cx" exchange def id: pays the def's cost in its currency and gives its result amount in
	/// the other.
	/// </summary>
	private void HandleCurrencyExchange(string[] inParams)
	{
		CurrencyExchangeDef def = ChartDataObject<CurrencyExchangeDef, CurrencyExchangeChartData>.GetDefWithDefID(Param(inParams, 0), true);
		if (def == null || !Pay(def.CurrencyType, def.GetCost()))
		{
			Reply("$cx", FROM_SERVER, "0");
			return;
		}
		string key = CurrencyKey(def.resultCurrencyType);
		Save[key] = (int)Save[key] + def.resultValue;
		Store();
		Reply("$cx", FROM_SERVER, "1", Balance(def.CurrencyType).ToString(), ((int)def.CurrencyType).ToString(),
			Balance(def.resultCurrencyType).ToString(), ((int)def.resultCurrencyType).ToString());
	}

	/// <summary>
	/// "$bb" bundle def id: pays the bundle's cost, gives its gems and items (clothing, den
	/// items, den music, den rooms), sends the holdings again, then the new balance.
	/// </summary>
	private void HandleBundleBuy(string[] inParams)
	{
		BundlePackDef def = ChartDataObject<BundlePackDef, BundlePackChartData>.GetDefWithDefID(Param(inParams, 0), true);
		if (def == null || !Pay(def.CurrencyType, def.GetCost()))
		{
			Reply("$bb", FROM_SERVER, "0");
			return;
		}
		Save["gems"] = (int)Save["gems"] + Math.Max(0, def.gems);
		string[] kinds = { "clothing", "denItem", "denAudio", "denRoom" };
		List<string>[] contents = { def.avatarAccessories, def.denAccessories, def.denAudio, def.dens };
		for (int k = 0; k < kinds.Length; k++)
		{
			foreach (string defId in contents[k])
			{
				JsonData item = new JsonData();
				item["invId"] = NextInvId();
				item["kind"] = kinds[k];
				item["defId"] = defId;
				item["color"] = "0";
				List("items").Add(item);
			}
		}
		Store();
		PushInventory(false);
		Reply("$bb", FROM_SERVER, "1", Balance(def.CurrencyType).ToString(), ((int)def.CurrencyType).ToString());
	}

	/// <summary>
	/// "yiv" part count, part index, purchase id, receipt part, product id, ...: after the last part
	/// the product's sapphires are added and the purchase is confirmed.
	/// </summary>
	private void HandleReceipt(string[] inParams)
	{
		int count, index;
		if (!int.TryParse(Param(inParams, 0), out count) || !int.TryParse(Param(inParams, 1), out index) || index != count - 1)
		{
			return;
		}
		string productId = Param(inParams, 4);
		foreach (IAPDef iap in ChartDataObject<IAPDef, IAPChartData>.instance.defList)
		{
			if (iap.productID == productId || iap.defID == productId)
			{
				Save["sapphires"] = (int)Save["sapphires"] + iap.sapphires;
				Store();
				break;
			}
		}
		Reply("yiv", FROM_SERVER, "1", productId);
		Reply("cu", FROM_SERVER, ((int)CurrencyType.Sapphires).ToString(), Save["sapphires"].ToString());
	}

	/// <summary>
	/// "gs": one spin a day; the prize is a random gem chest of the chart, its gems times the day
	/// streak (user var 21674: the spin's day, the streak in the top byte, as the spin window reads it).
	/// </summary>
	private void HandleDailySpin()
	{
		int today = (int)(DateTime.UtcNow - new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalDays;
		List<PrizeChestDef> chests = ChartDataObject<PrizeChestDef, PrizeChestChartData>.instance.defList.FindAll(c => c.chestType == EChestType.GEMS);
		JsonData vars = Save["userVars"];
		int last = vars.Keys.Contains("21674") ? (int)vars["21674"] : 0;
		int gap = today - (last & 16777215);
		if (chests.Count == 0 || gap <= 0)
		{
			Reply("gs", FROM_SERVER, "0");
			return;
		}
		PrizeChestDef chest = chests[UnityEngine.Random.Range(0, chests.Count)];
		int streak = gap > 1 ? 1 : Math.Min((last >> 24 & 255) + 1, 3);
		vars["21674"] = today | streak << 24;
		Save["gems"] = (int)Save["gems"] + chest.gems * streak;
		Store();
		Reply("gs", FROM_SERVER, "1", chest.defID, ((int)EChestType.GEMS).ToString(), (chest.gems * streak).ToString());
		Reply("cu", FROM_SERVER, ((int)CurrencyType.Gems).ToString(), Save["gems"].ToString());
		Reply("zs", FROM_SERVER, "21674", vars["21674"].ToString());
	}

	/// <summary>
	/// "arn" avatar inventory id, three name ids: the avatar's new name (the name ids, "a|b|c").
	/// </summary>
	private void HandleAvatarRename(string[] inParams)
	{
		JsonData avatars = Avatars;
		for (int i = 0; i < avatars.Count; i++)
		{
			if (avatars[i]["invId"].ToString() != Param(inParams, 0))
			{
				continue;
			}
			List<string> names = new List<string>();
			for (int n = 1; n <= 3; n++)
			{
				if (BaseDef.isValidDefID(Param(inParams, n)))
				{
					names.Add(Param(inParams, n));
				}
			}
			avatars[i]["name"] = names.Count > 0 ? string.Join("|", names.ToArray()) : (string)avatars[i]["name"];
			Store();
			Reply("arn", FROM_SERVER, "1", Param(inParams, 0), (string)avatars[i]["name"]);
			return;
		}
		Reply("arn", FROM_SERVER, "0");
	}

	/// <summary>
	/// "ipu" on count, off count, on ids..., off ids...: "1" when the save holds every id as pet
	/// clothing.
	/// </summary>
	private void HandlePetClothingUse(string[] inParams)
	{
		int on, off;
		if (!int.TryParse(Param(inParams, 0), out on) || !int.TryParse(Param(inParams, 1), out off))
		{
			Reply("ipu", FROM_SERVER, "0");
			return;
		}
		JsonData items = List("items");
		for (int i = 2; i < 2 + on + off && i < inParams.Length; i++)
		{
			bool found = false;
			for (int k = 0; k < items.Count && !found; k++)
			{
				found = items[k]["invId"].ToString() == inParams[i] && (string)items[k]["kind"] == "petClothing";
			}
			if (!found)
			{
				Reply("ipu", FROM_SERVER, "0");
				return;
			}
		}
		Reply("ipu", FROM_SERVER, "1");
	}

	private int _gemSerial = -1;

	private void NewGemSerial()
	{
		_gemSerial = UnityEngine.Random.Range(1, 100000);
		Reply("mg", FROM_SERVER, _gemSerial.ToString());
	}

	private static string CurrencyKey(CurrencyType inType)
	{
		return inType == CurrencyType.Sapphires ? "sapphires" : inType == CurrencyType.Tickets ? "tickets" : "gems";
	}

	/// <summary>
	/// "mg" three keys made from the amount, the user id (0 offline) and the last serial: the gems
	/// are added when the keys agree, then the balance and a new serial are sent.
	/// </summary>
	private void HandleGems(string[] inParams)
	{
		int k1, k2, k3;
		if (inParams.Length < 3 || _gemSerial < 0 || !int.TryParse(inParams[0], out k1) || !int.TryParse(inParams[1], out k2) || !int.TryParse(inParams[2], out k3))
		{
			return;
		}
		int serial = _gemSerial;
		int amount = (k3 / 3 - serial) / 2;
		if (amount > 0 && k1 == ((amount + 29) * 7) + 99 * 3 + ((serial + 49) * 5))
		{
			Save["gems"] = (int)Save["gems"] + amount;
			Store();
			Reply("cu", FROM_SERVER, ((int)CurrencyType.Gems).ToString(), Save["gems"].ToString());
			AwardPoints("mg");
		}
		NewGemSerial();
	}

	/// <summary>
	/// "mpc" amount, game def id, currency: pays for a game when the balance allows.
	/// </summary>
	private void HandlePayment(string[] inParams)
	{
		int amount, currency;
		if (inParams.Length < 3 || !int.TryParse(inParams[0], out amount) || !int.TryParse(inParams[2], out currency))
		{
			Reply("mpc", FROM_SERVER, "0");
			return;
		}
		string key = CurrencyKey((CurrencyType)currency);
		int balance = (int)Save[key];
		if (amount < 0 || balance < amount)
		{
			Reply("mpc", FROM_SERVER, "0");
			return;
		}
		Save[key] = balance - amount;
		Store();
		Reply("mpc", FROM_SERVER, "1");
		Reply("cu", FROM_SERVER, currency.ToString(), (balance - amount).ToString());
	}

	#endregion
}
