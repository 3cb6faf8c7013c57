using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The social part's window layouts: the bubble chat window with its category colours (one
	/// plain pair, black on white, that every category wraps to), mail writing and the daily gift calendar.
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
			ioLayouts.Add("ui_window_mail_compose", inName =>
			{
				// Writing mail: its card and stamp lists list the cards and stamps alone (no first object before them).
				GameObject window = NewPrefab(inName);
				UI_Window_Mail_Compose compose = window.AddComponent<UI_Window_Mail_Compose>();
				WindowClassMap.AddBlankParts(compose);
				compose.pageSystemInfoImage.firstObjectInList = null;
				compose.pageSystemInfoStamp.firstObjectInList = null;
				return window;
			});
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
