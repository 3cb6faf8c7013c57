using LitJson;

/// <summary>
/// The offline server's world answers: saving the avatar customiser's changes (az). The player is
/// alone offline, so nobody else hears of them.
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
		}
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
			i = WearClothing(inParams, i, invId);
			i = WearClothing(inParams, i, null);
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
		bool switched = false;
		for (int k = 1; k < avatars.Count; k++)
		{
			if (avatars[k]["invId"].ToString() == newAvatarInvId)
			{
				JsonData av = avatars[k];
				RemoveAt(avatars, k);
				JsonData reordered = new JsonData();
				reordered.SetJsonType(JsonType.Array);
				reordered.Add(av);
				for (int n = 0; n < avatars.Count; n++)
				{
					reordered.Add(avatars[n]);
				}
				Save["avatars"] = reordered;
				switched = true;
				break;
			}
		}
		Store();
		if (switched)
		{
			HandleAvatarSwitch(new string[] { newAvatarInvId });
		}
	}

	/// <summary>
	/// A count and that many clothing inv ids: marks them worn by inAvatarInvId (taken off when
	/// null). Returns the index after the list.
	/// </summary>
	private int WearClothing(string[] inParams, int inIndex, string inAvatarInvId)
	{
		int count;
		int.TryParse(Param(inParams, inIndex++), out count);
		JsonData items = List("items");
		for (int c = 0; c < count; c++)
		{
			string invId = Param(inParams, inIndex++);
			for (int k = 0; k < items.Count; k++)
			{
				if (items[k]["invId"].ToString() == invId && (string)items[k]["kind"] == "clothing")
				{
					items[k]["wornBy"] = inAvatarInvId ?? string.Empty;
				}
			}
		}
		return inIndex;
	}
}
