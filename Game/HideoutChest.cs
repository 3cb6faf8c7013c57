/*
 * Drives a hideout chest that opens while the local avatar stands near it and, when redeemed,
 * plays an effect and claims pack loot two seconds later. Check picks the state from whether this
 * is the player's own hideout and whether pack loot is available. SetState then either starts the
 * proximity coroutine or stops it. That coroutine first loads two effect prefabs and parents them,
 * hidden, under the not-redeemed object. It then polls the avatar every frame and toggles the open
 * pose only on entering or leaving range.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class HideoutChest : HideoutItem
{
	/// <summary>
	/// Handle of the running proximity coroutine. Null means none is running, which keeps SetState
	/// from starting a second one.
	/// </summary>
	private Coroutine _openWhenPlayerClose;
	
	/// <summary>
	/// Effect instances made by the proximity coroutine. They stay null until their load finishes,
	/// or if it fails, so every use checks them first.
	/// </summary>
	private GameObject _loadedOpenFX;
	private GameObject _loadedRedeemFX;

	private IEnumerator OpenWhenPlayerClose()
	{
		string fxBundlePath = "/FX/Hideouts/HideoutChest/";
		yield return StartCoroutine(
			BundleManager.instance.LoadBundledAsset<GameObject>(
				fxBundlePath,
				(loadedAsset) =>
				{
					_loadedOpenFX = loadedAsset;
				},
				BundleLoadType.InstantiateAsset,
				BundleQueue.Default,
				AssetQualityLevel.None,
				false,
				false));
		// The load instantiates the asset, so this copy is hidden and moved under the not-redeemed
		// object, which SetOpen keeps active.
		if (_loadedOpenFX != null)
		{
			_loadedOpenFX.SetActive(false);
			_loadedOpenFX.transform.SetParentAndResetToZero(_stateNotRedeemed.transform);
		}

		fxBundlePath = "/FX/Hideouts/HideoutChestRedeem/";
		yield return StartCoroutine(
			BundleManager.instance.LoadBundledAsset<GameObject>(
				fxBundlePath,
				(loadedAsset) =>
				{
					_loadedRedeemFX = loadedAsset;
				},
				BundleLoadType.InstantiateAsset,
				BundleQueue.Default,
				AssetQualityLevel.None,
				false,
				false));
		if (_loadedRedeemFX != null)
		{
			_loadedRedeemFX.SetActive(false);
			_loadedRedeemFX.transform.SetParentAndResetToZero(_stateNotRedeemed.transform);
		}
		
		// Range checks need the avatar, so this polls each frame until one exists.
		while (Avatar_Local.instance == null)
		{
			yield return null;
		}
		
		// The chest's position is read once and reused for every range check.
		Vector3 transPos = transform.position;
		
		bool lastInDistance = false;
		bool isInDistance = false;
		while (true)
		{
			Vector3 avatarLocalPos = Avatar_Local.instance.transform.position;
			float distance = Vector3.Distance(transPos, avatarLocalPos);
			float distanceMaxY = 5f;
			float diffY = avatarLocalPos.y - transPos.y;
			// Example: an avatar 4 units away and 2 above while moving in the world is in range.
			// The height test only caps how far above the avatar may be, and any point below
			// passes it.
			isInDistance = Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld
				&& diffY <= distanceMaxY
				&& distance <= 5f;
			
			// Acting only when the result differs from lastInDistance rocks and animates once per
			// entry or exit rather than every frame.
			if (isInDistance && !lastInDistance)
			{
				transform.DoRock(5f, 0.25f);
				SetOpen(true);
				if (_loadedOpenFX != null)
				{
					_loadedOpenFX.SetActive(true);
				}
			}
			else if (!isInDistance && lastInDistance)
			{
				transform.DoRock(5f, 0.25f);
				SetOpen(false);
				if (_loadedOpenFX != null)
				{
					_loadedOpenFX.SetActive(false);
				}
			}
			lastInDistance = isInDistance;
			
			yield return null;
		}
	}

	public override void SetState(EState inState)
	{
		base.SetState(inState);

		// NOTREDEEMED shows the closed pose and starts the watch only if none is running.
		// ALREADYREDEEMED shows the open pose and stops the watch, so walking away no longer
		// closes the chest.
		switch (inState)
		{
			case EState.NOTREDEEMED:
				SetOpen(false);
				if (_openWhenPlayerClose == null)
				{
					_openWhenPlayerClose = StartCoroutine(OpenWhenPlayerClose());
				}
				break;
			
			case EState.ALREADYREDEEMED:
				SetOpen(true);
				if (_openWhenPlayerClose != null)
				{
					StopCoroutine(_openWhenPlayerClose);
					_openWhenPlayerClose = null;
				}
				break;
		}
	}

	public void SetOpen(bool inOpen)
	{
		// Both poses play under the not-redeemed object, so it is shown and the redeemed object
		// hidden whatever inOpen is; only the animation differs.
		CoreSharedUtils.SetActive(_stateNotRedeemed, true);
		CoreSharedUtils.SetActive(_stateAlreadyRedeemed, false);

		if (inOpen)
		{
			PlayAnim("PopOpen");
		}
		else
		{
			PlayAnim("ClosedIdle");
		}
	}

	public override void AlreadyRedeemed()
	{
		Rock();
	}

	public override string AlreadyRedeemedString
	{
		get
		{
			return LocalizationChartData.GetString("46914");
		}
	}

	public override void Redeem()
	{
		// base.Redeem switches to ALREADYREDEEMED, which stops the proximity coroutine before the
		// effects are swapped.
		base.Redeem();
		if (_loadedOpenFX != null)
		{
			_loadedOpenFX.SetActive(false);
		}
		if (_loadedRedeemFX != null)
		{
			_loadedRedeemFX.SetActive(true);
			// The redeem effect is destroyed after 2 seconds, the same delay RedeemCoroutine waits
			// before claiming the loot.
			Destroy(_loadedRedeemFX, 2f);
		}

		PlayAnim("Redeem");
		GCR.instance.StartCoroutine(RedeemCoroutine());
	}

	private IEnumerator RedeemCoroutine()
	{
		yield return new WaitForSeconds(2f);
		PackManager.instance.RedeemLootChest();
	}

	public override void Check()
	{
		base.Check();

		// Defaults to ALREADYREDEEMED. Only the owner's hideout with loot available gets
		// NOTREDEEMED, so in any other hideout the chest shows as redeemed.
		EState chestState = EState.ALREADYREDEEMED;
		if (DenManager.MyHideout
		    && PackManager.instance != null
		    && PackManager.instance.packLootAvailable)
		{
			chestState = EState.NOTREDEEMED;
		}
		SetState(chestState);
	}

	public override void TouchStart(Touchable inTouchable)
	{
		base.TouchStart(inTouchable);
	}
}
