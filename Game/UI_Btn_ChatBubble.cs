
/*
 * Chat-bubble menu button that acts as a category tab or a sendable message, chosen by its
 * BubbleButtonType. Setup must run before any click: it stores category, ID, owning UI_BubbleChat
 * and chat type, stacks widget depths by ID, toggles the blue, submit and selected groups and
 * writes the label. Category clicks report the ID to the UI_BubbleChat; Chat, Jag and Repost
 * clicks send a chat, hand the button to mail compose, or repost stored text.
 */
using System;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_ChatBubble : ManagedBehaviour
{
	[Serializable]
	public struct Depth
	{
		public UIWidget[] bgs;

		public UIWidget[] fgs;

		public UIWidget[] labels;

		public UIWidget[] icons;
	}

	public UILabel label;

	public UISprite spriteButtonBG;

	public UI_BubbleChat bubbleChat;

	public GameObject groupSelected;

	public GameObject groupBlue;

	public GameObject groupSubmit;

	public Depth depth;

	/// <summary>
	/// Holds the raw text or localization def ID given to Setup; only the Repost path sends it
	/// directly.
	/// </summary>
	private string MessageOrDefID = string.Empty;

	public CoreAudioSource blueChatSelect;

	public CoreAudioSource greenChatSelect;

	private ChatType _chatType;

	public int Category
	{
		get;
		private set;
	}

	public int ID
	{
		get;
		private set;
	}

	public bool PrependCategory
	{
		get;
		private set;
	}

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

	public void Setup(string inMessageOrDefID, int inCategory, int inID, UI_BubbleChat inBubbleChat, bool inPrependCategory, UI_BubbleChat.BubbleButtonType inButtonType, ChatType inChatType = ChatType.Safe)
	{
		Category = inCategory;
		ID = inID;
		bubbleChat = inBubbleChat;
		PrependCategory = inPrependCategory;
		ButtonType = inButtonType;
		_chatType = inChatType;
		MessageOrDefID = inMessageOrDefID;
		// Each button gets a band of ten depths from its ID, e.g. ID 3 puts backgrounds at 30,
		// foregrounds at 31 and labels and icons at 32, so buttons with different IDs don't
		// interleave layers.
		int inDepth = inID * 10;
		SetDepth(depth.bgs, inDepth);
		SetDepth(depth.fgs, inDepth + 1);
		SetDepth(depth.labels, inDepth + 2);
		SetDepth(depth.icons, inDepth + 2);
		SharedUtils.SetActiveUI(groupBlue, IsCategoryButton);
		SharedUtils.SetActiveUI(groupSubmit, !IsCategoryButton);
		SharedUtils.SetActiveUI(groupSelected, false);
		string text = string.Empty;
		// Only a non-category Repost button whose chat type isn't Bubble shows its text as given;
		// every other case treats it as a localization def ID.
		if (!IsCategoryButton && inButtonType == UI_BubbleChat.BubbleButtonType.Repost && inChatType != ChatType.Bubble)
		{
			text = inMessageOrDefID;
		}
		else
		{
			text = LocalizationChartData.GetString(inMessageOrDefID);
		}
		// With PrependCategory set, message buttons (never category ones) get a leading "...".
		label.text = (inPrependCategory && !IsCategoryButton ? "..." : string.Empty) + text;
		FindAndSetDuplicateLabel(label);
	}

	public void BtnClicked_ChatBubble()
	{
		switch (ButtonType)
		{
		case UI_BubbleChat.BubbleButtonType.ChatCategory:
			// A ChatCategory click is ignored while already selected, whereas JagCategory reacts
			// on every click.
			if (!groupSelected.activeSelf)
			{
				bubbleChat.SetCategory(ID, this);
				CoreAudioManager.PlayUISound(blueChatSelect);
				SetSelected(true);
			}
			break;
		case UI_BubbleChat.BubbleButtonType.JagCategory:
			bubbleChat.SetCategory(ID, this);
			CoreAudioManager.PlayUISound(blueChatSelect);
			SetSelected(true);
			break;
		case UI_BubbleChat.BubbleButtonType.Chat:
			OnClicked_Chat();
			break;
		case UI_BubbleChat.BubbleButtonType.Jag:
			OnClicked_Jag();
			break;
		case UI_BubbleChat.BubbleButtonType.Repost:
			OnClicked_Repost();
			break;
		}
	}

	public void OnClicked_Chat()
	{
		CoreAudioManager.PlayUISound(greenChatSelect);
		// The message sent is looked up by Category and ID, not taken from MessageOrDefID.
		string localizationDefId = BubbleChat.Chat.GetLocalizationDefId(Category, ID);
		Avatar_Local.instance.Chat(localizationDefId, ChatType.Bubble);
		UI_Window_BubbleChat bubbleChatWindow = UI_Window_BubbleChat.instance;
		UI_BubbleChat windowBubbleChat = null;
		if (bubbleChatWindow != null)
		{
			windowBubbleChat = bubbleChatWindow.gameObject.GetComponent<UI_BubbleChat>();
		}
		// Any selection in the window's UI_BubbleChat is cleared before the window closes.
		if (windowBubbleChat != null)
		{
			windowBubbleChat.DeselectAll();
		}
		bubbleChatWindow.Close();
	}

	public void OnClicked_Jag()
	{
		CoreAudioManager.PlayUISound(greenChatSelect);
		UI_Window_Mail_Compose mailCompose = AJPWWindowManager.GetWindow("UI_Window_Mail_Compose") as UI_Window_Mail_Compose;
		mailCompose.SetSelectedBubbleButton(this);
		mailCompose.BtnClicked_BubbleChatClose();
	}

	public void OnClicked_Repost()
	{
		CoreAudioManager.PlayUISound(greenChatSelect);
		Avatar_Local.instance.Chat(MessageOrDefID, _chatType);
		UI_Window_BubbleChat.CloseWindow();
	}

	/// <summary>
	/// Selected and blue groups are kept opposite, so selecting hides the blue state.
	/// </summary>
	public void SetSelected(bool inBool)
	{
		SharedUtils.SetActiveUI(groupSelected, inBool);
		SharedUtils.SetActiveUI(groupBlue, !inBool);
	}

	/// <summary>
	/// Copies the label's text to every child UILabel sharing its GameObject name, keeping
	/// duplicate labels in sync; the source label matches itself too.
	/// </summary>
	private void FindAndSetDuplicateLabel(UILabel inLabel)
	{
		UILabel[] childLabels = base.gameObject.GetComponentsInChildren<UILabel>();
		for (int i = 0; i < childLabels.Length; i++)
		{
			if (childLabels[i].name == inLabel.name)
			{
				childLabels[i].text = inLabel.text;
			}
		}
	}

	private void SetDepth(UIWidget[] sprites, int inDepth)
	{
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].depth = inDepth;
		}
	}
}
