using LitJson;

/// <summary>
/// The offline server's den answers: the inventory after the login (ii/dil/dml), placing den items (ds), the den's music (dms), changing room
/// (dc), hotspot items (dob/dos), den pets (dda), showcase dens (dh/dhj), recycling rooms, music,
/// hotspot items and avatars (drr/dmr/dor/ak). The player is alone in the den, so each answer goes
/// back to the player only.
/// </summary>
public partial class FakeServerManager
{
	partial void HandleDen(string inCmd, string[] inParams, ref bool ioHandled)
	{
		switch (inCmd)
		{
			case "ds":
				HandleDenState(inParams);
				ioHandled = true;
				break;
			case "dms":
				HandleDenMusic(inParams);
				ioHandled = true;
				break;
			case "dc":
				HandleDenChange(inParams);
				ioHandled = true;
				break;
			case "dob":
				HandleItemBuy("dob", "hotspot", new string[] { string.Empty, Param(inParams, 0), Param(inParams, 1) }, ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(Param(inParams, 0), true), false);
				ioHandled = true;
				break;
			case "dos":
				HandleHotspotStates(inParams);
				ioHandled = true;
				break;
			case "dda":
				HandleAssignPets(inParams);
				ioHandled = true;
				break;
			case "dhj":
				// a showcase den, by its owner's name: joined as the owner's den (offline only the player's own), or as
				// the showcase's own den for another owner the chart names
				if (IsShowcaseOwner(Param(inParams, 0)))
				{
					HandleShowcaseJoin(Param(inParams, 0));
				}
				else
				{
					HandleDenJoin(new string[] { "den" + Param(inParams, 0) });
				}
				ioHandled = true;
				break;
			case "dh":
				HandleEpicDens();
				ioHandled = true;
				break;
			case "drr":
			case "dmr":
			case "dor":
				// count, then the ids joined with '%'
				HandleRecycle(inCmd, inCmd == "drr" ? "denRoom" : inCmd == "dmr" ? "denAudio" : "hotspot", Param(inParams, 1).Split(new char[] { '%' }, System.StringSplitOptions.RemoveEmptyEntries));
				ioHandled = true;
				break;
			case "ak":
				HandleAvatarRecycle(Param(inParams, 1).Split(new char[] { '%' }, System.StringSplitOptions.RemoveEmptyEntries));
				ioHandled = true;
				break;
		}
	}

	/// <summary>The four colour ids of a clothing item's colour set (its first when none was chosen), "-1" where it has none.</summary>
	private static string[] ClothingColors(string inDefID, string inColorIndex, bool inPet = false)
	{
		string[] colors = { "-1", "-1", "-1", "-1" };
		AvatarAccessoryDef def = inPet ? ChartDataObject<AvatarAccessoryDef, PetAccessoryChartData>.GetDefWithDefID(inDefID, true) : ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inDefID, true);
		int index;
		if (!int.TryParse(inColorIndex, out index) || index < 0)
		{
			index = 0;
		}
		if (def != null && index < def.colorDefIDs.Count)
		{
			for (int i = 0; i < colors.Length && i < def.colorDefIDs[index].Count; i++)
			{
				colors[i] = def.colorDefIDs[index][i];
			}
		}
		return colors;
	}

	/// <summary>
	/// After the login: the account's clothing (ii), den items (dil), den music (dml), den rooms
	/// (drl), hotspot items (dol), pet clothing (ipi) and pets (pl) from the save, as the server sends them;
	/// without the pets' part when inWithPets is false (after a bundle buy). An account starts in the chart's
	/// first den room: held, as its den's room, from its first login.
	/// </summary>
	private void PushInventory(bool inWithPets = true)
	{
		System.Collections.Generic.List<DenDef> dens = ChartDataObject<DenDef, DenChartData>.instance.defList;
		if (!Save.Keys.Contains("activeDenRoom") && dens.Count > 0)
		{
			JsonData room = new JsonData();
			room["invId"] = NextInvId();
			room["kind"] = "denRoom";
			room["defId"] = dens[0].defID;
			List("items").Add(room);
			Save["activeDenRoom"] = room["invId"].ToString();
			Store();
		}
		System.Collections.Generic.List<string> clothing = new System.Collections.Generic.List<string> { "ii", FROM_SERVER, "0" };
		System.Collections.Generic.List<string> denItems = new System.Collections.Generic.List<string> { "dil", FROM_SERVER, "0" };
		System.Collections.Generic.List<string> music = new System.Collections.Generic.List<string> { "dml", FROM_SERVER, "0" };
		System.Collections.Generic.List<string> rooms = new System.Collections.Generic.List<string> { "drl", FROM_SERVER, "0" };
		System.Collections.Generic.List<string> hotspotItems = new System.Collections.Generic.List<string> { "dol", FROM_SERVER, "0" };
		System.Collections.Generic.List<string> petClothing = new System.Collections.Generic.List<string> { "ipi", FROM_SERVER, "0" };
		JsonData items = List("items");
		for (int k = 0; k < items.Count; k++)
		{
			string invId = items[k]["invId"].ToString(), defId = (string)items[k]["defId"];
			switch ((string)items[k]["kind"])
			{
				case "clothing":
					// def, inv id, four colours (the colour set bought), the avatars wearing it
					clothing.AddRange(new[] { defId, invId });
					clothing.AddRange(ClothingColors(defId, items[k].Keys.Contains("color") ? (string)items[k]["color"] : null));
					clothing.Add(items[k].Keys.Contains("wornBy") ? (string)items[k]["wornBy"] : string.Empty);
					break;
				case "denItem":
					// inv id, def, placed, four colours
					denItems.AddRange(new[] { invId, defId, items[k].Keys.Contains("placed") && (bool)items[k]["placed"] ? "1" : "0", "-1", "-1", "-1", "-1" });
					break;
				case "denAudio":
					music.AddRange(new[] { invId, defId });
					break;
				case "denRoom":
					// inv id, def, the room's own music (none)
					rooms.AddRange(new[] { invId, defId, "0" });
					break;
				case "hotspot":
					// inv id, def, four colours
					hotspotItems.AddRange(new[] { invId, defId, "-1", "-1", "-1", "-1" });
					break;
				case "petClothing":
					// def, inv id, four colours, the pets wearing it
					petClothing.AddRange(new[] { defId, invId });
					petClothing.AddRange(ClothingColors(defId, items[k].Keys.Contains("color") ? (string)items[k]["color"] : null, true));
					petClothing.Add(items[k].Keys.Contains("wornBy") ? (string)items[k]["wornBy"] : string.Empty);
					break;
			}
		}
		clothing[2] = ((clothing.Count - 3) / 7).ToString();
		denItems[2] = ((denItems.Count - 3) / 7).ToString();
		music[2] = ((music.Count - 3) / 2).ToString();
		rooms[2] = ((rooms.Count - 3) / 3).ToString();
		hotspotItems[2] = ((hotspotItems.Count - 3) / 6).ToString();
		petClothing[2] = ((petClothing.Count - 3) / 7).ToString();
		Reply(clothing.ToArray());
		Reply(denItems.ToArray());
		Reply(music.ToArray());
		Reply(rooms.ToArray());
		Reply(hotspotItems.ToArray());
		if (!inWithPets)
		{
			return;
		}
		System.Collections.Generic.List<string> pets = new System.Collections.Generic.List<string> { "pl", FROM_SERVER, (string)Save["userName"], List("pets").Count.ToString() };
		for (int k = 0; k < List("pets").Count; k++)
		{
			pets.AddRange(PetRecord(List("pets")[k]));
		}
		Reply(pets.ToArray());
		Reply(petClothing.ToArray());
		if (Save.Keys.Contains("currentPet") && FindPet((string)Save["currentPet"]) != null)
		{
			Reply("ps", FROM_SERVER, "1", "1", (string)Save["currentPet"]);
		}
	}

	/// <summary>
	/// The pets of an "az" from inIndex (count, then per pet its inv id, the pet clothing put on and
	/// taken off, "0" or its 4 look fields): keeps each pet's look and the pet clothing it wears; a
	/// new pet inv id becomes the current pet ("0": none) and is answered as a switch (ps).
	/// </summary>
	private void CustomizePets(string[] inParams, int inIndex, string inNewPetInvId)
	{
		int count;
		int.TryParse(Param(inParams, inIndex++), out count);
		for (int n = 0; n < count; n++)
		{
			string invId = Param(inParams, inIndex++);
			inIndex = WearClothing(inParams, inIndex, invId, true, "petClothing");
			inIndex = WearClothing(inParams, inIndex, invId, false, "petClothing");
			if (Param(inParams, inIndex) == "0")
			{
				inIndex++;
				continue;
			}
			JsonData pet = FindPet(invId);
			if (pet != null)
			{
				pet["look"] = string.Join(",", Param(inParams, inIndex), Param(inParams, inIndex + 1), Param(inParams, inIndex + 2), Param(inParams, inIndex + 3));
			}
			inIndex += 4;
		}
		Store();
		string current = Save.Keys.Contains("currentPet") ? (string)Save["currentPet"] : "0";
		if (inNewPetInvId != current && (inNewPetInvId == "0" || FindPet(inNewPetInvId) != null))
		{
			HandlePetSwitch(new string[] { inNewPetInvId });
		}
	}

	/// <summary>
	/// dc: the den room's inventory id; a room the account holds becomes the den.
	/// </summary>
	private void HandleDenChange(string[] inParams)
	{
		JsonData room = FindItem(Param(inParams, 0));
		if (room == null || (string)room["kind"] != "denRoom")
		{
			Dbg.Log("FakeServerManager: no den room " + Param(inParams, 0));
			return;
		}
		Save["activeDenRoom"] = Param(inParams, 0);
		Store();
		Reply("dc", FROM_SERVER, (string)room["defId"], Param(inParams, 0));
	}

	/// <summary>
	/// dos: count, then per spot the location id and the hotspot item's inventory id (0 clears the
	/// spot). The answer lists each spot with the item's def (no colours offline).
	/// </summary>
	private void HandleHotspotStates(string[] inParams)
	{
		int count;
		int.TryParse(Param(inParams, 0), out count);
		if (!Save.Keys.Contains("hotspots"))
		{
			Save["hotspots"] = new JsonData();
			Save["hotspots"].SetJsonType(JsonType.Object);
		}
		System.Collections.Generic.List<string> reply = new System.Collections.Generic.List<string> { "dos", FROM_SERVER, count.ToString() };
		for (int n = 0; n < count; n++)
		{
			string location = Param(inParams, 1 + n * 2);
			JsonData item = FindItem(Param(inParams, 2 + n * 2));
			bool held = item != null && (string)item["kind"] == "hotspot";
			Save["hotspots"][location] = held ? item["invId"].ToString() : "0";
			reply.Add(location);
			if (!held)
			{
				reply.Add("0");
				continue;
			}
			reply.AddRange(new[] { item["invId"].ToString(), (string)item["defId"], "-1", "-1", "-1", "-1" });
		}
		Store();
		Reply(reply.ToArray());
	}

	/// <summary>
	/// dda: count, then per pet its inventory id, in use and (when in use) x, y, z, packed rotation;
	/// the answer carries each pet the account holds with its record.
	/// </summary>
	private void HandleAssignPets(string[] inParams)
	{
		int count;
		int.TryParse(Param(inParams, 0), out count);
		System.Collections.Generic.List<string> states = new System.Collections.Generic.List<string>();
		int sent = 0;
		int i = 1;
		for (int n = 0; n < count; n++)
		{
			string invId = Param(inParams, i++);
			bool inUse = Param(inParams, i++) == "1";
			string[] place = inUse ? new[] { Param(inParams, i++), Param(inParams, i++), Param(inParams, i++), Param(inParams, i++) } : null;
			JsonData pet = FindPet(invId);
			if (pet == null)
			{
				continue;
			}
			pet["inDen"] = inUse;
			if (inUse)
			{
				pet["place"] = string.Join(",", place);
				states.AddRange(PetInDen(pet, place));
			}
			else
			{
				states.Add(invId);
				states.Add("0");
			}
			sent++;
		}
		Store();
		System.Collections.Generic.List<string> reply = new System.Collections.Generic.List<string> { "dda", FROM_SERVER, sent.ToString() };
		reply.AddRange(states);
		Reply(reply.ToArray());
	}

	/// <summary>
	/// dh: the showcase dens of the chart (their owners' names in the game's language).
	/// </summary>
	private void HandleEpicDens()
	{
		System.Collections.Generic.List<string> names = ShowcaseNames();
		System.Collections.Generic.List<string> reply = new System.Collections.Generic.List<string> { "dh", FROM_SERVER, names.Count.ToString() };
		reply.AddRange(names);
		Reply(reply.ToArray());
	}

	private static System.Collections.Generic.List<string> ShowcaseNames()
	{
		System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
		foreach (EpicDenDef def in ChartDataObject<EpicDenDef, EpicDenChartData>.instance.defList)
		{
			names.AddRange(def.playerNamesEN);
		}
		return names;
	}

	/// <summary>A showcase den's owner that the chart names, other than the player himself.</summary>
	private bool IsShowcaseOwner(string inName)
	{
		return !string.Equals(inName, (string)Save["userName"], System.StringComparison.OrdinalIgnoreCase) && ShowcaseNames().Contains(inName);
	}

	/// <summary>
	/// dhj of another owner's showcase den: the first den room's level with the chart's first plain den item
	/// placed at three spots (ds) and no pets (dda).
	/// </summary>
	private void HandleShowcaseJoin(string inOwner)
	{
		System.Collections.Generic.List<DenDef> dens = ChartDataObject<DenDef, DenChartData>.instance.defList;
		LevelDef level = dens.Count > 0 ? ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(dens[0].levelRef, true) : null;
		if (level == null)
		{
			Reply("rj", FROM_SERVER, "0", "BSJ");
			return;
		}
		JsonData avatars = Avatars;
		Reply("rj", FROM_SERVER, "1", "den" + inOwner, level.defID, (OFFLINE_ROOM_ID + 1).ToString(), inOwner, "-1",
			avatars.Count > 0 ? avatars[0]["invId"].ToString() : "0");
		DenAccessoryDef item = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.instance.defList.Find(d => d.itemType == DenAccessoryDef.EItemType.GENERIC && !d.hotSpotItem);
		System.Collections.Generic.List<string> state = new System.Collections.Generic.List<string> { "ds", FROM_SERVER, "0" };
		string[][] spots = { new[] { "-400", "0", "600" }, new[] { "0", "0", "1000" }, new[] { "400", "0", "600" } };
		for (int k = 0; item != null && k < spots.Length; k++)
		{
			state.AddRange(new[] { (k + 1).ToString(), "1", item.defID, spots[k][0], spots[k][1], spots[k][2], "0", "-1", "-1", "-1", "-1", "0", string.Empty });
		}
		state[2] = ((state.Count - 3) / 13).ToString();
		Reply(state.ToArray());
		Reply("dda", FROM_SERVER, "0");
	}

	/// <summary>
	/// ak: the avatars to recycle (one always stays); each gives its recycle value in gems.
	/// </summary>
	private void HandleAvatarRecycle(string[] inInvIds)
	{
		JsonData avatars = Avatars;
		System.Collections.Generic.List<string> reply = new System.Collections.Generic.List<string> { "ak", FROM_SERVER, string.Empty };
		foreach (string id in inInvIds)
		{
			for (int i = 0; i < avatars.Count && avatars.Count > 1; i++)
			{
				if (avatars[i]["invId"].ToString() != id)
				{
					continue;
				}
				AvatarDef def = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID((string)avatars[i]["defId"], true);
				Save["gems"] = (int)Save["gems"] + (def != null ? def.RecycleValue : 0);
				RemoveAt(avatars, i);
				reply.Add(id);
				break;
			}
		}
		Store();
		reply[2] = Save["gems"].ToString();
		Reply(reply.ToArray());
	}

	/// <summary>
	/// ds: count, then per item invId, inUse and (when in use) x, y, z, packed rotation, portal id.
	/// The placement is kept on the saved item and echoed as the den state (the portal as its db
	/// user id and user name).
	/// </summary>
	private void HandleDenState(string[] inParams)
	{
		int count;
		int.TryParse(Param(inParams, 0), out count);
		int i = 1;
		System.Collections.Generic.List<string> reply = new System.Collections.Generic.List<string> { "ds", FROM_SERVER, "0" };
		int sent = 0;
		for (int n = 0; n < count; n++)
		{
			string invId = Param(inParams, i++);
			bool inUse = Param(inParams, i++) == "1";
			JsonData item = FindItem(invId);
			if (!inUse)
			{
				if (item != null)
				{
					item["placed"] = false;
				}
				reply.Add(invId);
				reply.Add("0");
				sent++;
				continue;
			}
			string x = Param(inParams, i++), y = Param(inParams, i++), z = Param(inParams, i++), rot = Param(inParams, i++), portal = Param(inParams, i++);
			if (item == null)
			{
				continue;
			}
			item["placed"] = true;
			item["place"] = string.Join(",", x, y, z, rot, portal);
			reply.AddRange(PlacedState(item));
			sent++;
		}
		Store();
		reply[2] = sent.ToString();
		Reply(reply.ToArray());
	}

	/// <summary>
	/// A placed item's den state: inv id, in use, def, x, y, z, packed rotation, four colours, portal
	/// (a portal's target comes back with its owner's name: offline only the player's own den, db id 1).
	/// </summary>
	private string[] PlacedState(JsonData inItem)
	{
		string[] place = (inItem.Keys.Contains("place") ? (string)inItem["place"] : "0,0,0,0,0").Split(',');
		bool portal = place[4] == "1";
		return new[] { inItem["invId"].ToString(), "1", (string)inItem["defId"], place[0], place[1], place[2], place[3], "-1", "-1", "-1", "-1", portal ? "1" : "0", portal ? (string)Save["userName"] : string.Empty };
	}

	/// <summary>
	/// After a den join: the den as its owner left it, the placed items (ds), the pets put in the den (dda),
	/// the hotspot items on their spots (dos) and its song (dms).
	/// </summary>
	private void PushDen()
	{
		System.Collections.Generic.List<string> state = new System.Collections.Generic.List<string> { "ds", FROM_SERVER, "0" };
		JsonData items = List("items");
		for (int k = 0; k < items.Count; k++)
		{
			if ((string)items[k]["kind"] == "denItem" && items[k].Keys.Contains("placed") && (bool)items[k]["placed"])
			{
				state.AddRange(PlacedState(items[k]));
			}
		}
		state[2] = ((state.Count - 3) / 13).ToString();
		Reply(state.ToArray());
		System.Collections.Generic.List<string> pets = new System.Collections.Generic.List<string> { "dda", FROM_SERVER, "0" };
		JsonData held = List("pets");
		for (int k = 0; k < held.Count; k++)
		{
			if (held[k].Keys.Contains("place") && held[k].Keys.Contains("inDen") && (bool)held[k]["inDen"])
			{
				pets.AddRange(PetInDen(held[k], ((string)held[k]["place"]).Split(',')));
			}
		}
		pets[2] = ((pets.Count - 3) / 19).ToString();
		Reply(pets.ToArray());
		System.Collections.Generic.List<string> spots = new System.Collections.Generic.List<string> { "dos", FROM_SERVER, "0" };
		foreach (string location in Save.Keys.Contains("hotspots") ? Save["hotspots"].Keys : new string[0])
		{
			JsonData item = FindItem((string)Save["hotspots"][location]);
			if (item != null && (string)item["kind"] == "hotspot")
			{
				spots.AddRange(new[] { location, item["invId"].ToString(), (string)item["defId"], "-1", "-1", "-1", "-1" });
			}
		}
		spots[2] = ((spots.Count - 3) / 7).ToString();
		Reply(spots.ToArray());
		JsonData song = Save.Keys.Contains("denSong") ? FindItem((string)Save["denSong"]) : null;
		Reply("dms", FROM_SERVER, song != null ? (string)song["defId"] : "0");
	}

	/// <summary>A pet in the den: inv id, in use, its record, x, y, z, packed rotation.</summary>
	private string[] PetInDen(JsonData inPet, string[] inPlace)
	{
		System.Collections.Generic.List<string> state = new System.Collections.Generic.List<string> { inPet["invId"].ToString(), "1" };
		state.AddRange(PetRecord(inPet));
		state.AddRange(inPlace);
		return state.ToArray();
	}

	/// <summary>A pet's record: inv id, def, name, created, its look (two body colours, eye colour, eye), three traits, toy, food.</summary>
	private string[] PetRecord(JsonData inPet)
	{
		System.Collections.Generic.List<string> record = new System.Collections.Generic.List<string> { inPet["invId"].ToString(), (string)inPet["defId"], (string)inPet["name"], inPet["created"].ToString() };
		record.AddRange(inPet.Keys.Contains("look") ? ((string)inPet["look"]).Split(',') : new[] { "-1", "-1", "-1", "-1" });
		record.AddRange(new[] { "-1", "-1", "-1", "-1", "-1" });
		return record.ToArray();
	}

	/// <summary>
	/// dms: the den music's inventory id ("0" clears it), kept as the den's song; the answer names
	/// the music def ("0": no music).
	/// </summary>
	private void HandleDenMusic(string[] inParams)
	{
		JsonData item = FindItem(Param(inParams, 0));
		Save["denSong"] = item != null ? Param(inParams, 0) : "0";
		Store();
		Reply("dms", FROM_SERVER, item != null ? (string)item["defId"] : "0");
	}

	private JsonData FindItem(string inInvId)
	{
		JsonData items = List("items");
		for (int k = 0; k < items.Count; k++)
		{
			if (items[k]["invId"].ToString() == inInvId)
			{
				return items[k];
			}
		}
		return null;
	}
}
