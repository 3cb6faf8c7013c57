/*
 * Defines den accessory items: where they may be placed, their type, their stacking and climbing
 * flags, and their table display transform. Color palettes are stored as nested lists of color
 * defIDs, and the colors property turns them into Color values the first time it is read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class DenAccessoryDef : PurchasableDef
{
	[Header( "Accessory Info")]
	public EItemLocation			itemLocation;
	public EItemType				itemType;
	public List<string>				sortTags 			= new List<string>();
	public string					bundleTag;
	
	public List<List<string>>		colorDefIDs 		= new List<List<string>>();
	private List<List<Color>>		_colors				= null;
	public List<string>				allowedPetIDs		= new List<string>();
	
	public bool						canClimb;
	public bool						canStack;
	public bool						canStackOn;
	public bool						hotSpotItem;
	public bool						flipWallAlignment;
	
	public float					tableScale			= 1;
	public Vector3					tableRotation 		= CoreSharedUtils.Zero;
	public Vector3					tablePosition 		= CoreSharedUtils.Zero;
	public float					scale 				= 1;
	public	Vector2					uvScrollSpeed		= CoreSharedUtils.Zero;

	/// <summary>
	/// Loaded as plain integers, so the chart values must match these numbers.
	/// </summary>
	public enum EItemLocation
	{
		ALL = 0,
		GROUND = 1,
		WALL = 2
	}
	
	public enum EItemType
	{
		GENERIC = 0,
		RUG = 1,
		PLUSHIE = 2,
		FISH = 3,
		WALLPAPER = 4,
		FLOORING = 5,
	}
	
	public override void LoadEntry()
	{
		base.LoadEntry();
		bundleTag = LoadString("BundleTag");
		itemLocation = (EItemLocation)LoadInt("ItemLocation");
		itemType = (EItemType)LoadInt("ItemType");
		sortTags = LoadStringList("SortTag",false);
		// Each inner list is one palette of color defIDs.
		colorDefIDs = LoadColorRefList("ColorList");
		allowedPetIDs = LoadStringList("AllowedPets",false);
		canClimb = LoadBool( "CanClimb", false );
		canStack = LoadBool( "CanStack", false );
		canStackOn = LoadBool( "CanStackOn", false );
		hotSpotItem = LoadBool( "HotSpotItem", false );
		flipWallAlignment = LoadBool( "FlipWallAlignment", false );
		tableScale = LoadFloat( "TableScale" );
		tablePosition = LoadVector3( "TablePosition" );
		tableRotation = LoadVector3( "TableRotation" );
		uvScrollSpeed = LoadVector2( "UVScrollSpeed" );
		scale = LoadFloat( "Scale" );
	}
		
	public List<List<Color>> colors
	{
		get
		{
			// Built once; later changes to colorDefIDs or the color chart are not picked up.
			if( _colors==null )
			{
				_colors = new List<List<Color>>();
				for( int i=0; i<colorDefIDs.Count; i++ )
				{
					List<string> innerList = colorDefIDs[i];
					List<Color> innerColorsList = new List<Color>();
					for( int j=0; j<innerList.Count; j++ )
					{
						ColorDef colorDef = ColorChartData.GetDefWithDefID( innerList[j] );
						if( colorDef==null )
						{
							// An unknown color ID is skipped, so an inner list can be shorter than
							// its ID list.
							continue;
						}
						innerColorsList.Add( colorDef.primaryColor );
					}
					// Going through the property reaches _colors, which is already assigned above,
					// so this does not rebuild the lists.
					colors.Add( innerColorsList );
				}
			}
			return _colors;
		}
	}
	
}

[BundleRootPath( "DenAccessories/" )]
public class DenAccessoryChartData : ChartDataObject<DenAccessoryDef, DenAccessoryChartData>
{
	/// <summary>
	/// Matches the BundleRootPath attribute on the class.
	/// </summary>
	public override string BundleRoot { get { return "DenAccessories/"; } }
	public override bool SortInEditor { get { return true; } }
}
