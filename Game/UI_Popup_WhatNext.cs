/*
 * Menu popup that, on each open, creates one button per option set in the inspector, parents it
 * under a grid with a reset transform, passes it its option, and asks the grid to lay them out. It
 * also writes a fixed user variable. WhatNextOption holds chart ids picked in the editor plus a
 * den flag, and the store variant reuses it.
 */
using UnityEngine;

public class UI_Popup_WhatNext : FENSANOR.NGUI.AJPWWindow
{
	[System.Serializable]
	public class WhatNextOption
	{
		[RootSelectorAttribute("Level ID", "LevelChartData")]
		public string levelID;

		[RootSelectorAttribute("Localization", "LocalizationChartData")]
		public string locString;

		[RootSelectorAttribute("Image", "ImageChartData")]
		public string imageString;

		[RootSelectorAttribute("Window", "WindowChartData")]
		public string windowIdString;

		[RootSelectorAttribute("Store Def", "StoreChartData")]
		public string shopIdString;

		public bool GoToDen;
	}

	public WhatNextOption[] options;
	public UI_Btn_WhatNext buttonPrefab;
	public UIGrid grid;

	protected override void OnOpen()
	{
		base.OnOpen();

		// build out the buttons for the menu options
		BuildButtons();

		// Runs on every open; both the key and the value are fixed literals.
		UserInfo.Me.SetUserVar("20515", 6);
	}

	void BuildButtons()
	{
		for (int i = 0; i < options.Length; i++)
		{
			UI_Btn_WhatNext newButton = SharedUtils.Instance(buttonPrefab) as UI_Btn_WhatNext;
			newButton.transform.parent = grid.transform;
			newButton.transform.localPosition = CoreSharedUtils.Zero;
			newButton.transform.localScale = CoreSharedUtils.One;
			newButton.transform.localRotation = CoreSharedUtils.Identity;

			newButton.Setup(options[i]);
		}

		// Set after every button is parented so NGUI's UIGrid repositions all children together on
		// its next update.
		grid.repositionNow = true;
	}
}
