/*
 * Shows the items received in a completed trade. The static Open loads the bundled popup in a
 * coroutine; once it is loaded, the popup is looked up by name, the static item count is stored,
 * and one view is added per item. OnClose destroys the grid's children so the next opening starts
 * empty.
 */
using UnityEngine;
using FENSANOR.NGUI;
using System;
using System.Collections.Generic;

/// <summary>
/// A window describing the items already received in a trade, success.
/// </summary>
public class UI_Window_Trade_Success : AJPWWindow
{
    public UI_Trade_Item tradeItemPrefab = null;
    public UIGrid itemsParent = null;
    /// <summary>
    /// Static count set in Open before AddItem runs, so every item in one opening gets the same
    /// size.
    /// </summary>
    private static int _itemCount = 0;

    protected override void OnClose()
    {
        base.OnClose();

        foreach (Transform o in itemsParent.transform)
        {
            Destroy(o.gameObject);
        }
    }

    public void BtnClicked_OK()
    {
        // close all other screens
        AJPWWindowManager.CloseWindow("UI_Window_Trade", true);
        Close();
    }

    public void AddItem(TradeItem inTradeItem)
    {
        UI_Trade_Item newItem = SharedUtils.Instance(tradeItemPrefab) as UI_Trade_Item;

        newItem.transform.parent = itemsParent.transform;
        newItem.transform.localPosition = CoreSharedUtils.Zero;
        newItem.transform.localScale = CoreSharedUtils.One;
        newItem.transform.localRotation = CoreSharedUtils.Identity;
        newItem.transform.SetLayer(itemsParent.gameObject.layer);

        newItem.mode = UI_Trade_Item.Mode.NoButton;

        // dynamically change size depending how many items I am requesting
        if (_itemCount == 1)
        {
            newItem.inventoryItemScale = .9f;
            itemsParent.cellWidth = 400;
        }
        else if (_itemCount == 2)
        {
            newItem.inventoryItemScale = .7f;
            itemsParent.cellWidth = 400;
        }
        else
        {
            newItem.inventoryItemScale = .5f;
            itemsParent.cellWidth = 300;
        }

        newItem.SetAssigned(inTradeItem);

        itemsParent.repositionNow = true;
    }

    public static void Open(List<TradeItem> inItems)
    {
        Action<AJPWWindow> callback = (window) =>
        {
            // The popup is looked up by name, not taken from the callback argument; if the lookup
            // fails, no items are added.
            UI_Window_Trade_Success wt = AJPWWindowManager.GetWindow("UI_Popup_Trade_Success") as UI_Window_Trade_Success;
            if (wt)
            {
                _itemCount = inItems.Count;

                for (int i = 0; i < inItems.Count; i++)
                {
                    wt.AddItem(inItems[i]);
                }
            }
        };

        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Popup_Trade_Success", callback));
    }
}
