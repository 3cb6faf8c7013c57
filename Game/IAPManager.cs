/*
 * Connects Unity IAP to the game server. When the server sends the purchasable item list, it is
 * stored, its product IDs are registered with Unity Purchasing, and the set buyable now is
 * broadcast. Once the store reports ready, a developer payload is built from the user's UUID, the
 * items are sorted by price, and server verification replies are listened for. A purchase goes
 * from Purchase to the store to ProcessPurchase. There the receipt is sent for server
 * verification, or a consumable bought during loading or while logged out is held until
 * ShowRedeemPopup offers to redeem it. Every purchase is left pending until OnVerificationComplete
 * confirms it and broadcasts the result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Text;
using System.Security.Cryptography;
using UnityEngine.Events;
public class IAPManager : SingletonManagerBase<IAPManager>, IStoreListener
{
	private IStoreController _storeController;
    private IExtensionProvider _extProvider;
	private List<IAPDef> _availableIAPDefs = new List<IAPDef>();
	private string _developerPayload;
	/// <summary>
	/// Consumables bought while loading or logged out wait here until the player accepts the redeem
	/// popup; as a set, the same Product added twice is kept once.
	/// </summary>
	private HashSet<Product> unredeemedProducts = new HashSet<Product>();
	public IAPManager()
    {
    }
	public bool HasUnredeemedPurchases
	{
		get
		{
			return unredeemedProducts.Count > 0;
		}
	}

    public bool IsInitialized
    {
        get
        {
            // Both fields are set together in OnInitialized, so either being null means the store
            // callback has not arrived yet.
            return this._storeController != null && this._extProvider != null;
        }
    }

	public override void MStart()
    {
        base.MStart();

		// The verification listener is not added here; it is added in OnInitialized, once
		// _storeController exists, and removed in MOnDestroy.
		CoreMessageManager.AddListener<IAPAvailableListMessage>("Network.yil", OnAvailableIAPList);
		UI_Loading.instance.OnLoadingCompleteEvent.AddListener(ShowRedeemPopup);
	}

    public override void MOnDestroy()
    {
        base.MOnDestroy();

		CoreMessageManager.RemoveListener<IAPAvailableListMessage>("Network.yil", OnAvailableIAPList);
		CoreMessageManager.RemoveListener<IAPVerificationMessage>("Network.yiv", OnVerificationComplete);
    }

    private void InitializePurchasing()
    {
        // OnAvailableIAPList calls this on every list, so lists arriving after initialization
        // register no new products with the store.
        if (IsInitialized)
        {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()); // Option to include one or more IPurchasingModule instances into the ConfigurationBuilder upon construction.  In addition each IPurchasingModule may have it's own unique Configuration API.

		List<IAPDef> defList = GetAllAvailableIAPDefs();

		foreach (IAPDef iapDef in defList)
		{
			builder.AddProduct(iapDef.productID, IAPTypeToProductType(iapDef.iapType));
        }
        
        // Initialization is asynchronous and ends in OnInitialized or OnInitializeFailed on this
        // listener.
        UnityPurchasing.Initialize(this, builder);
    }

    public List<IAPDef> GetAllAvailableIAPDefs()
	{
		return _availableIAPDefs;
	}

	/// <summary>
	/// Returns a copy of the available defs minus any def named by another def's overridesDefId.
	/// For example, if A and B are listed and B.overridesDefId is A's ID, only B is returned;
	/// naming a def that is not listed removes nothing.
	/// </summary>
	public HashSet<IAPDef> GetAvailableToBuyNowIAPDefs()
	{
		HashSet<IAPDef> defSet = new HashSet<IAPDef>(_availableIAPDefs);
		foreach (IAPDef def in _availableIAPDefs)
		{
			if (BaseDef.isValidDefID(def.overridesDefId))
			{
				IAPDef defToRemove = IAPChartData.GetDefWithDefID(def.overridesDefId);
				if (defToRemove != null)
				{
					defSet.Remove(defToRemove);
				}
			}
		}
		return defSet;
	}

	public HashSet<IAPDef> GetAvailableMembershipIAPDefs()
	{
		HashSet<IAPDef> defSet = GetAvailableToBuyNowIAPDefs();
		// Only defs with a membershipDuration of 1 or more remain.
		defSet.RemoveWhere(iapDef => iapDef.membershipDuration < 1);
		return defSet;
	}

	/// <summary>
	/// Reads _storeController without a check, so call only after initialization; true only when
	/// the chart flag is set and a subscription receipt, parsed as GooglePurchaseData, reports
	/// autoRenewing.
	/// </summary>
	public bool IsSubscriptionPotentiallyActiveOnOSAccount()
	{
		//Need to do this to ensure it doesn't cause a crash if it can't properly parse the store IAP item data
		bool boolValue = GlobalChartData.GetDefWithDefID("47672").boolValue;
		if (boolValue == false)
		{
			return false;
		}

		foreach (var product in _storeController.products.all)
		{
			if (product.definition.type == UnityEngine.Purchasing.ProductType.Subscription && product.hasReceipt)
			{
				GooglePurchaseData data = JsonUtility.FromJson<GooglePurchaseData>(product.receipt);
				if (data.Payload.json.autoRenewing)
				{
					return true;
				}
			}
		}

		return false;
	}

	private bool HasPurchasedPromotionalIAP(IAPDef iapDef)
	{
		return UserInfo.Me.GetUserVarBit("38152", 0);
	}

	/// <summary>
	/// Any type not listed falls through to Consumable.
	/// </summary>
	public ProductType IAPTypeToProductType(IAPDef.EIAPType iapType)
	{
		switch(iapType)
		{
			case IAPDef.EIAPType.NON_CONSUMABLE:
				return ProductType.NonConsumable;
			case IAPDef.EIAPType.AUTOMATICALLY_RENEWABLE_SUBSCRIPTION:
				return ProductType.Subscription;
			case IAPDef.EIAPType.CONSUMABLE:
			default:
				return ProductType.Consumable;
		};
	}

    public Product GetProductWithId(string productId)
    {
        if (_storeController == null)
        {
            return null;
        }
        else
        {
            Product product = _storeController.products.WithID(productId);
            return product;
        }
    }

    /// <summary>
    /// Does nothing when the store is not ready or the product is unknown or unavailable; the
    /// outcome arrives later through ProcessPurchase, OnPurchaseFailed or OnPurchaseDeferred.
    /// </summary>
    public void Purchase(string productId)
    {
        if (!this.IsInitialized)
        {
            return;
        }
        Product product = this._storeController.products.WithID(productId);  
        if (product != null && product.availableToPurchase)
        {
            this._storeController.InitiatePurchase(product, _developerPayload);
        }
    }

    /// <summary>
    /// Unlisted Unity reasons map to UNKNOWN, and five different reasons share USER_CANCELLED.
    /// </summary>
    private IAPFailureReason UnityFailureToIAPFailure(PurchaseFailureReason reason)
    {
        switch (reason)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
                return IAPFailureReason.IAPMANAGER_NOT_READY;
            case PurchaseFailureReason.ExistingPurchasePending:
                return IAPFailureReason.CONSUMING_FAILED;
            case PurchaseFailureReason.UserCancelled:
            case PurchaseFailureReason.ProductUnavailable:
            case PurchaseFailureReason.SignatureInvalid:
            case PurchaseFailureReason.PaymentDeclined:
            case PurchaseFailureReason.Unknown:
                return IAPFailureReason.USER_CANCELLED;
            default:
                return IAPFailureReason.UNKNOWN;
        };
    }

	private void OnAvailableIAPList(IAPAvailableListMessage inMsg)
	{
		_availableIAPDefs = inMsg.AvailableIAPDefs;

		// SortIAPs compares each def's Product price; before the store is ready, sorting happens
		// at the end of OnInitialized instead.
		if(IsInitialized)
		{
			//Now sort
			SortIAPs();
		}

        InitializePurchasing();

        // Sent on every list, even before the store finishes initializing.
        CoreMessageManager.SendMessage<IAPsAvailableToBuyRefreshedMessage>(
            "IAPAvailableListUpdated",
            new IAPsAvailableToBuyRefreshedMessage(GetAvailableToBuyNowIAPDefs()));
	}
    #region Initiation
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {        
        _storeController = controller;
        _extProvider = extensions;
        extensions.GetExtension<IAppleExtensions>().RegisterPurchaseDeferredListener(OnPurchaseDeferred);

        SHA1 sha = new SHA1CryptoServiceProvider();
        // The payload is the lowercase hex of the SHA-1 of the UUID's ASCII bytes: 20 bytes give
        // 40 characters, each byte as two digits, so 10 becomes "0a".
        byte[] part1 = sha.ComputeHash(Encoding.ASCII.GetBytes(UserInfo.Me.UUID));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < part1.Length; i++)
        {
            sb.Append(part1[i].ToString("x2"));
        }
        _developerPayload = sb.ToString();

        //Now sort
        SortIAPs();
        CoreMessageManager.AddListener<IAPVerificationMessage>("Network.yiv", OnVerificationComplete);
    }

    private void SortIAPs()
    {
        // Ascending by localized price, with ties broken by fewer sapphires first; two 0.99 items
        // with 100 and 500 sapphires sort 100 first.
        _availableIAPDefs.Sort((def1, def2) =>
            {
                int compare = def1.Product.metadata.localizedPrice.CompareTo(def2.Product.metadata.localizedPrice);
                if (compare == 0)
                {
                    compare = def1.sapphires.CompareTo(def2.sapphires);
                }
                return compare;
            });
    }

    /// <summary>
    /// Failure leaves IsInitialized false, so the next server list calls InitializePurchasing
    /// again.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason reason)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs pea)
    {
        Debug.Log("IAPXX: ProcessPurchase pea=" + pea.purchasedProduct.definition.id);
        Product product = pea.purchasedProduct;
        string productId = product.definition.id;
        string receipt = pea.purchasedProduct.receipt;
        // Only consumables are held back; other product types go to verification even during
        // loading.
        if ((CoreLoadingManager.IsLoading || !NetworkManager.IsLoggedIn) && product.definition.type == ProductType.Consumable)
        {
            unredeemedProducts.Add(product);
            // Removing before adding keeps a single listener however many purchases arrive.
            UI_Loading.instance.OnLoadingCompleteEvent.RemoveListener(ShowRedeemPopup);
            UI_Loading.instance.OnLoadingCompleteEvent.AddListener(ShowRedeemPopup);
        }
        else
        {
            IAPXtHandler.RequestReceiptVerification(productId, product.metadata.localizedPrice, product.metadata.isoCurrencyCode, receipt, _developerPayload);
        }
        // Always Pending, so the store keeps the transaction open until ConfirmPendingPurchase in
        // OnVerificationComplete.
        return PurchaseProcessingResult.Pending;
    
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Dbg.Report(string.Format("IAPXX: OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        // The same failure text goes to both the local report and the server debug log before the
        // UI is told the purchase failed.
        FacilitatorXtHandler.RequestDebugLog(string.Format("IAPXX: OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        CoreMessageManager.SendMessage<IAPPurchaseResponseMessage>("OnIAPPurchaseResponse", new IAPPurchaseResponseMessage(false, UnityFailureToIAPFailure(failureReason)));
    }
    #endregion

    public void OnPurchaseDeferred(Product product)
    {
        // The purchase is not confirmed here; the server is told about the deferral and the UI is
        // notified.
        IAPXtHandler.RequestDeferredIAP(product.definition.id);
        CoreMessageManager.SendMessage<IAPPurchaseDeferredMessage>("OnIAPDeferral", new IAPPurchaseDeferredMessage());
    }

	public void OnVerificationComplete(IAPVerificationMessage inMessage)
	{
        // The purchase is confirmed whatever inMessage.Success says, and the result is broadcast
        // with the SERVER_VERIFICATION reason.
        Product product = _storeController.products.WithID(inMessage.ProductID);
        Debug.Log(string.Format("IAPXX: OnVerificationComplete Product: '{0}'", product.definition.storeSpecificId));
        _storeController.ConfirmPendingPurchase(product);
        CoreMessageManager.SendMessage<IAPPurchaseResponseMessage>("OnIAPPurchaseResponse", new IAPPurchaseResponseMessage(inMessage.Success, IAPFailureReason.SERVER_VERIFICATION));
	}

	public void ShowRedeemPopup()
	{
		// Returning early skips the RemoveListener below, so the next loading completion tries
		// again.
		if(!NetworkManager.IsLoggedIn)
		{
			return;
		}
		if(HasUnredeemedPurchases)
		{
			AJPWWindowManager.QueuePopupYesNo(LocalizationChartData.GetString("32694"), string.Empty, (string button) => 
            {
                // Any other answer leaves the products in the set for a later popup.
                if (button == "btn_yes")
                {
                    foreach (Product product in unredeemedProducts)
                    {
                        IAPXtHandler.RequestReceiptVerification(product.definition.id, product.metadata.localizedPrice, product.metadata.isoCurrencyCode, product.receipt, _developerPayload);
                    }
                    // Cleared after sending so the same receipts are not submitted again.
                    unredeemedProducts.Clear();
                }
			},
			LocalizationChartData.GetString("2550"),
			LocalizationChartData.GetString("2551"));
		}
		// Removed once the popup is queued or nothing is pending; ProcessPurchase adds it again
		// when needed.
		UI_Loading.instance.OnLoadingCompleteEvent.RemoveListener(ShowRedeemPopup);
	}
}
