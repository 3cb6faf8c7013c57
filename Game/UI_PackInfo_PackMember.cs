/*
 * Fills one pack member row with the name, level and role markers, and opens that member's buddy
 * card when clicked. Setup must run before a click, because the click reads the stored member
 * info.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
public class UI_PackInfo_PackMember : ManagedBehaviour
{
    [SerializeField]
    private UILabel labelUsername;

    [SerializeField]
    [FormerlySerializedAs("groupisFounder")]
    private GameObject groupIsOwner;

    [SerializeField]
    private GameObject groupIsLeader;

    [SerializeField]
    private UILabel labelLevelNumber;

    [SerializeField]
    private UITable table;

    public PackMemberInfo memberInfo { get; private set; }

    public void Setup(PackMemberInfo inPackMemberInfo)
    {
        memberInfo = inPackMemberInfo;
        labelUsername.text = memberInfo.displayName;
        labelLevelNumber.text = memberInfo.level.ToString();
        // The leader marker follows IsAdmin and the owner marker follows the OWNER role.
        SharedUtils.SetActiveUI(groupIsLeader, memberInfo.IsAdmin());
        SharedUtils.SetActiveUI(groupIsOwner, memberInfo.role == PackRole.OWNER);
        // The role markers change which children are active, so the table is asked to lay them out
        // again.
        table.repositionNow = true;
    }

    public void BtnClicked_PackMember()
    {
        // Any open buddy card is closed first, so clicking your own row only closes it.
        AJPWWindowManager.CloseWindow("UI_Window_BuddyCard", true);
        if (memberInfo.username != UserInfo.Me.UserName)
        {
            UI_BuddyCard.Open(memberInfo.username);
        }
    }
}
