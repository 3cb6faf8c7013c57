using System.Collections;
using UnityEngine;

/// <summary>
/// One display slot of a 3D store. StoreManager puts the model of the item for sale under the slot,
/// sizes the slot's box collider to it and sets the slot up with the item; a touchable slot opens
/// the store item popup for its item when tapped.
/// </summary>
public class StoreAccessory : ManagedBehaviour
{
	public BoxCollider boxCollider;

	private string _storeDefID = string.Empty;
	private PurchasableDef _purchasableDef;
	private Touchable _touchable;

	public string storeDefID { get { return _storeDefID; } }

	public PurchasableDef purchasableDef { get { return _purchasableDef; } }

	public void External_SetupAccessory(string inStoreDefID, PurchasableDef inDef, bool inTouchable)
	{
		_storeDefID = inStoreDefID;
		_purchasableDef = inDef;

		if (boxCollider == null)
		{
			boxCollider = gameObject.GetComponent<BoxCollider>();
			if (boxCollider == null)
			{
				boxCollider = gameObject.AddComponent<BoxCollider>();
			}
		}

		if (inTouchable && _touchable == null)
		{
			_touchable = gameObject.GetComponent<Touchable>();
			if (_touchable == null)
			{
				_touchable = gameObject.AddComponent<Touchable>();
			}
			_touchable.isSelectable = false;
			_touchable.colliderRef = boxCollider;
		}
		else if (!inTouchable && _touchable != null)
		{
			Destroy(_touchable);
			_touchable = null;
		}
	}

	public void TouchTap(Touchable inTouchable)
	{
		External_Open();
	}

	/// <summary>
	/// Opens the store item popup for this slot's item (the store's enter button opens the first
	/// slot this way).
	/// </summary>
	public void External_Open()
	{
		if (_purchasableDef == null)
		{
			if (UI_HUD.instance != null)
			{
				UI_HUD.instance.Loading(false);
			}
			return;
		}
		GCR.instance.StartCoroutine(OpenStoreItem());
	}

	/// <summary>
	/// The popup's instance exists only once its bundle has loaded.
	/// </summary>
	private IEnumerator OpenStoreItem()
	{
		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Popup_StoreItem", null));
		while (UI_Popup_StoreItem.instance == null)
		{
			yield return null;
		}
		UI_Popup_StoreItem.instance.UpdateWindowPropertiesFromShop(_storeDefID, _purchasableDef, true);
		if (UI_HUD.instance != null)
		{
			UI_HUD.instance.Loading(false);
		}
	}
}
