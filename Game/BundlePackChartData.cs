/*
 * Defines purchasable bundle packs: the gem and sapphire amounts, lists of item def IDs by
 * category, image references and marketing text. All of these are read in LoadEntry after the base
 * purchasable fields are loaded. The chart class adds nothing beyond the generic chart lookup.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BundlePackDef : PurchasableDef
{
	public int gems;
	public int sapphires;
	/// <summary>
	/// These lists stay null until LoadEntry runs and fills them from their comma-style list
	/// columns.
	/// </summary>
	public List<string> avatarAccessories = null;
	public List<string> denAccessories = null;
	public List<string> avatars = null;
	public List<string> pets = null;
	public List<string> denAudio = null;
	public List<string> dens = null;
	public List<string> marketingMessages = null;
	public string imageIconRef;
	public string imageDetailRef;
	public string bonusMessage;

	public BundlePackDef() { }
	
	public override void LoadEntry()
	{
		base.LoadEntry();
		avatarAccessories = LoadStringList( "AvatarAccessories", false );
		denAccessories = LoadStringList( "DenAccessories", false );
		denAudio = LoadStringList( "DenAudio", false );
		avatars = LoadStringList( "Avatars", false );
		pets = LoadStringList( "Pets", false );
		dens = LoadStringList( "Dens", false );
		gems = LoadInt( "Gems" );
		sapphires = LoadInt( "Sapphires" );
		imageIconRef = LoadString("ImageIconRef", "Missing");
		imageDetailRef = LoadString("ImageDetailRef", "Missing");
		marketingMessages = LoadStringList("MarketingMessages", false);
		bonusMessage = LoadString("BonusMessage", "Missing");
	}

	/// <summary>
	/// Picks one marketing message at random; an empty list gives an empty string.
	/// </summary>
	public string GetRandomMarketingMessage
	{
		get
		{
			// Returning early keeps the random call from getting an upper bound of -1.
			if( marketingMessages.Count == 0 )
				return string.Empty;

			// The upper bound passed is Count - 1, so with 3 messages the call gets (0, 2); any
			// negative result is then clamped to index 0.
			int index = SharedUtils.Randomize( 0, marketingMessages.Count - 1 );
			index = (index < 0) ? 0 : index;

			return marketingMessages[ index ];
		}
	}
}

public class BundlePackChartData : ChartDataObject<BundlePackDef, BundlePackChartData>
{
}
