/*
 * Shows a confirmation before a trade that involves sapphire or set items. Open stores which side
 * of the trade called it and starts a setup coroutine that shows the matching warning groups,
 * downloading the sapphire skin first when needed. Confirming calls OnConfirmWarning on the
 * request window for the player's own offer, or on the requested window when answering someone
 * else's.
 */
using FENSANOR.NGUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A warning window that appears if the traded items include sapphire items or set items
/// </summary>

public class UI_Window_Trade_Warning : UIPopup
{
    public UI_Trade_Item tradeItemPrefab = null;
    public GameObject groupHasSapphires = null;
    public GameObject groupHasSetItems = null;
    public UILabel labelWarningMessage = null;

    private bool _hasSapphireItems = false;
    private bool _hasSetItems = false;
    public GameObject groupOffIfLoading = null;
    public GameObject groupOnIfLoading = null;

    /// <summary>
    /// True when opened from UI_Window_Trade_Request, false when opened from
    /// UI_Window_Trade_Requested; it picks which window is told about the confirmation.
    /// </summary>
    private bool _myTrade = false;

    public static void Open(List<UI_Trade_Item> inTradeItems, bool inMyTrade)
    {
        AJPWWindowManager.OpenWindow<UI_Window_Trade_Warning>("UI_Window_Trade_Warning", inWindow =>
        {
            inWindow._myTrade = inMyTrade;
            inWindow.Setup(inTradeItems);
        });
    }

    protected override void OnConfirmButton(string button)
    {
        // The no button returns without calling either window, so nothing is sent.
        if (button == "btn_no") { return; }

        if (_myTrade)
        {
            UI_Window_Trade_Request wtr = AJPWWindowManager.GetWindow<UI_Window_Trade_Request>("UI_Window_Trade_Request");
            wtr.OnConfirmWarning();
        }
        else
        {
            UI_Window_Trade_Requested wtd = AJPWWindowManager.GetWindow<UI_Window_Trade_Requested>("UI_Window_Trade_Requested");
            wtd.OnConfirmWarning();
        }
    }

    public void Setup(List<UI_Trade_Item> inTradeItems)
    {
        StartCoroutine(SetupRoutine(inTradeItems));
    }

    private IEnumerator SetupRoutine(List<UI_Trade_Item> inTradeItems)
    {
        // Waits one frame before anything is shown or checked.
        yield return null;

        Loading(true);

        CheckItemList(inTradeItems);

        SharedUtils.SetActiveUI(groupHasSapphires, _hasSapphireItems);
        SharedUtils.SetActiveUI(groupHasSetItems, _hasSetItems);
        // Button inline groups are hidden when sapphire items are present and shown otherwise.
        ToggleInline(!_hasSapphireItems);

        if (_hasSapphireItems)
        {
            // Setup waits for the sapphire skin download before the grid is repositioned and the
            // loading group is hidden.
            yield return StartCoroutine(DownloadAndSetSkin(SingletonManagerBase<SkinManager>.instance.skinSapphires, gameObject));
        }

        GetComponentInChildren<UIGrid>(true).Reposition();

        Loading(false);
    }

    private void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupOffIfLoading, !inValue);
        SharedUtils.SetActiveUI(groupOnIfLoading, inValue);
    }

    private void ToggleInline(bool inValue)
    {
        UI_Btn_Master[] btnMasters = GetComponentsInChildren<UI_Btn_Master>();

        if (btnMasters.Length <= 0) { return; }

        for (int i = 0; i < btnMasters.Length; i++)
        {
            SharedUtils.SetActiveUI(btnMasters[i].groupInline, inValue);
        }
    }

    /// <summary>
    /// Flags are reset first, then ORed over the list, so one matching item sets the flag and an
    /// empty list leaves both false.
    /// </summary>
    private void CheckItemList(List<UI_Trade_Item> inTradeItems)
    {
        _hasSapphireItems = false;
        _hasSetItems = false;

        for (int i = 0; i < inTradeItems.Count; i++)
        {
            _hasSapphireItems |= SharedUtils.IsSapphireItem(inTradeItems[i]);
            _hasSetItems |= SharedUtils.IsSetItem(inTradeItems[i]);
        }
    }
}
