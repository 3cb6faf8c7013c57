using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The screens part's window layouts: the XP window's phrase slideshow label, the daily spin
	/// wheel's slots (one a prize chest, 60 degrees apart), the what-next popup's options (the games
	/// window, the den) and their buttons, the parent gate's answer slot (a drop target), the parent
	/// e-mail window's send (its input's button) and the news journal's tab colours.
	/// </summary>
	public static partial class Prefabs
	{
		/// <summary>The wheel's slots in turn: each slot's prize chest (PrizeChestChartData) and the reward it shows.</summary>
		private static readonly KeyValuePair<string, UI_Window_DailySpin.EDailySpinRewards>[] _spinSlots =
		{
			new KeyValuePair<string, UI_Window_DailySpin.EDailySpinRewards>("45703", UI_Window_DailySpin.EDailySpinRewards.GemPileSmall),
			new KeyValuePair<string, UI_Window_DailySpin.EDailySpinRewards>("45704", UI_Window_DailySpin.EDailySpinRewards.GemPileLarge),
		};

		static partial void AddScreenLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts)
		{
			ioLayouts.Add("ui_window_userxp", name =>
			{
				UI_Window_UserXP window = NewWindow<UI_Window_UserXP>(name);
				Scenes.NewChild<UILabel>(window.slideshow.gameObject, "Label");
				return window.gameObject;
			});
			ioLayouts.Add("ui_window_dailyspin", name =>
			{
				// An older window is found by its object's name, which only the loaded copy bears.
				UI_Window_DailySpin spin = NewWindow<UI_Window_DailySpin>(name + " (prefab)");
				foreach (KeyValuePair<string, UI_Window_DailySpin.EDailySpinRewards> chest in _spinSlots)
				{
					UI_DailySpin_Slot slot = Scenes.NewChild<UI_DailySpin_Slot>(spin.wheel.gameObject, chest.Value.ToString());
					slot.gameObject.AddComponent<UISprite>();
					Scenes.NewChild<UILabel>(slot.gameObject, "Label");
					slot.prizeChestDefID = chest.Key;
					slot.reward = chest.Value;
					spin.slots.Add(slot);
				}
				return spin.gameObject;
			});
			ioLayouts.Add("ui_popup_whatnext", name =>
			{
				UI_Popup_WhatNext whatNext = NewWindow<UI_Popup_WhatNext>(name);
				whatNext.options = new[]
				{
					new UI_Popup_WhatNext.WhatNextOption { levelID = "-1", locString = "27874", imageString = "-1", windowIdString = "3048", shopIdString = "-1" },
					new UI_Popup_WhatNext.WhatNextOption { levelID = "-1", locString = "27875", imageString = "-1", windowIdString = "-1", shopIdString = "-1", GoToDen = true },
				};
				// Each option's button calls its BtnClicked.
				UI_Btn_WhatNext button = whatNext.buttonPrefab;
				EventDelegate.Add(button.gameObject.AddComponent<UIButton>().onClick, new EventDelegate(button, "BtnClicked"));
				return whatNext.gameObject;
			});
			ioLayouts.Add("ui_window_parentchallenge", name =>
			{
				// The answer slot is where a choice is dropped.
				UI_Window_ParentChallenge gate = NewWindow<UI_Window_ParentChallenge>(name);
				gate.labelAnswer.gameObject.AddComponent<UIDragDropContainer>();
				return gate.gameObject;
			});
			// The parent e-mail input's button, shown only while the address is valid, is the window's send.
			ioLayouts.Add("ui_window_parentpermission", name => NewWindow<UI_Window_ParentPermission>(name, permission =>
			{
				EventDelegate.Add(permission.userinputEmail.button.AddComponent<UIButton>().onClick, new EventDelegate(permission, "BtnClicked_ResendEmail"));
			}));
			ioLayouts.Add("ui_window_jamaajournal", name =>
			{
				UI_Window_JamaaJournal journal = NewWindow<UI_Window_JamaaJournal>(name);
				journal.tabColors = new[] { Color.red, Color.yellow, Color.green, Color.cyan, Color.blue, Color.magenta };
				return journal.gameObject;
			});
		}

		/// <summary>A window prefab of that class with its blank parts.</summary>
		private static T NewWindow<T>(string inName) where T : MonoBehaviour
		{
			T window = NewPrefab(inName).AddComponent<T>();
			WindowClassMap.AddBlankParts(window);
			return window;
		}
	}
}
