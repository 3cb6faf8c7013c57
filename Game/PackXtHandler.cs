/*
 * Turns pack actions into calls to NetworkManager.MakeRequest, each with a fixed command string
 * starting with "#" and its arguments flattened into a string array. Examples are creating,
 * joining, searching, inviting, chat, crests and loot. Booleans go out as "1" or "0", and enums
 * and ids as decimal integer text. Every call passes the same three flags: true, false, true. The
 * methods keep no state and return nothing. Xt.PackHandler republishes incoming pack messages
 * under NETWORK_MESSAGE plus these same command strings.
 */
using UnityEngine;

/// <summary>
/// This file is for requests the client makes to the server.
/// </summary>
public class PackXtHandler : MonoBehaviour
{
	public static void RequestCheckName(string packName)
	{
		NetworkManager.MakeRequest("#pcn", new string[1]{packName}, true, false, true);
	}

	/// <summary>
	/// Sends the nine crest def ids in a fixed positional order: the four icon fields, then the
	/// five shape fields. RequestPackCrestChange and the tail of RequestCreatePack use the same
	/// order, so a change to it has to be made in all three.
	/// </summary>
	public static void RequestCheckCrest(PackCrestInfo crest)
	{
		NetworkManager.MakeRequest("#pcv", new string[9]{crest.iconDefId, crest.iconPatternDefId, crest.iconPatternColor1DefId, crest.iconPatternColor2DefId,
														crest.shapeDefId, crest.shapeColorDefId, crest.shapePatternDefId, crest.shapePatternColor1DefId, crest.shapePatternColor2DefId}, true, false, true);
	}

	/// <summary>
	/// Sends twelve arguments: the alpha as its integer enum value, the name, the lock flag as "1"
	/// or "0", then the nine crest ids in the RequestCheckCrest order.
	/// </summary>
	public static void RequestCreatePack(PackAlpha alpha, string packName, bool locked, PackCrestInfo crest)
	{
		NetworkManager.MakeRequest("#pc", new string[12]{((int)alpha).ToString(), packName, locked? "1":"0", crest.iconDefId, crest.iconPatternDefId, crest.iconPatternColor1DefId, crest.iconPatternColor2DefId,
															crest.shapeDefId, crest.shapeColorDefId, crest.shapePatternDefId, crest.shapePatternColor1DefId, crest.shapePatternColor2DefId}, true, false, true);
	}

	public static void RequestJoinPack(int packId)
	{
		NetworkManager.MakeRequest("#pj", new string[1]{packId.ToString()}, true, false, true);
	}

	public static void RequestKickPack(string usernameToKick)
	{
		NetworkManager.MakeRequest("#pk", new string[1]{usernameToKick}, true, false, true);
	}

	public static void RequestLeavePack()
	{
		NetworkManager.MakeRequest("#pl", new string[0], true, false, true);
	}

	/// <summary>
	/// For example, true sends {"1"} and false sends {"0"}.
	/// </summary>
	public static void RequestLockPack(bool lockPack)
	{
		NetworkManager.MakeRequest("#plo", new string[1] { lockPack ? "1":"0"}, true, false, true);
	}

	public static void RequestPackGet(int packId)
	{
		NetworkManager.MakeRequest("#pg", new string[1]{packId.ToString()}, true, false, true);
	}

	public static void RequestPackMembers(int packId)
	{
		NetworkManager.MakeRequest("#pm", new string[1]{packId.ToString()}, true, false, true);
	}

	public static void RequestPackRename(string newName)
	{
		NetworkManager.MakeRequest("#pr", new string[1]{newName}, true, false, true);
	}

	public static void RequestPackCrestChange(PackCrestInfo crest)
	{
		NetworkManager.MakeRequest("#pcc", new string[9]{crest.iconDefId, crest.iconPatternDefId, crest.iconPatternColor1DefId, crest.iconPatternColor2DefId,
														crest.shapeDefId, crest.shapeColorDefId, crest.shapePatternDefId, crest.shapePatternColor1DefId, crest.shapePatternColor2DefId}, true, false, true);
	}

	/// <summary>
	/// The role goes out as the integer value of the PackRole enum, not its name.
	/// </summary>
	public static void RequestUserRoleChange(string usernameToChange, PackRole role)
	{
		NetworkManager.MakeRequest("#prc", new string[2] { usernameToChange, ((int)role).ToString()}, true, false, true);
	}

	/// <summary>
	/// With no arguments this sends the integer value of PackAlpha.ANY, an empty name and "0", so
	/// locked packs are left out.
	/// </summary>
	public static void RequestSearchPacks(PackAlpha alpha = PackAlpha.ANY, string packName = "", bool showLocked = false)
	{
		NetworkManager.MakeRequest("#ps", new string[3] { ((int)alpha).ToString(), packName, showLocked ? "1" : "0" }, true, false, true);
	}

	/// <summary>
	/// Sends the count first and then all names joined by "%". For example, {"a","b"} becomes
	/// {"2","a%b"}, and an empty array becomes {"0",""}.
	/// </summary>
	public static void InviteToJoinMyPack(string[] usernames)
	{
		NetworkManager.MakeRequest("#i", new string[2] { usernames.Length.ToString(), string.Join("%", usernames) } , true, false, true);
	}

	public static void AcceptInvite(int packId)
	{
		NetworkManager.MakeRequest("#ia", new string[1] { packId.ToString() }, true, false, true);
	}

	public static void RejectInvite(int packId)
	{
		NetworkManager.MakeRequest("#ir", new string[1] { packId.ToString() }, true, false, true);
	}

    public static void DeleteInvite(string username)
	{
		NetworkManager.MakeRequest("#id", new string[1] { username }, true, false, true);
	}

	public static void RequestToJoinLockedPack(int packId)
	{
		NetworkManager.MakeRequest("#rj", new string[1] { packId.ToString() }, true, false, true);
	}

	public static void AcceptJoinRequest(string username)
	{
		NetworkManager.MakeRequest("#ra", new string[1] { username }, true, false, true);
	}

	public static void RejectJoinRequest(string username)
	{
		NetworkManager.MakeRequest("#rr", new string[1] { username }, true, false, true);
	}

    public static void DeleteJoinRequest(int packId)
	{
		NetworkManager.MakeRequest("#rd", new string[1] { packId.ToString() }, true, false, true);
	}

	/// <summary>
	/// Text chat and bubble chat share "#cc". The second argument "0" marks this as free text.
	/// </summary>
	public static void SendPackChatMessage(string chatMsg)
	{
		NetworkManager.MakeRequest("#cc", new string[2] { chatMsg, (0).ToString() }, true, false, true);
	}

	/// <summary>
	/// Here the second argument is "1", marking the first argument as a localization def id rather
	/// than typed text.
	/// </summary>
	public static void SendPackBubbleChat(string localizationDefId)
	{
		NetworkManager.MakeRequest("#cc", new string[2] { localizationDefId, (1).ToString() }, true, false, true);
	}

	public static void RequestPackStatusBuy(string defId)
	{
		NetworkManager.MakeRequest("#sb", new string[1] { defId }, true, false, true);
	}

	/// <summary>
	/// Commands with no arguments send an empty array.
	/// </summary>
	public static void RequestPackClaimLoot()
	{
		NetworkManager.MakeRequest("#pcl", new string[0], true, false, true);
	}

	public static void RequestPackGemTree()
	{
		NetworkManager.MakeRequest("#pgt", new string[0], true, false, true);
	}
}
