/*
 * Shows a join request's username and opens that user's buddy card on click. Both Setup overloads
 * read joinRequestInfo, so the PackJoinRequestInfo overload must run first.
 */
using UnityEngine;


public class UI_Btn_PackJoinRequest : ManagedBehaviour
{
    public PackJoinRequestInfo joinRequestInfo { get; private set; }
    [SerializeField]
    private UILabel usernameLabel;


    public void Setup(string inName)
    {
        this.usernameLabel.text = this.joinRequestInfo.username;
    }

    public void Setup(PackJoinRequestInfo inPackMemberInfo)
    {
        this.joinRequestInfo = inPackMemberInfo;
        this.usernameLabel.text = this.joinRequestInfo.username;
    }

    public void BtnClicked_JoinRequest()
    {
        UI_BuddyCard.Open(this.joinRequestInfo.username);
    }
}
