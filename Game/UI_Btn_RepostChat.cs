/*
 * Shows one chat history entry as a button; a click resends its message through the packs window
 * if one exists, or through the local avatar otherwise, then closes the repost window.
 */
using DG.Tweening;
using UnityEngine;

[ManagedBehaviourManagerAttribute( "AJPWWindowManager" )]
public class UI_Btn_RepostChat : ManagedBehaviour
{
	public UILabel label = null;

	private string		_string;
	private ChatType	_chatType;

	public void Setup( UI_ChatHistory.ChatHistoryEntry inEntry )
	{
		gameObject.name = inEntry.message;

		_chatType	= inEntry.chatType;
		_string		= inEntry.message;

		// Bubble entries hold a localization ID, so the label shows the looked-up text while
		// _string keeps the raw ID for resending.
		if( _chatType == ChatType.Bubble )
		{
			label.text = LocalizationChartData.GetString( _string );
		}
		else
		{
			label.text = inEntry.message;
		}
	}

	public void BtnClicked()
	{
		// if we are in the editor
		if( UI_Window_Packs.instance == null )
		{
			Avatar_Local.instance.Chat( _string, _chatType );
		}
		else if( _chatType == ChatType.Bubble )
		{
			UI_Window_Packs.instance.BubbleChat( _string );
		}
		else
		{
			UI_Window_Packs.instance.Chat( _string );
		}

		AJPWWindowManager.CloseWindow( "UI_Window_RepostChat" );
	}
}
