/*
 * Tells the player an inventory is full and offers a route to the recycle window for that
 * inventory. Open loads the bundled window and calls Setup with the inventory kind. Setup picks a
 * localized title and an image def ID, starts the image load behind a downloading group, and fills
 * in the message. Opening also shows the gems currency window, and closing shuts
 * "UI_Popup_Currency".
 */
using System;
using UnityEngine;
using System.Collections;
using FENSANOR.NGUI;
public class UI_Popup_InventoryFull : AJPWWindow
{
	/// <summary>
	/// Kind passed to Setup. OpenRecycleWindow reads it later to choose the matching recycle mode.
	/// </summary>
	private Type _type;

	public UILabel			labelTitle;
	public UILabel			labelMessage;

	public UITexture textureBuyMore;
	public GameObject groupTextureDownloading;
	public GameObject groupLoading;
	[Header("PriceTag")]
	public UILabel labelcost;
	public UISprite spriteCurrency;
	public UISprite spriteTagBG;

	//=============CLASS=============//
	public static void	Open	(Type inType)
	{
		Action<AJPWWindow> onCompleteCallback = delegate (AJPWWindow window)
		{
			UI_Popup_InventoryFull newWindow = AJPWWindowManager.GetWindow("UI_Popup_InventoryFull") as UI_Popup_InventoryFull;
			newWindow.Setup(inType);
		};

		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Popup_InventoryFull", onCompleteCallback));
	}
	
	void	Setup							(Type inType)
	{
		SharedUtils.SetActiveUI(groupTextureDownloading, true);

		_type = inType;

		// Both stay empty for any kind other than the two handled below.
		string titleStringID = String.Empty;
		string TextureLabelMessageID = String.Empty;
		switch (inType)
		{
			case (Type.AVATARACCESSORIES):
			{
				titleStringID = LocalizationChartData.GetString("29306");

				TextureLabelMessageID = "29343";
				break;
			}
			
			case (Type.DENITEMS):
			{
				titleStringID = LocalizationChartData.GetString("29304");

				TextureLabelMessageID = "29341";
				break;
			}
			
			default:
			{
				break;
			}
		}

		// The downloading group stays visible until OnTextureSet runs as the load callback.
		SharedUtils.SetIconUsingImageDefID(
			TextureLabelMessageID, 
			textureBuyMore, 
			SharedUtils.EImageQuality.DeviceHigh, 
			OnTextureSet, 
			false,
			true,
			true);
		labelMessage.text = LocalizationChartData.Format("29308", titleStringID);
	}
	
	private void OnTextureSet	(Texture2D inTexture)
	{
		SharedUtils.SetActiveUI(groupTextureDownloading, false);
	}

	//=============MONOBEHAV=============//
	protected override void	OnOpen			()
	{
		base.OnOpen();
		
		UI_Window_Currency.Open(CurrencyType.Gems, true);
	}
	
	protected override void OnClose			()
	{
		base.OnClose();

		AJPWWindowManager.CloseWindow("UI_Popup_Currency");
	}

	//=============BUTTONS=============//
	public void BtnClicked_BuyMore()
	{
	}
	
	public void BtnClicked_Recycle()
	{
		// Runs on GCR, so the coroutine does not depend on this popup's own GameObject staying
		// active.
		GCR.instance.StartCoroutine(OpenRecycleWindow());
		Loading(true);
	}
	
	IEnumerator OpenRecycleWindow()
	{
		AJPWWindowManager.OpenWindow<UI_Window_RecycleItem>("UI_Window_RecycleItem");
		
		// Polls once per frame until the recycle window sets its static instance, because Setup
		// cannot be called on it before then.
		while (UI_Window_RecycleItem.instance == null)
		{
			yield return null;
		}
		
		switch (_type)
		{
			case (Type.AVATARACCESSORIES):
			{
				UI_Window_RecycleItem.instance.Setup(UI_Window_RecycleItem.ERecycleType.AVATAR_ACC);
				break;
			}
			
			case (Type.DENITEMS):
			{
				UI_Window_RecycleItem.instance.Setup(UI_Window_RecycleItem.ERecycleType.DEN_ACC);
				break;
			}
			
			default:
			{
				break;
			}
		}
		// Closes only after the recycle window has been set up.
		Close();
	}
	
	//Animator Interface
	void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}
	
	//=============ENUM=============//
	public enum	Type
	{
		AVATARACCESSORIES,
		DENITEMS
	}
}
