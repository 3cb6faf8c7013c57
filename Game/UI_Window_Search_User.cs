/*
 * Looks up a player by name and opens their buddy card, or a mail draft to them when the
 * buddy-select window is open. BtnClicked_SearchForUser checks the name's length, rejects the
 * player's own name, and then tries the local user cache. On a cache miss it asks the server and
 * handles the reply through a one-shot message listener. The loading indicator shows while a
 * search runs and is hidden once that search ends.
 */
using System;
using System.Collections;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_Search_User : AJPWWindow
{
    [SerializeField]
    private UIInput inputSearch;
    public GameObject groupLoadingUserSearch;
    public UIButton searchButton;

    public string SearchString
    {
        get
        {
            return inputSearch.value;
        }
        set
        {
            inputSearch.value = value;
        }
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        // Focuses the input field so the player can type at once.
        UICamera.selectedObject = inputSearch.gameObject;
    }

    public void LoadingUserSearch(bool InBool)
    {
        SharedUtils.SetActiveUI(groupLoadingUserSearch, InBool);
    }

    /// <summary>
    /// Callback for the error popup in OnAvatarGet; it ignores the button name.
    /// </summary>
    private void BtnClicked_SearchErrorOK(string button)
    {
    }

    public void BtnClicked_SearchForUser()
    {
        // Only names of 2 to 20 characters are searched, the same range OnInputChanged enables the
        // button for; other lengths return with no feedback.
        if (SearchString.Length < 2 || inputSearch.value.Length > 20)
        {
            return;
        }
        LoadingUserSearch(true);
        // The lowered name is used for the self check, the cache lookup and the server request.
        string searchUserName = SearchString.ToLower();
        if (UserInfo.Me.UserName.ToLower() == searchUserName)
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("2579"), string.Empty, null, null);
            LoadingUserSearch(false);
            return;
        }
        UserInfo foundUser = UserInfo.GetByUserName(searchUserName);
        if (foundUser == null)
        {
            // Cache miss: ask the server for the avatar; the reply arrives as a Network.ag
            // message.
            AvatarXtHandler.RequestAvatarGet(searchUserName, true);
            Action<AvatarGetMessage> callback = null;
            // The listener removes itself after the first "Network.ag" reply that is not for
            // another user. The name check ignores case and ensures the reply is for this search.
            callback = (AvatarGetMessage inMessage) =>
            {
                if (inMessage.AvatarInfo != null && string.Compare(inMessage.AvatarInfo.userName, searchUserName, true) != 0)
                {
                    return;
                }
                if (inMessage.AvatarInfo != null)
                {
                    OnAvatarGet(inMessage.AvatarInfo);
                }
                else
                {
                    // A reply with no avatar shows a not-found popup and hides the loading
                    // indicator only when that popup is dismissed.
                    AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("2578"), string.Empty, (string result) =>
                    {
                        LoadingUserSearch(false);
                    }, null);
                }
                CoreMessageManager.RemoveListener<AvatarGetMessage>("Network.ag", callback, string.Empty);
            };
            CoreMessageManager.AddListener<AvatarGetMessage>("Network.ag", callback, string.Empty);
        }
        else
        {
            UI_Window_BuddySelect buddySelectWindow = AJPWWindowManager.GetWindow("UI_Window_BuddySelect") as UI_Window_BuddySelect;
            // With no buddy-select window open, the result is the buddy card; otherwise that
            // window is replaced by a mail draft addressed to the user.
            if (buddySelectWindow == null)
            {
                UI_BuddyCard.Open(foundUser.GetUserName(false));
            }
            else
            {
                AJPWWindowManager.CloseWindow("UI_Window_BuddySelect", true);
                GCR.instance.StartCoroutine(OpenComposeWindow(foundUser));
            }
            LoadingUserSearch(false);
            Close();
        }
    }

    public void OnInputChanged()
    {
        // Enabled for lengths 2 through 20. For example, "ab" enables the button and a
        // 21-character name disables it.
        searchButton.enabled = inputSearch.value.Length > 1 && inputSearch.value.Length < 21;
    }

    private IEnumerator OpenComposeWindow(UserInfo user)
    {
        // Waits for the bundle to load before looking up the window and filling in the recipient.
        yield return GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Mail_Compose", null));
        UI_Window_Mail_Compose window = AJPWWindowManager.GetWindow("UI_Window_Mail_Compose") as UI_Window_Mail_Compose;
        window.SetMailComposeInfo(user.GetUserName(false));
    }

    private void OnAvatarGet(ActorInfo inAvInfo)
    {
        // A found avatar opens its buddy card and closes the search; in both cases the loading
        // indicator is hidden afterwards.
        if (inAvInfo != null)
        {
            UI_BuddyCard.Open(inAvInfo.userInfo.GetUserName(false));
            Close();
        }
        else
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("2578"), null, BtnClicked_SearchErrorOK, null);
        }
        LoadingUserSearch(false);
    }
}
