using UnityEngine;
using System ;

/// <summary>
/// AchievementXTHandler class that handles interpreting all incoming messages from
///     the server relating to Achievements and database operations regarding
///     Achievements. Also processes all outgoing requests relating to Achievements
/// </summary>
public class AchievementXtHandler
{
	public AchievementXtHandler()
	{
	}
	/// <summary>
    /// inputs
    ///     String[] - a string array of list of tags that server will update all applicable achievements
    ///     int - how much to increment the achievement progress by. Normally just 1
    ///     int - for specific achievecments where there are multiple goals with the same tag and you only want to 
    ///             update a specific achievement make sure to pass in that achievments def_id
    ///     
    /// Updates the achievement progress on the server. Also will trigger an achievment list update
    /// 
	/// </summary>
	public static void RequestAchievementProgress(string[] tags, string defId="-1" ,int amountToIncrement=1)
	{
        // request params order:
        // # of tags, string[] of tags, amount to increment, DefID
		int paramListSize = 0;
        // The array holds the tags plus three slots: count, amount and defId. For example, tags
        // {"a","b"} with the defaults gives ["2","a","b","1","-1"].
        string[] paramList = new string[tags.Length + 3];


        paramList[paramListSize++] = (tags.Length).ToString();
        for (int i = 0; i < tags.Length; ++i)
		{
            paramList[paramListSize++] = tags[i];
        }
        paramList[paramListSize++] = (amountToIncrement).ToString();
        // The default "-1" applies the update to every achievement matching the tags rather than
        // one def ID.
        paramList[paramListSize++] = defId;
         
        NetworkManager.MakeRequest("qpr", paramList, true, false, true);
	}
    /// <summary>
    /// This has the same layout as qpr, but the slot after the tags holds an absolute progress
    /// value instead of an increment. For example, tags {"a"} with progress 5 gives
    /// ["1","a","5","-1"].
    /// </summary>
    public static void RequestAchievementWithSetProgress(string[] tags, int progress, string defId = "-1")
    {
        // request params order:
        // # of tags, string[] of tags, progress, DefID
        int paramListSize = 0;
        string[] paramList = new string[tags.Length + 3];


        paramList[paramListSize++] = (tags.Length).ToString();
        for (int i = 0; i < tags.Length; ++i)
        {
            paramList[paramListSize++] = tags[i];
        }
        paramList[paramListSize++] = progress.ToString();
        paramList[paramListSize++] = defId;

        // The opcode is "qpsp", not "qpr". The server tells set from increment by the opcode
        // alone, since the parameter layouts match.
        NetworkManager.MakeRequest("qpsp", paramList, true, false, true);
    }

    /// <summary>
    /// inputs
    ///     String - defId
    ///     
    /// Collect the achievment and redeem rewards
	/// </summary>
	public static void RequestCollectAchievement(string defId)
	{
        // One def ID per request; collecting several achievements needs several calls.
        NetworkManager.MakeRequest("qc", new string[] { defId }, true, false, true);
    }
}
namespace Xt
{
	/// <summary>
	/// Handler class to Handle all incoming Achievement messages from the server and send to 
    ///     the messaging system
    /// </summary>
	internal static class AchievementHandler
	{
        #region Internal methods

        public static void HandleAchievementList(AchievementListMessage msg)
        {
            CoreMessageManager.SendMessage<AchievementListMessage>("Network.qli", msg);
        }
        public static void HandleAchievementUpdate(AchievementUpdateMessage msg)
        {
            CoreMessageManager.SendMessage<AchievementUpdateMessage>("Network.qu", msg);
        }
        public static void HandleAchievementCollect(AchievementCollectMessage msg)
        {
            CoreMessageManager.SendMessage<AchievementCollectMessage>("Network.qc", msg);
        }

        #endregion
    }
}//namespace Xt
