/*
 * Journey book page for one region. It fills the title and background from the region's chart
 * definition and initializes every UI_JourneybookItem under contentGroup, so they follow this
 * page's show and hide events. Setup happens in MStart or, if the page is shown first, in
 * PageShown. When the reward's tracking bit is set, SetupReward spawns a reward model under
 * rewardModelParent: a fixed currency model for gems, or the first avatar or den accessory the
 * prize chest references. PageHiddenFinished destroys that model. The reward button opens an item
 * viewer on that parent with a localized reward name.
 */
using System.Collections;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_JourneybookRegionPage : UI_JourneybookPage
{
	[RootSelector("JourneybookRegion", "JourneyBookRegionChartData", false, false)]
	public string regionID;
	
	private JourneyBookRegionDef _regionDef;

	public UILabel pageTitle;
	public UI_DownloadAndAssignImage bgImage;

	public Transform rewardModelParent;
	public Transform groupRewardEarned;
	public Transform groupRewardNotEarned;

	public Texture regionIcon;
	
	private RewardDef _rewardDef;
	private PrizeChestDef _prizeChestDef;
	private bool _rewardEarned;
	
	private GameObject _giftSpawned;
	private UI_JourneybookItem[] _itemList;

	private bool _isInitialized;

	// Use this for initialization
	public override void MStart()
	{
		base.MStart();
		if (!_isInitialized)
		{
			Init();
		}
	}

	private void Init()
	{
		if (_regionDef == null)
		{
			_regionDef = ChartDataObject<JourneyBookRegionDef, JourneyBookRegionChartData>.GetDefWithDefID(regionID);
		}
        
		if (_regionDef != null)
		{
			pageTitle.text = LocalizationChartData.GetString(_regionDef.nameDefID);
			bgImage.textureToAssign = _regionDef.pageImageDefID;
			bgImage.MOnEnable();
		}
        
		// The true argument includes inactive objects, so items inside hidden groups are still
		// initialized and subscribed.
		_itemList = contentGroup.transform.GetComponentsInChildren<UI_JourneybookItem>(true);
		for (int i = 0; i < _itemList.Length; i++)
		{
			_itemList[i].Initialize(this);
		}
		_isInitialized = true;
	}
    
	protected override void PageShown()
	{
		// PageShown can come before MStart, so setup is done here too; _isInitialized keeps it
		// from running twice.
		if (!_isInitialized) { Init(); }
		
		base.PageShown();
		
		//If we don't have it saved, or the userVar says we do have it, and we don't have it stored locally, SetupReward.
		if (_rewardDef == null || (!_rewardEarned && UserInfo.Me.GetUserVarBit(_rewardDef.TrackingUserVarDefID, _rewardDef.TrackingBit)))
		{
			GCR.instance.StartCoroutine(SetupReward());
		}
	}

	protected override void PageHiddenFinished()
	{
		if (_giftSpawned != null)
		{
			// The spawned reward is removed before the base hook fires OnPageHiddenFinished and
			// turns contentGroup off, and clearing the field lets SetupReward spawn it again
			// later.
			Destroy(_giftSpawned);
			_giftSpawned = null;
		}
		base.PageHiddenFinished();
	}

	#region " Button Functions "
	public void BtnClicked_Reward()
	{
		AJPWWindowManager.OpenWindow<UI_Popup_ItemViewer>("UI_Popup_ItemViewer", OnItemViewerDownloaded);
	}

	private void OnItemViewerDownloaded(AJPWWindow inWindow)
	{
		UI_Popup_ItemViewer window = inWindow as UI_Popup_ItemViewer;
		if (window != null)
		{
			// The third argument is true for every chest type other than gems.
			window.Setup(rewardModelParent.gameObject, RewardName, _prizeChestDef.chestType != EChestType.GEMS);
		}
	}
	#endregion

	private IEnumerator SetupReward()
	{
		if (_regionDef == null)
		{
			_regionDef = ChartDataObject<JourneyBookRegionDef, JourneyBookRegionChartData>.GetDefWithDefID(regionID);
		}
		_rewardDef = ChartDataObject<RewardDef, RewardChartData>.GetDefWithDefID(_regionDef.rewardDefID);

		// Both groups are toggled on every call, so the page follows the current bit even when
		// nothing gets spawned.
		bool rewardIsEarned = UserInfo.Me.GetUserVarBit(_rewardDef.TrackingUserVarDefID, _rewardDef.TrackingBit); 
		CoreSharedUtils.SetActive(groupRewardEarned, rewardIsEarned);
		CoreSharedUtils.SetActive(groupRewardNotEarned, !rewardIsEarned);

		// A non-null _giftSpawned means a model is already present, so no second reward is spawned
		// until PageHiddenFinished clears it.
		if (rewardIsEarned && _giftSpawned == null)
		{
			//Spawn Reward
			_prizeChestDef = ChartDataObject<PrizeChestDef, PrizeChestChartData>.GetDefWithDefID(_rewardDef.PrizeChestDefID);

			switch (_prizeChestDef.chestType)
			{
				case EChestType.GEMS:
					CurrencyDef gembag = ChartDataObject<CurrencyDef, CurrencyChartData>.GetDefWithDefID("19607");
					yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(rewardModelParent.gameObject, null, gembag));
					// After GetModel finishes, the first child of rewardModelParent is taken as
					// the spawned gift.
					_giftSpawned = rewardModelParent.GetChild(0).gameObject;
					break;
				case EChestType.AVATAR_ACCESSORY:
					// Only the first referenced accessory is shown; chest types outside these
					// three cases spawn nothing.
					yield return GCR.instance.StartCoroutine(SpawnAvatarAccessory(_prizeChestDef.avatarAccessoryRefArray[0]));
					break;
				case EChestType.DEN_ACCESSORY:
					yield return GCR.instance.StartCoroutine(SpawnDenAccessory(_prizeChestDef.denAccessoryRefArray[0]));
					break;
			}
		}
	}

	private IEnumerator SpawnAvatarAccessory(string inDefID)
	{
		yield return GCR.instance.StartCoroutine(SharedUtils.GetAvatarAccessoryModel(inDefID, delegate(GameObject loadedAsset)
		{
			_giftSpawned = loadedAsset;
		}));

		// The load callback assigns _giftSpawned, and polling each frame holds the coroutine until
		// it has.
		while (_giftSpawned == null)
		{
			//Wait until it's spawned.
			yield return null;
		}
        
		AvatarAccessoryDef avAccDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inDefID);
		if (avAccDef == null)
		{
			yield break;
		}

		// The loaded asset is replaced by an instance of it; the instance is what gets placed,
		// recolored and later destroyed.
		_giftSpawned = SharedUtils.Instance(_giftSpawned) as GameObject;
		PlaceModel(_giftSpawned, avAccDef.uiScale, avAccDef.uiPosition, avAccDef.uiRotation);
		_giftSpawned.transform.SplitAllMaterials();
		
		// Colors come from the four ids of the first color set.
		SharedUtils.ChangeColor(_giftSpawned, avAccDef.colorDefIDs[0][0], avAccDef.colorDefIDs[0][1], avAccDef.colorDefIDs[0][2], avAccDef.colorDefIDs[0][3]);
	}	
    
	private IEnumerator SpawnDenAccessory(string inDefID)
	{
		yield return GCR.instance.StartCoroutine(SharedUtils.GetDenAccessoryModel(inDefID, delegate(GameObject loadedAsset)
		{
			_giftSpawned = loadedAsset;
		}, gameObject));

		while (_giftSpawned == null )
		{
			//Wait until it's spawned.
			yield return null;
		}
        
		// Colliders are stripped from the loaded object before it is instanced.
		Interactable.DestroyMeshCollider(_giftSpawned);
		Interactable.DestroyBoxCollider(_giftSpawned);

		DenAccessoryDef denAccDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(inDefID);
		
		_giftSpawned = SharedUtils.Instance(_giftSpawned) as GameObject;
		PlaceModel(_giftSpawned, denAccDef.uiScale, denAccDef.uiPosition, denAccDef.uiRotation);
		_giftSpawned.transform.SplitAllMaterials();
		
		SharedUtils.ChangeColor(_giftSpawned, denAccDef.colorDefIDs[0][0], denAccDef.colorDefIDs[0][1], denAccDef.colorDefIDs[0][2], denAccDef.colorDefIDs[0][3]);
	}

	private void PlaceModel(GameObject inGameObject, float inScale, Vector3 inPosition, Vector3 inRotation)
	{
		inGameObject.transform.parent = rewardModelParent;
		inGameObject.transform.localPosition = inPosition;
		inGameObject.transform.localEulerAngles = inRotation;
		// Scale is uniform: CoreSharedUtils.One multiplied by the definition's uiScale.
		inGameObject.transform.localScale = CoreSharedUtils.One * inScale;
		// Recursive, so every child shares rewardModelParent's layer.
		inGameObject.SetLayerRecursively(rewardModelParent.gameObject.layer);
	}

	private string RewardName
	{
		get
		{
			if (_prizeChestDef != null)
			{
				switch (_prizeChestDef.chestType)
				{
					case EChestType.GEMS:
						// The gem count comes first, then the localized label: 50 gems give "50 "
						// followed by that string.
						return _prizeChestDef.gems + " " + LocalizationChartData.GetString("20462");
					case EChestType.AVATAR_ACCESSORY:
						AvatarAccessoryDef avAccDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(_prizeChestDef.avatarAccessoryRefArray[0]);
						return LocalizationChartData.GetString(avAccDef.localizedNameID);
					case EChestType.DEN_ACCESSORY:
						DenAccessoryDef denAccDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(_prizeChestDef.denAccessoryRefArray[0]);
						return LocalizationChartData.GetString(denAccDef.localizedNameID);
				}
			}
			// Also reached when no prize chest has been loaded yet or when its type matches no
			// case.
			return string.Empty;
		}
	}
}
