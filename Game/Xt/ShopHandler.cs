/*
 * Republishes shop replies under NETWORK_MESSAGE plus "$cx", "$is" or "$bb", the commands
 * ShopXtHandler sends. After a successful exchange or bundle buy it also publishes "cu" currency
 * updates.
 */
namespace Xt
{
	internal static class ShopHandler
	{
		/// <summary>
		/// An exchange changes two currencies, so after the "$cx" reply two separate "cu" updates
		/// go out: first the One balance and type, then the Two ones.
		/// </summary>
		public static void HandleCurrencyExchange(CurrencyExchangeMessage inMsg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "$cx", inMsg);
			if(inMsg.Success)
			{
				CoreMessageManager.SendMessageOld(NetworkManager.NETWORK_MESSAGE + "cu", "currencyBalance",  inMsg.CurrencyBalanceOne, "currencyType", inMsg.CurrencyTypeOne);
				CoreMessageManager.SendMessageOld(NetworkManager.NETWORK_MESSAGE + "cu", "currencyBalance",  inMsg.CurrencyBalanceTwo, "currencyType", inMsg.CurrencyTypeTwo);
			}
		}

		public static void HandleInventorySizeUpdate(InventorySizeMessage inMsg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "$is", inMsg);
		}

		public static void HandleBundleBuy(BundleBuyMessage inMsg)
		{
			CoreMessageManager.SendMessage(NetworkManager.NETWORK_MESSAGE + "$bb", inMsg);
			if(inMsg.Success)
			{	
				CoreMessageManager.SendMessageOld(NetworkManager.NETWORK_MESSAGE + "cu", "currencyBalance", inMsg.CurrencyBalance, "currencyType", inMsg.CurrencyType);
			}
		}
	}
}
