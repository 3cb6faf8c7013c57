/*
 * Opens the avatar purchase screen from a treasure-hunt setup and brings the player back to that
 * hunt afterwards. BtnClicked records the current stop number and starts the OpenStore coroutine.
 * OpenStore swaps the map for the avatar window, hides avatars the hunt does not allow, and hooks
 * the buy and purchase-close buttons. Either button then subscribes OnAvatarSelectionClose, which
 * reopens the map on the same stop through WaitForTreasureHuntMap. The stop number is the only
 * state shared across these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManagerAttribute("WindowManager")]
public class UI_Btn_AddAvatar : ManagedBehaviour
{
    public UILabel label;

    public bool _fromTreasureHunt = false;
    public int _treasureHuntStopNumber = 0;

    /// <summary>
    /// Runs on GCR's coroutine runner, not on this component, and waits on window singletons before
    /// touching them.
    /// </summary>
    private IEnumerator OpenStore()
    {
        UI_Window_HUDScrim hudScrim = WindowManager.OpenWindow("UI_Window_HUDScrim") as UI_Window_HUDScrim;

        while (hudScrim == null)
            yield return null;

        WindowManager.CloseWindow("UI_Window_TreasureHuntMap");
        WindowManager.OpenWindow("UI_Window_AvatarCreate");

        while (UI_Window_AvatarCreate.instance == null)
        {
            yield return null;
        }

        List<UI_Btn_AvatarSelect> banned_avatars = new List<UI_Btn_AvatarSelect>();
        UI_Btn_AvatarSelect allowed_avatar = null;

        // Buttons are split against the hunt's allowedAvatars list. An empty list, or no hunt
        // window or definition, leaves every button allowed. The last allowed button seen becomes
        // the one to preselect.
        foreach (UI_Btn_AvatarSelect buttonAvatarSelect in UI_Window_AvatarCreate.instance.pageSystemInfo.GetPageItemAssets<UI_Btn_AvatarSelect>())
        {
            if (UI_Window_TreasureHuntCreate.instance != null  &&
                UI_Window_TreasureHuntCreate.instance.GetTreasureHuntDef() != null &&
                UI_Window_TreasureHuntCreate.instance.GetTreasureHuntDef().allowedAvatars.Count > 0 &&
                !UI_Window_TreasureHuntCreate.instance.GetTreasureHuntDef().allowedAvatars.Contains(buttonAvatarSelect.actorInfo.defID))
            {
                banned_avatars.Add(buttonAvatarSelect);
            }
            else
            {
                allowed_avatar = buttonAvatarSelect;
            }
        }

        SharedUtils.SetActive(UI_Window_AvatarCreate.instance.buttonBuy.gameObject, true);

        // Banned buttons are both hidden and deselected, so a hidden avatar cannot stay selected.
        for (int i = 0; i < banned_avatars.Count; ++i)
        {
            SharedUtils.SetActive(banned_avatars[i].gameObject, false);
            banned_avatars[i].ToggleSelected(false);
        }

        banned_avatars.Clear();

        if (allowed_avatar != null)
        {
            // Selection and centering wait until the window reports IsOpen, not just until it
            // exists.
            while (UI_Window_AvatarCreate.instance == null || UI_Window_AvatarCreate.instance.IsOpen == false)
                yield return null;

            allowed_avatar.ToggleSelected(true);
            allowed_avatar.gameObject.GetComponent<UICenterOnClick>().OnClick();
        }

        SharedUtils.SetActive(UI_Window_AvatarCreate.instance.group2DUI, false);
        SharedUtils.SetActive(UI_Window_AvatarCreate.instance.group2DUI, true);

        // The grid stays hidden for four end-of-frame waits and is then shown again.
        SharedUtils.SetActive(UI_Window_AvatarCreate.instance.pageSystemInfo.pageSystemCloned.grid.gameObject, false);

        for (int i = 0; i < 4; ++i)
        {
            yield return new WaitForEndOfFrame();
        }
        SharedUtils.SetActive(UI_Window_AvatarCreate.instance.pageSystemInfo.pageSystemCloned.grid.gameObject, true);

        hudScrim.Close();

        // The delegates are declared before the lambdas because each lambda removes both
        // delegates. Since closures capture the variables, the lambdas see the objects assigned on
        // the following lines.
        EventDelegate.Callback WindowClosed = null;
        EventDelegate.Callback AvatarBought = null;
        EventDelegate eventDelegateAvatarBought = null;
        EventDelegate eventDelegateWindowClosed = null;

        // After either button fires, both hooks are removed so neither runs twice. Only the
        // listener for the window's close message is left.
        AvatarBought = () =>
        {
            UI_Window_AvatarCreate.instance.buttonBuy.onClick.Remove(eventDelegateAvatarBought);
            UI_Window_AvatarCreate.instance.purchaseCloseButton.onClick.Remove(eventDelegateWindowClosed);

            MessageDispatcher.AddListener("AvatarSelectionClose", OnAvatarSelectionClose);
        };

        WindowClosed = () =>
        {
            UI_Window_AvatarCreate.instance.buttonBuy.onClick.Remove(eventDelegateAvatarBought);
            UI_Window_AvatarCreate.instance.purchaseCloseButton.onClick.Remove(eventDelegateWindowClosed);
            MessageDispatcher.AddListener("AvatarSelectionClose", OnAvatarSelectionClose);
        };

        eventDelegateWindowClosed = new EventDelegate(WindowClosed);
        eventDelegateAvatarBought = new EventDelegate(AvatarBought);

        UI_Window_AvatarCreate.instance._cameFromTreasureHunts = true;
        UI_Window_AvatarCreate.instance.buttonBuy.onClick.Add(eventDelegateAvatarBought);
        UI_Window_AvatarCreate.instance.purchaseCloseButton.onClick.Add(eventDelegateWindowClosed);

        // Everything from here on is set after the handlers are added, ending in Purchase mode
        // with the buy button shown.
        UI_BuddyViewer.instance.buddyCardCamera.targetTexture = UI_BuddyViewer.instance.renderTextureBuddyCard;
        UI_Window_AvatarCreate.instance.group3DUI.SetLayerRecursively(LayerMask.NameToLayer("UI3D"));
        UI_Window_AvatarCreate.instance.selectionMode.mode = UI_Window_AvatarCreate.SelectionMode.Mode.Purchase;
        UI_Window_AvatarCreate.instance.ApplyModeBasedSettings();

        SharedUtils.SetActive(UI_Window_AvatarCreate.instance.buttonBuy.gameObject, true);
    }

    public void BtnClicked()
    {
        var treasureHuntCreate = WindowManager.GetWindow("UI_Window_TreasureHuntCreate") as UI_Window_TreasureHuntCreate;
        // The stop number is saved before leaving the hunt window; WaitForTreasureHuntMap later
        // uses it to reselect the stop.
        _treasureHuntStopNumber = treasureHuntCreate.GetStopNumber();
        GCR.instance.StartCoroutine(OpenStore());
    }

    private void OnAvatarSelectionClose(IMessage inMsg)
    {
        // The listener removes itself so each purchase trip triggers one return to the map.
        MessageDispatcher.RemoveListener("AvatarSelectionClose", OnAvatarSelectionClose);
        GCR.instance.StartCoroutine(WaitForTreasureHuntMap());
    }

    private IEnumerator WaitForTreasureHuntMap()
    {
        UI_Window_HUDScrim hudScrim = WindowManager.OpenWindow("UI_Window_HUDScrim") as UI_Window_HUDScrim;

        while (hudScrim == null)
        {
            yield return null;
        }

        hudScrim.Setup(true);
        WindowManager.OpenWindow("UI_Window_TreasureHuntMap");

        while (UI_Window_TreasureHuntMap.instance == null)
            yield return null;

        hudScrim.Close();
        UI_Window_TreasureHuntMap.instance.UpdateToSelectedTreasureHunt(_treasureHuntStopNumber);

        while (UI_Window_TreasureHuntCreate.instance == null)
        {
            yield return null;
        }

        // The stop number indexes treasureHuntCreateButtons, so it must be within that array's
        // range.
        UI_Window_TreasureHuntCreate.instance.SetTreasureHuntCreateBtn(UI_Window_TreasureHuntMap.instance.treasureHuntCreateButtons[_treasureHuntStopNumber]);
        UI_Window_TreasureHuntCreate.instance.SetMode(UI_Window_TreasureHuntCreate.Mode.Start);
    }

    /// <summary>
    /// Only the flag and the label change here; the label text comes from localization key "20575".
    /// </summary>
    public void Setup(string defID, bool fromTreasureHunt = false)
    {
        _fromTreasureHunt =  fromTreasureHunt;
        label.text = LocalizationChartData.GetString("20575");
    }
}
