/*
 * Republishes pet replies. After a successful buy or recycle it also publishes a "cu" currency
 * update carrying the balance and currency type from the reply.
 */
namespace Xt
{
	internal static class PetHandler
	{
		public static void HandlePetBuy (PetBuyMessage inMsg)
		{
			CoreMessageManager.SendMessage (NetworkManager.NETWORK_MESSAGE + "pb", inMsg);
			if (inMsg.Success) {
				CoreMessageManager.SendMessageOld (NetworkManager.NETWORK_MESSAGE + "cu", "currencyBalance", inMsg.CurrencyBalance, "currencyType", inMsg.CurrencyType);
			}
		}

		/// <summary>
		/// If the removed pet was the active one, it first publishes a tagged "ps" switch message
		/// before the recycle reply. That message carries the recycle's success flag, null and the
		/// local user's sfsUserId.
		/// </summary>
		public static void HandlePetRecycle (PetRecycleMessage inMsg)
		{
			if (inMsg.ActivePet == inMsg.RemovedPet) {
				CoreMessageManager.SendTaggedMessage (NetworkManager.NETWORK_MESSAGE + "ps", new PetSwitchMessage (inMsg.Success, null, UserInfo.Me.User.sfsUserId.ToString ()));
			}
		
			CoreMessageManager.SendMessage (NetworkManager.NETWORK_MESSAGE + "pr", inMsg);
			if (inMsg.Success) {
				CoreMessageManager.SendMessageOld (NetworkManager.NETWORK_MESSAGE + "cu", "currencyBalance", inMsg.CurrencyBalance, "currencyType", inMsg.CurrencyType);
			}
		}

		public static void HandlePetSwitch (PetSwitchMessage inMsg)
		{
			CoreMessageManager.SendTaggedMessage (NetworkManager.NETWORK_MESSAGE + "ps", inMsg);
		}

		public static void HandlePetList (PetListMessage inMsg)
		{
		}

		public static void HandlePetRename (PetRenameMessage inMsg)
		{
			CoreMessageManager.SendTaggedMessage (NetworkManager.NETWORK_MESSAGE + "prn", inMsg);
		}
	}
}
