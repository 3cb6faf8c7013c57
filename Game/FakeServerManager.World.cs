using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The offline server's world answers: saving the avatar customiser's changes (az), clothing put on
/// or taken off (iu) and the saved outfits (ioa, ior, sent back as iol). The player is alone
/// offline, so nobody else hears of them.
/// </summary>
public partial class FakeServerManager
{
	partial void HandleWorld(string inCmd, string[] inParams, ref bool ioHandled)
	{
		if (ioHandled)
		{
			return;
		}
		switch (inCmd)
		{
			case "az":
				HandleCustomize(inParams);
				ioHandled = true;
				break;
			case "iu":
				HandleUseItems(inParams);
				ioHandled = true;
				break;
			case "ioa":
				// the outfit's clothing inv ids joined with '%'
				List("outfits").Add(Param(inParams, 0));
				Store();
				ioHandled = true;
				break;
			case "ior":
			{
				int index;
				JsonData outfits = List("outfits");
				if (int.TryParse(Param(inParams, 0), out index) && index >= 0 && index < outfits.Count)
				{
					RemoveAt(outfits, index);
					Store();
				}
				ioHandled = true;
				break;
			}
		}
	}

	/// <summary>
	/// "iol": the saved outfits, each a count and its clothing inv ids.
	/// </summary>
	private void PushOutfits()
	{
		JsonData outfits = List("outfits");
		List<string> reply = new List<string> { "iol", FROM_SERVER, outfits.Count.ToString() };
		for (int k = 0; k < outfits.Count; k++)
		{
			string[] ids = ((string)outfits[k]).Split(new[] { '%' }, StringSplitOptions.RemoveEmptyEntries);
			reply.Add(ids.Length.ToString());
			reply.AddRange(ids);
		}
		Reply(reply.ToArray());
	}

	/// <summary>
	/// "iu" (ClothingXtHandler.RequestUseItems): counts on and off, then the ids. The current
	/// avatar (the first) wears or takes off the clothing; answered, then told as its changed list
	/// (ilc: avatar inv id, user name, counts, ids).
	/// </summary>
	private void HandleUseItems(string[] inParams)
	{
		int on, off;
		JsonData avatars = Avatars;
		if (avatars.Count == 0 || !int.TryParse(Param(inParams, 0), out on) || !int.TryParse(Param(inParams, 1), out off))
		{
			Reply("iu", FROM_SERVER, "0");
			return;
		}
		string avatarInvId = avatars[0]["invId"].ToString();
		string[] worn = new string[1 + on];
		worn[0] = on.ToString();
		Array.Copy(inParams, 2, worn, 1, on);
		WearClothing(worn, 0, avatarInvId, true);
		string[] takenOff = new string[1 + off];
		takenOff[0] = off.ToString();
		Array.Copy(inParams, 2 + on, takenOff, 1, off);
		WearClothing(takenOff, 0, avatarInvId, false);
		Store();
		Reply("iu", FROM_SERVER, "1");
		List<string> changed = new List<string> { "ilc", FROM_SERVER, avatarInvId, (string)Save["userName"] };
		changed.AddRange(inParams);
		Reply(changed.ToArray());
	}

	/// <summary>
	/// "az" (AvatarCustomizeRequestMessage.ToXtRequest): new avatar inv id, new pet inv id, then the
	/// avatars (inv id, clothing put on, clothing taken off, "0" or the 7 look fields) and the pets
	/// (inv id, clothing on, clothing off, "0" or 4 look fields). Keeps each avatar's look and the
	/// clothing it wears in the save; a new avatar becomes the current one (first) and is answered
	/// as a switch.
	/// </summary>
	private void HandleCustomize(string[] inParams)
	{
		int i = 0;
		string newAvatarInvId = Param(inParams, i++);
		i++;
		JsonData avatars = Avatars;
		int count;
		int.TryParse(Param(inParams, i++), out count);
		for (int a = 0; a < count; a++)
		{
			string invId = Param(inParams, i++);
			JsonData av = null;
			for (int k = 0; k < avatars.Count; k++)
			{
				if (avatars[k]["invId"].ToString() == invId)
				{
					av = avatars[k];
				}
			}
			i = WearClothing(inParams, i, invId, true);
			i = WearClothing(inParams, i, invId, false);
			if (Param(inParams, i) == "0")
			{
				i++;
				continue;
			}
			string[] keys = { "c1", "c2", "cp", "ce", "pattern", "eye", "lashes" };
			foreach (string key in keys)
			{
				string value = Param(inParams, i++);
				if (av != null)
				{
					av[key] = value;
				}
			}
		}
		Store();
		CustomizePets(inParams, i, Param(inParams, 1));
		if (avatars.Count > 0 && avatars[0]["invId"].ToString() != newAvatarInvId)
		{
			HandleAvatarSwitch(new string[] { newAvatarInvId });
		}
	}

	/// <summary>
	/// A count and that many clothing inv ids: marks them worn by inAvatarInvId or taken off it
	/// ("wornBy": the wearing avatars' inv ids joined with '|', as the inventory list "ii" sends
	/// them). Returns the index after the list.
	/// </summary>
	private int WearClothing(string[] inParams, int inIndex, string inAvatarInvId, bool inWear, string inKind = "clothing")
	{
		int count;
		int.TryParse(Param(inParams, inIndex++), out count);
		JsonData items = List("items");
		for (int c = 0; c < count; c++)
		{
			string invId = Param(inParams, inIndex++);
			for (int k = 0; k < items.Count; k++)
			{
				if (items[k]["invId"].ToString() == invId && (string)items[k]["kind"] == inKind)
				{
					List<string> wornBy = new List<string>(
						(items[k].Keys.Contains("wornBy") ? (string)items[k]["wornBy"] : string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
					wornBy.Remove(inAvatarInvId);
					if (inWear)
					{
						wornBy.Add(inAvatarInvId);
					}
					items[k]["wornBy"] = string.Join("|", wornBy.ToArray());
				}
			}
		}
		return inIndex;
	}
}
