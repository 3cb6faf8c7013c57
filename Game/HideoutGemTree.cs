/*
 * Runs the gem tree hideout item. When redeemable, it loads four gem prefabs, hangs a random gem
 * at each child found by the name gem_spawn, and grows them once the local avatar comes near. On
 * redeem it scatters them toward the player and claims the gems two seconds later. Check sets the
 * state from ownership and availability and also reruns on the OnGemTreeAvailable message. The
 * network message opens a currency gift popup showing the amount given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class HideoutGemTree : HideoutItem
{
	public List<GemInfo> gemInfos;

	public override void MStart()
	{
		base.MStart();
		// Both listeners are removed in MOnDestroy with the same names and handlers.
		CoreMessageManager.AddListener("OnGemTreeAvailable", OnGemTreeAvailable);
		CoreMessageManager.AddListener<PackGemTreeMessage>("Network.#pgt", OnPackGemTree);
    }
	
	public override void MOnDestroy()
	{
		base.MOnDestroy();
		CoreMessageManager.RemoveListener("OnGemTreeAvailable", OnGemTreeAvailable);
		CoreMessageManager.RemoveListener<PackGemTreeMessage>("Network.#pgt", OnPackGemTree);
	}

	public override void AlreadyRedeemed()
	{
		Rock();
	}

	public override string AlreadyRedeemedString
	{
		get
		{
			return LocalizationChartData.GetString("46913");
		}
	}

	public override void Redeem()
	{
		base.Redeem();
		GCR.instance.StartCoroutine(RedeemCoroutine());
		StartCoroutine(RedeemAnimationCoroutine());
	}

	private IEnumerator RedeemCoroutine()
	{
		yield return new WaitForSeconds(2f);
		PackManager.instance.RedeemGemTree();
	}
	
	/// <summary>
	/// Opens the same gift popup as OnPackGemTree, but with values the caller passes in.
	/// </summary>
	private void TestGemTree(CurrencyType inCurrencyType, int inAmount)
	{
		CurrencyType cCurrencyType = inCurrencyType;
		int iAmount = inAmount;
		AJPWWindowManager.OpenWindow<UI_Popup_CurrencyGift>("UI_Popup_CurrencyGift", cb =>
		{
			if (cb != null)
			{
				cb.Setup(cCurrencyType, iAmount);
			}
		});
	}

	private void OnPackGemTree(PackGemTreeMessage inMessage)
	{
		// The message values are copied to locals, which the popup callback captures.
		CurrencyType cCurrencyType = inMessage.CurrencyType;
		int iAmount = inMessage.AmountGiven;
		AJPWWindowManager.OpenWindow<UI_Popup_CurrencyGift>("UI_Popup_CurrencyGift", cb =>
		{
			if (cb != null)
			{
				cb.Setup(cCurrencyType, iAmount);
			}
		});
	}

	private void OnGemTreeAvailable(Message inMessage)
	{
		Check();
	}

	private IEnumerator RedeemAnimationCoroutine()
	{
		transform.DoRock(10f, 0.25f);
		// Each gem gets its own impulse: a random force of up to 15 from the tree's position, with
		// radius 10 and upward modifier 10.
		for (int b = 0; b < gemInfos.Count; b++)
		{
			var cGemInfo = gemInfos[b];

			cGemInfo.hideoutGem.ExplodeOff(UnityEngine.Random.value * 15f, transform.position, 10f, 10f);
		}

		// Clearing drops only the tree's references. The gems remain children and destroy
		// themselves on reaching the player, so a later SpawnGems finds nothing to destroy.
		gemInfos.Clear();
		yield break;
	}	

	private IEnumerator GrowGemsWhenPlayerClose()
	{
		Vector3 transPos = transform.position;
		bool isInDistance = false;
		// Same range test as the chest: the avatar is moving in the world, at most 5 above the
		// tree, and within 5 units. Unlike the chest, it stops after the first time the avatar is
		// in range.
		while (!isInDistance)
		{
			while (Avatar_Local.instance == null)
			{
				yield return null;
			}

			var avatarLocalPos = Avatar_Local.instance.transform.position;
			var distance = Vector3.Distance(transPos, avatarLocalPos);
			var distanceMaxY = 5f;
			var diffY = avatarLocalPos.y - transPos.y;
			isInDistance = Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld
				&& diffY <= distanceMaxY
				&& distance <= 5f;

			yield return null;
		}

		// Each gem's Grow adds its own random delay, so they appear one after another.
		for (int b = 0; b < gemInfos.Count; b++)
		{
			gemInfos[b].hideoutGem.Grow();
		}
		transform.DoRock(5f, 0.25f);
	}

	public override void Check()
	{
		base.Check();

		// Only the owner with the gem tree available gets NOTREDEEMED.
		EState state = EState.ALREADYREDEEMED;
		if (DenManager.MyHideout 
		    && PackManager.instance != null
		    && PackManager.instance.packGemTreeAvailable)
		{
			state = EState.NOTREDEEMED;
		}
		SetState(state);
	}
	
	public override void SetState(EState inState)
	{
		base.SetState(inState);
		// ALREADYREDEEMED adds nothing beyond the state stored by the base.
		switch (inState)
		{
			case EState.NOTREDEEMED:
				// Each call spawns a new set of gems and replaces gemInfos; gems from an earlier
				// NOTREDEEMED check (such as NewDay) are destroyed first.
				StartCoroutine(SpawnGems());
				break;
		}
	}

	public override void TouchStart(Touchable inTouchable)
	{
		base.TouchStart(inTouchable);
	}
	
	private IEnumerator SpawnGems()
	{
		// The positions of the spawn points set where each gem sits, and their local scales set
		// how big it grows.
		var gemSpawnPoints = transform.FindChildrenByName("gem_spawn");

		// These four IDs are looked up in the bundle ID chart, and each row's path is loaded in
		// the order added to sGems.
		const string PURPLE = "45879";
		const string GREEN = "45877";
		const string PINK = "45878";
		const string BLUE = "45880";

		var bundleIdRed = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(PINK);
		var bundleIdBlue = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(BLUE);
		var bundleIdPurple = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(PURPLE);
		var bundleIdGreen = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(GREEN);
		
		string sPurple = bundleIdPurple.path;
		string sGreen = bundleIdGreen.path;
		string sRed = bundleIdRed.path;
		string sBlue = bundleIdBlue.path;

		var sGems = new List<String>();
		sGems.Add(sPurple);
		sGems.Add(sGreen);
		sGems.Add(sRed);
		sGems.Add(sBlue);

		// Gems from an earlier spawn are destroyed before the list is replaced.
		if (gemInfos != null)
		{
			for (int a = 0; a < gemInfos.Count; a++)
			{
				if (gemInfos[a] != null && gemInfos[a].go != null)
				{
					Destroy(gemInfos[a].go);
				}
			}
		}
		gemInfos = new List<GemInfo>();

		var gemObjects = new List<GameObject>();
		for (int a = 0; a < sGems.Count; a++)
		{
			GameObject cLoadedObj = null;
			// LoadAsset gives back the prefab, not an instance. Failed loads are skipped, so
			// gemObjects may hold fewer than four entries.
			yield return StartCoroutine(
				BundleManager.instance.LoadBundledAsset<GameObject>(
					sGems[a],
					(loadedAsset) => { cLoadedObj = loadedAsset; },
					BundleLoadType.LoadAsset,
					BundleQueue.Default,
					AssetQualityLevel.None,
					false,
					false));
			if (cLoadedObj == null)
			{
				continue;
			}
			gemObjects.Add(cLoadedObj);
		}

		for (int a = 0; a < gemSpawnPoints.Count; a++)
		{
			// The int overload excludes the maximum, so with all four loaded the index is 0 to 3.
			var randomGemIndex = UnityEngine.Random.Range(0, gemObjects.Count);
			
			// A bare holder carries the gem component and a random rotation. It starts at zero
			// scale, so nothing shows until Grow.
			GameObject tempObj = new GameObject("HideoutGemTreeObject");
			tempObj.transform.parent = transform;
			tempObj.transform.position = gemSpawnPoints[a].position;
			tempObj.transform.rotation = UnityEngine.Random.rotation;
			tempObj.transform.localScale = Vector3.zero;
			tempObj.SetLayerRecursively(GetLayer.InteractivePhysObject(false));
			
			// The gem is instanced far below the scene, then reparented under the holder at zero
			// offset and unit scale.
			GameObject newGem = (GameObject)SharedUtils.Instance(gemObjects[randomGemIndex], new Vector3(0, -10000, 0), CoreSharedUtils.Identity);
			newGem.transform.parent = tempObj.transform;
			newGem.transform.localPosition = CoreSharedUtils.Zero;
			newGem.transform.localRotation = CoreSharedUtils.Identity;
			newGem.transform.localScale = CoreSharedUtils.One;

			// The holder grows to 75% of this spawn point scale.
			HideoutGem gem = tempObj.AddComponent<HideoutGem>();
			gem.fullScale = gemSpawnPoints[a].localScale;

			GemInfo cGemInfo = new GemInfo();
			cGemInfo.go = tempObj;
			cGemInfo.hideoutGem = gem;
			gemInfos.Add(cGemInfo);
		}
		StartCoroutine(GrowGemsWhenPlayerClose());
	}

	/// <summary>
	/// Pairs a holder object with its gem component, so SpawnGems can destroy the holder and the
	/// redeem animation can reach the gem.
	/// </summary>
	public class GemInfo
	{
		public GameObject go;
		public HideoutGem hideoutGem;
	}
}
