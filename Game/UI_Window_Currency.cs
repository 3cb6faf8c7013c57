/*
 * Shows the player's gem, sapphire and ticket balances in a popup that is loaded as the bundled
 * window "UI_Popup_Currency". Open loads it only while no instance exists; Setup then reads the
 * carnival flag and starts Show. Show waits one frame, applies a skin chosen by currency type,
 * sizes the background and grid, fills the labels and only then reveals the content that MAwake
 * hid. MAwake and MOnDestroy keep the static instance and the "OnCurrencyUpdate" listener in step,
 * so balance changes refresh the labels while the window lives.
 */
using UnityEngine;
using FENSANOR.NGUI;
using System.Collections;

public class UI_Window_Currency : FENSANOR.NGUI.AJPWWindow
{
	public static UI_Window_Currency instance = null;

	public UILabel labelGems;
	public UILabel labelSapphires;
	public UILabel labelTickets;
	public GameObject groupTickets;
	public GameObject groupOnOff;
	public UITexture bg;
	public UIGrid grid;

	private bool _showTickets = false;

	// ========================================================================
	public static void Open(CurrencyType inCurrencyType = CurrencyType.Gems, bool inStretchToScreen = true)
	{
		// create a callback for when the window gets instantiated into the screen
		System.Action<FENSANOR.NGUI.AJPWWindow> onWindowInstantiated = delegate(FENSANOR.NGUI.AJPWWindow window)
		{
			UI_Window_Currency inst = AJPWWindowManager.GetWindow("UI_Popup_Currency") as UI_Window_Currency;
			inst.Setup(inCurrencyType, inStretchToScreen);
		};

		// check for it being already open.
		if (UI_Window_Currency.instance == null)
		{
			// A second Open while a window is already up does nothing, so the currency type and
			// stretch setting it was given are dropped.
			GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Popup_Currency", onWindowInstantiated));
		}
	}

	// ========================================================================
	protected void Setup(CurrencyType inCurrencyType, bool inStretchToScreen)
	{
		// _showTickets must be set before Show runs, because ToggleStretch picks its widths from
		// it and Show uses it for the ticket group's visibility.
		_showTickets = SharedUtils.IsSummerCarnival();
		StartCoroutine(Show(inCurrencyType, inStretchToScreen));
	}

	//================================================
	private IEnumerator Show(CurrencyType inCurrencyType, bool inStretchToScreen)
	{
		// do not stretch to full screen if we are in the dress up overlay
		// just let it naturally fit in the window the way it already is.
		if (UI_Window_FittingRoom.instance != null)
		{
			inStretchToScreen = false;
		}

		yield return null;
		StartCoroutine(SetSkin(inCurrencyType));

		// The layout is sized while the content group is still hidden from MAwake; it is revealed
		// only on the next lines.
		ToggleStretch(inStretchToScreen);
		UpdateCurrency();

		SharedUtils.SetActiveUI(groupOnOff, true);
		SharedUtils.SetActiveUI(groupTickets, _showTickets);
	}

	// I didn't want a normal SetSkin function because this window needs to know the currency type before it loads
	public IEnumerator SetSkin(CurrencyType inCurrencyType)
	{
		// Tickets use the gems skin; a value outside these three cases downloads no skin.
		switch(inCurrencyType)
		{
			case CurrencyType.Gems:
			{
				yield return StartCoroutine(AJPWWindow.DownloadAndSetSkin(SkinManager.instance.skinGems, gameObject));
			}
			break;

			case CurrencyType.Sapphires:
			{
				yield return StartCoroutine(AJPWWindow.DownloadAndSetSkin(SkinManager.instance.skinSapphires, gameObject));
			}
			break;

			case CurrencyType.Tickets:
			{
				yield return StartCoroutine(AJPWWindow.DownloadAndSetSkin(SkinManager.instance.skinGems, gameObject));
			}
			break;
		}
	}

	// ========================================================================
	public override void MAwake()
	{
		base.MAwake();

		// Open checks this static to decide whether to load another window, and MOnDestroy clears
		// it.
		instance = this;
		CoreMessageManager.AddListener("OnCurrencyUpdate", OnCurrencyUpdate, string.Empty);

		// hide content until we get properly resized
		SharedUtils.SetActiveUI(groupOnOff, false);
	}

	// ========================================================================
	public override void MOnDestroy()
	{
		base.MOnDestroy();

		CoreMessageManager.RemoveListener("OnCurrencyUpdate", OnCurrencyUpdate, string.Empty);
		instance = null;
	}

	// ========================================================================
	public void UpdateCurrency()
	{
		labelGems.text = SharedUtils.FormatNumber(UserInfo.Me.Gems);
		labelSapphires.text = SharedUtils.FormatNumber(UserInfo.Me.Sapphires);
		labelTickets.text = SharedUtils.FormatNumber(UserInfo.Me.Tickets);
	}

	// ========================================================================
	private void OnCurrencyUpdate(Message inMessage)
	{
		UpdateCurrency();
	}

	//================================================
	public void ToggleStretch(bool inValue)
	{
		UIStretch stretch = bg.GetComponent<UIStretch>();

		// With stretching off, fixed sizes apply: a background 918 wide with 500-wide cells, or
		// 1208 wide with 400-wide cells when tickets are shown.
		if (stretch) stretch.enabled = inValue;

		if (!inValue)
		{
			if (!_showTickets)
			{
				bg.width = 918;
				grid.cellWidth = 500;
			}
			else
			{
				bg.width = 1208;
				grid.cellWidth = 400;
			}
		}

		grid.repositionNow = true;
		// Turning the background off and on again makes its enable callbacks run with the new
		// width and stretch state.
		SharedUtils.SetActiveUI(bg.gameObject, false);
		SharedUtils.SetActiveUI(bg.gameObject, true);
	}
}
