/*
 * Sends minigame requests: join, start, game messages, leave, PvP invites, gem awards and
 * payments. A gem award needs a one-use serial from the server, and until
 * MinigameHandler.HandleGems stores one, awards wait in gemQueue. waitingForMp blocks a second PvP
 * invite until that invite is cancelled or the server answers.
 */
using System;
using System.Collections.Generic;

public static class MinigameXtHandler
{
    /// <summary>
    /// -1 means no serial is held. Any other value is the last serial received that has not been
    /// used yet.
    /// </summary>
    public static int serialGems = -1;

    public static Queue<GemData> gemQueue = new Queue<GemData>();
    public static bool waitingForMp = false;

    public static void Init()
    {
        gemQueue.Clear();
        serialGems = -1;
    }

    public static void Join(MiniGameDef inMiniGameDef, List<string> parameters = null)
    {
        if (null != parameters)
        {
            // The def id always goes first, then the extra parameters in their given order.
            var combinedParameters = new List<string> { inMiniGameDef.defID };
            combinedParameters.AddRange(parameters);
            NetworkManager.MakeRequest("mj", combinedParameters.ToArray());
        }
        else
        {
            NetworkManager.MakeRequest("mj", new string[] { inMiniGameDef.defID });
        }
    }

    public static void JoinHostedPVP(string inUserName, string inMinigameDefId)
    {
        NetworkManager.MakeRequest("mcp", new string[] { inMinigameDefId, "0", inUserName });
    }

    public static void Start(string inMiniGameDefID)
    {
        NetworkManager.MakeRequest("ms", new string[] { inMiniGameDefID });
    }

    public static void SendMessage(string inMiniGameDefID, params string[] inMessageData)
    {
        string[] requestParams = new string[1 + inMessageData.Length];
        requestParams[0] = inMiniGameDefID;
        inMessageData.CopyTo(requestParams, 1);
        NetworkManager.MakeRequest("mm", requestParams);
    }

    public static void Leave()
    {
        NetworkManager.MakeRequest("ml", new string[0]);
    }

    public static bool canSendPvpInvite()
    {
        return !waitingForMp;
    }

    public static void sendMinigamePvpInvite(string gameDefId, string userName)
    {
        if (canSendPvpInvite())
        {
            waitingForMp = true;
            NetworkManager.MakeRequest("mp", new string[] { gameDefId, "0", userName });
        }
    }

    public static void sendMinigamePvpInviteCancel(string gameDefId)
    {
        waitingForMp = false;
        NetworkManager.MakeRequest("mp", new string[] { gameDefId, "1" });
    }

    public static void sendMinigamePvpInviteReply(string gameDefId, bool inAccept)
    {
        // Accepting sends "0" and declining sends "1", the same code that the cancel request uses.
        NetworkManager.MakeRequest("mp", new string[] { gameDefId, (!inAccept) ? "1" : "0" });
    }

    public static void GiveGems(int inGemCount, string inMinigameDefID)
    {
        // With no serial held, the award waits in the queue. HandleGems sends only one queued
        // award for each serial it receives.
        if (serialGems == -1)
        {
            gemQueue.Enqueue(new GemData { amount = inGemCount, minigameDefID = inMinigameDefID });
        }
        else
        {

            GiveGems(new GemData { amount = inGemCount, minigameDefID = inMinigameDefID });
        }

    }

    public static void GiveGems(GemData inGemData)
    {
        int amount = inGemData.amount;
        // Example: amount 10, UserID 1 and serial 0 give (39 * 7) + (100 * 3) + (49 * 5) = 818.
        int gemKey1 = ((amount + 29) * 7) + (NetworkManager.UserID + 99) * 3 + ((serialGems + 49) * 5);
        // int.Parse throws if the minigame def id is not numeric.
        int gemKey2 = (int.Parse(inGemData.minigameDefID) + 49) * 3 + ((serialGems + 83) * 5);
		int gemKey3 = (serialGems + NetworkManager.UserID + amount) * 3 + amount * 3;

        // The serial is cleared before sending, so later awards queue until a new serial arrives.
        serialGems = -1;
        NetworkManager.MakeRequest("mg", new string[] { gemKey1.ToString(), gemKey2.ToString(), gemKey3.ToString() });
    }

    public static void MakePayment(int inCurrencyAmount, string inGameDefID, CurrencyType inCurrencyType)
    {
        NetworkManager.MakeRequest("mpc", new string[] { inCurrencyAmount.ToString(), inGameDefID, ((int)inCurrencyType).ToString() });
    }

    public struct GemData
    {
        public int amount;
        public string minigameDefID;
    }
}
