/*
 * Shows an incoming trade offer and lets the player accept or decline it. OnOpen builds the view
 * from TradeManager.currentTrade: the requested item goes into its own slot and each offered item
 * is added to a grid sized by the offer count. Accepting checks inventory space, may route through
 * UI_Window_Trade_Warning, then sends the acceptance and waits for a network completion message.
 * The _reqAccepted flag ties the paths together, because every close that happens before an
 * acceptance calls TradeManager.CancelOrRejectTrade. The window closes itself when a trade
 * response or a trade completion message arrives.
 */
using UnityEngine;
using FENSANOR.NGUI;
using System.Collections.Generic;

/// <summary>
/// A window allowing the player to accept a trade from a received trade offer
/// </summary>
public class UI_Window_Trade_Requested : AJPWWindow
{
    public AJPWWindow windowTradeDetails = null;
    public GameObject groupLoading = null;
    public UILabel labelCountdown = null;
    public Transform tradeForItemParent = null;
    public UIGrid gridIncomingItems = null;
    public UI_Trade_Item tradeItemPrefab = null;
    public UILabel labelNotificationFromUser = null;
    public UILabel labelFromUser = null;

    [Header("Audio")]
    public CoreAudioSource tradeDetailsSound = null;
    public CoreAudioSource tradeDeclineSound = null;

    /// <summary>
    /// Static offer size, set in OnOpen before any AddItem call, which reads it to pick item scale
    /// and cell width.
    /// </summary>
    private static int _itemCount = 0;

    //used to determine whether the trade response should send a rejection message
    private bool _reqAccepted = false;

    /// <summary>
    /// Item views for the other player's offered items; recreated on every OnOpen and passed to the
    /// inventory-fit check.
    /// </summary>
    private List<UI_Trade_Item> tradeItems = null;
    private UI_Trade_Item _tradeForItem = null;

    public UserInfo FromUser { get; private set; }

    /// <summary>
    /// Starts a listener for trade responses (either cancel or completed
    /// </summary>
    public override void MAwake()
    {
        base.MAwake();
        CoreMessageManager.AddListener("Network.tresp", OnTradeResponse);
    }

    /// <summary>
    /// Also removes the completion listener that AcceptTrade adds, in case the window is destroyed
    /// while still waiting.
    /// </summary>
    public override void MOnDestroy()
    {
        base.MOnDestroy();
        CoreMessageManager.RemoveListener("Network.tresp", OnTradeResponse);
        CoreMessageManager.RemoveListener("Network.tc", OnTradeComplete);
    }

    /// <summary>
    /// Opens the window and sets up the trade data with what is in <see cref="TradeManager.currentTrade"/>
    /// </summary>
    override protected void OnOpen()
    {
        base.OnOpen();

        //request avatar data on other user, if needed
        TradeInfo tx = TradeManager.currentTrade;

        // Without a current trade there is nothing to show, so the window closes right away;
        // OnClose will then call CancelOrRejectTrade because _reqAccepted is false.
        if (tx == null)
        {
            Close();
            return;
        }

        // Reset on every opening, so a previous acceptance does not stop a later decline from
        // being sent.
        _reqAccepted = false;

        UserInfo backUser = UserInfo.GetByUserName(tx.otherUsername);

        // Requests the other player's avatar data when it is not cached or is incomplete, and
        // registers for its reply.
        if (backUser == null || backUser.CurrentAvInfo == null || !backUser.CurrentAvInfo.HasData)
        {
            AvatarXtHandler.RequestAvatarGet(tx.otherUsername);
            CoreMessageManager.AddListener<AvatarGetMessage>("Network.ag", OnAvatarGet);
        }

        string userName = SharedUtils.GetDisplayUserName(tx.otherUsername, tx.usernameStatus);
        string waitingFor = LocalizationChartData.GetString("19021");
        string notify = string.Format(waitingFor, userName);

        labelNotificationFromUser.text = notify;
        labelFromUser.text = userName;

        // Must be stored before the AddItem loop below, since AddItem sizes every item from it.
        _itemCount = tx.offeredItems.Count;

        // Clears the previous opening's item views before the new ones are built.
        ClearTrades();

        SetTradeForItem(tx.requestedItem);


        tradeItems = new List<UI_Trade_Item>();

        for (int i = 0; i < tx.offeredItems.Count; i++)
        {
            AddItem(tx.offeredItems[i]);
        }

		SharedUtils.SetActiveUI(groupLoading, false);
    }

	/// <summary>
	/// Any close before acceptance, whether by ignore, decline, the back button or an incoming
	/// trade response, rejects the trade through TradeManager.
	/// </summary>
	protected override void OnClose()
	{
		base.OnClose();
        windowTradeDetails.Close();

		if (!_reqAccepted)
		{
			TradeManager.CancelOrRejectTrade();
		}
	}

    public void BtnClicked_ViewTradeRequest()
    {
        windowTradeDetails.Open();

        // close locked/unlocked den windows
        AJPWWindowManager.CloseWindow("UI_Window_LockDen", true);
        AJPWWindowManager.CloseWindow("UI_Window_UnlockDen", true);

        UIUtils.PlayTweenGroup("ViewTradeRequest", true);

		CoreAudioManager.PlayUISound(tradeDetailsSound);
    }

    public void BtnClicked_IgnoreTradeRequest()
    {
		CoreAudioManager.PlayUISound(tradeDeclineSound);

        // close this screen
        Close();
    }

    /// <summary>
    /// The other player's offered items are checked as incoming against the requested item as
    /// outgoing. If they fit, only the requested item is checked for sapphire or set status. If
    /// they don't fit, a popup is queued and the trade is declined.
    /// </summary>
    public void BtnClicked_Yes()
    {
        List<UI_Trade_Item> toFindItems = new List<UI_Trade_Item>() { _tradeForItem };

        if (UserInfo.Me.CanFitInInventory(tradeItems, toFindItems))
        {
            if (SharedUtils.IsSapphireItem(_tradeForItem) || SharedUtils.IsSetItem(_tradeForItem))
            {
                // inMyTrade is false, so confirming the warning calls this window's
                // OnConfirmWarning, which accepts.
                UI_Window_Trade_Warning.Open(toFindItems, false);
            }
            else
            {
                AcceptTrade();
            }
        }
        else
        {
            string findItemCount = string.Format(LocalizationChartData.GetString("3121"), UserInfo.Me.UserName, LocalizationChartData.GetString("3126"));
            AJPWWindowManager.QueuePopupOK(findItemCount, string.Empty);

            BtnClicked_No();
        }
    }

    public void OnConfirmWarning()
    {
        AcceptTrade();
    }

    private void AcceptTrade()
    {
        // A missing current trade is treated as an expired offer. The popup names the last trade
        // partner and clears the busy status when dismissed, and the close that follows rejects
        // because _reqAccepted is still false.
        if (TradeManager.currentTrade == null)
        {
            string expiredMsg = string.Format(LocalizationChartData.GetString("3123"), SharedUtils.GetDisplayUserName(TradeManager.lastTradeUsername, TradeManager.lastTradeUsernameStatus));

            AJPWWindowManager.QueuePopupOK(expiredMsg, LocalizationChartData.GetString("3126"), delegate (string obj)
            {
                TradeManager.ClearBusyStatus();
            });

            Close();
            return;
        }

        // Set before any close can happen, so OnClose does not send a rejection once acceptance is
        // sent.
        _reqAccepted = true;

        TradeXtHandler.AcceptTrade();

        // show waiting panel
        SharedUtils.SetActiveUI(groupLoading, true);

        // The completion listener is added here rather than in MAwake, so only an accepted trade
        // waits for completion. MOnDestroy removes it.
        CoreMessageManager.AddListener("Network.tc", OnTradeComplete);

        // analytics
        if (AnalyticsManager.instance != null && _tradeForItem != null)
        {
            AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("37392", true);
            int inAdditionalInt;

            if (int.TryParse(_tradeForItem.item.defId, out inAdditionalInt))
            {
                AnalyticsManager.instance.AJEvent(analyticsDef, string.Empty, string.Empty, inAdditionalInt);
            }
        }
    }

    /// <summary>
    /// Plays the decline sound and closes the window, and the close sends the rejection. Analytics
    /// is recorded only when the defId parses as an int.
    /// </summary>
    public void BtnClicked_No()
    {
		CoreAudioManager.PlayUISound(tradeDeclineSound);

        // close this screen
        Close();

        // analytics
        if (AnalyticsManager.instance != null && _tradeForItem != null)
        {
            AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("37393", true);
            int inAdditionalInt;

            if (int.TryParse(_tradeForItem.item.defId, out inAdditionalInt))
            {
                AnalyticsManager.instance.AJEvent(analyticsDef, string.Empty, string.Empty, inAdditionalInt);
            }
        }
    }

    public void SetTradeForItem(TradeItem inTradeItem)
    {
        // Unity's bool conversion is also false for a destroyed object, so only a live view is
        // destroyed before it is replaced.
        if (_tradeForItem)
        {
            Destroy(_tradeForItem.gameObject);
        }

        _tradeForItem = (UI_Trade_Item)SharedUtils.Instance(tradeItemPrefab);

        Transform t = _tradeForItem.transform;

        t.parent = tradeForItemParent;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        _tradeForItem.inventoryItemScale = .9f;
        // The new view takes the window's layer so it renders on the same layer as the rest of the
        // window.
        _tradeForItem.gameObject.SetLayerRecursively(gameObject.layer);
        _tradeForItem.mode = UI_Trade_Item.Mode.NoButton;
        _tradeForItem.SetAssigned(inTradeItem);
    }

    public void AddItem(TradeItem inTradeItem)
    {
        UI_Trade_Item newItem = SharedUtils.Instance(tradeItemPrefab) as UI_Trade_Item;

        newItem.transform.parent = gridIncomingItems.transform;
        newItem.transform.localPosition = CoreSharedUtils.Zero;
        newItem.transform.localScale = CoreSharedUtils.One;
        newItem.transform.localRotation = CoreSharedUtils.Identity;

        newItem.gameObject.SetLayerRecursively(gameObject.layer);
        newItem.mode = UI_Trade_Item.Mode.NoButton;
        tradeItems.Add(newItem);

        // dynamically change size depending how many items I am requesting
        if (_itemCount == 1)
        {
            newItem.inventoryItemScale = .9f;
            gridIncomingItems.cellWidth = 400;
        }
        else if (_itemCount == 2)
        {
            newItem.inventoryItemScale = .6f;
            gridIncomingItems.cellWidth = 330;
        }
        else
        {
            newItem.inventoryItemScale = .5f;
            gridIncomingItems.cellWidth = 330;
        }

        newItem.SetAssigned(inTradeItem);

        gridIncomingItems.repositionNow = true;
    }

    /// <summary>
    /// Clears the list if it exists and destroys every child of the incoming grid; the requested
    /// item's slot is left for SetTradeForItem to replace.
    /// </summary>
    public void ClearTrades()
    {
        if (tradeItems != null)
        {
            tradeItems.Clear();
        }

        // unassign
        foreach (Transform o in gridIncomingItems.transform)
        {
            Destroy(o.gameObject);
        }
    }

    /// <summary>
    /// Registered in OnOpen when avatar data is requested; its body is empty.
    /// </summary>
    private void OnAvatarGet(AvatarGetMessage inMessage)
    {
    }

    private void OnTradeResponse(Message inMessage)
    {
        Close();
    }

    private void OnTradeComplete(Message inMessage)
    {
        Close();
    }

    public void OnTradeDetailsBackButton()
    {
        BackButtonPressed();
    }

    /// <summary>
    /// Ignored while the loading group is visible, which covers the wait after acceptance.
    /// </summary>
    protected override void OnBackButton()
    {
        if (groupLoading.activeSelf)
            return;

        Close();
    }
}
