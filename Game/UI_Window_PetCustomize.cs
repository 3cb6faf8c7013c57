/*
 * Shows the user's pets as selectable buttons in a table and lets them switch pets or recycle one.
 * The window listens for pet switch ("Network.ps") and recycle ("Network.pr") network messages
 * only between OnOpen and OnClose. After the open animation, and only if the user owns pets, it
 * hides the player model in the avatar viewer, points the spin control at the pet, and builds the
 * buttons. A successful switch spawns the returned pet in the viewer, and a successful recycle
 * rebuilds the list. OnClose shows the player model and the customizer again and leaves pet mode.
 */
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_PetCustomize : UIWindow {

	[Header("PetSelection")]
	public UITable tablePetSelection;
	public UIScrollView scrollViewPetSelection;
	public UI_Btn_AvatarSelect selectPrefab;
	public UI_SpinWithMouse spinScript;
	public UIButton buttonRecycle;
	public UILabel labelInventoryCount;
	public GameObject groupLoading;


	private List<UI_Btn_AvatarSelect> _buttons = new List<UI_Btn_AvatarSelect>();

	protected override void OnOpen()
	{
		base.OnOpen();
		scrollViewPetSelection.ResetPosition();
		// The spin control stays hidden until the open animation finishes, when OnOpenAnimComplete
		// shows it only if the user owns pets.
		SharedUtils.SetActiveUI(spinScript.gameObject,false);

		MessageDispatcher.AddListener("Network.ps", OnPetSwitch);
		MessageDispatcher.AddListener("Network.pr", OnPetRecycle);

		UpdateInventoryCount();
	}
	
	protected override void OnOpenAnimComplete()
	{
		base.OnOpenAnimComplete();
		
		SharedUtils.SetActiveUI(spinScript.gameObject,UserInfo.Me.User.Pets.Count > 0);
		if(UserInfo.Me.User.Pets.Count > 0)
		{
			SharedUtils.SetActiveUI(UI_AvatarViewer.instance.playerParent.gameObject,false);
			spinScript.target = UI_AvatarViewer.instance.petParent;
			
			BuildButtons();

			if(UI_AvatarCustomizer.instance != null)
			{
				SharedUtils.SetActiveUI(UI_AvatarCustomizer.instance.groupOnOff,false);
			}
		}
	}
	
	protected override void OnClose()
	{
		base.OnClose();
		
		SharedUtils.SetActiveUI(UI_AvatarViewer.instance.playerParent.gameObject,true);
		if(UI_AvatarCustomizer.instance != null)
		{
			SharedUtils.SetActiveUI(UI_AvatarCustomizer.instance.groupOnOff,true);
			UI_AvatarCustomizer.instance.SetPetMode(false);
		}
		
		MessageDispatcher.RemoveListener("Network.ps", OnPetSwitch);
		MessageDispatcher.RemoveListener("Network.pr", OnPetRecycle);
	}
	
	public void BtnClicked_AddPet()
	{
		// Closes every window, then teleports to level "1432".
		WindowManager.CloseAll();
		SingletonManagerBase<LevelManager>.instance.TeleportToLevel("1432");
	}
	
	public void BtnClicked_Close()
	{
		Close();
	}

	void CreateButton(PetInfo inAvInfo, bool inIsOwned, bool prepend = false)
	{
		UI_Btn_AvatarSelect button = SharedUtils.Instance(selectPrefab as Component) as UI_Btn_AvatarSelect;
		
		button.transform.parent = tablePetSelection.transform;
		button.transform.localPosition = SharedUtils.Zero;
		button.transform.localRotation = SharedUtils.Identity;
		button.transform.localScale = selectPrefab.transform.localScale;
		button.transform.SetLayer(tablePetSelection.gameObject.layer);
		
		// The true argument matches the inIsOwned flag that BuildButtonsCoroutine always passes.
		button.Setup(inAvInfo,this,true);
		
		if(prepend)
		{
			// The prefix, together with moving "00_AddPet" back to first sibling, produces the
			// order: add-pet entry, active pet, then the other pets.
			button.name = "01 " + button.name;
			_buttons.Insert(0,button);
			
			button.transform.SetAsFirstSibling();

			Transform addPetButton = tablePetSelection.transform.FindChildByName("00_AddPet");
			if(addPetButton)
			{
				addPetButton.SetAsFirstSibling();
			}
			
			// Only the prepended case forces an immediate table reposition. Appended buttons rely
			// on the Reposition call at the end of BuildButtonsCoroutine.
			tablePetSelection.repositionNow = true;
			scrollViewPetSelection.ResetPosition();
		}
		else
			_buttons.Add(button);
	}
	
	void OnRecycle(IMessage inMsg)
	{
		Dbg.Log("UI_Window_AvatarSwitch OnRecycle");
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		bool success = (bool)msg["success"];
		
		if(success)
		{
			BuildButtons();
		}
		else
		{
			Dbg.LogError("======================== Failure OnRecycle");
		}
	}

	void OnPetSwitch(IMessage inMsg)
	{
		// The loading indicator is hidden whether the switch succeeded or failed.
		Loading(false);
		
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		bool success = (bool)msg["success"];
		PetInfo petInfo = (PetInfo)msg["petInfo"];
		
		if(success)
		{
			UI_AvatarViewer.instance.SpawnPet(petInfo);
		}
		else
		{
			Dbg.LogError("Pet switch failed");
			
			string title = LocalizationChartData.GetString("2666");
			string desc = LocalizationChartData.GetString("2572");
			
			WindowManager.QueuePopupOK(title,desc);
		}	
	}

	void OnPetRecycle(IMessage inMsg)
	{
		Loading(false);
		
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		bool success = (bool)msg["success"];
		PetInfo petInfo = (PetInfo)msg["petInfo"];
		
		if(success)
		{
			BuildButtons();
		}
		else
		{
			Dbg.LogError("Failed to recycle pet INVID = " + petInfo.avatarInfo.invId);
		}
	}

	void BuildButtons()
	{
		StartCoroutine(BuildButtonsCoroutine());
	}

	void ClearButtons()
	{
		Dbg.Log("BuildButtons");
		//destroy current buttons
		_buttons.Clear();
		// Children are walked from last to first and every child except the "00_AddPet" entry is
		// destroyed, so the add-pet entry survives rebuilds.
		for(int i = tablePetSelection.transform.childCount-1; i >= 0; i--)
		{
			Transform t = tablePetSelection.transform.GetChild(i);
			if(!t.gameObject.name.Contains("00_AddPet"))
				Destroy(t.gameObject);
		}
	}

	IEnumerator BuildButtonsCoroutine()
	{	
		// The recycle button stays disabled while the list is rebuilt and is enabled again once
		// all buttons exist.
		buttonRecycle.isEnabled = false;
		
		ClearButtons();
		scrollViewPetSelection.ResetPosition();
		
		// Unity's Destroy takes effect at the end of the frame, so waiting lets the old buttons
		// leave the table before new ones are added.
		yield return new WaitForEndOfFrame();
		
		for(int i = 0; i < UserInfo.Me.User.Pets.Count; i++)
		{
			// The user's active pet is marked for prepending so it appears first in the list.
			bool prepend = UserInfo.Me.User.Pets[i] == UserInfo.Me.User.CurrentAvInfo.activePetInfo;
			CreateButton(UserInfo.Me.User.Pets[i], true, prepend);
		}
		
		buttonRecycle.isEnabled = true;
		
		tablePetSelection.Reposition();
		scrollViewPetSelection.ResetPosition();
	}
	
	public void BtnClicked_RecycleItem()
	{
		GCR.instance.StartCoroutine(RecycleItem());
	}
	
	private IEnumerator RecycleItem()
	{
		WindowManager.OpenWindow("UI_Window_RecycleItem");
		
		// Waits frame by frame until the recycle window's instance exists, then sets it up for
		// pets.
		while(UI_Window_RecycleItem.instance == null)
		{
			yield return null;
		}
		
		UI_Window_RecycleItem.instance.Setup(UI_Window_RecycleItem.ERecycleType.PET);
	}
	
	void UpdateInventoryCount()
	{
		if(labelInventoryCount != null)
		{
			labelInventoryCount.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.PET);
		}
	}


	public void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}

	public void SetSelected(UI_Btn_AvatarSelect inButton)
	{
		// Every button is deselected before the chosen one is selected, so at most one stays
		// highlighted.
		for(int i = 0; i < _buttons.Count; i++)
		{
			_buttons[i].ToggleSelected(false);
		}
		inButton.ToggleSelected(true);
	}

	public void BtnCLicked_PetInfo()
	{
		// Opens the pet popup only when an active pet is set.
		if(UserInfo.Me.User.CurrentAvInfo.activePetInfo != null)
		UI_Popup_PetAdoption.Open(UserInfo.Me.User.CurrentAvInfo.activePetInfo);
	}

}
