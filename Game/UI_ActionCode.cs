/*
 * Loads a list of avatar actions for actionCode and reacts to a successful code by type. On the
 * first enable it resolves the list named by actionCode through ListChartData into
 * AvatarActionDefs and marks itself available. Every enable turns particle emission off first.
 * OnCodeSuccess does nothing until that load has happened. For LIONAVATAR it opens the store item
 * popup and fills it with a fixed avatar and store def once the window has loaded.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_ActionCode : ManagedBehaviour
{
	public enum ActionCodeType
	{
		NONE,
		LIONAVATAR,
	}

    public ActionCodeType type = ActionCodeType.NONE;

	[RootSelector("ListRef", "ListChartData", false, true)]
    public string actionCode;

	private bool _avatarNearby;
	private bool _fxEmitting;

	public GameObject groupParticles;
	private List<AvatarActionDef> _actionList = new List<AvatarActionDef>();
	UnityEngine.ParticleSystem[] _particleSystems;

	private bool _isAvailable = false;

	private float _distance = 5.0f;

	public override void MAwake()
	{
		base.MAwake();

		if (_isAvailable)
		{
			return;
		}

		_particleSystems = groupParticles.GetComponentsInChildren<UnityEngine.ParticleSystem>();
	}

	public override void MOnEnable()
	{
		base.MOnEnable();

		// Runs before the early return, so emission is switched off on every enable, not only the
		// first.
		SetEmission(false);

		if (_isAvailable)
		{
			return;
		}

		List<string> actionDefIDs = ListChartData.GetListWithDefID(actionCode);
		// Each actionDefIDs entry is an action def ID and is resolved to its def here.
		for (int i = 0; i < actionDefIDs.Count; i++)
		{
			AvatarActionDef def = AvatarActionChartData.GetDefWithDefID(actionDefIDs[i], true);
			_actionList.Add(def);
		}

		// Once its actions are loaded the item is available, and a later enable does not load them again.
		_isAvailable = true;
	}

	/// <summary>
	/// Virtual, so a subclass can replace how a successful code is handled.
	/// </summary>
	public virtual void OnCodeSuccess()
    {
		if (!_isAvailable)
		{
			return;
		}

		switch (type)
        {
			case ActionCodeType.LIONAVATAR:
				{
					// The popup is filled in OnPopupStoreItemDownloaded once the bundled window
					// has loaded.
					GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Popup_StoreItem", OnPopupStoreItemDownloaded));

					break;
				}
		}

	}
	void OnPopupStoreItemDownloaded(AJPWWindow inWindow)
	{
		// The as cast gives null for a window of another type, and then nothing is set.
		UI_Popup_StoreItem popupBuyItem = (inWindow as UI_Popup_StoreItem);
		if (popupBuyItem != null)
		{
			AvatarDef def = AvatarChartData.GetDefWithDefID("33324", true);
			StoreDef storeDef = StoreChartData.GetDefWithDefID("29421", true);
			// The implicit conversion means an AvatarDef can be passed as a PurchasableDef.
			PurchasableDef purchaseable = def;

			popupBuyItem.SetStoreItemInfo(storeDef.defID, purchaseable, true);
			popupBuyItem.SpawnUIItem();
		}
	}

	void Update()
	{
		if (!_isAvailable)
		{
			return;
		}
	}

	void SetEmission(bool inValue)
	{
		// With no systems collected, for example an empty groupParticles, it returns without
		// touching _fxEmitting.
		if (_particleSystems == null || _particleSystems.Length == 0)
		{
			return;
		}

		for (int i = 0; i < _particleSystems.Length; i++)
		{
			_particleSystems[i].SetEmissionEnabled(inValue);
		}

		_fxEmitting = inValue;
	}
}
