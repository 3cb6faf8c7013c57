/*
 * Fills one pet cell from a purchased pet and passes clicks on to the den pets window. Setup stops
 * early unless the item is a PetInfo with an AvatarDef. It then builds an inventory icon sized 220
 * by 220 and raised 25 units, points the button's tween at that icon, and shows the pet's
 * localized name. SetSelected switches this cell's background between _selectedColor and the
 * unselected color.
 */
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_DenPet : ManagedBehaviour 
{
    public PetInfo petInfo { get; private set; }
    public AvatarDef petDef { get; private set; }
    public PurchasedItemInfo purchasedItemInfo { get; private set; }
    public UI_PageSystemItem pageSystemItem { get; private set; }


    public UIButton itemButton;

    private UI_PageSystemItem _pageSystemItem;
    private UI_Window_DenPets _denPetsWindow;

    private ActorBase _spawnedAvatar;
    private GameObject _attachGameObject;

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
        // be on a page.
        UI_Window_DenPets denPetsWindow = pageSystemItem.pageSystemPage.pageSystemInfo.denPetsWindow;
        _denPetsWindow = denPetsWindow;

        petInfo = purchasedItemInfo as PetInfo;
        if (petInfo == null)
        {
            return;
        }

        petDef = petInfo.def as AvatarDef;
        if(petDef == null)
        {
            return;
        }

        _invItem = UI_InventoryItem.Create(petInfo, petDef, UI_InventoryItem.Mode.Inventory, gameObject.transform, 0.85f, null, false, false);
        itemButton.tweenTarget = _invItem.iconItem.gameObject;

        _invItem.iconItem.width = 220;
        _invItem.iconItem.height = 220;

        _invItem.iconItem.transform.localPosition = _localPos;
        _invItem.labelItemName.text = petInfo.LocalizedName;
    }

    public void BtnClicked_Pet()
	{
        // The cell only reports itself to the window, and SetSelected never touches other cells.
        _denPetsWindow.ClickedPet(this);
	}

    Color _selectedColor = SharedUtils.SetColor(0, 181, 255, 255);

	public void SetSelected(bool inSelected)
	{
        if(inSelected)
        {
            _invItem.spriteBG.color = _selectedColor;
        }
        else
        {
			_invItem.spriteBG.color = SharedUtils.SetColor(255, 237, 204);
        }
	}
}
