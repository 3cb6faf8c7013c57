/*
 * In-game HUD, reachable through a static instance that MAwake sets and OnDestroy clears. Reset
 * fills the level, difficulty, high score and border from the game manager. MUpdate refreshes
 * score and bug count each frame and eases the meter slider toward the manager's meter, driving
 * the firework effect from the slider value. Startup runs the opening sequence: on the first level
 * it holds until CloseInstructions is called, then shows Ready for two seconds and Go for one.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace MiniGames.PillBugs
{
	public class UI_PillBugs_HUD : MiniGameObject
	{
		public float sliderMeterSpeed = 1;
		public UISlider sliderMeter;
		public UILabel labelScore;
		public UILabel labelHighScore;
		public UILabel labelPillBugs;
		public UILabel labelLevel;
		public UILabel labelDifficulty;
		public UITexture border;
		public Color[] borderColors;
		public bool playFireworks;
		public GameObject btnClose;

		public UILabel labelInstructions;
		public UILabel labelReady;
		public UILabel labelGo;
		public ParticleSystem fxMeter;

		public GameObject howToPlay_iOS;
		public GameObject howToPlay_PCMAC;

		PillBugsGameManager gameManager;
		ParticleSystem.MainModule _fxMeterMain;

		bool _instructionsOpen;

		bool _gameStarted;
		public bool gameStarted
		{
			get{return _gameStarted;}
		}

		static UI_PillBugs_HUD _instance;

		public static UI_PillBugs_HUD instance
		{
			get{return _instance;}
		}

		public override void MAwake()
		{
			base.MAwake();

			_instance = this;
			gameManager = MiniGameBase<PillBugsGameManager, PillBugsGameData>.instance;
			_fxMeterMain = fxMeter.main;
		}

		public void Reset()
		{
			labelPillBugs.text = gameManager.pillBugs.ToString();
			labelLevel.text = gameManager.levelName;

			var diffKey = string.Empty;
			// The stored int is cast to the menu's enum; any other value leaves the key empty.
			switch( (UI_PillBugs_DifficultySelect.EDifficulty) gameManager.difficulty )
			{
				case( UI_PillBugs_DifficultySelect.EDifficulty.EASY ) : { diffKey = "17643"; } break;
				case( UI_PillBugs_DifficultySelect.EDifficulty.MEDIUM ) : { diffKey = "17641"; } break;
				case( UI_PillBugs_DifficultySelect.EDifficulty.HARD ) : { diffKey = "17642"; } break;
			}

			var diffStr = LocalizationChartData.GetString(diffKey);
			labelDifficulty.text = diffStr;

			labelHighScore.text = SharedUtils.FormatNumber(gameManager.highScore);
			sliderMeter.value = gameManager.meter;

			if(border != null)
			{
				// Border colours are indexed from level index 1, so level 1 takes borderColors[0].
				// Levels beyond the array keep the current colour.
				for(int i = 0; i < borderColors.Length; i++)
				{
					if(gameManager.levelIndex == (i + 1))
					{
						border.color = borderColors[i];
						break;
					}
				}
			}
		}

		void OnDestroy()
		{
			_instance = null;
		}

		public override void MUpdate()
		{
			base.MUpdate();

			// Bonus bugs are moved out of the bug count and into the score at their multiplier.
			// For example, 10 bugs with 2 bonus and multiplier 5 shows 8 bugs and the score plus
			// 10.
			int pillbugScore = gameManager.pillBugs - gameManager.countedBonusPillBugs;

			labelPillBugs.text = pillbugScore.ToString();

			int bonusScore = gameManager.countedBonusPillBugs * gameManager.bonusPillbugMultiplier;

			labelScore.text = SharedUtils.FormatNumber(gameManager.score + bonusScore);

			float delta = gameManager.meter - sliderMeter.value;
			// Min only caps upward movement; when the meter falls, delta is negative and the
			// slider drops to it at once.
			float toAdd = Mathf.Min(delta, sliderMeterSpeed * Time.deltaTime);

			sliderMeter.value = sliderMeter.value + toAdd;

			SharedUtils.SetActiveUI(btnClose, gameManager.playLevel);

			SharedUtils.SetActiveUI(fxMeter.gameObject, !gameManager.UI_Results.gameObject.activeSelf);
			// Particle lifetime follows the slider, from 0.1 seconds when empty to 1.1 seconds
			// when full.
			_fxMeterMain.startLifetime = sliderMeter.value + 0.1f; //keep the firework lit longer

			PlayFireworks();
		}

		float _priorSliderValue;
		void PlayFireworks()
		{
			// Fires only when the slider value has changed, so a steady meter doesn't retrigger.
			// The level-complete variant needs a full slider and no results screen showing.
			if(_priorSliderValue != sliderMeter.value)
			{
				bool playLevelComplete = (sliderMeter.value == 1.0f && !gameManager.UI_Results.gameObject.activeSelf);
				gameManager.PlayFireworks(playLevelComplete);

				_priorSliderValue = sliderMeter.value;
			}
		}

		public void BtnClicked_Close()
		{
			gameManager.PlayFireworks(false);

			if(!gameManager.IsPaused())
			{
				gameManager.Pause();
			}

			MiniGamePopupUIManager.PopupAlertChoiceRetryMenuX(null);
		}

		public IEnumerator Startup()
		{
			if(gameManager.levelOrder == 0)
			{
				//wait on rule instructions before starting game
				yield return new WaitForEndOfFrame();
				yield return StartCoroutine(WaitForInstructions());
			}

			yield return new WaitForEndOfFrame();

			PillBugsAudio.PlayReady();
			SharedUtils.SetActiveUI(labelReady.gameObject, true);

			yield return new WaitForSeconds(2);

			PillBugsAudio.PlayGo();
			SharedUtils.SetActiveUI(labelReady.gameObject, false);
			SharedUtils.SetActiveUI(labelGo.gameObject, true);

			yield return new WaitForSeconds(1);

			SharedUtils.SetActiveUI(labelGo.gameObject, false);
		}

		public void SpinLogo()
		{
			UIUtils.PlayTweenGroup(this.gameObject, 88, true, true, -1, false, -1,-1);
		}

		public void CloseInstructions()
		{
			_instructionsOpen = false;
		}

		IEnumerator WaitForInstructions()
		{
			PillBugsAudio.PlayReady();
			SharedUtils.SetActiveUI(labelInstructions.gameObject, true);

			float howToPlayTimer = 0;
			_instructionsOpen = true;

			while(_instructionsOpen)
			{
				// The timer starts at zero, so the how-to-play voice plays at once, then every
				// 3.333 seconds until the instructions are closed.
				howToPlayTimer -= Time.deltaTime;

				if(howToPlayTimer <= 0)
				{
					PillBugsAudio.PlayHowToPlay();
					howToPlayTimer += 3.333f;
				}

				yield return null;
			}

			PillBugsAudio.StopHowToPlay();
			SharedUtils.SetActiveUI(labelInstructions.gameObject, false);
		}
	}
}
