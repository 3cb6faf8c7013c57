/*
 * Sends in-app purchase receipts to the server for verification as one or more numbered "yiv"
 * requests, each sized to fit a fixed message limit, and asks for deferred purchases with "ydr".
 * Every chunk of one receipt repeats the chunk count, its own index, a shared random
 * four-character purchase id and the product, price, currency and payload fields, so the server
 * can put the pieces back together.
 */
using System;

public static class IAPXtHandler
{
    private static readonly int MAX_BYTES_PER_MESSAGE = 4096;

    private const string ANDROID_EXAMPLE = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"PURCHASE_TOKEN_PLACEHOLDER\",\"Payload\":{\"json\":{\"packageName\":\"com.MelvaLor.AnimalJamPlayWild\",\"productId\":\"com.melvalor.ajpw.sapphire.bundleb\",\"purchaseTime\":1479150889158,\"purchaseState\":0,\"purchaseToken\":\"PURCHASE_TOKEN_PLACEHOLDER\"},\"signature\":\"SIGNATURE_PLACEHOLDER\"}}";

    private const string EXAMPLE_RECEIPT = "{\"Store\":\"AmazonApps\",\"TransactionID\":\"RECEIPT_ID_PLACEHOLDER\",\"Payload\":{\"receiptId\":\"RECEIPT_ID_PLACEHOLDER\",\"userId\":\"USER_ID_PLACEHOLDER\",\"isSandbox\":false}}";

    /// <summary>
    /// Generates a 4 letter purchase ID so that the server can send Purchase Fulfillment packets back when we are fragmenting messages due to size
    /// </summary>
    /// <returns>The identifier.</returns>
    private static string GenerateIdentifier()
    {
        // Picks four symbols from 36 letters and digits, so there are 36^4 = 1,679,616 possible
        // ids. A new Random is made on each call.
        string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        System.Random random = new System.Random();
        char[] id = new char[4];
        for (int i = 0; i < id.Length; i++)
        {
            id[i] = chars[random.Next(chars.Length)];
        }
        return new string(id);
    }

    /// <summary>
    /// productId, isoCurrencySymbol, developerPayload and receipt must not be null, because their
    /// lengths and contents are read directly.
    /// </summary>
    public static void RequestReceiptVerification(string productId, decimal priceInLocalCurrency, string isoCurrencySymbol, string receipt, string developerPayload)
    {
        // In Google Play receipts this removes every backslash and unquotes nested JSON objects,
        // so "{ becomes { and }" becomes }.
        if (receipt.Contains("GooglePlay"))
        {
            // Google adds redundant escape chars that upsets the parser
            receipt = receipt.Replace("\\", string.Empty).Replace("\"{", "{").Replace("}\"", "}");
        }

        string priceStr = priceInLocalCurrency.ToString();
        string purchaseId = GenerateIdentifier();
        // Example: a 30-character productId, price "0.99", "USD" and a 10-character payload leave
        // 4096 - (30 + 4 + 3 + 10 + 35) = 4014 characters per chunk. A 9000-character receipt then
        // needs ceil(9000 / 4014) = 3 messages, and the last one holds 972 characters.
        int bytesPerMessage = MAX_BYTES_PER_MESSAGE - (productId.Length + priceStr.Length + isoCurrencySymbol.Length + developerPayload.Length + 35); // +35 accounts for non-dynamic characters sent in purchase verification packet
        // An empty receipt gives zero messages, so nothing is sent.
        int numMsgs = (int)System.Math.Ceiling((double)receipt.Length / (double)bytesPerMessage);
        // A count above nine takes two digits in the packet, so each chunk gives up one character.
        if (numMsgs > 9)
        {
            bytesPerMessage--;
        }
        for (int i = 0; i < numMsgs; ++i)
        {
            // If we're on the last message, just take the last chunk of the message
            if (i == numMsgs - 1)
            {
                // The last chunk takes everything from i * bytesPerMessage to the end, so it can
                // be shorter than the others.
                NetworkManager.MakeRequest("yiv", new string[]
                                           {
                                             numMsgs.ToString(),
                                             i.ToString(),
                                             purchaseId,
                                             receipt.Substring(i * bytesPerMessage),
                                             productId,
                                             priceStr,
                                             isoCurrencySymbol,
                                             developerPayload
                                           });
            }
            else
            {
                // Every earlier chunk is exactly bytesPerMessage characters long and starts at i *
                // bytesPerMessage.
                NetworkManager.MakeRequest("yiv", new string[]
                                           {
                                             numMsgs.ToString(),
                                             i.ToString(),
                                             purchaseId,
                                             receipt.Substring(i * bytesPerMessage, bytesPerMessage),
                                             productId,
                                             priceStr,
                                             isoCurrencySymbol,
                                             developerPayload
                                           });
            }
        }
    }

    public static void RequestDeferredIAP(string productId)
    {
        NetworkManager.MakeRequest("ydr", new string[] { productId });
    }
}
