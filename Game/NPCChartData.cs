/*
 * Chart data for NPCs, where each def holds avatar and actor refs plus six lists of list-def IDs:
 * three for regular players and three for members, covering approach, chat and leave dialogue.
 * Cached properties turn those IDs into ListDef objects on first access. The Available properties
 * walk the list defs that match the current user's membership, resolve each list's refs to
 * dialogue defs and keep those whose IsAvailable is true. The Available results are rebuilt on
 * every read, so they follow the calendar and membership state at the time of the call.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class NPCDef : BaseDef
{
    #region Member fields
    /// <summary>
    /// Lazily filled caches of resolved list defs, one per ID list below. Each is built on first
    /// property access and never reset here, so editing an ID list afterwards does not change the
    /// cached ListDefs.
    /// </summary>
    private List<ListDef>   _dialoguePackMemberApproachList;
    private List<ListDef>   _dialoguePackMemberChatList;
    private List<ListDef>   _dialoguePackMemberLeaveList;
    private List<ListDef>   _dialogueApproachList;
    private List<ListDef>   _dialogueChatList;
    private List<ListDef>   _dialogueLeaveList;

    /// <summary>
    /// The "-1" defaults apply only until LoadEntry overwrites them with the chart values.
    /// </summary>
    public string avatarRef = "-1";
    public string actorRef = "-1";

    /// <summary>
    /// IDs of list defs for non-member dialogue, where each list def's refs name NPCDialogue defs.
    /// </summary>
    public List<string> dialogueApproach        = new List<string>();
    public List<string> dialogueChat            = new List<string>();
    public List<string> dialogueLeave           = new List<string>();
    
    /// <summary>
    /// Member counterparts of the three lists above, used instead of them when the user is a
    /// member.
    /// </summary>
    public List<string> dialoguePackStatusApproach  = new List<string>();
    public List<string> dialoguePackStatusChat      = new List<string>();
    public List<string> dialoguePackStatusLeave     = new List<string>();
    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        avatarRef           = LoadString("AvatarRef");
        actorRef            = LoadString("ActorRef");
        dialogueApproach    = LoadStringList("DialogueApproachRefArray");
        dialogueChat        = LoadStringList("DialogueChatRefArray");
        dialogueLeave       = LoadStringList("DialogueLeaveRefArray");
        dialoguePackStatusApproach = LoadStringList("DialoguePackStatusApproach");
        dialoguePackStatusChat = LoadStringList("DialoguePackStatusChat");
        dialoguePackStatusLeave = LoadStringList("DialoguePackStatusLeave");
    }
    #endregion

    #region Package methods
    public List<ListDef> DialoguePackMemberApproachList
    {
        get
        {
            // Resolved through ListChartData on first read, and the Available properties skip any
            // null entries in the result.
            if(_dialoguePackMemberApproachList == null)
            {
                _dialoguePackMemberApproachList = ListChartData.GetDefsWithDefIDs(dialoguePackStatusApproach);
            }
            return _dialoguePackMemberApproachList;
        }
    }
    
    public List<ListDef> DialoguePackMemberChatList
    {
        get
        {
            if (_dialoguePackMemberChatList == null)
            {
                _dialoguePackMemberChatList = ListChartData.GetDefsWithDefIDs(dialoguePackStatusChat);
            }
            return _dialoguePackMemberChatList;
        }
    }

    public List<ListDef> DialoguePackMemberLeaveList
    {
        get
        {
            if (_dialoguePackMemberLeaveList == null)
            {
                _dialoguePackMemberLeaveList = ListChartData.GetDefsWithDefIDs(dialoguePackStatusLeave);
            }
            return _dialoguePackMemberLeaveList;
        }
    }
    #endregion
    public List<ListDef> DialogueApproachList
    {
        get
        {
            if(_dialogueApproachList == null)
            {
                _dialogueApproachList = ListChartData.GetDefsWithDefIDs(dialogueApproach);
            }
            return _dialogueApproachList;
        }
    }
    
    public List<ListDef> DialogueChatList
    {
        get
        {
            if (_dialogueChatList == null)
            {
                _dialogueChatList = ListChartData.GetDefsWithDefIDs(dialogueChat);
            }
            return _dialogueChatList;
        }
    }

    public List<ListDef> DialogueLeaveList
    {
        get
        {
            if (_dialogueLeaveList == null)
            {
                _dialogueLeaveList = ListChartData.GetDefsWithDefIDs(dialogueLeave);
            }
            return _dialogueLeaveList;
        }
    }

    /// <summary>
    /// Builds a new list on each read. Members draw from the member approach lists and everyone
    /// else from the regular ones, never both. Dialogue defs keep list order and are added once per
    /// occurrence, so a dialogue referenced by two lists appears twice. Example: for a member with
    /// two list defs whose refs are [a, b] and [c], where only b and c are available, the result is
    /// [b, c].
    /// </summary>
    public List<NPCDialogueDef> AvailableDialogueApproach
    {
        get
        {
            List<NPCDialogueDef> result = new List<NPCDialogueDef>();
            // Membership is read from UserInfo at call time, so a change in membership alters the
            // result on the next read without touching the caches.
            if(UserInfo.Me.User.isMember)
            {
                for (int i = 0; i < DialoguePackMemberApproachList.Count; ++i)
                {
                    ListDef list = DialoguePackMemberApproachList[i];
                    // Null list defs are skipped, so one bad entry does not stop the rest from
                    // being read.
                    if (list == null)
                        continue;

                    List<NPCDialogueDef> allDialogues = NPCDialogueChartData.GetDefsWithDefIDs(list.refs);

                    for (int j = 0; j < allDialogues.Count; ++j)
                    {
                        // NPCDialogueDef.IsAvailable is true when any of its calendars is
                        // currently available.
                        if (allDialogues[j].IsAvailable)
                        {
                            result.Add(allDialogues[j]);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < DialogueApproachList.Count; ++i)
                {
                    ListDef list = DialogueApproachList[i];
                    if (list == null)
                        continue;

                    List<NPCDialogueDef> allDialogues = NPCDialogueChartData.GetDefsWithDefIDs(list.refs);

                    for (int j = 0; j < allDialogues.Count; ++j)
                    {
                        if (allDialogues[j].IsAvailable)
                        {
                            result.Add(allDialogues[j]);
                        }
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Applies the same selection as AvailableDialogueApproach to the leave lists: membership picks
    /// the list set, and only dialogues whose calendars make them available are returned.
    /// </summary>
    public List<NPCDialogueDef> AvailableDialogueLeave
    {
        get
        {
            List<NPCDialogueDef> result = new List<NPCDialogueDef>();
            if (UserInfo.Me.User.isMember)
            {
                for (int i = 0; i < DialoguePackMemberLeaveList.Count; ++i)
                {
                    ListDef list = DialoguePackMemberLeaveList[i];
                    if (list == null)
                        continue;

                    List<NPCDialogueDef> allDialogues = NPCDialogueChartData.GetDefsWithDefIDs(list.refs);

                    for (int j = 0; j < allDialogues.Count; ++j)
                    {
                        if (allDialogues[j].IsAvailable)
                        {
                            result.Add(allDialogues[j]);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < DialogueLeaveList.Count; ++i)
                {
                    ListDef list = DialogueLeaveList[i];
                    if (list == null)
                        continue;

                    List<NPCDialogueDef> allDialogues = NPCDialogueChartData.GetDefsWithDefIDs(list.refs);

                    for (int j = 0; j < allDialogues.Count; ++j)
                    {
                        if (allDialogues[j].IsAvailable)
                        {
                            result.Add(allDialogues[j]);
                        }
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Applies the same selection to chat dialogue, reading the member or the regular chat lists.
    /// </summary>
    public List<NPCDialogueDef> AvailableDialogueChat
    {
        get
        {
            List<NPCDialogueDef> result = new List<NPCDialogueDef>();
            if (UserInfo.Me.User.isMember)
            {
                for (int i = 0; i < DialoguePackMemberChatList.Count; ++i)
                {
                    ListDef list = DialoguePackMemberChatList[i];
                    if (list == null)
                        continue;

                    List<NPCDialogueDef> allDialogues = NPCDialogueChartData.GetDefsWithDefIDs(list.refs);

                    for (int j = 0; j < allDialogues.Count; ++j)
                    {
                        if (allDialogues[j].IsAvailable)
                        {
                            result.Add(allDialogues[j]);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < DialogueChatList.Count; ++i)
                {
                    ListDef list = DialogueChatList[i];
                    if (list == null)
                        continue;

                    List<NPCDialogueDef> allDialogues = NPCDialogueChartData.GetDefsWithDefIDs(list.refs);

                    for(int j = 0;j<allDialogues.Count;++j)
                    {
                        if(allDialogues[j].IsAvailable)
                        {
                            result.Add(allDialogues[j]);
                        }
                    }
                }
            }
            return result;
        }
    }
}


public class NPCChartData : ChartDataObject<NPCDef, NPCChartData>
{
}
