using LitJson;

/// <summary>
/// The offline server's den answers: placing den items (ds) and the den's music (dms). The player
/// is alone in the den, so each answer goes back to the player only.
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
		}
	}

	/// <summary>
	/// ds: count, then per item invId, inUse and (when in use) x, y, z, packed rotation, portal id.
	/// The placement is kept on the saved item and echoed as the den state.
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
			string x = Param(inParams, i++), y = Param(inParams, i++), z = Param(inParams, i++), rot = Param(inParams, i++);
			i++; // portal id
			if (item == null)
			{
				continue;
			}
			item["placed"] = true;
			reply.AddRange(new[] { invId, "1", (string)item["defId"], x, y, z, rot, "-1", "-1", "-1", "-1", "0", "" });
			sent++;
		}
		Store();
		reply[2] = sent.ToString();
		Reply(reply.ToArray());
	}

	/// <summary>
	/// dms: the den music's inventory id ("0" clears it); the answer names the music def.
	/// </summary>
	private void HandleDenMusic(string[] inParams)
	{
		JsonData item = FindItem(Param(inParams, 0));
		Reply("dms", FROM_SERVER, item != null ? (string)item["defId"] : "-1");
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
