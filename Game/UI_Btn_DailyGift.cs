/*
 * Drives one day's tile in the daily gift window. The window calls Setup, which classes the day as
 * today, future or past, picks collected or uncollected state, shows the matching groups and
 * starts SpawnGifts. SpawnGifts puts a wrapped box under giftParent for uncollected days. For
 * collected days it loads the reward model under modelParent and sets _giftType. Clicking today's
 * uncollected tile runs Open, which centres the tile, sends the redeem request and waits for the
 * gift popup, whose closing also closes the window. Clicking a collected tile opens an item viewer
 * using GiftName.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_DailyGift : ManagedBehaviour
{
	/// <summary>
	/// Only SpawnGifts sets this, and only for collected tiles, so uncollected tiles stay NONE.
	/// </summary>
	public enum GiftType
	{
		NONE,
		GEMS,
		AVATAR_ACCESSORY,
		DEN_ACCESSORY,
		SAPPHIRES
	}

	/// <summary>
	/// Setup assigns UNCOLLECTED or COLLECTED only for days on or after the window's LaunchDay;
	/// earlier days keep the field's existing value.
	/// </summary>
	public enum State
	{
		NONE,
		UNCOLLECTED,
		COLLECTED
	}

	/// <summary>
	/// dayNumber is compared with the current day of the month and also indexes the window's
	/// bowColors and wrappingColors; modelIndex indexes the window's giftModels.
	/// </summary>
	[System.Serializable]
	public class GiftInfo
	{
		public DailyGiftDef dailyGiftDef;

		public int modelIndex;

		public int dayNumber;
	}

	public Transform giftParent;

	public Transform modelParent;

	private GiftInfo _giftInfo;

	private UI_Window_DailyGifts _dailyGiftWindow;

	public TweenTransform tweenFocusOnGift;

	public State state;

	private GiftType _giftType;

	private bool _isToday;

	private bool _isFuture;

	private bool _isMissed;

	/// <summary>
	/// Any day that is neither today nor future counts as past, so exactly one of the three is
	/// true.
	/// </summary>
	private bool _isPast;

	/// <summary>
	/// Set once Open starts, so later clicks and Scale calls ignore the tile.
	/// </summary>
	private bool _isOpened;

	public GameObject groupIsToday;

	public GameObject groupIsMissed;

	public GameObject groupIsPast;

	public GameObject groupIsCollected;

	public GameObject groupOpen;

	private UI_SpinWithMouse _spinScript;

	public GameObject groupLoading;

	/// <summary>
	/// Kept so MOnDisable can stop the spawn; loads started inside it run on GCR.instance and are
	/// not stopped with it.
	/// </summary>
	private Coroutine _spawnGiftCoroutine;

	/// <summary>
	/// Returns null while _giftType is NONE. For sapphires, a count of exactly 1 uses a different
	/// localized string than any other count, e.g. 1 versus 5.
	/// </summary>
	private string GiftName
	{
		get
		{
			switch (_giftType)
			{
			case GiftType.GEMS:
				return _giftInfo.dailyGiftDef.gems + " " + LocalizationChartData.GetString("20462");
			case GiftType.SAPPHIRES:
				if (_giftInfo.dailyGiftDef.sapphires == 1)
				{
					return _giftInfo.dailyGiftDef.sapphires + " " + LocalizationChartData.GetString("20463");
				}
				return _giftInfo.dailyGiftDef.sapphires + " " + LocalizationChartData.GetString("20461");
			case GiftType.AVATAR_ACCESSORY:
			{
				AvatarAccessoryDef accessoryDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(_giftInfo.dailyGiftDef.avatarAccessoryDefId);
				return LocalizationChartData.GetString(accessoryDef.localizedNameID);
			}
			case GiftType.DEN_ACCESSORY:
			{
				DenAccessoryDef denAccessoryDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(_giftInfo.dailyGiftDef.denAccessoryDefId);
				return LocalizationChartData.GetString(denAccessoryDef.localizedNameID);
			}
			default:
				return null;
			}
		}
	}

	/// <summary>
	/// Must run before clicks or Scale, since they read _spinScript, _dailyGiftWindow and the flags
	/// set here.
	/// </summary>
	public void Setup(GiftInfo inGiftInfo, UI_Window_DailyGifts inDailyGiftWindow)
	{
		_giftInfo = inGiftInfo;
		_dailyGiftWindow = inDailyGiftWindow;
		base.gameObject.name = _giftInfo.dayNumber.ToString();
		_spinScript = base.gameObject.GetComponent<UI_SpinWithMouse>();
		_isToday = inGiftInfo.dailyGiftDef.IsToday;
		// With Now.Day 12, day 15 is future; day 9 whose def is not IsToday is past.
		_isFuture = _giftInfo.dayNumber > DateUtils.Now.Day;
		_isPast = !_isToday && !_isFuture;
		// Days before LaunchDay only get their object name; no state, groups or models are set.
		if (_giftInfo.dayNumber >= inDailyGiftWindow.LaunchDay)
		{
			if (UserInfo.Me.HasRedeemedDailyGift(_giftInfo.dailyGiftDef))
			{
				state = State.COLLECTED;
			}
			else
			{
				state = State.UNCOLLECTED;
			}
			// A collected past day is not missed; only past days still unredeemed are.
			_isMissed = state == State.UNCOLLECTED && _isPast;
			SharedUtils.SetActiveUI(groupIsMissed, _isMissed);
			SharedUtils.SetActiveUI(groupIsToday, _isToday);
			SharedUtils.SetActiveUI(groupIsPast, _isPast);
			SharedUtils.SetActiveUI(groupIsCollected, state == State.COLLECTED);
			if (_isToday)
			{
				base.gameObject.name = "Today!";
				// Scale later tests whether this x scale is exactly 1 to choose the tween
				// direction, so today's tile starts at 1.2.
				_spinScript.target.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
				UIUtils.PlayTweenGroup(base.gameObject, 66, true, true, -1f, false, -1f, -1f);
			}
			else if (_isFuture)
			{
				base.gameObject.name = "Future";
			}
			else
			{
				base.gameObject.name = SharedUtils.FormatNumber(_giftInfo.dayNumber);
			}
			if (_isMissed)
			{
				TweenRotation componentInChildren = groupIsMissed.GetComponentInChildren<TweenRotation>();
				if ((bool)componentInChildren)
				{
					// Delays of 0 to 0.5 s keep the missed tiles' rotation tweens out of step.
					componentInChildren.delay = UnityEngine.Random.Range(0f, 0.5f);
					componentInChildren.Play(forward: true);
				}
				// Overrides the name chosen above.
				base.gameObject.name = "MISSED";
				if ((bool)_spinScript)
				{
					_spinScript.enabled = false;
				}
			}
			_spawnGiftCoroutine = StartCoroutine(SpawnGifts());
		}
	}

	/// <summary>
	/// Collected rewards are checked in order: gems, sapphires, avatar accessory, den accessory. A
	/// def with both gems and sapphires shows as gems. A def with none leaves _giftType NONE and no
	/// model.
	/// </summary>
	private IEnumerator SpawnGifts()
	{
		if (state == State.UNCOLLECTED)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(_dailyGiftWindow.giftModels[_giftInfo.modelIndex]);
			if (_isToday)
			{
				// Moves this whole tile, not the box, by -400 on local z.
				Vector3 vector = new Vector3(0f, 0f, -400f);
				base.gameObject.transform.localPosition += vector;
			}
			// Reparented first, then the local transform is reset, so the box sits at giftParent's
			// origin with unit scale.
			gameObject.transform.parent = giftParent;
			gameObject.transform.localPosition = CoreSharedUtils.Zero;
			gameObject.transform.localRotation = CoreSharedUtils.Identity;
			gameObject.transform.localScale = CoreSharedUtils.One;
			UILabel componentInChildren = gameObject.GetComponentInChildren<UILabel>();
			if ((bool)componentInChildren)
			{
				componentInChildren.text = SharedUtils.FormatNumber(_giftInfo.dayNumber);
				if (_isMissed)
				{
					componentInChildren.color = Color.gray;
				}
			}
			// SetGiftColor searches renderers under giftParent, so it must come after the
			// parenting above.
			SetGiftColor();
		}
		else if (_giftInfo.dailyGiftDef.gems > 0)
		{
			_giftType = GiftType.GEMS;
			CurrencyDef gembag = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19607");
			// Waits for the model to load into modelParent before fixing its transform; currency
			// models do not spin.
			yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(modelParent.gameObject, null, gembag));
			modelParent.localEulerAngles = CoreSharedUtils.Zero;
			modelParent.localPosition = new Vector3(0f, -7.98f, 0f);
			modelParent.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			_spinScript.enabled = false;
		}
		else if (_giftInfo.dailyGiftDef.sapphires > 0)
		{
			_giftType = GiftType.SAPPHIRES;
			CurrencyDef sapphire = null;
			// Counts 1, 2 and 3 each have their own currency def; any other count, e.g. 7, uses
			// the last ID.
			if (_giftInfo.dailyGiftDef.sapphires == 1)
			{
				sapphire = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19606");
			}
			else if (_giftInfo.dailyGiftDef.sapphires == 2)
			{
				sapphire = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19603");
			}
			else if (_giftInfo.dailyGiftDef.sapphires == 3)
			{
				sapphire = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19604");
			}
			else
			{
				sapphire = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("29898");
			}
			yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(modelParent.gameObject, null, sapphire));
			modelParent.localEulerAngles = CoreSharedUtils.Zero;
			modelParent.localPosition = new Vector3(0f, -7.98f, 0f);
			modelParent.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			_spinScript.enabled = false;
		}
		else if (_giftInfo.dailyGiftDef.avatarAccessoryDefId != null && _giftInfo.dailyGiftDef.avatarAccessoryDefId != "-1")
		{
			_giftType = GiftType.AVATAR_ACCESSORY;
			yield return GCR.instance.StartCoroutine(SpawnAvatarAccessory(_giftInfo.dailyGiftDef.avatarAccessoryDefId));
		}
		else if (_giftInfo.dailyGiftDef.denAccessoryDefId != null && _giftInfo.dailyGiftDef.denAccessoryDefId != "-1")
		{
			_giftType = GiftType.DEN_ACCESSORY;
			yield return GCR.instance.StartCoroutine(SpawnDenAccessory(_giftInfo.dailyGiftDef.denAccessoryDefId));
		}
	}

	/// <summary>
	/// The loader hands the asset back through the callback; the loop then waits frame by frame
	/// until a non-null asset has arrived.
	/// </summary>
	private IEnumerator SpawnAvatarAccessory(string inDefID)
	{
		GameObject giftSpawned = null;
		yield return GCR.instance.StartCoroutine(SharedUtils.GetAvatarAccessoryModel(inDefID, delegate(GameObject loadedAsset)
		{
			giftSpawned = loadedAsset;
		}));
		while (giftSpawned == null)
		{
			yield return null;
		}
		AvatarAccessoryDef avAccDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inDefID);
		// If the def lookup fails, no model is placed.
		if (!(avAccDef == null))
		{
			// A clone of the loaded asset is used, not the asset itself.
			giftSpawned = (GameObject)SharedUtils.Instance(giftSpawned);
			SetupGift(giftSpawned, avAccDef.uiScale, avAccDef.uiPosition, avAccDef.uiRotation);
			giftSpawned.transform.SplitAllMaterials();
			// Colours come from the first entry of colorDefIDs, which must hold at least four IDs.
			SharedUtils.ChangeColor(giftSpawned, avAccDef.colorDefIDs[0][0], avAccDef.colorDefIDs[0][1], avAccDef.colorDefIDs[0][2], avAccDef.colorDefIDs[0][3]);
		}
	}

	/// <summary>
	/// Same flow as SpawnAvatarAccessory, but it passes this GameObject to the loader and removes
	/// mesh and box colliders from the clone.
	/// </summary>
	private IEnumerator SpawnDenAccessory(string inDefID)
	{
		GameObject giftSpawned = null;
		yield return GCR.instance.StartCoroutine(SharedUtils.GetDenAccessoryModel(inDefID, delegate(GameObject loadedAsset)
		{
			giftSpawned = loadedAsset;
		}, base.gameObject));
		while (giftSpawned == null)
		{
			yield return null;
		}
		DenAccessoryDef denAccDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(inDefID);
		giftSpawned = (GameObject)SharedUtils.Instance(giftSpawned);
		Interactable.DestroyMeshCollider(giftSpawned);
		Interactable.DestroyBoxCollider(giftSpawned);
		SetupGift(giftSpawned, denAccDef.uiScale, denAccDef.uiPosition, denAccDef.uiRotation);
		giftSpawned.transform.SplitAllMaterials();
		SharedUtils.ChangeColor(giftSpawned, denAccDef.colorDefIDs[0][0], denAccDef.colorDefIDs[0][1], denAccDef.colorDefIDs[0][2], denAccDef.colorDefIDs[0][3]);
	}

	/// <summary>
	/// Scale is uniform, e.g. inScale 0.5 gives (0.5, 0.5, 0.5); every child takes modelParent's
	/// layer.
	/// </summary>
	private void SetupGift(GameObject inGameObject, float inScale, Vector3 inPosition, Vector3 inRotation)
	{
		inGameObject.transform.parent = modelParent;
		inGameObject.transform.localPosition = inPosition;
		inGameObject.transform.localEulerAngles = inRotation;
		inGameObject.transform.localScale = CoreSharedUtils.One * inScale;
		inGameObject.SetLayerRecursively(modelParent.gameObject.layer);
	}

	public void Scale()
	{
		if (!_isMissed && !_isOpened)
		{
			// Plays forward only when the spin target's x scale is exactly 1, otherwise backward.
			UIUtils.PlayTweenGroup(base.gameObject, 25, _spinScript.target.localScale.x == 1.0, true, -1f, false, -1f, -1f);
		}
	}

	public void BtnCLicked()
	{
		// A missed tile is past and uncollected, so neither branch below runs for it.
		if (_isMissed)
		{
			_dailyGiftWindow.PlayMissedGiftClicked();
		}
		if (_isToday && !_isOpened && state == State.UNCOLLECTED && !_isFuture)
		{
			// Open runs on GCR.instance, so it keeps running even if this tile is disabled;
			// _isOpened blocks a second start.
			GCR.instance.StartCoroutine(Open());
			_isOpened = true;
		}
		else if (state == State.COLLECTED)
		{
			// The loading group stays visible until the viewer window's callback arrives.
			Loading(true);
			AJPWWindowManager.OpenWindow<UI_Popup_ItemViewer>("UI_Popup_ItemViewer", OnItemViewerDownloaded);
		}
	}

	private void OnItemViewerDownloaded(AJPWWindow inWindow)
	{
		Loading(false);
		UI_Popup_ItemViewer itemViewer = inWindow as UI_Popup_ItemViewer;
		if (itemViewer != null)
		{
			// The third argument is false only for gems.
			itemViewer.Setup(_spinScript.target.gameObject, GiftName, _giftType != GiftType.GEMS);
		}
	}

	/// <summary>
	/// Steps: sound, stop the today tween, stop spinning, move to centre, wait 1 s, show groupOpen
	/// and its tween, wait 1 s, redeem, then watch for the popup.
	/// </summary>
	private IEnumerator Open()
	{
		_dailyGiftWindow.PlayGiftOpenSound();
		UIUtils.StopTweenGroup(base.gameObject, 66);
		if ((bool)_spinScript)
		{
			_spinScript.enabled = false;
		}
		ScaleAndCenter();
		yield return new WaitForSeconds(1f);
		SharedUtils.SetActiveUI(groupOpen, isActive: true);
		UIUtils.PlayTweenGroup(base.gameObject, 80, true, true, -1f, false, -1f, -1f);
		yield return new WaitForSeconds(1f);
		GiftXtHandler.RedeemDailyGift();
		GCR.instance.StartCoroutine(WaitForGiftPopup());
	}

	public override void MOnDisable()
	{
		if (_spawnGiftCoroutine != null)
		{
			// Stops only the outer spawn coroutine.
			StopCoroutine(_spawnGiftCoroutine);
			_spawnGiftCoroutine = null;
		}
	}

	/// <summary>
	/// Polls once per frame for up to 10 s. If the popup appears at 2.3 s, the listener is attached
	/// then. If it never appears, nothing closes the daily gift window.
	/// </summary>
	private IEnumerator WaitForGiftPopup()
	{
		UI_Popup_Gift giftPopup = null;
		float startTime = Time.time;
		do
		{
			if (!(Time.time - startTime <= 10f))
			{
				yield break;
			}
			yield return null;
			giftPopup = AJPWWindowManager.GetWindow("UI_Popup_Gift") as UI_Popup_Gift;
		}
		while (giftPopup == null);
		giftPopup.OnCloseEvent.AddListener(OnGiftPopupClosed);
	}

	private void OnGiftPopupClosed(AJPWWindow inWindow)
	{
		// Removing itself first means the listener runs only once.
		inWindow.OnCloseEvent.RemoveListener(OnGiftPopupClosed);
		_dailyGiftWindow.Close();
	}

	private void ViewItem()
	{
		AJPWWindowManager.OpenWindow<UI_Popup_StoreItem>("UI_Popup_StoreItem", null);
		StartCoroutine(OpenShopItem());
	}

	private IEnumerator OpenShopItem()
	{
		while (UI_Popup_StoreItem.instance == null)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Normal days take bow and wrapping colours indexed by dayNumber, so day 31 needs arrays of at
	/// least 32 entries. Missed days use the window's two greys and white.
	/// </summary>
	private void SetGiftColor()
	{
		Renderer[] renderers = giftParent.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			// Renderer.material gives each renderer its own material instance, so only this tile's
			// box is recoloured.
			Material material = renderers[i].material;
			Color redColor = default(Color);
			Color greenColor = default(Color);
			Color blueColor = default(Color);
			if (!_isMissed)
			{
				redColor = _dailyGiftWindow.bowColors[_giftInfo.dayNumber];
				greenColor = _dailyGiftWindow.wrappingColors[_giftInfo.dayNumber];
				blueColor = SharedUtils.SetColor(244f, 244f, 210f);
			}
			else
			{
				redColor = _dailyGiftWindow.grey1;
				greenColor = _dailyGiftWindow.grey2;
				blueColor = Color.white;
			}
			if ((bool)material)
			{
				material.SetColor("_RedColor", redColor);
				material.SetColor("_GreenColor", greenColor);
				material.SetColor("_BlueColor", blueColor);
			}
		}
	}

	/// <summary>
	/// Hides today's group, tweens this tile's transform toward the window's centre transform, and
	/// plays a tween group on the window itself.
	/// </summary>
	public void ScaleAndCenter()
	{
		SharedUtils.SetActiveUI(groupIsToday, isActive: false);
		tweenFocusOnGift.from = base.gameObject.transform;
		tweenFocusOnGift.to = _dailyGiftWindow.transformCenter;
		tweenFocusOnGift.Play(forward: true);
		UIUtils.PlayTweenGroup(_dailyGiftWindow.gameObject, 81, true, true, -1f, false, -1f, -1f);
	}

	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}
}
