using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The social part's window layouts: the bubble chat window with its category colours (one
	/// plain pair, black on white, that every category wraps to), the game invite and the daily gift calendar.
	/// </summary>
	public static partial class Prefabs
	{
		static partial void AddSocialLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts)
		{
			ioLayouts.Add("ui_window_bubblechat", inName =>
			{
				GameObject window = NewPrefab(inName);
				UI_Window_BubbleChat bubbleChat = window.AddComponent<UI_Window_BubbleChat>();
				WindowClassMap.AddBlankParts(bubbleChat);
				bubbleChat.categoryColors = new[] { new UI_Window_BubbleChat.BubbleColors { bg = Color.white, label = Color.black } };
				return window;
			});
			// A game invite's text names the inviter (LocalizationChartData 45860).
			ioLayouts.Add("ui_popup_gameinvite", inName => NewWindow<UI_Popup_GameInvite>(inName, invite => invite.localizationDefID = "45860"));
			ioLayouts.Add("ui_window_dailygifts", inName =>
			{
				// The daily gift calendar: a gift button turns its model (the spin script on the
				// button), and an unopened gift shows the wrapped box model with its day number.
				GameObject window = NewPrefab(inName);
				UI_Window_DailyGifts gifts = window.AddComponent<UI_Window_DailyGifts>();
				WindowClassMap.AddBlankParts(gifts);
				gifts.dailyGiftPrefab.gameObject.AddComponent<UI_SpinWithMouse>().target = gifts.dailyGiftPrefab.modelParent;
				GameObject box = NewPrefab("DailyGiftBox");
				Scenes.NewChild<UILabel>(box, "Day");
				gifts.giftModels = new[] { box };
				return window;
			});
		}
	}
}
