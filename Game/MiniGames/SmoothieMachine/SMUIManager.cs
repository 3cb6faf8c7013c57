/*
 * Holds the smoothie game's popups, fruit sprites and icons, and forwards button presses to the
 * shared SMGameManager instance fetched in Start. The flavor buttons call setFlavor, which lets
 * the game flow continue. The game manager calls back into showPickAFlavor, showFillYourCup and
 * the hide methods as the round advances. The quit-confirmation handlers unpause the game before
 * exiting, resuming or restarting.
 */
using UnityEngine;
using MiniGames;

namespace MiniGames.SmoothieMachine { 
public class SMUIManager : MonoBehaviour
{
	public UIButton btn_exitGame; 				// the close button at the top right corner
	
	public GameObject popup_pickAFlavor; 		// the pick a flavor popup
	public GameObject grp_btn_banana;
	public GameObject grp_btn_strawberry;
	public GameObject grp_btn_orange;
	public GameObject grp_btn_grape;
	public UIButton btn_banana;
	public UIButton btn_strawberry;
	public UIButton btn_orange;
	public UIButton btn_grape;
	
	public GameObject popup_fillYourCupWith; 	// the fill your cup popup
	public UIButton btn_closeFillCupPopup;		// button for the close for the fill your cup popup
	public GameObject spr_banana;				// the actual sprite FLAT - that appears in the fill your cup with popup
	public GameObject spr_strawberry;
	public GameObject spr_orange;
	public GameObject spr_grape;
	
	public GameObject grp_currentFruitIcon;		// ingame icon showing the target fruit
	public GameObject icn_banana;				// banana sprite on teh game screen
	public GameObject icn_strawberry;
	public GameObject icn_orange;
	public GameObject icn_grape;
	
	public UILabel label_pickAFlavor;
	public UILabel label_fillYourCup;
	public UILabel label_tiltDevice;
	public UILabel label_touchDevice;
	public GameObject grp_tiltDevice;
	public GameObject grp_touchDevice;
	public GameObject grp_PCMAC;

	public UILabel label_mistake;
	public UILabel label_correct;
	
	public GameObject popup_QuitConfirmation;
	
	private SMGameManager _game;
	/// <summary>
	/// Tween group ids played on popup_QuitConfirmation for showing and hiding it; they can be set
	/// in the Inspector.
	/// </summary>
	public int popup_QuitConfirmationTweenIn = 3;
	public int popup_QuitConfirmationTweenOut = 4;

	void Start()
	{
		_game = MiniGameBase<SMGameManager, SmoothieData>.instance; 
	
		// Starts with the close button, the pick-a-flavor and fill-your-cup popups, and the fruit
		// icon group hidden, through the game manager.
		ResetUI();
	}

	public void ResetUI()
	{
		_game.HideCloseButton();
	}

	public void showPickAFlavor()
	{
		SharedUtils.SetActiveUI(popup_pickAFlavor, true );
		UIUtils.PlayTweenGroup(gameObject, 2);
		SMAudio.PlayFlavorPopup();
	}
	
	public void hidePickAFlavor()
	{
		SharedUtils.SetActiveUI(popup_pickAFlavor, false );
	}
	
	/// <summary>
	/// Shows the chosen fruit's popup sprite and in-game icon. SMFlavor_None matches no case, so
	/// nothing is shown for it, and SMGameManager.ResetGame turns all of them off again.
	/// </summary>
	public void showFillYourCup(SMGameManager.SMFlavor flavor)
	{
		SharedUtils.SetActiveUI(grp_currentFruitIcon, true );
		
		SharedUtils.SetActiveUI(popup_fillYourCupWith, true );
		UIUtils.PlayTweenGroup(gameObject, 3);
		UIUtils.PlayTweenGroup(gameObject, 4);
		
		switch (flavor)
		{
			case SMGameManager.SMFlavor.SMFlavor_Banana:
			CoreSharedUtils.SetActive( spr_banana, true );
			CoreSharedUtils.SetActive( icn_banana, true );

			break;
			
			case SMGameManager.SMFlavor.SMFlavor_Grape:
			CoreSharedUtils.SetActive( spr_grape, true );
			CoreSharedUtils.SetActive( icn_grape, true );
			break;
			
			case SMGameManager.SMFlavor.SMFlavor_Strawberry:
			CoreSharedUtils.SetActive( spr_strawberry, true );
			CoreSharedUtils.SetActive( icn_strawberry, true );
			break;
			
			case SMGameManager.SMFlavor.SMFlavor_Orange:
			CoreSharedUtils.SetActive( spr_orange, true );
			CoreSharedUtils.SetActive( icn_orange, true );
			break;
		}
	}
	
	public void hideFillYourCup()
	{
		SharedUtils.SetActiveUI(popup_fillYourCupWith, false );
	}
	
	#region Button Events
	
	public void onPickBanana()
	{
		_game.setFlavor( SMGameManager.SMFlavor.SMFlavor_Banana );
	}

	public void onPickStrawberry()
	{
		_game.setFlavor( SMGameManager.SMFlavor.SMFlavor_Strawberry );
	}

	public void onPickOrange()
	{
		_game.setFlavor( SMGameManager.SMFlavor.SMFlavor_Orange );
	}

	public void onPickGrape()
	{
		_game.setFlavor( SMGameManager.SMFlavor.SMFlavor_Grape );
	}
	
	public void ShowQuitConfirmation()
	{
	    popup_QuitConfirmation.SetActive(true);
	    UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn);
	}
	
	/// <summary>
	/// Only plays the out tween; the popup object is not deactivated here.
	/// </summary>
	public void HideQuitConfirmation()
	{
		UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenOut);
	}
	
	public void BtnClicked_QuitConfirmationYes()
	{
		_game.UnPause();
		_game.ExitGame();
	}

	/// <summary>
	/// Brings back the close button, and the flavor picker if the player is still choosing, both of
	/// which were hidden by SMGameManager.BtnClicked_TryClose.
	/// </summary>
	public void BtnClicked_QuitConfirmationNo()
	{
		_game.UnPause();
		_game.ShowCloseButton();
		HideQuitConfirmation();
	}

	public void BtnClicked_QuitConfirmationRestart()
	{
		_game.UnPause();
		_game.RestartGame();
		HideQuitConfirmation();
	}
	#endregion
}
}
