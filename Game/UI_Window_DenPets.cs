/*
 * Shows the player's owned pets in a paged list and lets them place or remove each pet in the den.
 * OnOpen starts BuildList on the shared GCR coroutine runner and listens for pet buy and recycle
 * network messages, each of which rebuilds the list after half a second; OnClose removes those
 * listeners and clears the buttons. Every frame MUpdate marks each listed pet as selected when its
 * invId matches a pet active in DenItemManager, and hides groupOnOff while the pet shop window
 * exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_Window_DenPets : AJPWWindow
{
	/// <summary>
	/// Set in MOnEnable and cleared only in MOnDestroy, so it keeps pointing at this window while
	/// it is disabled.
	/// </summary>
	public static UI_Window_DenPets instance;
	
	public GameObject groupOnOff;
	
	public UI_PageSystem.PageSystemInfo pageSystemInfo = null;
	public UI_DenPet denPetPrefab = null;

	public GameObject groupRecycleButton;
	
	public GameObject groupInventoryCount;
	public UILabel labelInventoryCount;
	
	[RootSelector("Store Def", "StoreChartData", false, false)]
	public string storeChartDefID = "29434";
	/// <summary>
	/// Store opened by OpenStore; each new purchase click destroys the previous one before opening
	/// another.
	/// </summary>
	StoreManager2D _petStoreManager = null;
	
	/// <summary>
	/// Refreshed from the page system both in MUpdate and at the end of BuildList.
	/// </summary>
	List<UI_DenPet> _pets = new List<UI_DenPet>();

	public override void MUpdate()
	{
		base.MUpdate();
		
		//Update selected
		_pets = pageSystemInfo.GetPageItemAssets<UI_DenPet>();
		int totalPetsOnMap = 0;
		for(int i=0; i<_pets.Count; i++)
		{
			bool activePet = false;
			// Compares by invId and stops at the first match, so a pet counts as active if any
			// active pet shares its invId.
			for(int j=0; j< SingletonManagerBase<DenItemManager>.instance.activePets.Count; j++)
			{
				if(_pets[i].petInfo.invId == SingletonManagerBase<DenItemManager>.instance.activePets[j].petInfo.invId)
				{
					activePet = true;
					totalPetsOnMap++;
					break;					
				}
			}			
			// Called for every listed pet each frame, so a pet removed from the world is
			// deselected on the next update.
			_pets[i].SetSelected(activePet);
		}
		
		//Groups
		SharedUtils.SetActiveUI(groupOnOff, UI_Window_PetShop.instance == null);
	}
	
	public override void MOnEnable()
	{
		base.MOnEnable();
		instance = this;
	}
	
	public override void MOnDestroy()
	{
		base.MOnDestroy();
		instance = null;
	}
	
	protected override void OnOpen()
	{
		base.OnOpen();
		
		//Setup Buttons
		GCR.instance.StartCoroutine(BuildList());
		
		//Setup opening groups
		SharedUtils.SetActiveUI(groupRecycleButton, UserInfo.Me.User.Pets.Count > 0);
		
		RegisterEvents();
		
		UI_HUD.instance.Loading(false);
	}
	
	protected override void OnClose()
	{
		base.OnClose();

		UnregisterEvents();
		ClearButtons();
	}
	
	void RegisterEvents()
	{
		CoreMessageManager.AddListener<PetRecycleMessage>("Network.pr", OnPetRecycle);
		CoreMessageManager.AddListener<PetBuyMessage>("Network.pb", OnPetBuy);
	}

	void OnPetBuy(PetBuyMessage inMessage)
	{
		// BuildList clears the buttons at once and only reads the user's pets after the 0.5 s
		// wait.
		GCR.instance.StartCoroutine(BuildList(.5f));
	}
	
	void OnPetRecycle(PetRecycleMessage inMessage)
	{
		GCR.instance.StartCoroutine(BuildList(.5f));
	}

	void UpdateInventoryCount()
	{
		labelInventoryCount.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.PET);
	}
	
		
	void UnregisterEvents()
	{
		CoreMessageManager.RemoveListener<PetRecycleMessage>("Network.pr", OnPetRecycle);
		CoreMessageManager.RemoveListener<PetBuyMessage>("Network.pb", OnPetBuy);
	}

	void ClearButtons()
	{
		pageSystemInfo.ClearAccessories();
	}
	
	/// <summary>
	/// Clears first, waits inDelay (0 when opening), builds the page system from a filtered copy of
	/// the user's pets, then waits for the cloned system to be initialized plus two frames before
	/// caching the items and updating the count label.
	/// </summary>
	IEnumerator BuildList(float inDelay = 0)
	{
		ClearButtons();
		yield return new WaitForSeconds(inDelay);
		
		// Copied so that removing the placed pet below leaves the user's own list untouched.
		List<PetInfo> petInfos = new List<PetInfo>(UserInfo.Me.User.Pets);
		
		//If we have a pet assigned on the map, filter it out of our list
		if(UserInfo.Me.User.CurrentPetInfo != null)
		{
			// List.Remove drops only the first equal entry and does nothing if the pet is not in
			// the list.
			petInfos.Remove(UserInfo.Me.User.CurrentPetInfo.petInfo);
		}
		
		//Make sure search panel is visible
		if(pageSystemInfo.uiBtnInventorySearch != null)
		{
			pageSystemInfo.uiBtnInventorySearch.External_ShowAll(true);
		}
		
		//Create our page system
		UI_PageSystem.PageSystemInfo.CreatePageSystem<PetInfo>(pageSystemInfo, petInfos, denPetPrefab.gameObject, true);
		
		//Wait for cloned system
		while(pageSystemInfo.pageSystemCloned == null || pageSystemInfo.initialized == false)
		{
			yield return null;
		}
		
		yield return null;
		
		_pets = pageSystemInfo.GetPageItemAssets<UI_DenPet>();
		
		yield return null;
		
		//Update the item count
		UpdateInventoryCount();
	}
	
	public void BtnClicked_BuyPet()
	{
		DenItemManager.ResetDenItem();
		GCR.instance.StartCoroutine(OpenStore());
	}
	
	IEnumerator OpenStore()
	{
		if(_petStoreManager != null)
		{
			Destroy(_petStoreManager.gameObject);
		}
		_petStoreManager = StoreManager2D.OpenNewStore(storeChartDefID, UI_Shop.EStoreSkin.SAPPHIRE, gameObject.transform);
		
		// The store is opened only after it reports storeInitialized, checked once per frame.
		while(_petStoreManager.storeInitialized == false)
		{
			yield return null;
		}
		
		if(_petStoreManager != null)
		{
			_petStoreManager.BtnClicked_Open();
		}
	}
	
	public void BtnClicked_RecyclePet()
	{
		GCR.instance.StartCoroutine(RecyclePet());
	}
	
	IEnumerator RecyclePet()
	{
		//Open Window
		AJPWWindowManager.OpenWindow<UI_Window_RecycleItem>("UI_Window_RecycleItem");    
		
		//wait for window to open
		while (UI_Window_RecycleItem.instance == null)
		{
			yield return null;
		}
		UI_Window_RecycleItem.instance.Setup(UI_Window_RecycleItem.ERecycleType.PET);    
	}
	
	/// <summary>
	/// Toggles a pet: if it is already in the world it is removed, otherwise it is spawned, but
	/// only when RoomForPet allows it; with no room the click does nothing.
	/// </summary>
	public void ClickedPet(UI_DenPet inPet)
	{
		//Check if we are already on the map, if so remove
		if(SingletonManagerBase<DenItemManager>.instance.PetExistsInWorld(inPet.petInfo.invId))
		{
			SingletonManagerBase<DenItemManager>.instance.RemovePetFromWorld(inPet.petInfo.invId);
		}
		else //add the pet to the world
		{
			//Make sure we dont have too many pets on our map.
			if(SingletonManagerBase<DenItemManager>.instance.RoomForPet())
			{
				// Runs on this window rather than GCR, so Unity stops the spawn if this window's
				// object is deactivated or destroyed.
				StartCoroutine(SingletonManagerBase<DenItemManager>.instance.External_SpawnDenItemInWorld(inPet.petInfo, false));
			}
		}
	}
	
	public void TweenMenuOut(bool inValue)
	{
		UIUtils.PlayTweenGroup("UI_Window_DenCustomize_DenItemDrag", inValue);		
	}
}
