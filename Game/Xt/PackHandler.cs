/*
 * Republishes each incoming pack message on CoreMessageManager under NETWORK_MESSAGE plus a
 * command string. UI code can therefore listen for pack events without touching the network layer.
 * Most keys match commands PackXtHandler sends, such as "#pc" and "#pcv". Others have no matching
 * request there, such as "#pms", "#pp", "#lu", "#fl", "#fi", "#pla", "#il" and "#ii". No handler
 * changes its message or keeps state.
 */
namespace Xt
{
	internal static class PackHandler
	{
		public static void HandlePackCreate(PackCreateMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#pc", msg);
		}

		public static void HandlePackCrestChange(PackCrestChangeMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#pcc", msg);
		}

		public static void HandlePackNameCheck(PackNameCheckMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#pcn", msg);
		}

		public static void HandlePackCrestCheck(PackCrestCheckMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#pcv", msg);
		}

		/// <summary>
		/// Uses SendTaggedMessage, as do the "#pm" and "#lu" handlers. Every other handler here
		/// uses SendMessage.
		/// </summary>
		public static void HandlePackGet(PackGetMessage msg)
		{
			CoreMessageManager.SendTaggedMessage(NetworkManager.NETWORK_MESSAGE + "#pg", msg);
		}

		public static void HandlePackJoin(PackJoinMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#pj", msg);
		}

		public static void HandlePackMembers(PackMembersMessage msg)
		{
			CoreMessageManager.SendTaggedMessage(NetworkManager.NETWORK_MESSAGE + "#pm", msg);
		}

		public static void HandlePackMemberStatus(PackMemberStatusMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#pms", msg);
		}

		public static void HandlePackPointUpdate(PackPointUpdateMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#pp", msg);
		}

		public static void HandleLevelUpdate(LevelUpdateMessage msg)
		{
			CoreMessageManager.SendTaggedMessage(NetworkManager.NETWORK_MESSAGE + "#lu", msg);
		}

		public static void HandlePackSearch(PackSearchMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#ps", msg);
		}

		public static void HandlePackFeedList(PackFeedListMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#fl", msg);
		}

		public static void HandlePackFeedInfo(PackFeedInfoMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#fi", msg);
		}

		public static void HandlePackLootAvailable(PackLootAvailableMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#pla", msg);
		}

		public static void HandleInviteList(PackInviteListMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#il", msg);
		}

		public static void HandleInviteInfo(PackInviteInfoMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#ii", msg);
		}

		/// <summary>
		/// The invite and join-request handlers all take PackInviteInfoMessage. Listeners tell
		/// accept from reject only by the key each one publishes under.
		/// </summary>
		public static void HandleInviteAccept(PackInviteInfoMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#ia", msg);
		}

		public static void HandleInviteReject(PackInviteInfoMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#ir", msg);
		}

		public static void HandleJoinRequestAccept(PackInviteInfoMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#ra", msg);
		}

		public static void HandleJoinRequestReject(PackInviteInfoMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#rr", msg);
		}

		/// <summary>
		/// Publishes under "#pr", the same command RequestPackRename sends, even though the message
		/// type is PackRenameFailMessage.
		/// </summary>
		public static void HandlePackRename(PackRenameFailMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#pr", msg);
		}

		/// <summary>
		/// Replies to both text and bubble chat arrive under this single "#cc" key.
		/// </summary>
		public static void HandleChatResponse(PackChatMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#cc", msg);
		}

		public static void HandlePackStatusBuy(PackStatusBuyMessage msg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#sb", msg);
		}

		/// <summary>
		/// Publishes the new currency total through SendMessageOld under the literal key
		/// "Network.cu" before publishing the gem tree reply.
		/// </summary>
		public static void HandlePackGemTree(PackGemTreeMessage msg)
		{
			CoreMessageManager.SendMessageOld("Network.cu", "currencyBalance", msg.NewTotal, "currencyType", msg.CurrencyType);
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "#pgt", msg);
		}
	}
}
