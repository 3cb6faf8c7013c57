/*
 * Drives the match-3 HUD and its popup screens: the game manager calls the Show, Hide and Set
 * methods to switch screens and push level, gem, health and power values, while the button
 * callbacks here pass player choices back to the game manager. Start fetches the game reference
 * from the shared singleton, and every method that touches the game depends on Start having run
 * first. A screen is shown by activating its object and playing its tween group on this object,
 * and hidden by deactivating it. Flash-up labels are cloned from template objects, parented here
 * and set to destroy themselves. The how-to-play loop runs as a coroutine tied to the difficulty
 * screen.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using MiniGames;
using MiniGames.Match3;

public class Match3UIManager : MonoBehaviour {

	public UIRoot uiRoot = null;
	public Camera uiCamera = null;
	// Game instance - for access to top-level info:
	private Match3GameManager _game = null;
	
	[HeaderAttribute("HUD")]
	public GameObject levelHeader = null;
	public UILabel levelText = null;
	/// <summary>
	/// Applied to the level header each time ShowHudScreen runs, so a change takes effect at the
	/// next HUD show.
	/// </summary>
	public bool showLevelText = true;	// Used to whether the level text should be shown, detemined by FOV checks in the game manager.
	public UILabel gemText = null;
	public HealthBar playerHealthBar = null;		// Character's health / attribute bar.
	public PowerMeterSwitcher playerPowerMeterSwitcher = null;

	/// <summary>
	/// The three flash-up fields are templates: each flash-up shows an instantiated copy, not the
	/// referenced object.
	/// </summary>
	public UILabel_Flashup healthLossFlashUp = null;	// Flash up for when a phantom attacks the player
	public UILabel_Flashup healthGainFlashUp = null;	// Flash up for healthing the player
	public UILabel_Flashup gemFlashup = null;	// Flash up for gaining gems

	[HeaderAttribute("Screens")]
	public GameObject hudScreen = null;
	/// <summary>
	/// Each TweenGroup value is the group id passed to UIUtils.PlayTweenGroup on this object when
	/// the matching screen is shown.
	/// </summary>
	public int hudScreenTweenGroup = 0;
	public GameObject difficultySelectScreen = null;
	public int difficultySelectScreenTweenGroup = 0;
	public GameObject resultsScreen = null;
	public int resultsScreenTweenGroup = 0;
    public GameObject customRetryScreen = null;
    public int customRetryScreenTweenGroup = 0;
    public GameObject confirmQuitScreen = null;
    public int confirmQuitScreenTweenGroup = 0;

    [HeaderAttribute("How to Play - NotP")]
    public int howToPlayTweenGroup = 0;
    /// <summary>
    /// These three times are seconds from the start of each how-to-play pass, and HowToPlay waits
    /// for their differences; for example, a duration of 6, a select time of 2 and a collect time
    /// of 4 give waits of 2, 2 and 2 seconds per pass.
    /// </summary>
    public float howToPlayTweenDuration;
    public float howToPlayTilesSelectedAudioTime;
    public float howToPlayTilesCollectedAudioTime;
    /// <summary>
    /// Handle of the running HowToPlay loop, kept so HideDifficultyScreen can stop it.
    /// </summary>
    private Coroutine _howToPlayCoroutine = null;

	// Button callbacks
	void Start () {
		_game = MiniGameBase<Match3GameManager, Match3Data>.instance;
	}
	public void BtnClicked_Close()
	{
		_game.UnPause();
		_game.ExitGame();
	}

    /// <summary>
    /// Pauses only when not already paused; BtnClicked_TryCloseCancel unpauses without checking.
    /// </summary>
    public void BtnClicked_TryClose() {
        ShowConfirmQuitScreen();
        if (!_game.IsPaused()) {
            _game.Pause();
        }
    }

    public void BtnClicked_TryCloseCancel() {
        _game.UnPause();
        HideConfirmQuitScreen();
    }

	/// <summary>
	/// Example: a button named "Level 3" parses to 3 and loads level index 2. A name with no space,
	/// a trailing space or a non-numeric suffix only hides the screen and loads nothing.
	/// </summary>
	public void BtnClicked_LevelSelect(string inButtonName)
	{
		HideDifficultyScreen();

		// The button name ends with a space followed by the 1-based level number.
		int resultLevelNumber = 0;

		int valueStart = inButtonName.LastIndexOf(" ");
		if(valueStart >= 0 && (valueStart+1) < inButtonName.Length) {
			string resultString = inButtonName.Substring(valueStart + 1);
			if(int.TryParse(resultString, out resultLevelNumber)) {
				_game.GoToLevel(resultLevelNumber - 1);
			}
		}

	}

	public void BtnClicked_RandomLevelSelect()
	{
		HideDifficultyScreen();
		_game.GoToRandomLevel();
	}

	public void BtnClicked_Retry()
	{
		HideAllScreens();
		_game.RestartLevel();
	}

	/// <summary>
	/// The confirm-quit screen is not hidden here.
	/// </summary>
	public void  HideAllScreens() {
		HideHudScreen();
		HideDifficultyScreen();
		HideResultsScreen();
        HideCustomRetryScreen();
	}

	// Show / Hide Screens
	public void ShowDifficultyScreen()
	{
		if(difficultySelectScreen) {
			difficultySelectScreen.SetActive(true);
			UIUtils.PlayTweenGroup(gameObject, difficultySelectScreenTweenGroup, true, true);

            // In _game.nightOfThePhantomsMode the difficulty screen also plays the tutorial popup
            // sound and starts the looping how-to-play sequence.
            if (_game.nightOfThePhantomsMode) {
                Match3Audio.PlayTutorialPopup();
                
                _howToPlayCoroutine = StartCoroutine(HowToPlay());
            }
		}
	}

	public void HideDifficultyScreen()
	{
		if(difficultySelectScreen)
			difficultySelectScreen.SetActive(false);

        // Stopping the loop and both tutorial sounds here keeps them from running after the screen
        // closes.
        if (_howToPlayCoroutine != null) {
            StopCoroutine(_howToPlayCoroutine);
        }

        Match3Audio.StopTutorialTileSelect();
        Match3Audio.StopTutorialTileCollect();
	}

    /// <summary>
    /// Repeats while the difficulty screen stays active: it replays the tween, fires the select and
    /// collect sounds at their offsets, then waits out the rest of the tween duration. The active
    /// check runs only at the top of each pass, which is why HideDifficultyScreen also stops the
    /// coroutine directly.
    /// </summary>
    IEnumerator HowToPlay () {
        while (difficultySelectScreen != null && difficultySelectScreen.activeSelf) {
            UIUtils.PlayTweenGroup(gameObject, howToPlayTweenGroup, true, true);
            
            yield return new WaitForSeconds(howToPlayTilesSelectedAudioTime);
            Match3Audio.PlayTutorialTileSelect();

            yield return new WaitForSeconds(howToPlayTilesCollectedAudioTime - howToPlayTilesSelectedAudioTime);
            Match3Audio.PlayTutorialTileCollect();

            yield return new WaitForSeconds(howToPlayTweenDuration - howToPlayTilesCollectedAudioTime);
        }
    }

	public void ShowHudScreen()
	{
		if(hudScreen) {
			// The level header follows showLevelText before the HUD becomes active.
			levelHeader.SetActive(showLevelText);
			hudScreen.SetActive(true);
			UIUtils.PlayTweenGroup(gameObject, hudScreenTweenGroup, true, true);
		}
	}

	public void HideHudScreen()
	{
		if(hudScreen)
			hudScreen.SetActive(false);
	}

	public void ShowResultsScreen()
	{
		if(resultsScreen) {
			resultsScreen.SetActive(true);
			UIUtils.PlayTweenGroup(gameObject, resultsScreenTweenGroup, true, true);
		}
	}

	public void HideResultsScreen()
	{
		if(resultsScreen)
			resultsScreen.SetActive(false);
	}

    public void ShowCustomRetryScreen() {
        if(customRetryScreen) {
            customRetryScreen.SetActive(true);
            UIUtils.PlayTweenGroup(gameObject, customRetryScreenTweenGroup, true, true);
            Match3Audio.PlayRetryPopup();
        }
    }

    public void HideCustomRetryScreen() {
        if(customRetryScreen) {
            customRetryScreen.SetActive(false);
        }
    }

    public void ShowConfirmQuitScreen() {
        if(confirmQuitScreen) {
            confirmQuitScreen.SetActive(true);
            UIUtils.PlayTweenGroup(gameObject, confirmQuitScreenTweenGroup, true, true);
            Match3Audio.PlayRetryPopup();
        }
    }

    public void HideConfirmQuitScreen() {
        if(confirmQuitScreen) {
            confirmQuitScreen.SetActive(false);
        }
    }

	// Update Hud UI
	public void SetCurrentLevelText(int inLevel)
	{
		if(levelText) {

			var format = LocalizationChartData.GetString("27082");
            // inLevel is zero-based, and the localized format receives inLevel + 1, so level index
            // 0 is shown as 1.
            levelText.text = string.Format(format, inLevel + 1);
		}
	}

	public void SetCurrentGemText(int inGemCount)
	{
		if(gemText) {
			gemText.text = inGemCount.ToString();
		}
	}

    public void SetPlayerName(string inName) {
        if(playerHealthBar) {
            playerHealthBar.SetName(inName);
        }
    }

    public void SetPlayerHealth(float inHealth) {
        if(playerHealthBar) {
            playerHealthBar.SetHealth(inHealth);
        }
    }

    public void SetPlayerPowerUpMeter(int inAmount, int inTotal, bool doPowerUpTween) {
        if(playerHealthBar) {
            playerHealthBar.SetPowerBar(inAmount, inTotal, doPowerUpTween);
        }
    }

    /// <summary>
    /// A positive inHealth uses the gain template with a "+" prefix and no delay. Zero or a
    /// negative value uses the loss template, relies on the number's own minus sign and waits 0.85
    /// seconds. For example, -37.6 shows "-38" after 0.85 seconds, and 100 shows "+100" at once.
    /// </summary>
    public void ShowHealthFlashUp(float inHealth, Vector3 inPosition, bool inDoSfx) {
        UILabel_Flashup usedFlashup = null;
        string text;
        float delay = 0.0f;

        if(inHealth > 0) {
            usedFlashup = healthGainFlashUp;
            text = "+";

        }else {
            usedFlashup = healthLossFlashUp;
            text = string.Empty;
            delay = 0.85f;
        }

        if(usedFlashup) {
            GameObject newFlashupObj = GameObject.Instantiate(usedFlashup.gameObject) as GameObject;
            // The clone sits under this UI object at unit scale.
            newFlashupObj.transform.parent = transform;
            newFlashupObj.transform.localScale = Vector3.one;

            UILabel_Flashup  newFlashup = newFlashupObj.GetComponent<UILabel_Flashup>();
            if(newFlashup) {
                newFlashup.gameCamera = _game.gameCamera;
                newFlashup.autoDestruct = true;

                // The display position is moved half a unit along x before the label shows.
                inPosition.x += 0.5f;
                text += Mathf.RoundToInt(inHealth).ToString();

                StartCoroutine(DelayFlashup(newFlashup, text, inPosition, delay, inDoSfx));
            }
        }
    }

    /// <summary>
    /// The label is checked again after the wait, because it may have been destroyed in the
    /// meantime; the sound plays only when the label is shown.
    /// </summary>
    IEnumerator DelayFlashup(UILabel_Flashup inFlashup, string inText, Vector3 inPosition, float inDelay, bool inDoSfx) {
        yield return new WaitForSeconds(inDelay);
        if(inFlashup) {
            inFlashup.ShowFlashup(inText, inPosition);
            if(inDoSfx) {
                Match3Audio.PlayEnemyHealthFlashup();
            }
        }
    }

	/// <summary>
	/// Uses the same cloning as the health flash-up, but the label shows at once with no offset or
	/// sound; the gem count is rounded, so 3.4 shows "+3".
	/// </summary>
	public void ShowGemFlashup(float inGems, Vector3 inPosition) {
        if (gemFlashup == null)
        {
            return;
        }
		GameObject    newFlashupObj = Instantiate(gemFlashup.gameObject) as GameObject;
		newFlashupObj.transform.parent = transform;
		newFlashupObj.transform.localScale = Vector3.one;

		UILabel_Flashup  newFlashup = newFlashupObj.GetComponent<UILabel_Flashup>();
		if(newFlashup) {
			newFlashup.gameCamera = _game.gameCamera;

			string text = "+" + Mathf.RoundToInt(inGems).ToString();

			newFlashup.autoDestruct = true;
			newFlashup.ShowFlashup(text, inPosition);
		}
	}
	
    public void SetPowerUpTile(BoardTileType inPowerUpType) {
        if(playerPowerMeterSwitcher) {
            playerPowerMeterSwitcher.SetPowerMeter(inPowerUpType);
        }
    }

}
