
/*
 * Bubble-chat window button set up either as a category filter tab or as a message button. Setup
 * picks the mode, caches the parent UI_Window_BubbleChat, applies colors, decides whether text is
 * localized, and for categories loads an icon from chart data. Category clicks toggle the window's
 * filter; message clicks send through the window or repost directly, both guarded by the window's
 * WaitingForServer flag and shrinking the label as a loading cue.
 */
using DG.Tweening;

using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_ChatBubble02 : ManagedBehaviour
{
	public GameObject groupIsCategory;

	public GameObject groupIsButton;

	public GameObject groupDarken;

	public UILabel label;

	public int catNumber;

	public GameObject groupSelected;

	public UITexture textureCategoryBG;

	public UITexture textureCategoryIcon;

	public UISprite spriteBubbleBG;

	public UIButton buttonBubble;

	public UISprite spriteCatColorSwatch;

	public UI_Btn_ChatBubble02 prevInRow;

	public string MessageOrDefID = string.Empty;

	public string buttonText = string.Empty;

	public Color labelColor;

	private bool _isCat;

	private ChatType _chatType;

	private UI_Window_BubbleChat _windowBubbleChat;

	private bool _isRepostCategory;

	private bool _selected;

	public UI_BubbleChat.BubbleButtonType ButtonType
	{
		get;
		private set;
	}

	public bool IsCategoryButton
	{
		get
		{
			if (ButtonType != UI_BubbleChat.BubbleButtonType.ChatCategory)
			{
				return ButtonType == UI_BubbleChat.BubbleButtonType.JagCategory;
			}
			return true;
		}
	}

	public bool isSelected
	{
		get
		{
			return _selected;
		}
	}

	public void Setup(string inMessageOrDefID, bool inIsCat, int inCatNumber, UI_BubbleChat.BubbleButtonType inButtonType, UI_Window_BubbleChat.BubbleColors inBubbleColor, ChatType inChatType = ChatType.Bubble)
	{
		_isCat = inIsCat;
		SharedUtils.SetActiveUI(groupIsCategory, _isCat);
		SharedUtils.SetActiveUI(groupIsButton, !_isCat);
		SharedUtils.SetActiveUI(groupDarken, false);
		_windowBubbleChat = GetComponentInParent<UI_Window_BubbleChat>();
		SetColor(inBubbleColor);
		ButtonType = inButtonType;
		_chatType = inChatType;
		MessageOrDefID = inMessageOrDefID;
		catNumber = inCatNumber;
		buttonText = string.Empty;
		base.name = inCatNumber.ToString("00") + " " + buttonText;
		// Text choice in order: non-category Repost with a non-Bubble chat type uses raw text,
		// category number 99 uses raw text on a green background, Bubble chat type is localized,
		// anything else is raw.
		if (!IsCategoryButton && inButtonType == UI_BubbleChat.BubbleButtonType.Repost && inChatType != ChatType.Bubble)
		{
			buttonText = inMessageOrDefID;
		}
		else if (inCatNumber == 99)
		{
			buttonText = inMessageOrDefID;
			spriteBubbleBG.color = Color.green;
		}
		else if (inChatType == ChatType.Bubble)
		{
			buttonText = LocalizationChartData.GetString(inMessageOrDefID);
		}
		else
		{
			buttonText = inMessageOrDefID;
		}
		label.text = buttonText;
		if (_isCat)
		{
			ListDef iconList = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("37686", true);
			ImageDef iconDef = null;
			if (inCatNumber == 99)
			{
				base.gameObject.name = "** REPOST";
				iconDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("38567", true);
			}
			else
			{
				// Other categories index the chart list by number, e.g. category 2 uses the image
				// def at refs[2].
				iconDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(iconList.refs[inCatNumber], true);
			}
			SharedUtils.SetIconUsingImageDef(iconDef, textureCategoryIcon, SharedUtils.EImageQuality.DeviceHigh, null, true);
			// The group for the unused mode is destroyed, not just hidden.
			Object.Destroy(groupIsButton);
		}
		else
		{
			Object.Destroy(groupIsCategory);
		}
	}

	public void SetSelected(bool inValue)
	{
		_selected = inValue;
		SharedUtils.SetActiveUI(groupSelected, inValue);
	}

	public void BtnClicked_ChatBubble()
	{
		if (_isCat)
		{
			// A category click toggles: an unselected tab rocks its icon and asks the window to
			// filter by it, a selected one turns filtering off; _selected itself only changes
			// through SetSelected.
			if (!_selected)
			{
				textureCategoryIcon.transform.DoRock(22f, 0.5f, true);
				_windowBubbleChat.OnFilterCategory(this);
			}
			else
			{
				_windowBubbleChat.FilterOff();
			}
			return;
		}
		switch (ButtonType)
		{
		case UI_BubbleChat.BubbleButtonType.Chat:
			OnClicked_Chat();
			break;
		case UI_BubbleChat.BubbleButtonType.Repost:
			OnClicked_Repost();
			break;
		}
	}

	public void OnClicked_Chat()
	{
		// Clicks are dropped while the window waits on the server; in Pack mode the send goes out
		// without the label shrink.
		if (!_windowBubbleChat.WaitingForServer)
		{
			if (_windowBubbleChat.mode != UI_Window_BubbleChat.Mode.Pack)
			{
				Loading(true);
			}
			_windowBubbleChat.Send(MessageOrDefID);
		}
	}

	public void Loading(bool inValue)
	{
		float endScaleY;
		Ease ease;
		// True collapses the label to zero height with OutCubic over 0.2 s; false grows it back to
		// full height with InBack.
		if (inValue)
		{
			ease = Ease.OutCubic;
			endScaleY = 0f;
		}
		else
		{
			endScaleY = 1f;
			ease = Ease.InBack;
		}
		label.transform.DOScaleY(endScaleY, 0.2f).SetEase(ease);
	}

	public void OnClicked_Repost()
	{
		if (!_windowBubbleChat.WaitingForServer)
		{
			// The waiting flag is raised before the chat goes out, so further Chat or Repost
			// clicks on buttons of this window are ignored.
			_windowBubbleChat.SetWaitingForServer(true);
			Avatar_Local.instance.Chat(MessageOrDefID, _chatType);
			UI_Window_BubbleChat.CloseWindow();
			Loading(true);
		}
	}

	private void SetColor(UI_Window_BubbleChat.BubbleColors inBubbleColor)
	{
		// The label color tints text and swatch and is kept in labelColor; the bg color tints the
		// bubble sprite, category background and button states.
		labelColor = inBubbleColor.label;
		spriteBubbleBG.color = inBubbleColor.bg;
		textureCategoryBG.color = inBubbleColor.bg;
		label.color = inBubbleColor.label;
		spriteCatColorSwatch.color = inBubbleColor.label;
		SetButtonColor(buttonBubble, inBubbleColor.bg);
	}

	public void SetButtonColor(UIButton inButton, Color inColor)
	{
		inButton.defaultColor = inColor;
		inButton.hover = inColor;
		// Disabled uses one fixed color, and pressed is the bubble color minus that same color.
		Color color = SharedUtils.SetColor(100f, 100f, 100f, 100f);
		inButton.disabledColor = color;
		inButton.pressed = inColor - color;
	}
}
