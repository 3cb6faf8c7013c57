using System;
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_WorldButton : UI_InteractiveButton
{
	[Serializable]
	public class WorldButton
	{
		public enum Type
		{
			NONE,
			FEEDBACK,
			JAMAAJOURNAL,
			DAILYGIFTS,
			SAPPHIREINFO,
			AD_PREMIUM,
			/// <summary>
			/// GOTOLEVEL is pinned to 7, so values 6 and beyond in serialized data must not be
			/// reused by new entries added above it.
			/// </summary>
			GOTOLEVEL = 7,
		};
		public Type type;
	}

	public WorldButton buttonType;
	public UITexture texture;

	string _windowToOpen;
	ImageDef _imageDef;

	[Header("Goto Level")]
	[RootSelector("To Level", "LevelChartData", false, false)]
	public string toLevelID;
	[RootSelector("Icon Def", "ImageChartData", false, false)]
	public string iconImageID;

	LevelDef _levelDef;

	[Space(10)]
	[Header("Fact Button Info")]
	[RootSelector("Facts Chart", "FactsChartData", false, false)]
	public string factsChartID = "3597";

	public override void MStart()
	{
		base.MStart();

		// Each case sets the window name and the icon def. NONE and any unlisted value leave both
		// unset, so no icon is loaded.
		switch( buttonType.type )
		{
			case WorldButton.Type.FEEDBACK:
				_windowToOpen = "UI_Window_Feedback";
				_imageDef = ChartDataObject<ImageDef,ImageChartData>.GetDefWithDefID( "28089", true );
				break;
			case WorldButton.Type.JAMAAJOURNAL:
				_windowToOpen = "UI_Window_JamaaJournal";
				_imageDef = ChartDataObject<ImageDef,ImageChartData>.GetDefWithDefID( "28090", true );
				break;
			case WorldButton.Type.DAILYGIFTS:
				_windowToOpen = "UI_Window_DailyGifts";
				_imageDef = ChartDataObject<ImageDef,ImageChartData>.GetDefWithDefID( "28088", true );
				break;
			case WorldButton.Type.SAPPHIREINFO:
				_windowToOpen = "UI_Popup_SapphireShopInfo";
				_imageDef = ChartDataObject<ImageDef,ImageChartData>.GetDefWithDefID( "30002", true );
				break;
			case WorldButton.Type.AD_PREMIUM:
				_windowToOpen = "UI_Popup_Advert";
				_imageDef = ChartDataObject<ImageDef,ImageChartData>.GetDefWithDefID( "29498", true );
				break;
			case WorldButton.Type.GOTOLEVEL:
				{
					// Only fills the field here. BtnClicked_ teleports for GOTOLEVEL and never
					// opens this window.
					_windowToOpen = "UI_Window_Facts";

					_imageDef = ChartDataObject<ImageDef,ImageChartData>.GetDefWithDefID( iconImageID, true );
					_levelDef = ChartDataObject<LevelDef,LevelChartData>.GetDefWithDefID( toLevelID, true );

					// A missing or unavailable level removes the button. Destroy is deferred to
					// the end of the frame, so the icon request below still runs this frame.
					if( _levelDef == null || _levelDef.IsAvailable == false )
					{
						Destroy(gameObject);
					}

					break;
				}
		}

		if( _imageDef != null )
		{
			// Free aspect lets the icon fill the widget until it arrives. OnImageDownloaded then
			// locks level icons to width-based sizing.
			texture.keepAspectRatio = UIWidget.AspectRatioSource.Free;

			SharedUtils.SetIconUsingImageDef(_imageDef, texture, this.OnImageDownloaded);
		}
	}

	public override void MOnEnable()
	{
		base.MOnEnable();

		// if the button type is a happy hour sapphire store pop up and we're not in fake server,
		// then I need to make sure the player has not ever opened SapphirePowerUpsWindow before,
		// because that window handles opening the happy hour window if needed.
		if( buttonType.type == WorldButton.Type.SAPPHIREINFO && NetworkManager.IsFakeServerMode == false )
		{
			// Bit 8 of this user var is read as "the happy hour window has opened before".
			bool happyHourHasOpened = UserInfo.Me.GetUserVarBit("20515", 8);
			if( happyHourHasOpened == false )
			{
				// delayed invoke since this button might load in before the other hud buttons, and the popup
				// will steal their button priority blocking the player from clicking on the other buttons.
				Invoke( "QueueSapphireStorePopup", 3 );
			}
		}
	}

	void QueueSapphireStorePopup()
	{
		// The popup is queued only while still in level 1442 and with the loading canvas hidden,
		// as both can change during the 3 second delay.
		if( RoomManager.instance.CurrentLevelID == "1442" && UI_Loading.instance.canvas.gameObject.activeSelf == false )
		{
			AJPWWindowManager.QueuePopup( "UI_Popup_SapphireShopInfo" );
		}
	}

	public void BtnClicked_()
	{
		if(buttonType.type == WorldButton.Type.AD_PREMIUM)
		{
			// Do nothing - use UI_Popup_Advert component in prefab
		}
		else if( buttonType.type == WorldButton.Type.GOTOLEVEL )
		{
			// _levelDef is non-null here, because MStart destroys GOTOLEVEL buttons whose def is
			// null.
			if( _levelDef.IsAvailable )
			{
				RoomManager.instance.TeleportToLevel( _levelDef.defID, false, true );
			}
		}
		else 
		{
			// The loading indicator is cleared only in OnWindowDownloaded, so it stays on until
			// the window callback fires.
			UI_HUD.instance.Loading( true );
			AJPWWindowManager.OpenWindow<AJPWWindow>( _windowToOpen, OnWindowDownloaded );
		}
	}

	void OnWindowDownloaded(AJPWWindow inWindow)
	{
		UI_HUD.instance.Loading( false );
	}

	void OnImageDownloaded(Texture2D inTexture)
	{
		if( buttonType.type == WorldButton.Type.GOTOLEVEL )
		{
			texture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			// Fixed 58 pixel width. The height follows from the texture aspect.
			texture.width = 58;
		}
	}
}
