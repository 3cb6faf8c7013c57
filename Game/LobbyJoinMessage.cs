/*
 * Reads the lobby join reply. A "1" at index 2 means success; then come a config id, a node name,
 * and every remaining field as a list of strings.
 */
using System.Collections.Generic;

public class LobbyJoinMessage : XtMessage
{
	public LobbyJoinMessage(string[] data)
		: base(data, true)
	{
		int i = 2;
		this.Success = (data[i++] == "1");
		if (this.Success)
		{
			int configId = int.Parse(data[i++]);
			string nodeName = data[i++];
			List<string> list = new List<string>();
			// Everything after the node name goes into the list: with 7 fields, indices 5 and 6
			// give a list of two.
			while (i < data.Length)
			{
				list.Add(data[i++]);
			}
			this.Lobby = new LobbyInfo(configId, nodeName, list);
		}
	}

	public bool Success { get; private set; }

	/// <summary>
	/// Null when the join failed, because it is only built on success.
	/// </summary>
	public LobbyInfo Lobby { get; private set; }
}
