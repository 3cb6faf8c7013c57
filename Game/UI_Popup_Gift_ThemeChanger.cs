/*
 * Recolours a gift popup's widgets from a named palette set in the Inspector. The first call to
 * SetTheme(string) takes a snapshot of the widgets' current colours, gradient flags and header
 * localization ID as a fallback theme. It then searches the themes array for an exact name and
 * uses that snapshot when nothing matches, passing the result to the private overload that writes
 * each assigned widget. SetDefaultTheme reuses the snapshot, so it only changes anything after a
 * SetTheme(string) call has built it.
 */
using System;
using System.Text;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_Gift_ThemeChanger :MonoBehaviour 
{
	[Space(10f)]
	public UISprite mainBackground;
	public UITexture itemBackground;
	public UITexture itemBurstBackground;
	public UISprite mainTextBackground;
	public UISprite itemTextBackground;
	public UILabel mainTextLabel;
	public UILabel itemTextLabel;
	public UISprite[] buttonInlays;

	public PopupGiftTheme[] themes;

	/// <summary>
	/// Snapshot of the widgets' starting look. It stays null until the first SetTheme(string) call,
	/// so it holds the authored colours only if nothing recoloured the widgets before then.
	/// </summary>
	PopupGiftTheme _defaultTheme;

	void SetupDefaultTheme()
	{
		_defaultTheme = new PopupGiftTheme();
		_defaultTheme.name = "Default";

		if (mainBackground)
			_defaultTheme.mainBackgroundColor = mainBackground.color;

		if (itemBackground)
			_defaultTheme.itemBackgroundColor = itemBackground.color;

		if (itemBurstBackground)
			_defaultTheme.itemBurstBackgroundColor = itemBurstBackground.color;

		if (mainTextBackground)
			_defaultTheme.mainTextBgColor = mainTextBackground.color;

		if (itemTextBackground)
			_defaultTheme.itemTextBgColor = itemTextBackground.color;

		// Only the first inlay is sampled, and applying a theme gives every inlay this one colour.
		if (buttonInlays != null && buttonInlays.Length > 0)
			_defaultTheme.buttonInlayColor = buttonInlays[0].color;

		// The main label's localization ID is also captured, so restoring the default can fetch
		// the original header text again. The item label has no text ID in a theme.
		if (mainTextLabel)
		{
			_defaultTheme.mainTextColor = mainTextLabel.color;
			_defaultTheme.mainTextUsesGradient = mainTextLabel.applyGradient;
			_defaultTheme.mainTextDefId = mainTextLabel.localizationDefID;
		}

		if (itemTextLabel)
		{
			_defaultTheme.itemTextColor = itemTextLabel.color;
			_defaultTheme.itemTextUsesGradient = itemTextLabel.applyGradient;
		}
	}

	public void SetDefaultTheme()
	{
		SetTheme(_defaultTheme);
	}

	public void SetTheme(string themeName)
	{
		// Built here, before any named theme is applied, so the snapshot records the widgets as
		// they were rather than a theme's colours.
		if (_defaultTheme == null)
		{
			SetupDefaultTheme();
		}

		PopupGiftTheme theTheme = null;
		for (int i = 0; i < themes.Length; i++)
		{
			// String.Compare with no options is case-sensitive. The first match in the array wins
			// when names repeat.
			if (String.Compare(themes[i].name, themeName) == 0)
			{
				theTheme = themes[i];
				break;
			}
		}

		if (theTheme == null)
			theTheme = _defaultTheme;

		SetTheme(theTheme);
	}

	void SetTheme(PopupGiftTheme theme)
	{
		// A null theme is ignored, which is what happens when SetDefaultTheme runs before the
		// snapshot exists.
		if(theme != null)
		{
			if (mainBackground)
				mainBackground.color = theme.mainBackgroundColor;

			if (itemBackground)
				itemBackground.color = theme.itemBackgroundColor;

			if (itemBurstBackground)
				itemBurstBackground.color = theme.itemBurstBackgroundColor;

			if (mainTextBackground)
				mainTextBackground.color = theme.mainTextBgColor;

			if (itemTextBackground)
				itemTextBackground.color = theme.itemTextBgColor;

			if(buttonInlays != null)
			{
				for(int i = 0; i < buttonInlays.Length; i++)
				{
					if(buttonInlays[i])
					{
						buttonInlays[i].color = theme.buttonInlayColor;
					}
				}
			}

			if (mainTextLabel)
			{
				mainTextLabel.color = theme.mainTextColor;
				mainTextLabel.applyGradient = theme.mainTextUsesGradient;

				// An empty ID leaves the label's current text in place, so a theme that only
				// recolours needs no header ID.
				if(!String.IsNullOrEmpty(theme.mainTextDefId))
				{
					mainTextLabel.text = LocalizationChartData.GetString(theme.mainTextDefId);
				}
			}

			if (itemTextLabel)
			{
				itemTextLabel.color = theme.itemTextColor;
				itemTextLabel.applyGradient = theme.itemTextUsesGradient;
			}
		}
	}

	[System.Serializable]
	public class PopupGiftTheme
	{
		public string name;
		public Color mainBackgroundColor;
		public Color itemBackgroundColor;
		public Color itemBurstBackgroundColor;
		public Color mainTextBgColor;
		public Color itemTextBgColor;
		public Color buttonInlayColor;
		public Color mainTextColor;
		public bool mainTextUsesGradient;
		public Color itemTextColor;
		public bool itemTextUsesGradient;

		[RootSelectorCompact("Header Text Def ID", "LocalizationChartData")]
		public string mainTextDefId;

	}
}
