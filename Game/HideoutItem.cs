/*
 * Serves as the base for hideout items the owner can redeem. Spawn loads the accessory model,
 * colors it and attaches the item component. Setup waits for the HUD and den manager, finds the
 * children named for each state, adds physics and colliders, and calls Check. In the owner's
 * hideout it also adds a Touchable. A touch from far away walks the avatar toward the item; close
 * up, Touch gives the already-redeemed feedback or calls Redeem. A NewDay message reruns Check.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class HideoutItem : ManagedBehaviour
{
	public DenAccessoryDef denAccessoryDef;
	public CoreAudioSource sfxAlreadyRedeemed;
	public CoreAudioSource sfxNotRedeemed;

	/// <summary>
	/// Children found by Setup. They stay null until Setup finds them.
	/// </summary>
	protected GameObject _stateAlreadyRedeemed;
	protected GameObject _stateNotRedeemed;
	/// <summary>
	/// Child names are compared in lower case, so any casing matches.
	/// </summary>
	protected string _namingAlreadyRedeemed = "Redeemed";
	protected string _namingNotRedeemed = "NotRedeemed";

	public enum EState
	{
		ALREADYREDEEMED,
		NOTREDEEMED
	}

	protected EState state;

	protected BoxCollider _boxCollider;
	protected Animation _animation;
	protected bool _useAnimation;

	/// <summary>
	/// Beyond this distance a touch walks the avatar over instead of activating the item.
	/// </summary>
	private float _touchRange = 5f;

	// When the object spawns, this function is called to load it up.
	public static void Spawn<T>(string inDenAccessoryDefId,
		Transform inParent,
		CoreAudioSource inSfxAlreadyRedeemed,
		CoreAudioSource inSfxNotRedeemed) where T : Component
	{
		// Each failure returns without a message: no parent, an invalid ID, or no chart row.
		if (inParent == null)
		{
			return;
		}
		bool bDefIDIsValid = BaseDef.isValidDefID(inDenAccessoryDefId);
		if (!bDefIDIsValid)
		{
			return;
		}
		var cDenAccessoryDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(inDenAccessoryDefId);
		if (cDenAccessoryDef == null)
		{
			return;
		}

		var BUNDLE_PATH = "DenAccessories/" + cDenAccessoryDef.bundleID + "/Model/";
		GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(BUNDLE_PATH, 
			(loadedAsset) =>
			{
				if (loadedAsset != null)
				{
					// The model is instanced far below the scene, then placed at the parent's
					// origin with unit scale.
					var newObject = (GameObject) SharedUtils.Instance(loadedAsset, new Vector3(0, -10000, 0), CoreSharedUtils.Identity);
					if (newObject != null)
					{
						newObject.transform.parent = inParent;
						newObject.transform.localPosition = CoreSharedUtils.Zero;
						newObject.transform.localRotation = CoreSharedUtils.Identity;
						newObject.transform.localScale = CoreSharedUtils.One;
						
						// Apply Colors!
						if (cDenAccessoryDef.colorDefIDs != null 
						    && cDenAccessoryDef.colorDefIDs.Count > 0 
						    && cDenAccessoryDef.colorDefIDs[0].Count >= 4)
						{
							SharedUtils.ChangeColor(newObject, cDenAccessoryDef.colorDefIDs[0][0], cDenAccessoryDef.colorDefIDs[0][1], cDenAccessoryDef.colorDefIDs[0][2], cDenAccessoryDef.colorDefIDs[0][3]);
						}

						// Add the approriate interactable component
						var component = newObject.AddComponent<T>();
						// T need not be a HideoutItem; if it is not, the def and sounds are left
						// unassigned.
						var hideoutItem = component as HideoutItem;
						if (hideoutItem != null)
						{
							hideoutItem.denAccessoryDef = cDenAccessoryDef;
							hideoutItem.sfxAlreadyRedeemed = inSfxAlreadyRedeemed;
							hideoutItem.sfxNotRedeemed = inSfxNotRedeemed;
						}
					}
				}
			}, 
			BundleLoadType.LoadAsset,
			BundleQueue.DenItemMesh,
			AssetQualityLevel.None,
			false,
			false));
	}

	public override void MStart()
	{
		base.MStart();
		
		CoreMessageManager.AddListener("NewDay", NewDay);
		StartCoroutine(Setup());
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		CoreMessageManager.RemoveListener("NewDay", NewDay);
	}

	private Sequence _rockSequence;
	public void Rock()
	{
		// Calls are ignored while a rock sequence plays. OnComplete clears the handle so the next
		// call can start a new one.
		if (_rockSequence == null || !_rockSequence.IsPlaying())
		{
			_rockSequence = transform.DoRock(10f, 0.25f).OnComplete(() =>
			{
				_rockSequence = null;
			});
		}
	}

	public virtual void SetState(EState inState)
	{
		state = inState;
	}

	protected void PlayAnim(string inAnimName)
	{
		if (_animation != null)
		{			
			// Items with no Animation child skip animation; otherwise the clip crossfades over 0.1
			// seconds.
			_animation.CrossFade(inAnimName, 0.1f);
		}
	}

	private void NewDay(Message inMessage)
	{
		Check();
	}

	private IEnumerator Setup() 
    {
		// Must wait for things to be loaded, in case this is being setup in the hideout editor.
		while (UI_HUD.instance == null || SingletonManagerBase<DenManager>.instance == null)
		{
			yield return null;
    	}

		Transform tRedeemed = null;
		// Each search repeats every frame until a child's name matches exactly, ignoring case, so
		// Setup waits until such a child exists.
		string namingAlreadyRedeemedToLower = _namingAlreadyRedeemed.ToLower();
		while (tRedeemed == null)
		{
			var cTransforms = gameObject.transform.FindChildrenByName(namingAlreadyRedeemedToLower);
			for (int a = 0; a < cTransforms.Count; a++)
			{
				if (cTransforms[a].name.ToLower() == namingAlreadyRedeemedToLower)
				{
					tRedeemed = cTransforms[a];
					break;
				}
			}
			yield return null;
		}

		Transform tNotRedeemed = null;
		string namingNotRedeemedToLower = _namingNotRedeemed.ToLower();
		while (tNotRedeemed == null)
		{
			var cTransforms = gameObject.transform.FindChildrenByName(namingNotRedeemedToLower);
			for (int a = 0; a < cTransforms.Count; a++)
			{
				if (cTransforms[a].name.ToLower() == namingNotRedeemedToLower)
				{
					tNotRedeemed = cTransforms[a];
					break;
				}
			}
			yield return null;
		}

		_stateAlreadyRedeemed = tRedeemed.gameObject;
	    _stateNotRedeemed = tNotRedeemed.gameObject;

	    yield return null;

		// Rigidbody
		var rb = this.gameObject.AddComponent<Rigidbody>();
		Interactable.SetRigidbodyValues(rb);		
		
		// Colliders
		Interactable.CreateMeshCollider(gameObject, null, true);
		// The box collider is kept as the Touchable's collider below.
		_boxCollider = Interactable.CreateBoxCollider(gameObject);
		
        _animation = gameObject.GetComponentInChildren<Animation>();
		// Check runs after the Animation is found, so state changes in subclasses can play their
		// clips.
		Check();

		// Only in the owner's own hideout is a Touchable added, so elsewhere the item cannot be
		// tapped.
		if (!DenManager.MyHideout)
		{
			yield break;
		}

	    yield return null;
		var tb = gameObject.AddComponent<Touchable>();
		tb.isTappable = true;
		tb.passThroughToWorldOnDrag = true;
		tb.UsesTouchLayerID = "34327";
		tb.colliderRef = this._boxCollider;

	    // This runs after Check and replaces the visibility it set: the not-redeemed child is
	    // hidden and the redeemed one shown.
	    CoreSharedUtils.SetActive(_stateNotRedeemed, false);
		CoreSharedUtils.SetActive(_stateAlreadyRedeemed, true);
	}

	private void Touch()
	{
		// Taps are ignored while customizing, and non-members get the upsell instead of any state
		// action.
		if (DenManager.instance != null
		    && DenManager.instance.isCustomizing)
		{
			return;
		}

		if (!UserInfo.Me.User.isMember)
		{
			PackUtils.ShowPackUpsell();
			return;
		}

		switch (state)
		{
			case EState.ALREADYREDEEMED:
				// The popup only appears when a subclass supplies text.
				if (!string.IsNullOrEmpty(AlreadyRedeemedString))
				{
					AJPWWindowManager.QueuePopupOK(AlreadyRedeemedString, string.Empty, null, null);
				}
				AlreadyRedeemed();
				CoreAudioManager.PlayUISound(sfxAlreadyRedeemed);
				break;
			
			case EState.NOTREDEEMED:
				// The sound plays before Redeem switches the state to ALREADYREDEEMED.
				CoreAudioManager.PlayUISound(sfxNotRedeemed);
				Redeem();
				break;
		}
	}
	
	public virtual void AlreadyRedeemed()
	{
	}

	public virtual string AlreadyRedeemedString
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual void TouchStart(Touchable inTouchable)
	{
		var distance = Vector3.Distance(Avatar_Local.instance.CachedTrans.position, this.gameObject.transform.position);

		if (distance > _touchRange)
		{
			// The avatar is sent to a point 2 units back on z from the item, not to the item
			// itself.
			var destination = new Vector3(transform.position.x, transform.position.y, transform.position.z - 2.0f);
			Avatar_Local.instance.NavigateToPos(destination);
			return;
		}

		Touch();
	}

	public virtual void Check()
	{
	}

	public virtual void Redeem()
	{		
		// Subclasses call this first, so the state changes before their effects start.
		SetState(EState.ALREADYREDEEMED);
	}
}
