/*
 * Holds the scene references for Overflow's screens, labels and timer, and turns button presses
 * into calls on OverflowGameManager. Round results and retry prompts are shown through
 * MiniGamePopupUIManager, and their buttons come back through OverflowUIActions into the
 * BtnClicked_ methods here. Whether difficultyScreen is active decides whether closing exits at
 * once or asks first. The show and hide methods switch groups of objects together, so the
 * difficulty screen and the in-game UI are never shown together.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace MiniGames.Overflow
{
// =================================================================================================
//	CLASS: OverflowUIManager
// =================================================================================================
// N.B.	All UI popups are controlled through the MiniGamePopupManager
public class OverflowUIManager : MonoBehaviour
{
    public GameObject difficultyScreen;
    public UILabel_Flashup bonusFlashup;
    public UILabel_Flashup masterBonusFlashup;
    public GameObject blackScreen;
    public UIButton waterStartButton;
	public GameObject generatingLevelUI;
    public GameObject resultsFX;
	public GameObject closeButton;

    public GameObject obj_GemUI;
    public GameObject obj_IngameUI;
    public GameObject obj_TopRightUI;
    public GameObject obj_Timer;
    public UILabel lbl_TimerTime;
    public GameObject obj_masterDifficultyButton;
    /// <summary>
    /// Holds one entry per Difficulty value. UpdateDifficultyGiftIcons maps each array index back
    /// to its difficulty.
    /// </summary>
    [EnumListAttribute(typeof(OverflowGameManager.Difficulty), 0.35f)]
    public DifficultyGiftIcon[] difficultyGiftIcons;
    [System.Serializable]
    public class DifficultyGiftIcon
    {
        public GameObject openedIcon;
        public GameObject unopenedIcon;
    }

	OverflowGameManager _game;

// -------------------------------------------------------------------------------------------------
//	GENERAL METHODS:
// -------------------------------------------------------------------------------------------------
	void Start()
	{
        _game = MiniGameBase<OverflowGameManager, OverflowData>.instance;
	}

// -------------------------------------------------------------------------------------------------
//	BUTTON CALLBACKS:
//
//	N.B.	To avoid confusion, BUTTON SOUNDS are defined using this name convention:
//			For Up clips: BtnClicked_[description] (...the 95% case)
//			For Down clips: BtnDown_[description]
//			For other clips: Btn_[description]
// -------------------------------------------------------------------------------------------------
	public void BtnClicked_TryClose()
	{
        // On the difficulty screen no level is running, so the game exits without asking.
        // Otherwise a retry or menu popup opens and the game is paused. OverflowUIActions unpauses
        // it when one of the popup's buttons is answered.
        if(difficultyScreen.activeSelf)
        {
            BtnClicked_Close();
        }
        else
        {
            MiniGamePopupUIManager.PopupAlertChoiceRetryMenuX(null, null, null);
            if(!_game.IsPaused())
            {
                _game.Pause();
            }
        }
	}
	public void BtnClicked_Close()
	{
		// The results effect is turned off and any pause set by BtnClicked_TryClose is cleared
		// before the game exits.
		SharedUtils.SetActiveUI(resultsFX, false);
		_game.UnPause();
        _game.ExitGame();
	}
	public void BtnClicked_DifficultyEasy()
	{
        ChangeDifficulty(OverflowGameManager.Difficulty.Easy);
    }
    public void BtnClicked_DifficultyMedium()
    {
        ChangeDifficulty(OverflowGameManager.Difficulty.Medium);
    }
    public void BtnClicked_DifficultyHard()
    {
        ChangeDifficulty(OverflowGameManager.Difficulty.Hard);
    }
    public void BtnClicked_DifficultyExpert()
    {
        ChangeDifficulty(OverflowGameManager.Difficulty.Expert);
    }
    public void BtnClicked_DifficultyMaster()
    {
        ChangeDifficulty(OverflowGameManager.Difficulty.Master);
    }
	public void BtnClicked_NextLevel()
	{
        _game.CreateNextLevel();
        HideRoundResults();
	}
    public void BtnClicked_YesRetry()
    {
        _game.RestartLevel();
        HideRoundResults();
    }
    public void BtnClicked_NoRetry()
    {
        BtnClicked_Close();
    }

// -------------------------------------------------------------------------------------------------
//	PRIVATE METHODS:
// -------------------------------------------------------------------------------------------------
    private void ChangeDifficulty(OverflowGameManager.Difficulty inDifficulty)
    {
        // Every difficulty button comes here. The game is told the new level first, then the
        // difficulty screen is hidden and the gem and in-game UI come back.
        OverflowAudio.PlayDiffSelect();

        _game.SetDifficultyLevel(inDifficulty);
        HideDifficultiesScreen();
    }

// -------------------------------------------------------------------------------------------------
//	POPUP NOTIFICATIONS:
// -------------------------------------------------------------------------------------------------
    public void ShowRoundResults(bool inSuccess)
    {
        if(inSuccess)
        {
            OverflowAudio.PlayGreatJob();

            // The localized description is expected to hold a format placeholder that takes the
            // current difficulty and level text. The popup shows the gems earned in the level.
            string sDescription = LocalizationChartData.GetString("27081");
            sDescription = string.Format(sDescription, _game.GetDifficultyLevelText());
            string sBtnLabel = LocalizationChartData.GetString("17649");
            MiniGamePopupUIManager.PopupResultSimpleMultiLevel(_game.levelGemsEarned, sDescription, sBtnLabel);
        }
        else
        {
            // The retry popup is answered in OverflowUIActions: green restarts the level and red
            // closes the game.
            OverflowAudio.PlayOops();

            MiniGamePopupUIManager.PopupAlertChoiceRetryMenu();
        }
    }
    public void HideRoundResults()
    {
		SharedUtils.SetActiveUI(resultsFX, false);
	}

    public void ShowBonusGemFlashup(int inGemCount, Vector3 inWorldPos)
    {
        // A flashup that is not assigned is skipped without showing anything. For example, a count
        // of 3 shows "+3" at the given world position.
        if(bonusFlashup)
        {
            bonusFlashup.ShowFlashup("+" + inGemCount, inWorldPos);
        }
    }

    public void ShowMasterBonusFlashup(int inGemCount, Vector3 inWorldPos)
    {
        if(masterBonusFlashup)
        {
            masterBonusFlashup.ShowFlashup("+" + inGemCount, inWorldPos);
        }
    }

    public void ShowDifficultiesScreen()
    {
        // Hides the gem and in-game UI while the difficulty screen is up and refreshes the gift
        // icons each time it opens. HideDifficultiesScreen reverses the panel changes but leaves
        // the black screen and the close button as they are.
        blackScreen.SetActive(false);
        difficultyScreen.SetActive(true);
        UpdateDifficultyGiftIcons();

        obj_GemUI.SetActive(false);
        obj_IngameUI.SetActive(false);
        ShowCloseButton();
    }

    public void HideDifficultiesScreen()
    {
        difficultyScreen.SetActive(false);
        obj_GemUI.SetActive(true);
        obj_IngameUI.SetActive(true);
    }

	public void ShowGeneratingLevelUI()
	{
		generatingLevelUI.SetActive(true);
	}

	public void HideGeneratingLevelUI()
	{
		generatingLevelUI.SetActive(false);
	}

	public void ShowCloseButton()
	{
		if(closeButton)
		{
			closeButton.SetActive(true);
		}
	}
	public void HideCloseButton()
	{
		if(closeButton)
		{
			closeButton.SetActive(false);
		}
	}

    // Timer
    public void ShowTimer()
    {
        obj_Timer.SetActive(true);
        // Stops tween group 8082, which SetTimer starts, so a timer shown again does not keep that
        // animation running before group 8080 plays.
        UIUtils.StopTweenGroup(obj_Timer, 8082, true);
        UIUtils.PlayTweenGroup(obj_Timer, 8080, true, true);
    }

    public void HideTimer(bool disable = false)
    {
        // When disable is true the object is turned off at once. When it is false, tween group
        // 8081 plays and the object stays active.
        if(disable)
        {
            obj_Timer.SetActive(false);
        }
        else
        {
            UIUtils.PlayTweenGroup(obj_Timer, 8081, true, true);
        }
    }

    public void SetTimer(float inTime)
    {
        int prevTime = -1;
        // The label holds the last whole number shown. If it cannot be parsed, TryParse sets
        // prevTime to 0.
        int.TryParse(lbl_TimerTime.text, out prevTime);
        // Rounds up, so 10.2 seconds shows 11 and 9.8 shows 10. Group 8082 plays only on the one
        // update where the display changes from 11 to 10.
        int time = Mathf.CeilToInt(inTime);
        lbl_TimerTime.text = time.ToString();
        if(time == 10 && prevTime == 11)
        {
            UIUtils.PlayTweenGroup(obj_Timer, 8082, true, true);
        }
    }

    public void UpdateDifficultyGiftIcons()
    {
        bool prevComplete = false;
        for(int i = 0; i < difficultyGiftIcons.Length; i++)
        {
            OverflowGameManager.Difficulty diff = EnumListAttribute.EnumIndexToValue(i, (OverflowGameManager.Difficulty)i);
            bool giftOpened = MiniGameUserData.Overflow.GetDifficultyCompleted(diff);
            // The Master button is shown only when Expert is completed. This works only if Expert
            // comes before Master in index order, because prevComplete is set when Expert is
            // visited.
            if(diff == OverflowGameManager.Difficulty.Expert)
            {
                prevComplete = giftOpened;
            }
            else if(diff == OverflowGameManager.Difficulty.Master)
            {
                obj_masterDifficultyButton.SetActive(prevComplete);
            }

            // Each difficulty shows exactly one of its two icons: opened once that difficulty is
            // completed, unopened until then.
            difficultyGiftIcons[i].openedIcon.SetActive(giftOpened);
            difficultyGiftIcons[i].unopenedIcon.SetActive(!giftOpened);
        }
    }
}

// =================================================================================================
//	END OF CLASS: OverflowUIManager
// =================================================================================================
}
