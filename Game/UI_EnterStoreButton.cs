/*
 * Turns this object into a store entrance. On start it finds a StoreManager2D or StoreManager3D
 * above it, waits for that store to initialize and copies its store type. It then replaces its
 * children with a UI_Btn_EnterStore instance set up with that type. A click closes all windows,
 * applies the traveling salesman and pack status checks for 2D stores, and opens the store. After
 * each click, _clickTimer keeps the spawned UIButton disabled for one second through MUpdate.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_EnterStoreButton : ManagedBehaviour
{
	protected StoreManager2D _storeManager2D;
	protected StoreManager3D _storeManager3D;
	protected float _clickTimer = 0.0f;
	protected UIButton _button;
    protected StoreManager.EStoreType _storeType = StoreManager.EStoreType.NONE;
    protected UI_Btn_EnterStore _enterStoreButton;
    public StoreManager2D storeManager2D { get { return _storeManager2D; } }
    public StoreManager3D storeManager3D { get { return _storeManager3D; } }

	public override void MStart()
	{
		base.MStart ();

		// SpawnButtonPrefab runs SetStoreType first, so the spawned button is set up only after
		// the store type is known.
		StartCoroutine (SpawnButtonPrefab ());

        if (transform.childCount <= 0)
        {
            return;
        }

        var child = gameObject.transform.GetChild(0);
        
        if (child)
        {
            child.gameObject.SetLayerRecursively(12);
        }

    }
	
	private System.Collections.IEnumerator SetStoreType ()
	{
		// TRAVELINGSALESMAN is set beforehand by the subclass's Setup and must survive. Any other
		// type is reset and looked up again.
		if(_storeType != StoreManager.EStoreType.TRAVELINGSALESMAN)
		{
			_storeType = StoreManager.EStoreType.NONE;
		}

		_storeManager2D = GetComponentInParent<StoreManager2D>();
		_storeManager3D = GetComponentInParent<StoreManager3D>();

		if(_storeType != StoreManager.EStoreType.TRAVELINGSALESMAN)
		{
			// A 2D manager wins when both exist. The loop waits one frame at a time until that
			// store reports itself initialized.
			if (_storeManager2D != null)
			{
				while (!_storeManager2D.storeInitialized)
				{
					yield return null;
				}

				_storeType = _storeManager2D.storeType;
			}
			else if (_storeManager3D != null)
			{
				while (!_storeManager3D.storeInitialized)
				{
					yield return null;
				}

				_storeType = _storeManager3D.storeType;
            }
		}

        // NOTE: In the event a UI_EnterStoreButton is in use on a www.home or on any clothing license.  It will have no store manager.

		if (_storeManager2D == null && _storeManager3D == null)
        {
			yield break;
        }
    }

    public virtual void BtnClicked_EnterStore()
    {
		// MUpdate keeps the button disabled while this counts down and re-enables it once it
		// reaches zero.
		_clickTimer = 1.0f;
		
		AJPWWindowManager.CloseAll(true);

		if (_storeManager2D == null && _storeManager3D == null)
		{
			return;
		}

		if(_storeManager2D != null)
        {
            if (_storeManager2D.storeType == StoreManager.EStoreType.TRAVELINGSALESMAN && DenManager.MyHideout && UserInfo.Me.User.accountType != AccountType.PremiumMember)
            {
                PackUtils.ShowPackUpsell();
                return;
            }

            if(_storeManager2D.storeType == StoreManager.EStoreType.PACKSTATUS)
            {
                int DaysStatus = GlobalChartData.GetIntWithDefID("38294", 0);
                // The pack status shows for non-members, and for members whose remaining days are
                // between 1 and the chart value (default 0). With that value at 7, a member with 3
                // days left opens the store, while one with 30 days gets the popup.
                bool PackStatusShow = (!UserInfo.Me.User.isMember || (UserInfo.Me.DaysLeftOnSubscription > 0 && UserInfo.Me.DaysLeftOnSubscription <= DaysStatus && UserInfo.Me.User.isMember));

                if( !PackStatusShow )
                {
                    string Title_String = LocalizationChartData.GetString("45620");
                    string Pact_Error_String = LocalizationChartData.GetString("45830");

                    SharedUtils.QueuePopup(Pact_Error_String, Title_String);

                    return;
                }
            }

			_storeManager2D.BtnClicked_Open();
        }
		else if(_storeManager3D != null && _storeManager3D.storeAccessoryInfo.Count > 0)
        {
			_storeManager3D.storeAccessoryInfo[0].accessory.External_Open();
		}

        if (UI_HUD.instance != null)
        {
            UI_HUD.instance.Loading(true);
        }
	}
	
	public virtual void TouchStart(Touchable t)
	{
		BtnClicked_EnterStore();
	}

	public override void MUpdate()
	{
		base.MUpdate();
		
		if (_clickTimer > 0.0f)
		{
			_clickTimer -= Time.deltaTime;
			
			ToggleButton(_clickTimer <= 0.0f);
		}
	}

    private System.Collections.IEnumerator SpawnButtonPrefab()
    {
        yield return StartCoroutine(SetStoreType());

        // Such objects keep their existing children and get no spawned button, so _button stays
        // null and clicks disable nothing.
        if (this.gameObject.GetComponent<Touchable>() != null || this.gameObject.GetComponent<UIDragScrollView>() != null) // The point of this is so that if somebody adds a store button incorrectly we can accomdodate for this
        {
            yield break;
        }

        if (UI_HUD.instance == null)
        {
            yield break;
        }
        
        SharedUtils.DestroyChildren(transform);

        // Destroy takes effect at the end of the frame, so waiting one frame lets the old children
        // go before the new button is added.
        yield return null;
        
        if (_enterStoreButton != null)
        {
            Destroy(_enterStoreButton);
        }
        
        GameObject clone = SharedUtils.Instance(SingletonManagerBase<AJPWWindowManager>.instance.uiBtnEnterStorePrefab) as GameObject;
        
        _enterStoreButton = clone.GetComponent<UI_Btn_EnterStore>();
        _enterStoreButton.transform.parent = gameObject.transform;
        _enterStoreButton.transform.localScale = CoreSharedUtils.One;
        _enterStoreButton.transform.localRotation = CoreSharedUtils.Identity;
        _enterStoreButton.transform.localPosition = CoreSharedUtils.Zero;
        
        GCR.instance.StartCoroutine(_enterStoreButton.Setup(_storeType, this));

        // _button is the first UIButton inside the clone. Until it is set, ToggleButton does
        // nothing.
        _button = _enterStoreButton.GetComponentInChildren<UIButton>();
    }

    void ToggleButton(bool inValue)
	{
		if(_button)
		{
			_button.isEnabled = inValue;
		}
	}
}
