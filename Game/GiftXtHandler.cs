/// <summary>
/// Sends gift requests to the server: "gr" with a gift id and "1" to accept or "0" to decline, "gc"
/// with a code, and "gd" with no parameters.
/// </summary>
public static class GiftXtHandler
{
    public static void RedeemGift(int inGiftId, bool inAccept)
    {
        NetworkManager.MakeRequest("gr", new string[]
    {
        inGiftId.ToString(),
        (!inAccept) ? "0" : "1"
    });
    }

    public static void RedeemCode(string inCode)
    {
        NetworkManager.MakeRequest("gc", new string[]
    {
        inCode
    });
    }

    public static void RedeemDailyGift()
    {
        NetworkManager.MakeRequest("gd", new string[0]);
    }
}
