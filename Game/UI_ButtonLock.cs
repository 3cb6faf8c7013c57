/*
 * Decides whether a button is locked for guests, for users who cannot type chat, or for
 * non-members, and shows groupLocked to match. On click it either runs onClick or opens the
 * matching upsell, popup or permission window. CheckLock runs as a coroutine on GCR.instance. Its
 * first part sets isLocked and _type synchronously, so BtnClicked's test right after starting it
 * sees the fresh result, and later frames adjust groupLocked.
 */
using System.Collections;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_ButtonLock : ManagedBehaviour {

    public enum ECheck { GUEST, CHAT, MEMBER }

    public ECheck check;

    bool isLocked;

    public bool dontLockIfDev;
    public GameObject groupLocked;
    public EventDelegate onClick;
    UI_Window_Upsell.ETYPE _type;
    public UI_Window_Upsell.ECreateAccountFocus createAccountFocus;
    
    public override void MOnEnable() {
        base.MOnEnable();
        // Running the coroutine on GCR.instance keeps it going if this object is disabled before
        // the frames it waits for have passed.
        GCR.instance.StartCoroutine(CheckLock());
    }
    public override void MOnDisable() {
        base.MOnDisable();

        if (check == ECheck.CHAT) {
            CoreMessageManager.RemoveListener<FacilitatorDisciplineMessage>("Network.fd", OnDisciplined, string.Empty);
        }
    }

    public void BtnClicked() {
        GCR.instance.StartCoroutine(CheckLock());

        // MEMBER locks always open the pack upsell. For other locks, _type picks a popup that
        // closes the chat window, the parent permission window, or the general upsell.
        if (isLocked) {
            if (check == ECheck.MEMBER) {
                UI_Popup_PackUpsell.OpenWindow();
            } else {
                if (_type == UI_Window_Upsell.ETYPE.CHATDEGRADED) {
                    AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("20001"), "", (lambda) => { AJPWWindowManager.CloseWindow("UI_Window_Chat", true); });
                } else if(_type == UI_Window_Upsell.ETYPE.NEEDPARENTPERMISSION) {
                    AJPWWindowManager.QueuePopup("UI_Window_ParentPermission");
                } else {
                    UI_Window_Upsell.Open(_type, createAccountFocus);
                }
            }
        } else {
            onClick.Execute();
        }
    }

    public IEnumerator CheckLock(bool forceCheck = false) {
        isLocked = false;

        // isLocked was just cleared, so in fake server mode every click runs onClick and
        // groupLocked is left as it was.
        if (NetworkManager.IsFakeServerMode) {
            //Don't lock in fake server mode
            yield break;
        }

        bool isGuest = UserInfo.Me.IsGuest;

        switch (check) {
            case ECheck.GUEST:
                isLocked = isGuest;
                _type = UI_Window_Upsell.ETYPE.CREATEACCOUNT;
                break;
            case ECheck.CHAT:
                bool canTypeChat = UserInfo.Me.CanTypeChat;
                // A user who can type chat stays unlocked. Otherwise guests get the account
                // upsell, degraded chat gets its popup, and everyone else gets the parent chat
                // type upsell, each shown as locked at once.
                if (!canTypeChat) {
                    if (isGuest) {
                        isLocked = true;
                        _type = UI_Window_Upsell.ETYPE.CREATEACCOUNT;
                        SharedUtils.SetActiveUI(groupLocked, isLocked);
                    } else if (UserInfo.Me.IsChatDegraded) {
                        isLocked = true;
                        _type = UI_Window_Upsell.ETYPE.CHATDEGRADED;
                        SharedUtils.SetActiveUI(groupLocked, isLocked);
                    } else {
                        isLocked = true;
                        _type = UI_Window_Upsell.ETYPE.PARENTCHANGECHATTYPE;
                        SharedUtils.SetActiveUI(groupLocked, isLocked);
                    }
                }
                break;
            case ECheck.MEMBER:
                isLocked = !UserInfo.Me.User.isMember;
                if (!isLocked) {
                    // Members have the whole button hidden.
                    SharedUtils.SetActiveUI(gameObject, false);
                }
                break;
        }

        yield return new WaitForEndOfFrame();

        // Without a RoomManager, groupLocked keeps only what the switch set. In level "18713" it
        // is hidden; elsewhere it follows isLocked after a second frame. With forceCheck, one more
        // frame passes and groupLocked follows isLocked even in that level.
        if (RoomManager.instance != null) {
            if (RoomManager.instance.CurrentLevelID != "18713") {
                yield return new WaitForEndOfFrame();
                SharedUtils.SetActiveUI(groupLocked, isLocked);
            } else {
                SharedUtils.SetActiveUI(groupLocked, false);
            }
            if (forceCheck) {
                yield return new WaitForEndOfFrame();
                SharedUtils.SetActiveUI(groupLocked, isLocked);
            }
        }
    }

    /// <summary>
    /// A discipline message runs the same check again.
    /// </summary>
    void OnDisciplined(FacilitatorDisciplineMessage inMessage) {
        GCR.instance.StartCoroutine(CheckLock());
    }
}
