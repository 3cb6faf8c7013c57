using System;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// Window layouts beyond the blank parts WindowClassMap gives every window: the parts a window's
	/// code finds on a part (a button's master, a label's tween, a tab's sprites, named buttons),
	/// the windows inside a window, and the ids and settings a prefab holds. Blank art throughout.
	/// </summary>
	public static partial class Prefabs
	{
		static partial void AddWindowLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts)
		{
			// The buddy list's tabs each light one sprite (the last one while unselected).
			ioLayouts.Add("ui_window_buddylist", inName => NewWindow<UI_BuddyList>(inName, buddies =>
			{
				foreach (UI_BuddyList.Tab tab in new[] { buddies.tabAllBuddies, buddies.tabOnlineBuddies, buddies.tabNearbyBuddies })
				{
					tab.spriteArray = new UIWidget[] { Scenes.NewChild<UISprite>(buddies.gameObject, "spriteTab") };
				}
			}));

			// The offline menu names its games and facts lists (the ids its prefab holds).
			ioLayouts.Add("ui_window_offlinemode", inName => NewWindow<UI_Window_OfflineMode>(inName, menu =>
			{
				menu.sGames = "71105";
				menu.sFacts = "47768";
			}));

			// The input blocker, which each window's load opens and closes (twice when two load together), makes no sound.
			ioLayouts.Add("ui_window_inputblocker", inName => NewWindow<UI_Window_InputBlocker>(inName, blocker =>
			{
				UnityEngine.Object.DestroyImmediate(blocker.openSoundSource.gameObject);
				UnityEngine.Object.DestroyImmediate(blocker.closeSoundSource.gameObject);
				blocker.openSoundSource = blocker.closeSoundSource = null;
			}));

			// The login menu's log-in and play buttons are masters with their own label.
			ioLayouts.Add("ui_window_account_login", inName => NewWindow<UI_Window_Account_Login>(inName, login =>
			{
				foreach (UIButton button in new[] { login.buttonLogin, login.buttonPlay })
				{
					WindowClassMap.AddBlankParts(button.gameObject.AddComponent<UI_Btn_Master>());
				}
			}));

			// Sign-up: four step marks; its username window shows from the start, the parent email one after it.
			ioLayouts.Add("ui_window_account_register", inName => NewWindow<UI_Window_Account_Register>(inName, register =>
			{
				register.steps = new GameObject[4];
				for (int i = 0; i < register.steps.Length; i++)
				{
					register.steps[i] = Scenes.NewChild<UIWidget>(register.gameObject, "step" + (i + 1)).gameObject;
				}
				// Its birthday's month and day and the age are picked by row number.
				UI_Window_CreateUsername.DataInput input = register.createUserName.dataInput;
				SetRows(input.dropDownBirthdayMonth, 12);
				SetRows(input.dropDownBirthdayDay, 31);
				SetRows(input.dropDownAge, 99);
				input.dropDownBirthdayMonth.currentSelection = 1;
				input.dropDownBirthdayDay.currentSelection = 1;
				// Four suggested names for a taken one (BtnClicked_Suggestion1-4).
				UI_Window_CreateUsername names = register.createUserName;
				names.suggestionButtons = new UI_Window_CreateUsername.SuggestionButton[4];
				for (int i = 0; i < names.suggestionButtons.Length; i++)
				{
					UILabel label = Scenes.NewChild<UILabel>(names.groupSuggestions.gameObject, "suggestion" + (i + 1));
					names.suggestionButtons[i] = new UI_Window_CreateUsername.SuggestionButton { label = label, gameObject = label.gameObject };
				}
				register.createUserName.OpenOnStart = true;
				register.createUserName.gameObject.SetActive(true);
			}));

			// The trade window: its own list (the player's trade list) and the request window (looked
			// up by its id), which holds the list of items offered for another's item. Both lists take
			// at most GlobalChartData's MaxTradeItems.
			ioLayouts.Add("ui_window_trade", inName => NewWindow<UI_Window_Trade>(inName, trade =>
			{
				UnityEngine.Object.DestroyImmediate(trade.myTradeList.gameObject);
				trade.myTradeList = Scenes.NewChild<UI_Window_Trade_List_Mine>(trade.gameObject, "myTradeList");
				WindowClassMap.AddBlankParts(trade.myTradeList);
				UI_Window_Trade_Request request = Scenes.NewChild<UI_Window_Trade_Request>(trade.gameObject, "UI_Window_Trade_Request");
				request.gameObject.SetActive(false);
				trade.myTradeRequestList.transform.SetParent(request.transform, false);
				trade.myTradeRequestList.requestWindow = request;
				request.requestList = trade.myTradeRequestList;
				WindowClassMap.AddBlankParts(request);
				trade.myTradeList.MaxTradeItemsDefId = "45811";
				trade.myTradeRequestList.MaxTradeItemsDefId = "45811";
			}));

			// A buddy request is answered with the accept and deny buttons.
			ioLayouts.Add("ui_popup_confirmbuddy", inName => NewWindow<UI_ConfirmBuddy>(inName, confirm =>
			{
				foreach (string button in new[] { "btn_accept", "btn_deny" })
				{
					Scenes.NewChild<UILabel>(confirm.gameObject, button);
				}
			}));

			// The level label bounces and tints while the XP bar fills.
			ioLayouts.Add("ui_popup_xpnotify", inName => NewWindow<UI_Popup_XPNotify>(inName, xp =>
			{
				xp.labelCurrentLevel.gameObject.AddComponent<TweenColor>().enabled = false;
			}));

			// The name barrels: first, middle and last name parts (the pet's: two).
			ioLayouts.Add("ui_window_createaname", inName => NewWindow<UI_Window_CreateAName>(inName, names =>
			{
				// Opened as it is (by the avatar window, the pet shop), it names a new avatar or pet.
				names.mode = UI_Window_CreateAName.Mode.CREATE;
				SetBarrels(names.nameGenerator.nameSelector01, names.nameGenerator.nameSelector02, names.nameGenerator.nameSelector03);
				// It names a new avatar unless opened to rename one (Open(Mode.EDIT)).
				names.mode = UI_Window_CreateAName.Mode.CREATE;
			}));
			ioLayouts.Add("ui_window_petshop_createname", inName => NewWindow<UI_Window_PetShop_CreateName>(inName, names =>
			{
				names.mode = UI_Window_CreateAName.Mode.CREATE;
				SetBarrels(names.nameGenerator.nameSelector01, names.nameGenerator.nameSelector02);
				Scenes.NewChild<UILabel>(names.buttonNext.gameObject, "label");
			}));

			// An inventory tile (a shop's, a list's): the item's icon or model on a blank tile.
			ioLayouts.Add("ui_inventory_item", inName =>
			{
				GameObject tile = NewPrefab(inName);
				WindowClassMap.AddBlankParts(tile.AddComponent<UI_InventoryItem>());
				return tile;
			});

			// The HUD's button skin, which each second-style button copies: its darkening and overlay parts;
			// its buttons call the HUD's method of their name.
			ioLayouts.Add("ui_hud", inName => NewWindow<UI_HUD>(inName, hud =>
			{
				Scenes.NewChild<UISprite>(hud.skinButtonMaster2, "_darken");
				Scenes.NewChild<UISprite>(hud.skinButtonMaster2, "_overlay");
				hud.avatarButton.onClick.Add(new EventDelegate(hud, "BtnClicked_CustomizeAvatar"));
				hud.emoteButton.onClick.Add(new EventDelegate(hud, "BtnClicked_Emotes"));
				hud.currencyButton.onClick.Add(new EventDelegate(hud, "BtnClicked_ToggleCurrency"));
				hud.actionButton.onClick.Add(new EventDelegate(hud, "BtnClicked_Actions"));
				hud.chatButton.onClick.Add(new EventDelegate(hud, "BtnClicked_Chat"));
				hud.bubbleChatButton.onClick.Add(new EventDelegate(hud, "BtnClicked_BubbleChat"));
				hud.bubbleChatButtonClose.onClick.Add(new EventDelegate(hud, "BtnClicked_BubbleChatClose"));
				hud.buttonMap.onClick.Add(new EventDelegate(hud, "BtnClicked_OpenMap"));
				hud.buttonDen.onClick.Add(new EventDelegate(hud, "BtnClicked_Den"));
				hud.buttonBackToOriginLanguage.onClick.Add(new EventDelegate(hud, "BtnClicked_BackToOriginLanguage"));
			}));

			// The home editor's item list has its search field.
			ioLayouts.Add("ui_window_dencustomize", inName => NewWindow<UI_DenCustomize>(inName, den =>
			{
				den.pageSystemInfo.uiBtnInventorySearch = NewSearch(den.gameObject);
			}));
		}

		/// <summary>
		/// The customiser's colour wheels: each a ring of colour buttons from its colour list (body,
		/// second body, eyes, pattern colours); the clothing list's search field; the eyes and patterns tabs
		/// and the close button are buttons (close calls BtnClicked_Close).
		/// </summary>
		internal static void AddCustomizerParts(UI_AvatarCustomizer inCustomizer)
		{
			SetUpColorWheel(inCustomizer.m_colorWheel_Color1, UIColorWheel.EColorWheelType.BODY_PRIMARY);
			SetUpColorWheel(inCustomizer.m_colorWheel_Color2, UIColorWheel.EColorWheelType.BODY_SECONDARY);
			SetUpColorWheel(inCustomizer.m_colorWheel_Eyes, UIColorWheel.EColorWheelType.EYES);
			SetUpColorWheel(inCustomizer.m_colorWheel_Patterns, UIColorWheel.EColorWheelType.PATTERNS);
			// Each wheel stands in its tab's group (the tutorial finds the eyes' and patterns' ring menus there).
			inCustomizer.m_colorWheel_Eyes.transform.SetParent(inCustomizer.m_eyesGroup.transform, false);
			inCustomizer.m_colorWheel_Patterns.transform.SetParent(inCustomizer.m_patternsGroup.transform, false);
			ClickThroughCollider(inCustomizer.windowClothing._refHolderForSearch.buttonClear);
			inCustomizer.m_eyesTab.AddComponent<UIButton>();
			inCustomizer.m_patternsTab.AddComponent<UIButton>();
			// The tabs' skin (UI_Btn_Master_02), which the tutorial clicks when it opens them.
			inCustomizer.m_eyesTab.AddComponent<UI_Btn_Master_02>();
			inCustomizer.m_patternsTab.AddComponent<UI_Btn_Master_02>();
			inCustomizer.customizeCloseBtn.AddComponent<UIButton>().onClick.Add(new EventDelegate(inCustomizer, "BtnClicked_Close"));
		}

		private static void SetUpColorWheel(UIColorWheel inWheel, UIColorWheel.EColorWheelType inType)
		{
			inWheel.colorWheelType = inType;
			UIColorWheelSpriteButton button = NewPrefab("ButtonTemplate").AddComponent<UIColorWheelSpriteButton>();
			WindowClassMap.AddBlankParts(button);
			inWheel.ButtonTemplate = button;
		}

		/// <summary>Each name barrel reads its own name part list, in order, and centres the picked name; its name template is a label.</summary>
		private static void SetBarrels(params UI_SelectName[] inBarrels)
		{
			for (int i = 0; i < inBarrels.Length; i++)
			{
				inBarrels[i].BarrelIndex = i + 1;
				inBarrels[i].centerOnChild = NewScrollList(inBarrels[i].scrollView, inBarrels[i].grid);
				inBarrels[i].labelName.gameObject.AddComponent<UILabel>();
				// The names' grid scrolls in the barrel's view (a panel), centring the picked name.
				inBarrels[i].scrollView.gameObject.AddComponent<UIPanel>();
				inBarrels[i].grid.transform.SetParent(inBarrels[i].scrollView.transform, false);
				inBarrels[i].centerOnChild = inBarrels[i].grid.gameObject.AddComponent<UICenterOnChild>();
			}
		}

		private static void SetRows(UI_DropDownList inList, int inCount)
		{
			inList.centerOnChild = NewScrollList(inList.scrollview, inList.grid);
			inList.useIndexAsEntry = true;
			for (int i = 0; i < inCount; i++)
			{
				inList.buttonNames.Add(new UI_DropDownList.ButtonNameEntry());
			}
		}

		/// <summary>
		/// A scrolled list as the widget library lays it out: its grid under the scroll view's panel,
		/// centred on a child by the centring part on the grid.
		/// </summary>
		private static UICenterOnChild NewScrollList(UIScrollView inScrollView, UIGrid inGrid)
		{
			inScrollView.gameObject.AddComponent<UIPanel>();
			inGrid.transform.SetParent(inScrollView.transform, false);
			return inGrid.gameObject.AddComponent<UICenterOnChild>();
		}

		/// <summary>An inventory search field: its input with its label, and a clear button clicked through its collider.</summary>
		private static UI_Btn_InventorySearch NewSearch(GameObject inWindow)
		{
			GameObject field = new GameObject("search");
			field.SetActive(false);
			field.transform.SetParent(inWindow.transform, false);
			field.AddComponent<UIInput>().label = Scenes.NewChild<UILabel>(field, "label");
			UI_Btn_InventorySearch search = field.AddComponent<UI_Btn_InventorySearch>();
			WindowClassMap.AddBlankParts(search);
			ClickThroughCollider(search.buttonClear);
			field.SetActive(true);
			return search;
		}

		/// <summary>A button is clicked through its collider, on the UI layer (the search field sizes it).</summary>
		private static void ClickThroughCollider(UIButton inButton)
		{
			inButton.gameObject.layer = LayerMask.NameToLayer("UI");
			inButton.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		}

		/// <summary>A window prefab of class T with its blank parts (a popup stacked as one), then laid out by inLayOut.</summary>
		private static GameObject NewWindow<T>(string inName, Action<T> inLayOut) where T : AJPWWindow
		{
			GameObject window = NewPrefab(inName);
			T component = window.AddComponent<T>();
			WindowClassMap.AddBlankParts(component);
			if (component is UIPopup)
			{
				component.stackType = AJPWWindow.StackType.Popup;
			}
			inLayOut(component);
			return window;
		}
	}
}
