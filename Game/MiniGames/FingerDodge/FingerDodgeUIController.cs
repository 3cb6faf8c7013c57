/*
 * Scene UI hooks for the game. MStart registers this controller as the manager's uiController. It
 * drives the fade tween and shows or hides the quit confirmation popup, whose buttons either exit
 * the game or return to the start menu.
 */
namespace MiniGames.FingerDodge {
using UnityEngine;
using MiniGames.LongShot;

	
public class FingerDodgeUIController : MiniGameObject
{
	public UITweener tweenFade;

	public GameObject howToPlay_iOS;
	public GameObject howToPlay_PCMAC;
	
	public GameObject popup_QuitConfirmation;
	/// <summary>
	/// Tween group number passed to UIUtils.PlayTweenGroup when the popup opens.
	/// </summary>
	public int popup_QuitConfirmationTweenIn = 3;

	private FingerDodgeGameManager gameManager;

	public override void MStart()
	{
		base.MStart();
		gameManager = MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance;
		gameManager.uiController = this;
	}
	
	public void FadeFromBlack(bool inValue)
	{
		// True plays the tween forward and false plays it in reverse.
		tweenFade.Play(inValue);
	}

	public void ShowFadeScreen()
	{
		// Snaps the tween back to its start without playing it.
		tweenFade.ResetToBeginning();
	}

    public void ShowQuitConfirmation()
    {
        // If no popup is assigned, both showing and hiding do nothing.
        if (popup_QuitConfirmation)
        {
            popup_QuitConfirmation.gameObject.SetActive(true);
            UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn, true /* forward? */, true /* resetFirst? */, -1 /* delaySeconds */, false /* ignoreTimeScale? */, -1 /* durationOverride */, -1f /* easingOverride */);
        }
    }

    public void HideQuitConfirmation()
    {
        if (popup_QuitConfirmation)
        {
            popup_QuitConfirmation.gameObject.SetActive(false);
        }
    }

    public void BtnClicked_QuitConfirmYes()
    {
        MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance.ExitGame();
    }

    public void BtnClicked_QuitConfirmNo()
    {
        HideQuitConfirmation();
        MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance.ShowStartMenu();
    }
}
}
