/// <summary>
/// Describes one purchasable in-app product loaded from a chart row: store product IDs, sapphire
/// and gem amounts, membership length, images, messages and purchase type. IAPChartData is the
/// chart collection of these defs. Product links a def to its store product through IAPManager,
/// looked up by the Google Play product ID.
/// </summary>
[System.Serializable]
public class IAPDef : PurchasableDef
{
	public enum EIAPType
	{
		CONSUMABLE				= 0,
		NON_CONSUMABLE			= 10,
		AUTOMATICALLY_RENEWABLE_SUBSCRIPTION = 20,
		NON_RENEWING_SUBSCRIPTION			 = 30
	}

	public string appleProductID;
	public string googlePlayProductID;
	public string amazonProductID;
	public int sapphires;
	public int sapphiresSale;
	public int gems;
	public int membershipDuration;
	public string iconImageRef;
	public string detailsImageRef;
	public string marketingMessage;
	public string bonusMessage;
	public string iapName;
	public bool isPromotion;
	public string overridesDefId;
	public EIAPType iapType;

	/// <summary>
	/// Filled on the first read of Product. It stays null as long as IAPManager finds no match, and
	/// the lookup then repeats on every read.
	/// </summary>
	private UnityEngine.Purchasing.Product _product;

	public bool IncludesMembership
	{
		get
		{
			return membershipDuration > 0;
		}
	}

	/// <summary>
	/// Returns the Google Play ID on every platform, so store lookups through Product always use
	/// that ID.
	/// </summary>
	public string productID { get { return googlePlayProductID; } }
	public UnityEngine.Purchasing.Product Product
	{
		get
		{
			if (_product == null)
				_product = IAPManager.instance.GetProductWithId(productID);
			return _product;
		}
	}

	public override void LoadEntry()
	{
		base.LoadEntry();

		iapName				= LoadString("IAPName", "Missing");
		appleProductID      = LoadString("AppleProductId", "Missing");
		googlePlayProductID = LoadString("GooglePlayProductId", "Missing");
		amazonProductID     = LoadString("AmazonProductId", "Missing");
        

        iconImageRef		= LoadString("IconImageRef", "Missing");
		detailsImageRef     = LoadString("DetailsImageRef", "Missing");

		sapphires			= LoadInt("Sapphires");
		sapphiresSale		= LoadInt("SapphiresSale");
		gems				= LoadInt("Gems");
		membershipDuration	= LoadInt("MembershipDuration");

		marketingMessage	= LoadString("MarketingMessage", "Missing");
		bonusMessage		= LoadString("BonusMessage", "Missing");
		isPromotion			= LoadBool("IsPromotion", false);
		overridesDefId		= LoadString("Overrides", "Missing");

		int iapTypeInt		= LoadInt("Type");
		// The chart stores the type as a number. 0, 10, 20 and 30 map to the enum members; any
		// other number is kept as an unnamed EIAPType value.
		iapType = (EIAPType)iapTypeInt;
	}

	public override string ToString()
	{
		return " defID=" + defID +	" { " +
			"appleProductID=" + appleProductID + 
			" googlePlayProductID=" + googlePlayProductID +
			" amazonProductID=" + amazonProductID +
			" iconImageRef=" + iconImageRef + 
			" detailsImageRef=" + detailsImageRef +
			" sapphires=" + sapphires +
			" sapphiresSale=" + sapphiresSale +
			" marketingMessage=" + marketingMessage +
			" bonusMessage=" + bonusMessage + 
			" membershipDuration" + membershipDuration + 
			" }";
	}
}

public class IAPChartData 		: ChartDataObject<IAPDef, IAPChartData> { }
