/*
 * Requests all user variables or sets one. It applies "zg" and "zs" replies to UserInfo.Me, then
 * announces them on the dispatcher.
 */
using UnityEngine;

public class UserVarHandler : XtHandlerBase
{
	////////////////////////////////////////////////////////////
    // REQUESTS
    ////////////////////////////////////////////////////////////
    public static void RequestUserVars()
    {
        NetworkManager.MakeRequest("zg", new string[] { });
    }

    // inBitState defaults to true.
    public static void SetUserVar(string inDefID, int inValue, bool inBitState = true)
    {
        // The bit flag travels as "1" or "0" after the def ID and value.
        NetworkManager.MakeRequest("zs", new string[] { inDefID, inValue.ToString(), inBitState ? "1" : "0" });
    }

    ////////////////////////////////////////////////////////////
    // HANDLERS
    ////////////////////////////////////////////////////////////
    public override void HandleMessage(string[] inData)
    {
        switch (inData[0])
        {
            case "zg": HandleGet(inData); break;
            case "zs": HandleSet(inData); break;
            case "za": HandleAchievements(inData); break;
        }
    }
    
    public static void Debug_ResetUserVarsAndAchievements()
    {
    }

    /// <summary>
    /// From index 2 the reply holds a count, then that many triples of def ID, a skipped field and
    /// value. For [zg, x, 2, a, _, 5, b, _, 7] it sets a to 5 and b to 7, each with inBitState
    /// true. It then sends Network.zg once.
    /// </summary>
    private void HandleGet(string[] inData)
    {
        int index = 2;

        int count = int.Parse(inData[index++]);
        for (int i = 0; i < count; i++)
        {
            string defID = inData[index++];
            index++;
            int value = int.Parse(inData[index++]);

            UserInfo.Me.SetUserVar(defID, value, true);
        }

        MessageDispatcher.SendMessage("Network.zg");
    }

    /// <summary>
    /// Unlike HandleGet, this applies the value with inBitState false, then echoes def ID and value
    /// to listeners.
    /// </summary>
    private void HandleSet(string[] inData)
    {
        int index = 2;

        string defID = inData[index++];
        int value = int.Parse(inData[index++]);

        UserInfo.Me.SetUserVar(defID, value, inBitState: false);

        MessageDispatcher.SendDictionaryMessage("Network.zs", new object[] {
            "defID", defID,
            "value", value,
        });
    }

    private void HandleAchievements(string[] inData)
    {
    }
}
