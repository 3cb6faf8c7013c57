using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

/// <summary>
/// One queued avatar update. MessageParams turns it into the field list of an "au" request.
/// </summary>
public class AvatarUpdateNode
{
    public AvatarUpdateType updateType;
    public UnityEngine.Vector3 pos;
    public int rot;
    public UnityEngine.Vector3 destPos;
    public int destRot;
    public bool rotateForward;
    public string actionDefID;
    public string slideID;
    public string teleporterID;
    public bool triggered;

    /// Used for calculating time for when this might have been triggered
    public float? calcDist = null;

    /// <summary>
    /// This list is reused. Each read of MessageParams clears and rebuilds it, then returns a fresh
    /// array copy.
    /// </summary>
    private List<string> messageList = new List<string>();
    public string[] MessageParams
    {
        get
        {
            messageList.Clear();

            messageList.Add(((int)updateType).ToString());
            // "0.##" keeps at most two decimals, so 1.256 becomes "1.26" and 3.0 becomes "3". The
            // decimal separator is always a point, whatever the current culture.
            messageList.Add(pos.x.ToString("0.##", CultureInfo.InvariantCulture));
            messageList.Add(pos.y.ToString("0.##", CultureInfo.InvariantCulture));
            messageList.Add(pos.z.ToString("0.##", CultureInfo.InvariantCulture));
            messageList.Add(rot.ToString());

            // Every update starts with five fields: type, x, y, z, rot. Move, Rotate and
            // InitPosition send only those; Action adds one field; Slide and Teleporter add five.
            switch (updateType)
            {
                case AvatarUpdateType.Action:
                // SlideAction nodes are queued without pos or rot, so they send a zero vector and
                // rotation 0.
                case AvatarUpdateType.SlideAction:
                    messageList.Add(actionDefID);
                    break;
                case AvatarUpdateType.Slide:
                    messageList.Add(destPos.x.ToString("0.##", CultureInfo.InvariantCulture));
                    messageList.Add(destPos.y.ToString("0.##", CultureInfo.InvariantCulture));
                    messageList.Add(destPos.z.ToString("0.##", CultureInfo.InvariantCulture));
                    messageList.Add(destRot.ToString());
                    messageList.Add(slideID);
                    break;
                case AvatarUpdateType.Teleporter:
                    messageList.Add(destPos.x.ToString("0.##", CultureInfo.InvariantCulture));
                    messageList.Add(destPos.y.ToString("0.##", CultureInfo.InvariantCulture));
                    messageList.Add(destPos.z.ToString("0.##", CultureInfo.InvariantCulture));
                    messageList.Add(destRot.ToString());
                    messageList.Add(teleporterID);
                    break;
            }
            return messageList.ToArray();
        }
    }
    #region Public Methods

    public void CalculateAndSetRelativeTimeFromNode(AvatarUpdateNode inNode)
    {
    }
    /// <summary>
    /// Fields are joined with single spaces and the result keeps a trailing space.
    /// </summary>
    public override string ToString()
    {
        string returnStr = string.Empty;
        foreach (var param in MessageParams)
        {
            returnStr += param + " ";
        }
        return returnStr;
    }
    #endregion
}


public static class AvatarXtHandler
{
    #region Move / Rotate / Action Updates

    /// <summary>
    /// This is the minimum number of seconds between flushes. Updates queued in between wait for
    /// the next allowed flush.
    /// </summary>
    private const float UPDATEMININTERVAL = 0.25f;
    private static List<AvatarUpdateNode> _queuedAvatarUpdateNodes = new List<AvatarUpdateNode>();
    private static AvatarUpdateNode _lastSentAvatarUpdateNode;
    /// <summary>
    /// Starting at MinValue makes the first interval check pass, since MinValue plus 0.25 is still
    /// far below any Time.time.
    /// </summary>
    private static float _lastSentUpdateTime = float.MinValue;

    /// <summary>
    /// Clears the avatar update queue
    /// </summary>
    public static void ClearAvatarUpdateQueue()
    {
        _queuedAvatarUpdateNodes.Clear();
        _lastSentUpdateTime = float.MinValue;
    }

    /// <summary>
    /// Any time we are loading, we don't want to send nodes.
    /// </summary>
    public static void Update()
    {
        // While loading, queued nodes are kept rather than dropped, and they are sent on the first
        // update after loading ends.
        if (CoreLoadingManager.IsLoading)
        {
            return;
        }

        ProcessQueuedUpdateNodesAndSendRequests();
    }

    /// <summary>
    ///  Queue up a character update
    /// </summary>
    /// <param name="inPos">Position vector3</param>
    /// <param name="inRot">Rotation Y</param>
    public static void QueueTeleportUpdateNode(Vector3 inPos, int inRot)
    {
        // This queues an InitPosition node, which sends only the five base fields.
        _queuedAvatarUpdateNodes.Add(new AvatarUpdateNode() { pos = inPos, rot = inRot, updateType = AvatarUpdateType.InitPosition });
    }

    /// <summary>
    /// Create a raw move update and queue it up.
    /// </summary>
    /// <param name="inPos">position vector3</param>
    /// <param name="inRot">rotation Y</param>
    /// <param name="inSpeed">speed</param>
    public static void QueueMoveUpdateNode(Vector3 inPos, int inRot, float inSpeed)
    {
        // Back-to-back moves collapse into one node carrying the latest position. A move after any
        // other type starts a new node, so order across types is kept.
        var lastNode = _queuedAvatarUpdateNodes.Count > 0 ? _queuedAvatarUpdateNodes[_queuedAvatarUpdateNodes.Count - 1] : null;

        if (lastNode != null && lastNode.updateType == AvatarUpdateType.Move)
        {
            // Update the position and rotation of the last node, no sense in storing all this info 
            lastNode.pos = inPos;
            lastNode.rot = inRot;
        }
        else
        {
            // They weren't the same, so create a new node.
            _queuedAvatarUpdateNodes.Add(new AvatarUpdateNode() { pos = inPos, rot = inRot, updateType = AvatarUpdateType.Move});
        }
    }

    /// <summary>
    /// Create a raw rotate update and queue it up.
    /// </summary>
    /// <param name="inPos">position vector3</param>
    /// <param name="inRot">rotation Y</param>
    public static void QueueRotateUpdateNode(Vector3 inPos, int inRot)
    {
        // Rotations merge the same way moves do, but only with a rotate node at the tail.
        var lastNode = _queuedAvatarUpdateNodes.Count > 0 ? _queuedAvatarUpdateNodes[_queuedAvatarUpdateNodes.Count - 1] : null;

        if (lastNode != null && lastNode.updateType == AvatarUpdateType.Rotate)
        {
            // Update the position and rotation of the last node, no sense in storing all this info 
            lastNode.pos = inPos;
            lastNode.rot = inRot;
        }
        else
        {
            // They weren't the same, so create a new node.
            _queuedAvatarUpdateNodes.Add(new AvatarUpdateNode() { pos = inPos, rot = inRot, updateType = AvatarUpdateType.Rotate });
        }
    }

    /// <summary>
    /// Queue up a character action update
    /// </summary>
    /// <param name="inActionDefID"></param>
    public static void QueueActionUpdateNode(Vector3 inPos, int inRot, string inActionDefID)
    {
        // Action nodes are never merged, so each action reaches the server.
        _queuedAvatarUpdateNodes.Add(new AvatarUpdateNode() { pos = inPos, rot = inRot, updateType = AvatarUpdateType.Action, actionDefID = inActionDefID });
    }

    /// <summary>
    /// Queue up a character action update
    /// </summary>
    /// <param name="inActionDefID"></param> 
    public static void QueueSlideActionUpdateNode(string inActionDefID)
    {
        _queuedAvatarUpdateNodes.Add(new AvatarUpdateNode() {updateType = AvatarUpdateType.SlideAction, actionDefID = inActionDefID });
    }
    /// <summary>
    /// Queue up a slide
    /// </summary>
    /// <param name="inPos"></param>
    /// <param name="inRot"></param>
    /// <param name="inDestPos"></param>
    /// <param name="inDestRot"></param>
    /// <param name="inSlideID"></param>
    public static void QueueSlideUpdateNode( Vector3 inPos, int inRot, Vector3 inDestPos, int inDestRot, string inSlideID)
    {
        // Slide nodes carry both the start and the destination, and are never merged.
        _queuedAvatarUpdateNodes.Add(new AvatarUpdateNode() { pos = inPos, rot = inRot, destPos = inDestPos, destRot = inDestRot, updateType = AvatarUpdateType.Slide, slideID = inSlideID });
    }

    /// <summary>
    /// Queue up a teleporter
    /// </summary>
    /// <param name="inPos"></param>
    /// <param name="inRot"></param>
    /// <param name="inDestPos"></param>
    /// <param name="inDestRot"></param>
    /// <param name="inTeleporterID"></param>
    public static void QueueTeleporterUpdateNode( Vector3 inPos, int inRot, Vector3 inDestPos, int inDestRot, string inTeleporterID)
    {
        _queuedAvatarUpdateNodes.Add(new AvatarUpdateNode() { pos = inPos, rot = inRot, destPos = inDestPos, destRot = inDestRot, updateType = AvatarUpdateType.Teleporter, teleporterID = inTeleporterID });
    }
    /// <summary>
    /// Process queued up move/rotate updates.
    /// 
    /// Takes all update nodes and all sends them as an update message.
    /// </summary>
    public static void ProcessQueuedUpdateNodesAndSendRequests()
    {
        // ignore if too soon since last update, or if no nodes in queue.
        if (_queuedAvatarUpdateNodes.Count == 0 || Time.time < _lastSentUpdateTime + UPDATEMININTERVAL)
        {
            return;
        }


        // Each node goes out as its own "au" request, in queue order. The interval limits how
        // often the queue is flushed, not how many requests one flush sends.
        for (int i = 0; i < _queuedAvatarUpdateNodes.Count; ++i)
        {
            var cur = _queuedAvatarUpdateNodes[i];
            NetworkManager.MakeRequest("au", cur.MessageParams, true, false, true);
        }

        // The timestamp is taken after sending. Clearing then drops every node that was just sent.
        _lastSentUpdateTime = Time.time;
        _queuedAvatarUpdateNodes.Clear();
    }

    #endregion

    #region Make Requests

    /// <summary>
    ///  Given user name, requests avatar items for character creation or updating
    /// </summary>
    /// <param name="inUserName">Avatars Owner</param>
    public static void RequestAvatarGet(string inUserName, bool inIsSearch = false)
    {
        // Only the empty string is rejected; a null name still reaches MakeRequest.
        if (inUserName == string.Empty)
        {
            Dbg.Report("RequestAvatarGet username was empty" + " stackTrace=" + new System.Diagnostics.StackTrace().ToString());
            return;
        }
        // The search flag goes out as "1" or "0".
        NetworkManager.MakeRequest("ag", new[] { inUserName, inIsSearch ? "1" : "0" }, true, false, true);
    }

    /// <summary>
    ///  Given user name, requests list of avatars that they own.
    /// </summary>
    /// <param name="inUser">Avatars Owner.</param>
    public static void RequestAvatarList(UserInfo inUser)
    {
        NetworkManager.MakeRequest("al", new[] { inUser.GetUserName(false) }, true, false, true);
    }

    /// <summary>
    /// Given the avatars which items we want to request, request the avatar data for that item given the avatar info
    /// </summary>
    /// <param name="avInfo">AvatarInfo Avatar to look for inventory items in.</param>
    /// <param name="inRequestItemList">Item list to look for.</param>
    public static void RequestAvatarData(AvatarInfo avInfo, AvatarDataItemListRequest inRequestItemList)
    {
        NetworkManager.MakeRequest("ad", new[] { avInfo.userName, avInfo.invId.ToString(), ((int)inRequestItemList).ToString() }, true, false, true);
    }

    /// <summary>
    /// Request to change the users avatar to the one specified in the parameter.
    /// </summary>
    /// <param name="avatarInvId">Avatar Inv ID to change to.</param>
    public static void RequestSwitchAvatar(int avatarInvId)
    {
        NetworkManager.MakeRequest("as", new[] { avatarInvId.ToString() }, true, false, true);
    }

    /// <summary>
    /// Request to paint the current avatar with its current colors, pattern and eyes.
    /// </summary>
    public static void RequestPaint()
    {
        var info = UserInfo.Me.User.CurrentAvInfo;
        // The last field of this request is always "0".
        var defID = "0";

        NetworkManager.MakeRequest("ap", new[] {
            info.colorBody1DefID,
            info.colorBody2DefID,
            info.colorPatternDefID,
            info.colorEyeDefID,
            info.patternDefID,
            info.eyeDefID,
            info.hasEyelashes ? "1" : "0",
            defID
            }, true, false, true);
    }
    
    /// <summary>
    /// Request to change the avatar look based on the data passed into it.
    /// </summary>
    /// <param name="inMsg">Customize request.</param>
    public static void RequestCustomize(AvatarCustomizeRequestMessage inMsg)
    {
        NetworkManager.MakeRequest("az", inMsg.ToXtRequest(), true, false, true);
    }

    /// <summary>
    /// Add an avatar, given specific naming attributes
    /// </summary>
    /// <param name="inAvatarDefID">Avatarname def id</param>
    /// <param name="inNameDefID1">Face def id</param>
    /// <param name="inNameDefID2">Color def id</param>
    /// <param name="inNameDefID3">Color def id</param>
    public static void RequestAvatarAdd(string inAvatarDefID, string inNameDefID1, string inNameDefID2, string inNameDefID3)
    {
        // The avatar def ID goes last here, but first in RequestAvatarFastPass. Keep each order as
        // it is.
        NetworkManager.MakeRequest("ab", new[] { inNameDefID1, inNameDefID2, inNameDefID3, inAvatarDefID }, true, false, true);
    }

    /// <summary>
    /// Sends message to server to rename an avatar.
    /// </summary>
    /// <param name="inAvatarID">The unique ID of the avatar to be renamed.</param>
    /// <param name="inNameDefID1">First Avatar Name Identifier data.</param>
    /// <param name="inNameDefID2">Second Avatar Name Identifier data.</param>
    /// <param name="inNameDefID3">Third Avatar Name Identifier data.</param>
    public static void RequestAvatarRename(int inAvatarID, string inNameDefID1, string inNameDefID2, string inNameDefID3)
    {
        NetworkManager.MakeRequest("arn", new[] { inAvatarID.ToString(), inNameDefID1, inNameDefID2, inNameDefID3 }, true, false, true);
    }

    /// <summary>
    /// kill the avatar.
    /// </summary>
    /// <param name="avatarInvIds">IDs of avatars to kill.</param>
    public static void RequestAvatarRecycle(params int[] avatarInvIds)
    {
        // For example, IDs 12 and 34 send "2" and "12%34". An empty call sends "0" and "".
        var invIdStr = String.Join("%", Array.ConvertAll(avatarInvIds, i => i.ToString()));
        NetworkManager.MakeRequest("ak", new[] { avatarInvIds.Length.ToString(), invIdStr }, true, false, true);
    }

    /// <summary>
    /// create a fast pass avatar, given specific naming attributes
    /// </summary>
    /// <param name="inAvatarDefID">Avatarname def id</param>
    /// <param name="inNameDefID1">Face def id</param>
    /// <param name="inNameDefID2">Color def id</param>
    /// <param name="inNameDefID3">Color def id</param>
    public static void RequestAvatarFastPass(string inAvatarDefID, string inNameDefID1, string inNameDefID2, string inNameDefID3)
    {
        NetworkManager.MakeRequest("afp", new[] { inAvatarDefID, inNameDefID1, inNameDefID2, inNameDefID3 }, true, false, true);
    }

    /// <summary>
    /// Request All (Aura, Lighting, etc.) Environmental Effect from server.
    /// </summary>
    /// <param name="effect">Environmental effect type to request.</param>
    /// <param name="currentAlphaVal">Current alpha of effect.</param>
    public static void RequestAvatarEnviornmentalEffect(ActorMoverEnvironmentalEffect effect, float currentAlphaVal)
    {
        // The cast truncates: 0.999 gives 99 and 1.0 gives 100.
        int alphaPercent = (int)(currentAlphaVal * 100.0f);
        NetworkManager.MakeRequest("aue", new string[] { ((int)effect).ToString(), alphaPercent.ToString() }, true, false, true);
    }

    #endregion
}
namespace Xt
{
    /// <summary>
    /// Handler for all incoming messages dealing with AvatarInfo.
    /// </summary>
    internal static class AvatarHandler
    {
        /// <summary>
        /// Handles the Avatar buy using client message.
        /// </summary>
        /// <param name="inMsg">The message.</param>
        public static void HandleBuy(AvatarBuyMessage inMsg)
        {
            CoreMessageManager.SendMessage<AvatarBuyMessage>("Network.aa", inMsg);
        }

        /// <summary>
        /// Handles the create avatar message.
        /// </summary>
        /// <param name="inMsg">The message.</param>
        public static void HandleCreate(AvatarCreateMessage inMsg)
        {   
            CoreMessageManager.SendMessage<AvatarCreateMessage>("Network.ac", inMsg, inMsg.AvatarInfo.invId.ToString());
        }

        /// <summary>
        /// Handles the retrieval of avatar data.
        /// </summary>
        /// <param name="inMsg">The message.</param>
        public static void HandleData(AvatarDataMessage inMsg)
        {
            // Tagged messages reach listeners through SendTaggedMessage, not SendMessage, so
            // subscribers must use the matching API.
            CoreMessageManager.SendTaggedMessage<AvatarDataMessage>("Network.ad", inMsg);
        }

        public static void HandleFastPass(AvatarFastPassMessage inMsg)
        {
            CoreMessageManager.SendMessage<AvatarFastPassMessage>("Network.afp", inMsg);
        }

        /// <summary>
        /// Handles the get of avatar data.
        /// </summary>
        /// <param name="inMsg">The message.</param>
        public static void HandleGet(AvatarGetMessage inMsg)
        {
            CoreMessageManager.SendTaggedMessage<AvatarGetMessage>("Network.ag", inMsg);
        }

        /// <summary>
        /// Handles the Avatar recycling message.
        /// </summary>
        /// <param name="inMsg">The message.</param>
        public static void HandleKill(AvatarKillMessage inMsg)
        {
            CoreMessageManager.SendMessage<AvatarKillMessage>("Network.ak", inMsg);
            // A kill also republishes the currency balance through the older message API, as
            // key/value pairs under "Network.cu".
            CoreMessageManager.SendMessageOld("Network.cu", new object[] { "currencyBalance", inMsg.CurrencyBalance, "currencyType", inMsg.CurrencyType });
        }

        /// <summary>
        /// Handles the avatar getting list of avatars message.
        /// </summary>
        /// <param name="inMsg">The message.</param>
        public static void HandleList(AvatarListMessage inMsg)
        {
            CoreMessageManager.SendMessage<AvatarListMessage>("Network.al", inMsg);
        }

        /// <summary>
        /// Handles an message regarding a membership promotion.
        /// </summary>
        /// <param name="inMsg">The membership promotion message.</param>
        public static void HandleMemberPromotion(AvatarMemberPromotionMessage inMsg)
        {
            CoreMessageManager.SendTaggedMessage<AvatarMemberPromotionMessage>("Network.amp", inMsg);
        }

        /// <summary>
        /// Handles the Avatar painting message.
        /// </summary>
        /// <param name="inMsg">The message.</param>
        public static void HandlePaint(AvatarPaintMessage inMsg)
        {
            CoreMessageManager.SendMessage<AvatarPaintMessage>("Network.ap", inMsg);
        }

        /// <summary>
        /// Handles the Avatar remove message.
        /// </summary>
        /// <param name="inMsg">The message.</param>
        public static void HandleRemove(AvatarRemoveMessage inMsg)
        {
            CoreMessageManager.SendTaggedMessage<AvatarRemoveMessage>("Network.ar", inMsg);
        }

        /// <summary>
        /// Handles the rename of an avatar.
        /// </summary>
        /// <param name="inMsg">The message.</param>
        public static void HandleRename(AvatarRenameMessage inMsg)
        {
            CoreMessageManager.SendTaggedMessage<AvatarRenameMessage>("Network.arn", inMsg);
        }

        /// <summary>
        /// Handles the Avatar switch message.
        /// </summary>
        /// <param name="inMsg">The message.</param>
        public static void HandleSwitch(AvatarSwitchMessage inMsg)
        {
            CoreMessageManager.SendTaggedMessage<AvatarSwitchMessage>("Network.as", inMsg);
        }

        public static void HandleUpdate(AvatarUpdateMessage inMsg)
        {
            CoreMessageManager.SendMessage<AvatarUpdateMessage>("Network.au", inMsg);
        }

        public static void HandlePackUpdate(AvatarPackUpdateMessage inMsg)
        {
            // The event name contains '#'. Listeners must use this exact string.
            CoreMessageManager.SendTaggedMessage<AvatarPackUpdateMessage>("Network.a#", inMsg);
        }
    } // AvatarHandler
} // namespace Xt
