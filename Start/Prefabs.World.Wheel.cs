using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The prize wheel popup that the journey opens for a prize of several chests: the wheel's body,
	/// its clicker on a hinge (with its own body), the divider and sector templates (a sector's
	/// prize image on its -x side, its icon and locator), the spin button.
	/// </summary>
	public static partial class Prefabs
	{
		static partial void AddWheelLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts)
		{
			ioLayouts.Add("ui_window_spinwheel", name =>
			{
				UI_Window_SpinWheel window = NewPrefab(name).AddComponent<UI_Window_SpinWheel>();
				WindowClassMap.AddBlankParts(window);
				InteractivePrizeWheel wheel = window.prizeWheel;
				wheel.klinker.gameObject.AddComponent<Rigidbody>();
				Scenes.NewChild<Transform>(wheel.prefabIcon, "ImagePosition").localPosition = new Vector3(-0.75f, 0f, 0f);
				Scenes.NewChild<Transform>(wheel.prefabIcon, "Icon");
				Scenes.NewChild<Transform>(wheel.prefabIcon, "locator");
				window.spinButton.onClick.Add(new EventDelegate(window, "BtnClicked_SpinPrizeWheel"));
				return window.gameObject;
			});
		}
	}
}
