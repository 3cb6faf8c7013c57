/*
 * Store variant of the what-next popup. Open loads the bundled window and, once it is loaded,
 * calls Setup with the window the player came from. Setup picks hardcoded option ids by that
 * window's name, then builds one button per option exactly as the base popup does.
 */
using UnityEngine;
using System.Collections.Generic;


public class UI_Popup_WhatNext_Store : FENSANOR.NGUI.AJPWWindow
{
	public UI_Btn_WhatNext buttonPrefab;
	public UIGrid grid;
	public UIWidget widgetWidth;

	private List<UI_Popup_WhatNext.WhatNextOption> options = new List<UI_Popup_WhatNext.WhatNextOption>();


	public static void Open(FENSANOR.NGUI.AJPWWindow inWindow)
	{
		// Captures inWindow; the callback ignores its own parameter and fetches the popup from the
		// manager by name instead.
		System.Action<FENSANOR.NGUI.AJPWWindow> callback = delegate(FENSANOR.NGUI.AJPWWindow window)
		{
			UI_Popup_WhatNext_Store whatNextWindow = AJPWWindowManager.GetWindow("UI_Popup_WhatNext_Store") as UI_Popup_WhatNext_Store;
			whatNextWindow.Setup(inWindow);
		};

		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Popup_WhatNext_Store", callback));
	}

	public void Setup(FENSANOR.NGUI.AJPWWindow inWindow)
	{
		// This is an exact match on the caller's GameObject name; any other name, including one
		// with an added suffix, takes the default branch.
		switch (inWindow.name)
		{
			case "UI_Window_AvatarClothing":
			{
				// Two iterations (i = 0, 1); both options share the same window id and differ only
				// in image, store and text ids.
				for (int i = 0; i < 2; i++)
				{
					UI_Popup_WhatNext.WhatNextOption option = new UI_Popup_WhatNext.WhatNextOption();

					option.windowIdString = "3049";

					switch (i)
					{
						case 0:
							option.imageString = "34977";
							option.shopIdString = "18101";
							option.locString = "3089";
							break;

						case 1:
							option.imageString = "34978";
							option.shopIdString = "29430";
							option.locString = "3092";
							break;
					}

					options.Add(option);
				}
			}
			break;

			default:
				// Only this branch resizes the widget; the clothing branch keeps the authored
				// width.
				widgetWidth.width = 1560;
				// Uses <= so this branch yields three options (i = 0, 1, 2).
				for (int i = 0; i <= 2; i++)
				{
					UI_Popup_WhatNext.WhatNextOption option = new UI_Popup_WhatNext.WhatNextOption();

					option.windowIdString = "3049";

					switch (i)
					{
						case 0:
							option.imageString = "34979";
							option.shopIdString = "18102";
							option.locString = "3086";
							break;

						case 1:
							option.imageString = "34978";
							option.shopIdString = "29429";
							option.locString = "3092";
							break;

						case 2:
							option.imageString = "39024";
							option.shopIdString = "33281";
							option.locString = "33279";
							break;
					}

					options.Add(option);
				}
			break;
		}

		BuildButtons();
	}

	void BuildButtons()
	{
		for (int i = 0; i < options.Count; i++)
		{
			UI_Btn_WhatNext newButton = SharedUtils.Instance(buttonPrefab) as UI_Btn_WhatNext;
			newButton.transform.parent = grid.transform;
			newButton.transform.localPosition = CoreSharedUtils.Zero;
			newButton.transform.localScale = CoreSharedUtils.One;
			newButton.transform.localRotation = CoreSharedUtils.Identity;

			newButton.Setup(options[i]);
		}

		grid.repositionNow = true;
	}
}
