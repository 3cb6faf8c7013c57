using UnityEngine;
using System.Collections;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Item_ChatHistory : ManagedBehaviour 
{
	const int SPACE_WIDTH = 1;
	public GameObject groupAll;

    private bool _isMe = false;
    private UserInfo user = null;
	public UILabel labelUsername;
	public UILabel labelMessage;
	public UISprite spriteBG;
    private string userName = null;
    private string avatarName = null;
	public BuddyInfo BuddyInfo { get; private set; } 
	public UIButton buttonUsername;
	PurchasableDef _purchasableDefPreview = null;

	private UI_ChatHistory _chatHistory = null;
	public GameObject groupIsBuddy;

	/// <summary>
	/// Each read queries BuddyManager again and overwrites BuddyInfo, so the result follows buddy
	/// changes made since setup.
	/// </summary>
	public bool IsBuddy { get {
			if (user != null) {
				BuddyInfo = BuddyManager.instance.GetBuddyByUserName(user.GetUserName());
			} else {
				BuddyInfo = null;
			}
			return !(BuddyInfo == null);
		} }

    public bool IsMe { get { return _isMe; } }

	public void Setup(UserInfo inUser, string inMessage, int Index, UI_ChatHistory inChatHistory, bool isOdd, UISprite scrollBG, bool isSameUser, bool isSameBuddy)
	{
		GCR.instance.StartCoroutine(SetupCoroutine( inUser, inMessage, Index, inChatHistory, isOdd, scrollBG, isSameUser, isSameBuddy));
	}

	private IEnumerator SetupCoroutine(UserInfo inUser, string inMessage, int Index, UI_ChatHistory inChatHistory, bool isOdd, UISprite scrollBG, bool isSameUser, bool isSameBuddy)
	{
		if (inUser != null && inUser.CurrentAvInfo != null) {
            user = inUser;
            avatarName = inUser.CurrentAvInfo.LocalizedName;

            // Consecutive lines from the same user or buddy leave the name label unset.
            if (!isSameUser && !isSameBuddy) {
                userName = inUser.GetUserName(true);

                if (UserInfo.Me.BarIsUserName) {
                    labelUsername.text = userName;
                } else {
                    labelUsername.text = avatarName;
                }
            }


			_chatHistory = inChatHistory;
			
			FENSANOR.NGUI.SharedUtils.SetActiveUI(spriteBG.gameObject, false);
			
			// Checking if custom message that has Shop Item strings in it
		
			string message = inMessage;
			// The ellipsis placeholder message is never parsed for item links.
			bool isEllipsis = message == LocalizationChartData.GetString("17458");
			
			// Only check if item links are valid if its NOT an ellipsis message
			if(!isEllipsis)
			{
				// Get a reference to the item from the message string
				// Then remove the item link string and use the name
				// of the item from now on
				string modifiedMessage = string.Empty;
				PurchasableDef itemDef;
				
				// When an item link is found, the message shows the modified text and the linked
				// def is kept for BtnClicked_UserMessage.
				if(FENSANOR.NGUI.SharedUtils.GetMessageAndGetPurchasableFromMessage(message, out itemDef, out modifiedMessage, false))
				{
					message = modifiedMessage;
					_purchasableDefPreview = itemDef;
				}
			}
			
			labelMessage.text = message;
		
            BuddyInfo = BuddyManager.instance.GetBuddyByUserName(user.GetUserName()); 

            _isMe = user == UserInfo.Me.User;

            if (_isMe) {
				_isMe = true;
			
				if(labelUsername != null)
				{
					buttonUsername.isEnabled = false;
				}
			
				spriteBG.color = SharedUtils.SetColor(66f, 106f, 255f);
				labelMessage.color = SharedUtils.SetColor(214f, 227f, 255f);

			} else if (!IsBuddy) {
			
				if(isOdd)
				{
					spriteBG.color = FENSANOR.NGUI.SharedUtils.SetColor(225, 255, 255);
				}
				else
				{
					spriteBG.color = FENSANOR.NGUI.SharedUtils.SetColor(255, 255, 255);
				}
				
				labelMessage.color = FENSANOR.NGUI.SharedUtils.SetColor(109, 109, 109);

			} else {
			
				spriteBG.color = FENSANOR.NGUI.SharedUtils.SetColor(151, 253, 156);
				labelMessage.color = FENSANOR.NGUI.SharedUtils.SetColor(73, 103, 38);
			}
			
			// Waits three frames so the label has laid out its size before it is measured below.
			yield return null;
			yield return null;
			yield return null;
			
			if (this == null || gameObject == null)
				yield break;

			// Labels close to the scroll width switch to wrapping, with the width set to 200 less
			// than the background.
			if((labelMessage.width) > scrollBG.width - 100)
			{
				labelMessage.overflowMethod = UILabel.Overflow.ResizeHeight;
				labelMessage.width = scrollBG.width - 200;
			}
			
			name = Index.ToString();
			
			if(inChatHistory.mode == UI_ChatHistory.Mode.Buddy && IsBuddy)
			{
				inChatHistory.ResetChatHistory(_isMe);
			}
			
			if(inChatHistory.mode == UI_ChatHistory.Mode.All)
			{
				inChatHistory.ResetChatHistory(_isMe);
			}

			FENSANOR.NGUI.SharedUtils.SetActiveUI(groupIsBuddy, IsBuddy);
		
			CheckAndRefreshBG();
		}

	}
	
	private IEnumerator OpenShopItem()
	{
		string shopWindowName = "UI_Popup_StoreItem";
		
		// If the Shop Window is open, close it
		// and open a new one
		FENSANOR.NGUI.AJPWWindow shopWindowStoreItem = AJPWWindowManager.GetWindow(shopWindowName);
		bool forceOpenStore = false;
		
		if (shopWindowStoreItem != null)
		{
			if (shopWindowStoreItem.IsOpenOrOpening)
			{
				shopWindowStoreItem.Close(true);
				
				// NOTE WE NEED THESE THREE YIELDS
				// THE CASE: If a shop preview is open and you press back to open the shop,
				// the shop oepns and then the preview closes, making the shop appear closed.
				
				forceOpenStore = true;
				yield return null;
				yield return null;
				yield return null;
			}
		}
		
		shopWindowStoreItem = AJPWWindowManager.GetWindow(shopWindowName);
		
		// Open the item window, with the Item
		// Parsed from the Item Link Def
		if(shopWindowStoreItem == null || !shopWindowStoreItem.IsOpen || forceOpenStore)
		{
			StartCoroutine(AJPWWindowManager.OpenBundledWindow(shopWindowName));
		}
		
		// Waits for the popup singleton before passing the item to it.
		while(UI_Popup_StoreItem.instance == null)
		{
			yield return null;
		}

		UI_Popup_StoreItem.instance.UpdateWindowPropertiesFromShop (string.Empty, _purchasableDefPreview, false);
	}

    public void ToggleUsernameAvatarName() {
        if (labelUsername != null) {
            if (UserInfo.Me.BarIsUserName) {
                labelUsername.text = userName;
            } else {
                labelUsername.text = avatarName;
            }

            OffsetMessageToUsername();
        }
    }

	private void OffsetMessageToUsername() {
		// Reads labelUsername.width only when the label exists; otherwise the else branch runs.
		bool exists = labelUsername != null;
		float offsetX = exists ? labelUsername.width + 20 : 0;
		
		if(exists)
		{
			spriteBG.transform.localPosition = new Vector3(offsetX, 0, 0);
		}
		else
		{
			spriteBG.transform.localPosition = FENSANOR.Core.CoreSharedUtils.Zero;
		}
	}

	
	private void CheckAndRefreshBG()
	{
		// The background padding is fixed: 67 wider and 10 taller than the message label.
		spriteBG.width = labelMessage.width + 67;
		spriteBG.height = labelMessage.height + 10;
		
		FENSANOR.NGUI.SharedUtils.SetActiveUI(spriteBG.gameObject, true);

		if(_chatHistory != null)
		{
			_chatHistory.ResetChatHistory (_isMe);
		}
		
		if(labelUsername != null && !_isMe)
		{
			FENSANOR.NGUI.SharedUtils.SetActiveUI(labelUsername.gameObject, false);
			FENSANOR.NGUI.SharedUtils.SetActiveUI(labelUsername.gameObject, true);
		}

		if(!_isMe)
		{
			// Refreshes BG Position and Size
			SharedUtils.SetActiveUI(spriteBG.gameObject,false);
			SharedUtils.SetActiveUI(spriteBG.gameObject,true);
		}
		
		OffsetMessageToUsername();
	}

	// Refreshes the colors to the Buddy List colors
	public void UpdateColors()
	{
		if(!_isMe)
		{
			if (IsBuddy)
			{
				spriteBG.color = FENSANOR.NGUI.SharedUtils.SetColor(151, 253, 156);
				labelMessage.color = FENSANOR.NGUI.SharedUtils.SetColor(73, 103, 38);
			}
			else
			{
				spriteBG.color = FENSANOR.NGUI.SharedUtils.SetColor(255, 255, 255);
				labelMessage.color = FENSANOR.NGUI.SharedUtils.SetColor(109, 109, 109);
			}
		}
		
	}
	
	// if itemDef is not null then an item link was clicked
	public void BtnClicked_UserMessage()
	{	
		if(_purchasableDefPreview != null)
		{
			StartCoroutine(OpenShopItem());
		}
		else
		{
			BtnClicked_UserName();
		}
	}
	
	public void BtnClicked_UserName()
	{
		if(labelUsername != null)
		{
            // Clicking your own name opens no buddy card.
            if(user.GetUserName() == UserInfo.Me.UserName) {
				return;
			}
		
			UI_BuddyCard.Open(user.GetUserName());
		}
	}
}
