using System.Collections.Generic;
using UnityEngine;
using Xt;

/// <summary>
/// Opcodes available to send and process.
/// </summary>
public static class BuddyXtHandler
{
    #region Make Requests

    /// <summary>
    /// Ask the server to add someone to our buddy list
    /// </summary>
    /// <param name="inUserName"></param>
    public static void RequestBuddyAdd( string inUserName )
    {
        // This is an exact, case-sensitive comparison, so a differently cased own name is still
        // sent.
        if (inUserName == UserInfo.Me.UserName)
        {
            // Can't add yourself as a buddy!
            return;
        }

        NetworkManager.MakeRequest("ba", new[] { inUserName }, true, false, true);
    }

    /// <summary>
    /// Ask the server to confirm that we want to add someone to our buddy list
    /// </summary>
    /// <param name="inUserName"></param>
    public static void RequestBuddyAddConfirm(string inUserName, bool inAccepted)
    {
        // Acceptance is sent as "1" and refusal as "0".
        NetworkManager.MakeRequest("bac", new[] { inUserName, inAccepted ? "1" : "0" }, true, false, true);
    }

    /// <summary>
    /// Ask the server to remove someone to our buddy list
    /// </summary>
    /// <param name="inUserName"></param>
    public static void RequestBuddyRemove(string inUserName)
    {
        NetworkManager.MakeRequest("bd", new[] { inUserName }, true, false, true);
    }

    /// <summary>
    /// Ask the server to wink at a buddy. Server checks to see if the user is in a zone.
    /// </summary>
    /// <param name="inUserName"></param>
    public static void RequestBuddyRoom(string inUserName)
    {
        NetworkManager.MakeRequest("br", new[] { inUserName }, true, false, true);
    }

    /// <summary>
    /// Ask the server to block this user
    /// </summary>
    /// <param name="inUserName"></param>
    public static void RequestBuddyBlock(string inUserName)
    {
        List<string> paramList = new List<string>();
        paramList.Add(inUserName);

        NetworkManager.MakeRequest("bb", paramList.ToArray(), true, false, true);
    }

    /// <summary>
    /// Ask the server to unblock this user
    /// </summary>
    /// <param name="inUserName"></param>
    public static void RequestBuddyUnblock(string inUserName)
    {
        NetworkManager.MakeRequest("bu", new[] { inUserName }, true, false, true);
    }

    public static void RequestBuddyRoomJoin(string inUserName)
    {
        NetworkManager.MakeRequest("brj", new[] { inUserName }, true, false, true);
    }

    public static void RequestBuddyPackList()
    {
        NetworkManager.MakeRequest("b#l", new string[0], true, false, true);
    }

    #endregion
}
namespace Xt
{
    /// <summary>
    /// Processes xt responses
    /// </summary>
    internal static class BuddyHandler
    {
        /// <summary>
        /// Handle background data on a user
        /// </summary>
        /// <param name="inMsg"></param>
        public static void HandleBuddyList(BuddyListMessage inMsg)
        {
            // Several event names here are "Network.On..." rather than the opcode. Listeners
            // subscribe by these exact strings.
            CoreMessageManager.SendMessage<BuddyListMessage>("Network.OnBuddyList", inMsg);
        }

        /// <summary>
        /// Handle background data on a user
        /// </summary>
        /// <param name="inMsg"></param>
        public static void HandleBlockList(BlockListMessage inMsg)
        {
            // The lowercase "l" in "OnBlocklist" must match what subscribers use.
            CoreMessageManager.SendMessage<BlockListMessage>("Network.OnBlocklist", inMsg);
        }

        /// <summary>
        /// Handle a request to add a buddy, either successful or failed
        /// </summary>
        /// <param name="inMsg"></param>
        public static void HandleBuddyAdd(BuddyAddMessage inMsg)
        {
            CoreMessageManager.SendMessage<BuddyAddMessage>("Network.OnBuddyAdd", inMsg);
        }

        /// <summary>
        /// Handle a buddy add request
        /// </summary>
        /// <param name="inMsg"></param>
        public static void HandleBuddyAddRequest(BuddyAddRequestMessage inMsg)
        {
            CoreMessageManager.SendMessage<BuddyAddRequestMessage>("Network.OnBuddyAddRequest", inMsg);
        }

        /// <summary>
        /// Handle a buddy add confirmation
        /// </summary>
        /// <param name="inMsg"></param>
        public static void HandleBuddyAddConfirm(BuddyAddConfirmMessage inMsg)
        {
            CoreMessageManager.SendMessage<BuddyAddConfirmMessage>("Network.OnBuddyAddConfirm", inMsg);
        }

        /// <summary>
        /// Handle a buddy status update
        /// </summary>
        /// <param name="inMsg"></param>
        public static void HandleBuddyStatus(BuddyStatusMessage inMsg)
        {
            CoreMessageManager.SendMessage<BuddyStatusMessage>("Network.OnBuddyStatus", inMsg);
        }

        /// <summary>
        /// Handle a buddy remove message
        /// </summary>
        /// <param name="inMsg"></param>
        public static void HandleBuddyRemove(BuddyRemoveMessage inMsg)
        {
            CoreMessageManager.SendMessage<BuddyRemoveMessage>("Network.OnBuddyRemove", inMsg);
        }

        /// <summary>
        /// Handle a buddy room message
        /// </summary>
        /// <param name="inMsg"></param>
        public static void HandleBuddyRoom(BuddyRoomMessage inMsg)
        {
            // Unlike the other buddy events, this one and brj are published under their opcodes.
            CoreMessageManager.SendMessage<BuddyRoomMessage>("Network.br", inMsg);
        }

        /// <summary>
        /// Handle a user ignored message
        /// </summary>
        /// <param name="inMsg"></param>
        public static void HandleUserBlock(UserBlockMessage inMsg)
        {
            CoreMessageManager.SendMessage<UserBlockMessage>("Network.OnUserBlock", inMsg);
        }

        /// <summary>
        /// Handle a user unignored message
        /// </summary>
        /// <param name="inMsg"></param>
        public static void HandleUserUnblock(UserUnblockMessage inMsg)
        {
            CoreMessageManager.SendMessage<UserUnblockMessage>("Network.OnUserUnblock", inMsg);
        }

        /// <summary>
        /// Handle a request to join a buddy's room. 
        /// If the user is in a teleportable status, response allows client to teleport.
        /// </summary>
        /// <param name="inMsg"></param>
        public static void HandleBuddyRoomJoin(BuddyRoomJoinMessage inMsg)
        {
            CoreMessageManager.SendMessage<BuddyRoomJoinMessage>("Network.brj", inMsg);
        }

        /// <summary>
        /// Response to a request to populate the package loading queue with buddy packages
        /// </summary>
        /// <param name="inMsg"></param>
        public static void HandleBuddyPackList(BuddyPackListMessage inMsg)
        {
            CoreMessageManager.SendMessage<BuddyPackListMessage>("Network.b#l", inMsg);
        }
    }
}//namespace Xt
