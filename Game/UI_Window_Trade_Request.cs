/*
 * Lets the player pick items to offer for another player's item and sends the trade request. The
 * static Open closes every window, opens the main trade window in request mode, then fills this
 * window's User and TradeItem before opening it; OnOpen relies on User already being set when it
 * calls requestList.Setup. The offer itself lives in requestList.tradeItems.
 * BtnClicked_RequestTrade filters that list, checks inventory space and either sends the request
 * straight away or routes through UI_Window_Trade_Warning. In the warning case, OnConfirmWarning
 * later sends the request using the tradeItems field that BtnClicked_RequestTrade left behind.
 */
using UnityEngine;
using FENSANOR.NGUI;
using System;
using System.Collections.Generic;

/// <summary>
/// A window allowing the player to request a trade of a given item from the trade details window.
/// </summary>
public class UI_Window_Trade_Request : AJPWWindow
{
    public Transform tradeForItemParent = null;
    public UIGrid tradeItemsParent = null;
    public UI_Trade_Item tradeItemPrefab = null;
    public UILabel labelMakeOfferButton = null;
    public GameObject groupMakeOfferButton = null;
    public AJPWWindow windowWaitForPlayer = null;
    public UI_Window_Trade_List_Request requestList = null;
    public UILabel labelWaitingFor = null;

    /// <summary>
    /// Item views in the offer grid; after BtnClicked_RequestTrade runs, this points to the same
    /// list object as requestList.tradeItems.
    /// </summary>
    private List<UI_Trade_Item> tradeItems = null;
    private UI_Trade_Item tradeForItem = null;
    /// <summary>
    /// Grid scale presets that MUpdate picks from: small for three or more offered items, med for
    /// two, large for one.
    /// </summary>
    private Vector3 small = new Vector3(0.9f, 0.9f, 0.9f);
    private Vector3 med = CoreSharedUtils.One;
    private Vector3 large = new Vector3(1.5f, 1.5f, 1.5f);

    public UserInfo User { get; private set; }
    public List<UI_Trade_Item> TradeItems { get { return tradeItems; } }
    /// <summary>
    /// The getter reads from the displayed item view, so the setter must have run before the getter
    /// is used.
    /// </summary>
    public TradeItem TradeItem
    {
        get { return tradeForItem.item; }
        set
        {
            // Each assignment replaces the displayed item: the old view is destroyed and a fresh
            // prefab instance is built and attached under tradeForItemParent.
            if (tradeForItem != null)
            {
                Destroy(tradeForItem.gameObject);
            }

            tradeForItem = (UI_Trade_Item)SharedUtils.Instance(tradeItemPrefab);

            Transform t = tradeForItem.transform;

            t.parent = tradeForItemParent;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            tradeForItem.mode = UI_Trade_Item.Mode.NoButton;
            // Clicking the displayed item submits the request exactly as BtnClicked_Trade does.
            tradeForItem.SetListener(BtnClicked_RequestTrade);
            tradeForItem.SetAssigned(value);
        }
    }

    /// <summary>
    /// Static method that creates and opens the window from the data in <paramref name="inOwner"/>.
    /// </summary>
    public static void Open(UserInfo inOwner, TradeItem inTradeItem)
    {
        // CloseAll runs first, so the request window and the trade window open on an otherwise
        // empty stack.
        AJPWWindowManager.CloseAll();

        AJPWWindowManager.OpenWindow<UI_Window_Trade>("UI_Window_Trade", (tw) =>
        {
            tw.SetMode(UI_Window_Trade.Mode.Request);

            UI_Window_Trade_Request wtr = AJPWWindowManager.GetWindow<UI_Window_Trade_Request>("UI_Window_Trade_Request");
            // User is assigned before Open because OnOpen passes User to requestList.Setup.
            wtr.User = inOwner;
            wtr.TradeItem = inTradeItem;
            wtr.Open();
        });
    }

    /// <summary>
    /// Runs every update and rescales the offer grid to the offer size, e.g. two items give med and
    /// five give small. The inequality checks keep the scale from being reassigned on every frame.
    /// </summary>
    public override void MUpdate()
    {
        base.MUpdate();

        // An empty or missing offer list leaves the scale as it was.
        if (requestList.tradeItems != null && requestList.tradeItems.Count > 0)
        {
            if (requestList.tradeItems.Count == 1 && tradeItemsParent.transform.localScale != large)
            {
                tradeItemsParent.transform.localScale = large;
            }
            else if (requestList.tradeItems.Count == 2 && tradeItemsParent.transform.localScale != med)
            {
                tradeItemsParent.transform.localScale = med;
            }
            else if (requestList.tradeItems.Count >= 3 && tradeItemsParent.transform.localScale != small)
            {
                tradeItemsParent.transform.localScale = small;
            }
        }
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        // prepare trade items parent
        if (tradeItemsParent != null)
        {
            // Destroy is deferred until the end of the frame, so childCount stays fixed while this
            // index loop runs and every old child is removed.
            for (int c = 0; c < tradeItemsParent.transform.childCount; c++)
            {
                Transform child = tradeItemsParent.transform.GetChild(c);
                Destroy(child.gameObject);
            }
        }

        // make a trade items list
        if (tradeItems == null)
        {
            tradeItems = new List<UI_Trade_Item>();
        }

        // Reuses one list across openings; clearing it drops the references to the views destroyed
        // above.
        tradeItems.Clear();

        // hide the waiting for player window
        if (windowWaitForPlayer.IsOpen)
        {
            windowWaitForPlayer.Close();
        }

        requestList.Setup(User);
    }

    protected override void OnClose()
    {
        base.OnClose();

        if (windowWaitForPlayer.IsOpen)
        {
            windowWaitForPlayer.Close();
        }
    }

    /// <summary>
    /// Adds an unassigned slot in Request mode to the grid; clicking any slot opens the trade
    /// window in request mode.
    /// </summary>
    public void AddEmptyItem()
    {
        UI_Trade_Item newItem = SharedUtils.Instance(tradeItemPrefab) as UI_Trade_Item;

        tradeItems.Add(newItem);

        newItem.transform.parent = tradeItemsParent.transform;
        newItem.transform.localPosition = CoreSharedUtils.Zero;
        newItem.transform.localScale = CoreSharedUtils.One;
        newItem.transform.localRotation = CoreSharedUtils.Identity;

        newItem.inventoryItemScale = .5f;
        newItem.mode = UI_Trade_Item.Mode.Request;
        newItem.SetListener(OnTradeItemClicked);
        newItem.SetUnassigned();

        // Tells the UIGrid to lay its children out again so the new slot is placed in the grid.
        tradeItemsParent.repositionNow = true;
    }

    private void OnTradeItemClicked(UI_Trade_Item inItem)
    {
        OpenTradeWindow();
    }

    private void OpenTradeWindow()
    {
        UI_Window_Trade wt = AJPWWindowManager.OpenWindow<UI_Window_Trade>("UI_Window_Trade");

        if (wt != null)
        {
            wt.SetMode(UI_Window_Trade.Mode.Request);
        }
    }

    /// <summary>
    /// Rebuilds the grid from scratch: the list is cleared and old children are destroyed
    /// (deferred), then one assigned view is created per entry in the given list.
    /// </summary>
    public void SetTradeItems(List<TradeItem> inItems)
    {
        tradeItems.Clear();
        // unassign
        foreach (Transform o in tradeItemsParent.transform)
        {
            Destroy(o.gameObject);
        }

        for (int i = 0; i < inItems.Count; i++)
        {
            UI_Trade_Item newItem = SharedUtils.Instance(tradeItemPrefab) as UI_Trade_Item;

            tradeItems.Add(newItem);

            newItem.transform.parent = tradeItemsParent.transform;
            newItem.transform.localPosition = CoreSharedUtils.Zero;
            newItem.transform.localScale = CoreSharedUtils.One;
            newItem.transform.localRotation = CoreSharedUtils.Identity;

            newItem.mode = UI_Trade_Item.Mode.Request;
            newItem.inventoryItemScale = .5f;
            newItem.SetListener(OnTradeItemClicked);
            newItem.SetAssigned(inItems[i]);
        }

        tradeItemsParent.repositionNow = true;
    }

    /// <summary>
    /// Request of the item in the trade
    /// </summary>
    public void BtnClicked_Trade()
    {
        BtnClicked_RequestTrade(tradeForItem);
    }

    /// <summary>
    /// Submits the request for inItem. The offer is taken from requestList, which is the list
    /// actually edited by the player, and it is filtered in place.
    /// </summary>
    public void BtnClicked_RequestTrade(UI_Trade_Item inItem)
    {
        // Points the field at requestList's list, so the RemoveAll below also removes null and
        // unassigned entries from requestList.tradeItems, and OnConfirmWarning later reads this
        // same filtered list.
        tradeItems = requestList.tradeItems;
        tradeItems.RemoveAll((item) => { return item == null || !item.assigned; });

        List<TradeItem> tradeItemList = new List<TradeItem>(tradeItems.Count);
        foreach (UI_Trade_Item item in tradeItems)
        {
            if (item.assigned && item.item != null)
            {
                tradeItemList.Add(item.item);
            }
        }

        // With no assigned item offered, a popup is queued and nothing is sent.
        if (tradeItemList.Count == 0)
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("17639"), LocalizationChartData.GetString("17640"));

            return;
        }

        // list of offered assets that I'm going to compare to my inventory
        List<UI_Trade_Item> offeredAssets = new List<UI_Trade_Item>();
        // The inventory check takes the requested item as the one to receive and
        // requestList.tradeItems as the items being given away.
        offeredAssets.Add(inItem);

        if (!UserInfo.Me.CanFitInInventory(offeredAssets, requestList.tradeItems))
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("28229"), LocalizationChartData.GetString("17640"));

            return;
        }

        bool hasSapphireItems = false;
        bool hasSetItems = false;

        // ORs the flags over every offered item, so one sapphire or set item anywhere is enough to
        // route through the warning window.
        for (int i = 0; i < tradeItems.Count; i++)
        {
            hasSapphireItems |= SharedUtils.IsSapphireItem(tradeItems[i]);
            hasSetItems |= SharedUtils.IsSetItem(tradeItems[i]);
        }

        if (hasSapphireItems || hasSetItems)
        {
            // inMyTrade is true, so confirming the warning calls this window's OnConfirmWarning,
            // which sends the request.
            UI_Window_Trade_Warning.Open(tradeItems, true);
        }
        else
        {
            // show a window saying waiting for other player
            windowWaitForPlayer.Open();

            TradeManager.RequestTrade(User, TradeItem, tradeItemList);

            string waitingFor = LocalizationChartData.GetString("19022");
            // The localized template is filled with the other player's name for the waiting panel.
            string userName = string.Format(waitingFor, User.GetUserName());
            labelWaitingFor.text = userName;
        }

        // The analytics event fires in both branches above, including when only the warning window
        // has been opened. It is skipped when the item's defId does not parse as an int.
        if (AnalyticsManager.instance != null && TradeItem != null)
        {
            AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("37394", true);
            int inAdditionalInt;

            if (int.TryParse(TradeItem.defId, out inAdditionalInt))
            {
                AnalyticsManager.instance.AJEvent(analyticsDef, string.Empty, string.Empty, inAdditionalInt);
            }
        }
    }

    /// <summary>
    /// Called from the warning window after confirmation. It relies on tradeItems having been
    /// filtered by BtnClicked_RequestTrade and re-checks assigned and non-null before building the
    /// list to send.
    /// </summary>
    public void OnConfirmWarning()
    {
        // show a window saying waiting for other player
        windowWaitForPlayer.Open();

        List<TradeItem> tradeItemList = new List<TradeItem>(tradeItems.Count);
        foreach (UI_Trade_Item item in tradeItems)
        {
            if (item.assigned && item.item != null)
            {
                tradeItemList.Add(item.item);
            }
        }

        TradeManager.RequestTrade(User, TradeItem, tradeItemList);

        string waitingFor = LocalizationChartData.GetString("19022");
        string userName = string.Format(waitingFor, User.GetUserName());
        labelWaitingFor.text = userName;
    }

    public void BtnClicked_SuccessfulOK()
    {
        // close this screen
        Close();
    }

    /// <summary>
    /// Cancels or rejects the current trade through TradeManager, then closes the main trade window
    /// as well as this one.
    /// </summary>
    public void BtnClicked_CancelTrade()
    {
        TradeManager.CancelOrRejectTrade();

        // close this screen
        AJPWWindowManager.CloseWindow("UI_Window_Trade", true);
        Close();
    }

    public void BtnClicked_MakeEditOffer()
    {
        // open new trade window
        AJPWWindowManager.OpenWindow<UI_Window_Trade>("UI_Window_Trade");
    }
}
