/*
 * Lets the player pick a currency exchange offer from a centring scroll list and buy it after a
 * yes/no confirmation. MStart reads the offers from list def 30250, sets the from/to icons from
 * the first offer, spawns one label per offer, sorts the labels by cost and centres the first one.
 * Centring a label marks it selected and colours the convert button by affordability;
 * BtnClicked_Convert builds the confirmation text from _selected, and a yes sends the purchase
 * through StoreManager. The "Network.$cx" reply closes the window on success or shows an error
 * popup, while OnOpen and OnClose open and close the balance window alongside this one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class UI_Window_CurrencyExchange : AJPWWindow
{
	public UITexture CurrencyIcnFrom;
	public UITexture CurrencyIcnTo;

	public UILabel resultLabel;
	public UI_Btn_Master ConvertBtn;

	public UIGrid grid;
	public UIScrollView scrollView;
	public UICenterOnChild centerOnChild;

	public UI_SelectCurrencyLabel selectCurrencyLabelPrefab;
	
	public Color defaultColor;
	public Color selectedColor;
	
	public Vector3 selectedSize = new Vector3(1.2f, 1.2f, 1.0f);

	private UI_SelectCurrencyLabel _prevCentered = null;

	private UI_SelectCurrencyLabel _selected = null;
	
	private List<CurrencyExchangeDef> _exchangeDefs = new List<CurrencyExchangeDef>();

	private CurrencyType _fromType = new CurrencyType();
	private CurrencyType _toType = new CurrencyType();

	#region AJPWWindow Implementation

	protected override void OnOpen()
	{
		base.OnOpen();

		// Turn off any loading screens we might have on.
		if (UI_HUD.instance != null)
		{
			UI_HUD.instance.Loading(false);
		}

		// Have to open this window to be able to purchase items from the currency exchange window
		UI_Window_Currency.Open(CurrencyType.Gems);

		// Added in OnOpen and removed in OnClose, so OnBuy runs only while this window is open.
		CoreMessageManager.AddListener<CurrencyExchangeMessage>("Network.$cx", OnBuy, string.Empty);
	}

	protected override void OnClose()
	{
		base.OnClose();

		AJPWWindowManager.CloseWindow("UI_Popup_Currency", true);

		CoreMessageManager.RemoveListener<CurrencyExchangeMessage>("Network.$cx", OnBuy, string.Empty);
	}

	#endregion

	#region MonoBehaviour Implementation

	public override void MStart()
	{
		base.MStart();

		ListDef list = ListChartData.GetDefWithDefID("30250");

		if (list != null)
		{
			_exchangeDefs = CurrencyExchangeChartData.GetDefsWithDefIDs(list.refs);

			if (_exchangeDefs.Count > 0)
			{
				// The icons are set once from the first offer; centring other offers does not
				// change them.
				_fromType = _exchangeDefs[0].CurrencyType;
				SetCurrencyImage(CurrencyIcnFrom, _fromType);

				_toType = _exchangeDefs[0].resultCurrencyType;
				SetCurrencyImage(CurrencyIcnTo, _toType);

				// Subscribed before the labels exist, so the first centring started by
				// centerOnFirstItem is handled.
				centerOnChild.onCenter += OnButtonCentered;

				SpawnExchangeItems();

				grid.sorting = UIGrid.Sorting.Custom;
				grid.onCustomSort = CurrencyExchangeSort;
				grid.repositionNow = true;

				// Centring is delayed one frame so it runs after the reposition requested just
				// above.
				GCR.instance.StartCoroutine(centerOnFirstItem());
			}
		}
	}

	private IEnumerator centerOnFirstItem()
	{
		yield return null;
		
		if (grid.transform.childCount > 0)
		{
			centerOnChild.CenterOn(grid.transform.GetChild(0));
		}
	}

	#endregion

	#region Initializing Methods

	private void SetCurrencyImage(UITexture texture, CurrencyType cType)
	{
		switch (cType)
		{
			case (CurrencyType.Gems):
			{
				SharedUtils.SetIconUsingImageDefID("21573", texture);
			}
			break;

			case (CurrencyType.Sapphires):
			{
				SharedUtils.SetIconUsingImageDefID("29498", texture);
			}
			break;

			case (CurrencyType.Tickets):
			{
				SharedUtils.SetIconUsingImageDefID("38944", texture);
			}
			break;
		}
	}
	
	private void SpawnExchangeItems()
	{
		for (int i = 0; i < _exchangeDefs.Count; ++i)
		{
			// Each label is parented to the grid with zero position, identity rotation and unit
			// scale, so only the grid decides where it sits.
			UI_SelectCurrencyLabel label = SharedUtils.Instance(selectCurrencyLabelPrefab) as UI_SelectCurrencyLabel;
			label.transform.parent = grid.gameObject.transform;
			label.transform.localPosition = CoreSharedUtils.Zero;
			label.transform.localRotation = CoreSharedUtils.Identity;
			label.transform.localScale = CoreSharedUtils.One;
			
			label.Setup(_exchangeDefs[i], defaultColor, selectedColor, selectedSize, this);
			
			// Puts the label on the same layer as the grid it belongs to.
			label.transform.SetLayer(grid.gameObject.layer);
		}
		
		grid.repositionNow = true;
		scrollView.ResetPosition();
	}

	/// <summary>
	/// Orders labels by ascending GetCost; equal costs, or a transform without a
	/// UI_SelectCurrencyLabel, compare as 0. Example: costs 50 and 200 return -1, placing the 50
	/// offer first.
	/// </summary>
	public int CurrencyExchangeSort(Transform a, Transform b)
	{
		UI_SelectCurrencyLabel aItem = a.GetComponent<UI_SelectCurrencyLabel>();
		UI_SelectCurrencyLabel bItem = b.GetComponent<UI_SelectCurrencyLabel>();

		if (aItem != null && bItem != null)
		{
			if (aItem.ExchangeDef.GetCost() < bItem.ExchangeDef.GetCost())
			{
				return -1;
			}
			else if (bItem.ExchangeDef.GetCost() < aItem.ExchangeDef.GetCost())
			{
				return 1;
			}
		}

		return 0;
	}
	
	#endregion

	#region Button Handling

	private void OnButtonCentered(GameObject centered)
	{
		if (centered)
		{
			UI_SelectCurrencyLabel curr = centered.GetComponent<UI_SelectCurrencyLabel>();

			// Re-centring the label that is already centred skips the toggling and button update;
			// _prevCentered is still written below.
			if (curr && curr != _prevCentered)
			{
				//Make sure we disable the old ones
				if (_prevCentered)
				{
					_prevCentered.ToggleSelected(false);
				}

				curr.ToggleSelected(true);

				if (ConvertBtn != null)
				{
					// The button turns green when the player can afford the offer and red
					// otherwise, but stays enabled in both cases, so a click still reaches
					// BtnClicked_Convert.
					_canafford = UserInfo.Me.CanAfford(curr.ExchangeDef);
					
					if (_canafford)
					{
						ConvertBtn.SetType(UI_Btn_Master.EType.GREEN);
						ConvertBtn.button.enabled = true;
					}
					else
					{
						ConvertBtn.SetType(UI_Btn_Master.EType.RED);
						ConvertBtn.button.enabled = true;
					}
				}
			}
			
			_prevCentered = curr;
		}
	}

	public void SetSelectedAmount(UI_SelectCurrencyLabel label)
	{
		_selected = label;

		UIUtils.PlayTweenGroup(gameObject, 4, true, true);

		resultLabel.text = SharedUtils.FormatNumber(label.GetResultValue());
	}

	public void BtnClicked_Convert()
	{
		// The loading group stays on until the popup is declined, CanPurchase fails, or
		// OnPurchasedHandled runs.
		Loading(true);

		string fromLabel = string.Empty;
		string toLabel = string.Empty;
		string gemsString = LocalizationChartData.GetString("20461");
		string sapsString = LocalizationChartData.GetString("20462");
		string ticketsString = LocalizationChartData.GetString("38739");

		// Requires _selected, which SetSelectedAmount sets when an offer is centred (ToggleSelected)
		// or clicked.
		switch (_selected.ExchangeDef.CurrencyType)
		{
			case CurrencyType.Gems:
			{
				fromLabel = sapsString;
			}
			break;

			case CurrencyType.Sapphires:
			{
				fromLabel = gemsString;
			}
			break;

			case CurrencyType.Tickets:
			{
				fromLabel = ticketsString;
			}
			break;
		}

		switch (_selected.ExchangeDef.resultCurrencyType)
		{
			case CurrencyType.Gems:
			{
				toLabel = sapsString;
			}
			break;

			case CurrencyType.Sapphires:
			{
				toLabel = gemsString;
			}
			break;

			case CurrencyType.Tickets:
			{
				toLabel = ticketsString;
			}
			break;
		}

		string costNumber = SharedUtils.FormatNumber(_selected.ExchangeDef.GetCost());
		string buyNumber = SharedUtils.FormatNumber(_selected.ExchangeDef.resultValue);

		string actionString = "29842";

		// Format string 29842 receives cost, source currency label, result amount and result
		// currency label, in that order.
		string final = LocalizationChartData.Format(actionString, costNumber, fromLabel, buyNumber, toLabel);

		AJPWWindowManager.QueuePopupYesNo(final, string.Empty, OnExchangeConfirm, LocalizationChartData.GetString("29589"), LocalizationChartData.GetString("2561"));
	}

	private void OnExchangeConfirm(string inButton)
	{
		if (inButton == "btn_yes")
		{
			// If CanPurchase fails after the call, loading is hidden at once; otherwise it stays
			// on until OnPurchasedHandled.
			StoreManager.PurchaseItem(_selected.ExchangeDef, string.Empty, -1, OnPurchasedHandled, StoreManager.EStoreType.CURRENCYEXCHANGE);

			if (!UserInfo.Me.CanPurchase(_selected.ExchangeDef))
			{
				Loading(false);
			}
		}
		else
		{
			Loading(false);
		}
	}

	#endregion

	#region Event Handling

	// handle buy message
	void OnBuy(CurrencyExchangeMessage inMsg)
	{
		// On success the stars particle popup opens and Close runs, which through OnClose also
		// closes the balance window and removes this listener.
		if (inMsg.Success)
		{
			UI_Popup_Particles.Open(UI_Popup_Particles.Style.Stars);
			Close();
		}
		else
		{
			string title = LocalizationChartData.GetString("17396");
			string body = LocalizationChartData.GetString("32935");

			AJPWWindowManager.QueuePopupOK(title, body);
		}
	}

	#endregion

	#region Miscellaneous

	private void OnPurchasedHandled()
	{
		Loading(false);
	}

	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}

	public GameObject groupLoading;

	public bool _canafford = false;

	#endregion
}
