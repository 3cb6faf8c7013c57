/*
 * Drives the HUD panel that shows gem, sapphire and ticket counts and can be opened and closed.
 * MAwake starts it closed, fills the labels and subscribes to currency update and loading
 * messages, which MOnDestroy unsubscribes. ShowCurrency and HideCurrency set _currencyOn, play the
 * "UI_HUD_Currency" tween forwards or backwards and start CheckCurrencyStatusAndDisable to set the
 * group's active state. MUpdate swaps the on and off buttons every frame from the same flag, and
 * the buttons queue localized popups unless a tutorial is running.
 */
using System.Collections;
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_Currency : ManagedBehaviour
{
    [UnityEngine.Header("Gems")]
    public UILabel labelGemCount;

	[UnityEngine.Header("Sapphires")]
    public UILabel labelSapphireCount;

	public GameObject groupSapphires;

	[UnityEngine.Header("Tickets")]
	public GameObject groupTickets;
	public UILabel labelTicketCount;

	[Header("Other")]
	public GameObject groupCurrency;
	public GameObject groupCurrencyOnButton;
	public GameObject groupCurrencyOffButton;

	/// <summary>
	/// Whether the panel is open; MUpdate and CheckCurrencyStatusAndDisable both read it.
	/// </summary>
	private bool _currencyOn = false;

	public bool IsOn
	{
		get
		{
			return _currencyOn;
		}
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();

		CoreMessageManager.RemoveListener("OnCurrencyUpdate", OnCurrencyUpdate);
		CoreMessageManager.RemoveListener("OnLoadingUIOpen", OnLoadingUIOpen);
	}

	private void OnLoadingUIOpen(Message inMessage)
	{
		HideCurrency();
	}

	public override void MUpdate()
	{
		base.MUpdate();

		// The off button shows while open and the on button while closed.
		SharedUtils.SetActiveUI(groupCurrencyOffButton, _currencyOn);
		SharedUtils.SetActiveUI(groupCurrencyOnButton, !_currencyOn);
	}

	public override void MAwake()
	{
		base.MAwake();

		_currencyOn = false;
		UpdateCurrencyCount();

		CheckCurrencyStatusAndDisable();

		CoreMessageManager.AddListener("OnCurrencyUpdate", OnCurrencyUpdate);
		CoreMessageManager.AddListener("OnLoadingUIOpen", OnLoadingUIOpen);
	}

	public void ToggleCurrency()
	{
		if (_currencyOn)
		{
			HideCurrency();
		}
		else
		{
			ShowCurrency();
		}

		// The sound plays on both opening and closing.
		CoreAudioManager.PlayUISound(UI_HUD.instance.buttonSelectSound);
	}

	public void ShowCurrency()
	{
		_currencyOn = true;

		GCR.instance.StartCoroutine(CheckCurrencyStatusAndDisable());
		// Both groups are hidden when the current level ID is "18713"; UpdateCurrencyCount below
		// then sets the ticket group again from IsSummerCarnival, so the level check decides only
		// the sapphire group.
		SharedUtils.SetActiveUI(groupSapphires, SingletonManagerBase<RoomManager>.instance.CurrentLevelID != "18713");

		SharedUtils.SetActiveUI(groupTickets, SingletonManagerBase<RoomManager>.instance.CurrentLevelID != "18713");
		UIUtils.PlayTweenGroup("UI_HUD_Currency", true, false);

		UpdateCurrencyCount();
	}

	public void HideCurrency()
	{
		_currencyOn = false;

		// HideCurrency also runs from OnLoadingUIOpen; without a GCR instance only the tween plays
		// and the group keeps its active state.
		if (GCR.instance != null)
		{
			GCR.instance.StartCoroutine(CheckCurrencyStatusAndDisable());
		}
		UIUtils.PlayTweenGroup("UI_HUD_Currency", false, false);
	}

	/// <summary>
	/// On close it waits 0.35 s before deactivating; on open it activates at once. The flag is read
	/// after the wait, so reopening within those 0.35 s leaves the group active.
	/// </summary>
	public IEnumerator CheckCurrencyStatusAndDisable()
	{
		if (!_currencyOn)
			yield return new WaitForSeconds(0.35f);

		SharedUtils.SetActiveUI(groupCurrency, _currencyOn);
	}

	public void UpdateCurrencyCount()
	{
		labelGemCount.text = SharedUtils.FormatNumber(UserInfo.Me.Gems);
		labelSapphireCount.text = SharedUtils.FormatNumber(UserInfo.Me.Sapphires);
		// Ticket visibility follows IsSummerCarnival on every count update.
		SharedUtils.SetActiveUI(groupTickets, SharedUtils.IsSummerCarnival());
		labelTicketCount.text = SharedUtils.FormatNumber(UserInfo.Me.Tickets);
	}

	private void OnCurrencyUpdate(Message inMessage)
	{
		UpdateCurrencyCount();
	}

	public void OnTweenComplete()
	{
		
	}

	public void BtnClicked_Gems()
	{
		// Popups are suppressed while a TutorialManager instance exists.
		if (TutorialManager.instance != null)
			return;
		string notEnoughGemsBody = LocalizationChartData.GetString("27878");
		string notEnoughGemsTitle = LocalizationChartData.GetString("20462");
		AJPWWindowManager.QueuePopupNeedGems(notEnoughGemsBody, notEnoughGemsTitle);
	}

	public void BtnCLicked_Sapphires()
	{
		if (TutorialManager.instance != null)
			return;
		string notEnoughSapphiresBody = LocalizationChartData.GetString("39046");
		string notEnoughSapphiresTitle = LocalizationChartData.GetString("20461");
		AJPWWindowManager.QueuePopupNeedSapphires(notEnoughSapphiresBody, notEnoughSapphiresTitle, null, null, null);
	}

	public void BtnClicked_Tickets()
	{
		if (TutorialManager.instance != null)
			return;
		string notEnoughTicketsBody = LocalizationChartData.GetString("39613");
		string notEnoughTicketsTitle = LocalizationChartData.GetString("38739");
		AJPWWindowManager.QueuePopupNeedTickets(notEnoughTicketsBody, notEnoughTicketsTitle, null, null, null);
	}
}
