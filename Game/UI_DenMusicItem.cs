/*
 * Fills one music cell from a purchased audio item and passes clicks on to the den music window.
 * Setup stores the infos and finds the window through the page system. It stops early unless the
 * item is a DenAudioItemInfo whose def is a DenAudioDef, and only then builds the inventory icon.
 * SetSelected colors the cell, and when selecting it first deselects the window's current
 * selection.
 */
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_DenMusicItem : ManagedBehaviour 
{
    public GameObject groupRemoveFromPlaylist;
	public GameObject groupAddToPlaylist;

    public UIButton itemButton;

	public DenAudioItemInfo denAudioInfo { get; private set; }
	public DenAudioDef denAudioDef { get; private set; }

	public PurchasedItemInfo purchasedItemInfo { get; private set; }
	public UI_PageSystemItem pageSystemItem { get; private set; }


	private UI_Window_DenMusic _denMusicWindow;
	private UI_InventoryItem _invItem;

	private Vector3 _localPos = new Vector3(0, 25, 0);

	public void Setup(PurchasedItemInfo inPurchasedItemInfo, UI_PageSystemItem inPageSystemItem)
	{
		if(inPurchasedItemInfo == null)
		{
			return;
		}
		
		purchasedItemInfo = inPurchasedItemInfo;			
		pageSystemItem = inPageSystemItem;


        // The window is found through the page item's page info, so inPageSystemItem must already
        // belong to a page.
        UI_Window_DenMusic denMusicWindow = pageSystemItem.pageSystemPage.pageSystemInfo.denMusicWindow;
        _denMusicWindow = denMusicWindow;

        denAudioInfo = purchasedItemInfo as DenAudioItemInfo;
		if(denAudioInfo == null)
		{
			return;
		}

		denAudioDef = denAudioInfo.def as DenAudioDef;
		if(denAudioDef == null)
		{
			return;
		}

        _invItem = UI_InventoryItem.Create(denAudioDef, UI_InventoryItem.Mode.Inventory, "-1", "-1", "-1", "-1", gameObject.transform, 0.85f, null, false, false);
        // The button's press tween acts on the icon, which is resized to 220 by 220 and raised 25
        // units.
        itemButton.tweenTarget = _invItem.iconItem.gameObject;
        _invItem.iconItem.width = 220;
        _invItem.iconItem.height = 220;
        _invItem.iconItem.transform.localPosition = _localPos;
    }



	public void OnMusicClicked()
	{
        // If Setup did not find a window, the click is ignored.
        if (_denMusicWindow == null)
        {
            return;
        }
        _denMusicWindow.ClickedMusic(this);
    }

    Color _selectedColor = SharedUtils.SetColor(0, 181, 255, 255);

    public void SetSelected(bool selected)
    {
        if (selected)
        {
            // Clearing the window's current selection first leaves at most one cell highlighted;
            // if this cell is the current one, it is cleared and then recolored straight away.
            if (_denMusicWindow != null && _denMusicWindow.CurrentItemSelected != null)
            {
                _denMusicWindow.CurrentItemSelected.SetSelected(false);
            }

            _invItem.spriteBG.color = _selectedColor;
        }
        else
        {
            _invItem.spriteBG.color = Color.white;
        }
    }
}
