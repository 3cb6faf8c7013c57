/*
 * Builds the actions window at run time. The window gets its blank parts, one Dance button is
 * added to its grid, and the button's click is wired by method name to the button's own
 * PlayerAction.
 */
using System;
using FENSANOR.NGUI;
using UnityEngine;

namespace GameStart
{
	public static partial class Prefabs
	{
		/// <summary>The HUD's actions menu: its grid holds the dance button (AvatarActionChartData 1858).</summary>
		private static GameObject NewActions(string inName)
		{
			GameObject root = NewPrefab(inName);
			UI_Window_Actions window = root.AddComponent<UI_Window_Actions>();
			WindowClassMap.AddBlankParts(window);
			UI_Btn_PlayerAction dance = Scenes.NewChild<UI_Btn_PlayerAction>(window.grid.gameObject, "Dance");
			dance.ActionID = "1858";
			EventDelegate.Add(dance.gameObject.AddComponent<UIButton>().onClick, new EventDelegate(dance, "PlayerAction"));
			return root;
		}
	}
}
