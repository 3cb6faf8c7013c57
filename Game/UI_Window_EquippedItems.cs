/*
 * Shows one button per equipped accessory of an actor and, on a click, brings up the store item
 * popup for that accessory. Open asks the window manager for the window and runs Setup in its
 * callback, and Setup rebuilds the grid by destroying old buttons and cloning the template. The
 * static instance is set in MStart and cleared in MOnDestroy. Clicks go through a coroutine that
 * waits for the popup instance before filling it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_Window_EquippedItems : FENSANOR.NGUI.AJPWWindow
{
  public static UI_Window_EquippedItems instance { get; private set; }
  
  public UIGrid grid;
  public UI_Btn_EquippedItem equippedItemBtn;

  /// <summary>
  /// Buttons created by Setup; ClearButtons destroys them, so repeated Setup calls do not stack
  /// clones in the grid.
  /// </summary>
  private List<UI_Btn_EquippedItem> _buttons = new List<UI_Btn_EquippedItem>();
  
  public static void Open(ActorInfo inActorInfo)
  {
    AJPWWindowManager.OpenWindow<UI_Window_EquippedItems>("UI_Window_EquippedItems", delegate(UI_Window_EquippedItems window)
    {
      window.Setup(inActorInfo);
    });
  }

  public override void MStart()
  {
    base.MStart();
    instance = this;
  }

  public override void MOnDestroy()
  {
    base.MOnDestroy();
    ClearButtons();
    instance = null;
  }

  void ClearButtons()
  {
    for (int i = 0; i < _buttons.Count; ++i)
    {
      // Entries whose objects were already destroyed elsewhere compare equal to null and are
      // skipped.
      if (_buttons[i] == null)
        continue;
      
      Destroy(_buttons[i].gameObject);
    }
    _buttons.Clear();
  }

  public void Setup(ActorInfo inActorInfo)
  {
    ClearButtons();
    for (int i = 0; i < inActorInfo.avatarInfo.EquippedAccessories.Count; ++i)
    {
      ClothingInfo accessoryInfo = inActorInfo.avatarInfo.EquippedAccessories[i];
      PurchasableDef accDef = accessoryInfo.def as PurchasableDef;
      // Accessories whose def is not a PurchasableDef get no button, so the button count can be
      // lower than the accessory count.
      if (accDef != null)
      {
        GameObject newButton = Instantiate(equippedItemBtn.gameObject, grid.transform.position, CoreSharedUtils.Identity) as GameObject;
        // Parenting first, then resetting the local values, puts the clone at the grid origin with
        // no rotation and unit scale in grid space.
        newButton.transform.parent = grid.transform;
        newButton.transform.localPosition = CoreSharedUtils.Zero;
        newButton.transform.localRotation = Quaternion.identity;
        newButton.transform.localScale = CoreSharedUtils.One;
        UI_Btn_EquippedItem btn = newButton.GetComponent<UI_Btn_EquippedItem>();
        _buttons.Add(btn);
        btn.Setup(accessoryInfo);
      }
    }
  }

  public void ClickedItem(ClothingInfo inAvatarAccessoryInfo)
  {
    PurchasableDef accDef = inAvatarAccessoryInfo.def as PurchasableDef;
    string fullname = LocalizationChartData.GetString(accDef.localizedNameID);
    StartCoroutine(OpenShopItem(inAvatarAccessoryInfo));
  }

  IEnumerator OpenShopItem(ClothingInfo inAvatarAccessoryInfo)
  {
    FENSANOR.NGUI.AJPWWindow storeItemWindow = AJPWWindowManager.GetWindow("UI_Popup_StoreItem");
    bool forceOpenStore = false;
    // An already open popup is closed and three frames pass before reopening; forceOpenStore makes
    // the reopen happen even if the window still reports open.
    if (storeItemWindow != null && storeItemWindow.IsOpenOrOpening)
    {
      storeItemWindow.Close(true, false);
      forceOpenStore = true;
      yield return null;
      yield return null;
      yield return null;
    }

    storeItemWindow = AJPWWindowManager.GetWindow("UI_Popup_StoreItem");
    if (storeItemWindow == null || !storeItemWindow.IsOpen || forceOpenStore)
    {
      StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Popup_StoreItem", null));
    }

    //Wait for window to finish opening.
    while (UI_Popup_StoreItem.instance == null)
    {
      yield return null;
    }

    PurchasableDef def = inAvatarAccessoryInfo.def as PurchasableDef;
    UI_Popup_StoreItem.instance.UpdateWindowPropertiesFromShop(string.Empty, def, false);
  }
  
  public void BtnClicked_Close()
  {
    Close();
  }
}
