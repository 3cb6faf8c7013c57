/*
 * Takes the client from a token login to its first room through one-shot message listeners.
 * LoginWithToken subscribes OnLoginResponse before it sends the request. Each handler removes its
 * own listener once it has acted. After a successful login the flow waits for the player's own
 * avatar data. It may then go through the tutorial room, and Complete picks the destination from
 * the saved auto-login state. A failed login either resets to the splash screen or reopens the
 * login window with the status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FENSANOR.NGUI;

public static class LoginHelper
{
    public static void LoginWithToken(string inUsername, string inToken)
    {
        // Subscribed before the request is sent, so the reply cannot arrive before anyone is
        // listening.
        CoreMessageManager.AddListener("OnLogin", OnLoginResponse);
        NetworkManager.LoginWithGameAuthToken(inUsername, inToken, ServerMode.RealServer);
        NetworkManager.AutoLogin = false;
    }

    private static void OnLoginResponse(Message inMessage)
    {
        LoginStatus status = inMessage.GetParam<LoginStatus>("status");

        if (status == LoginStatus.Success)
        {
            NetworkManager.SaveLoginInfo(false);

            if (AnalyticsManager.instance != null) {

                var xDefID = "27364";
                AnalyticsDef analyticsDefinition = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID(xDefID, true);

                AnalyticsManager.instance.AJEvent(analyticsDefinition, CorePlatformUtils.ModelName);
            }

            // In this branch the avatar-data listener is never added, so Complete is not reached
            // from this login.
            if (UserInfo.Me.NeedsFastPass)
            {
                UI_Window_Account_Login.OpenToCreateAccount();
            }
            else
            {
                //we want to start this here, seems like the best spot to do it.
                GCR.instance.StartCoroutine(CoreSharedUtils.InternetConnectionTest());

                // The wait continues in OnAvatarData, which ignores avatar data for other users.
                CoreMessageManager.AddListener<AvatarDataMessage>("Network.ad", OnAvatarData);
            }
        }
        else
        {
            if (status == LoginStatus.Error_TokenExpired)
            {
                // Only the expired-token status clears the saved token. Other failures leave it in
                // place.
                NetworkManager.ClearSavedToken();
            }
            
            // The splash check does not look at the status. Whenever the splash is up, any failure
            // resets with TOKEN_EXPIRED.
            if (UI_Splash.instance != null)
            {
                Debug.LogError("Resetting with no popup for expired token!");
                CoreSharedUtils.CoreReset(SplashError.TOKEN_EXPIRED);
            }
            else
            {
                UI_Window_Account_Login.OpenWithError(status);
            }
        }

        // Removed on both the success and failure paths, so each LoginWithToken call handles
        // exactly one OnLogin message.
        CoreMessageManager.RemoveListener("OnLogin", OnLoginResponse);
    }

    private static void OnAvatarData(AvatarDataMessage inMessage)
    {
        // Another user's avatar data is passed over; the wait ends with the player's own.
        if (inMessage.AvInfo.userInfo == UserInfo.Me.User)
        {
            CoreMessageManager.RemoveListener<AvatarDataMessage>("Network.ad", OnAvatarData);
            // When this flag is false, Complete runs even for a user who has not finished the
            // tutorial.
            bool doTutorial = DebugChartData.GetBoolWithDefID("19567", true);

            if (doTutorial)
            {
                if (UserInfo.Me.HasCompletedTutorial)
                {
                    Complete();
                }
                else
                {
                    // Complete is not called on this path. The tutorial room join takes over from
                    // here.
                    RoomXtHandler.RequestRoomJoinTutorial();
                }
            }
            else
            {
                Complete();
            }
        }
    }

    private static void Complete()
    {
        if (!string.IsNullOrEmpty(NetworkManager.AutoLoginBuddyName))
        {
        }
        else if (!string.IsNullOrEmpty(NetworkManager.AutoLoginRoomName))
        {
            string roomName = NetworkManager.AutoLoginRoomName;
            // Cleared before it is used, so a deep-linked room is acted on only once.
            NetworkManager.AutoLoginRoomName = null;
            if (roomName.StartsWith("den"))
            {
                // Drops the three-letter prefix and anything from the first '#'. For example,
                // "denFoo#2" becomes "Foo" and "denFoo" becomes "Foo".
                string denUserName = roomName.Substring(3);
                int separatorIndex = denUserName.IndexOf('#');
                if (separatorIndex >= 0) denUserName = denUserName.Remove(separatorIndex);

                RoomManager.instance.LoadDenLevel(denUserName, true);
            }
            else
            {
                // Registered before the join request. If the deep-linked join fails,
                // OnJoinRoomFailed loads the fallback level; once it succeeds, both are removed.
                CoreMessageManager.AddListener<RoomJoinFailedMessage>("Network.rj.fail", OnJoinRoomFailed);
                CoreMessageManager.AddListener<RoomJoinSuccessMessage>("Network.rj.success", OnJoinRoomSucceeded);
                // A name with '#' goes to the server as it is. Any other name is looked up as a
                // level def name with dots turned into slashes, so "a.b" becomes "a/b".
                if (roomName.Contains("#"))
                {
                    RoomXtHandler.RequestJoinRoom(roomName, true, true);
                }
                else
                {
                    LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefName(roomName.Replace('.', '/'), true);
                    RoomXtHandler.RequestJoinRoom(levelDef, false);
                }
            }
        }
        else
        {
            // With no auto-login target, a fixed level loads.
            GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
        }
    }

    private static void OnJoinRoomSucceeded(RoomJoinSuccessMessage inMessage)
    {
        CoreMessageManager.RemoveListener<RoomJoinSuccessMessage>("Network.rj.success", OnJoinRoomSucceeded);
        CoreMessageManager.RemoveListener<RoomJoinFailedMessage>("Network.rj.fail", OnJoinRoomFailed);
    }

    private static void OnJoinRoomFailed(RoomJoinFailedMessage inMessage)
    {
        //if we fail joining a room from the deep link, we take them somewhere else.
        CoreMessageManager.RemoveListener<RoomJoinSuccessMessage>("Network.rj.success", OnJoinRoomSucceeded);
        CoreMessageManager.RemoveListener<RoomJoinFailedMessage>("Network.rj.fail", OnJoinRoomFailed);
        // Both listeners are removed before the fallback level loads, so a later join result is
        // not handled here.
        GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1470"));
    }

    private static IEnumerator CoroutineToWaitForPopupForFailedAutoRoomJoin()
    {
        UIPopup okPopup = null;

        // Polls once per frame until the OK popup exists, then subscribes to its confirm event
        // exactly once.
        while (okPopup == null)
        {
            okPopup = AJPWWindowManager.GetWindow("UI_Popup_OK") as UIPopup;

            if (okPopup == null) { yield return null; }
        }

        okPopup.OnConfirmEvent += OnCloseAutoRoomJoinErrorPopup;
    }

    private static void OnCloseAutoRoomJoinErrorPopup(String button)
    {
        UIPopup okPopup = AJPWWindowManager.GetWindow("UI_Popup_OK") as UIPopup;
        // The unsubscribe is guarded because the popup may already be gone when this runs.
        if (okPopup) { okPopup.OnConfirmEvent -= OnCloseAutoRoomJoinErrorPopup; }

        // The language is set from the account before the logout and reset.
        GlobalSettingsManager.instance.language = LanguageIDUtil.LanguageIdToSystemLanguage(UserInfo.Me.AccountLanguageId);

        NetworkManager.Logout(false);
        CoreSharedUtils.CoreReset(SplashError.NONE);
    }
}
