/*
 * Runs the hot cocoa mini-game as one coroutine that walks the player through cup, cocoa, first
 * topping and second topping, polling flags that the selection callbacks set. Between choices it
 * drives lights, sounds, animators, steam and pour effects; the lever position when cocoa is
 * chosen decides the temperature effect. After the last choice it ends the game, stores a packed
 * record of the choices and exits. Init resets the flags and effects, so RestartGame stops the
 * coroutine, hides the selectors, calls Init and starts again; the close button opens a quit popup
 * that pauses until answered.
 */
using UnityEngine;
using System.Collections;

namespace MiniGames.HotCocoaMachine
{
	public class HCMGameManager : MiniGameBase<HCMGameManager, HotCocoaData>
	{
		public HCMCup selectedCup;
		public HCMCupSelector cupSelector;
		public HCMCocoaSelector cocoaSelector;
		public HCMPrimaryToppingSelector toppingSelector1;
		public HCMSecondaryToppingSelector toppingSelector2;
		public HCMPourEffect pourEffect;
		public GameObject temperatureHotEffect;
		public GameObject temperatureWarmEffect;
		public GameObject topping1EffectCream;
		public GameObject topping1EffectMarshmallows;
		public GameObject[] cocoaSelections;
		public HCMLever lever;
		public HCMLights machineLights;
		public ParticleSystem steamWorkingFX;
		public ParticleSystem steamTemperatureFX;

		/// <summary>
		/// Set by the selection callbacks and polled by GameFlow; Init clears them so a restart
		/// waits for fresh choices.
		/// </summary>
		private bool _cupSelected = false;
		private bool _cocoaSelected = false;
		private bool _topping1Selected = false;
		private bool _topping2Selected = false;

		private HCMCocoaSelector.CocoaType _cocoaSelection;
		private HCMPrimaryToppingSelector.PrimaryToppingType _primaryToppingSelection;

		private HCMSecondaryToppingSelector.SecondaryToppingType _secondaryToppingSelection;

		public Animator cocoaMachineAnimator;
		public Animator liquidAnimator;
		public GameObject toppings2Parent;
		public TweenPosition finalSelectionTween;
		public GameObject enjoyText;
		public GameObject closeButton;

		/// <summary>
		/// Tween group ids passed to UIUtils.PlayTweenGroup for the quit popup's in and out
		/// animations.
		/// </summary>
		public int popup_QuitConfirmationTweenIn = 3;
		public int popup_QuitConfirmationTweenOut = 4;
		public GameObject popup_QuitConfirmation;

		/// <summary>
		/// Second-topping objects for each first topping, indexed by SecondaryToppingType.
		/// </summary>
		public GameObject[] secondaryToppingsCream = null;
		public GameObject[] secondaryToppingsMarshmallows = null;

		// -------------------------------------------------
		public override void MStart ()
		{
			base.MStart ();

			Init ();
		}

		// -------------------------------------------------
		public override void MOnDestroy ()
		{
			base.MOnDestroy ();
		}

		// -------------------------------------------------
		private void Init()
		{
			selectedCup.gameObject.SetActive (false);
			_cupSelected = false;
			_cocoaSelected = false;
			_topping1Selected = false;
			_topping2Selected = false;
			temperatureHotEffect.SetActive (false);
			temperatureWarmEffect.SetActive (false);
			topping1EffectCream.SetActive (false);
			topping1EffectMarshmallows.SetActive (false);
			_primaryToppingSelection = HCMPrimaryToppingSelector.PrimaryToppingType.WhipCream;
			liquidAnimator.gameObject.SetActive (false);
			toppings2Parent.SetActive (false);
			enjoyText.SetActive (false);

			if (steamWorkingFX != null)
			{
				steamWorkingFX.gameObject.SetActive (false);
			}

			if (steamTemperatureFX != null)
			{
				// The steam object stays active but stopped and cleared, ready to Play when the
				// lever moves.
				steamTemperatureFX.gameObject.SetActive (true);
				steamTemperatureFX.Stop ();
				steamTemperatureFX.Clear ();
			}

			ShowCloseButton ();
		}

		// -------------------------------------------------
		protected override void StartGame ()
		{
			base.StartGame ();

			StartCoroutine (GameFlow ());
		}

		// -------------------------------------------------
		IEnumerator GameFlow()
		{
			// Slots 0 to 3 receive the cup, cocoa, first topping and combined second-topping
			// indices.
			int[] choicesForEmote = new int[5];

			if (machineLights != null)
			{
				machineLights.sequence = HCMLights.LightSequence.None;
				machineLights.showLeverLight = false;
			}

			yield return new WaitForSeconds (0.5f);

			cupSelector.Show ();

			// Polls each frame until CupSelected runs.
			while (!_cupSelected)
			{
				yield return null;
			}

			choicesForEmote[0] = cupSelector.GetChoiceIndexForEmote();

			if (machineLights != null)
			{
				machineLights.UpdateSelectedCup ();
			}
			
			yield return new WaitForSeconds (1f);

			if (machineLights != null)
			{
				machineLights.MainLightOn();
			}
			HCMAudio.PlayPowerOn();
			yield return new WaitForSeconds (1f);

			cocoaSelector.Show ();

			HCMAudio.PlayBeverageOption();

			yield return new WaitForSeconds (0.25f);

			if (machineLights != null)
			{
				machineLights.sequence = HCMLights.LightSequence.Four;
				machineLights.showLeverLight = true;
			}

			int lastLeverState = lever.LeverState;
			float temperatureFXTimer = 0f;

			// While waiting for cocoa, any lever change plays steam for half a second; the timer
			// keeps counting below zero and Stop is called on every frame it is not positive.
			while (!_cocoaSelected)
			{
				yield return null;

				if (lever.LeverState != lastLeverState)
				{
					HCMAudio.PlaySteam ();

					temperatureFXTimer = 0.5f;
					steamTemperatureFX.Play ();
				}

				temperatureFXTimer -= Time.deltaTime;

				if (temperatureFXTimer <= 0f)
				{
					steamTemperatureFX.Stop ();
				}

				lastLeverState = lever.LeverState;
			}

			choicesForEmote[1] = (int)_cocoaSelection;

			if (machineLights != null)
			{
				machineLights.sequence = HCMLights.LightSequence.Three;
				machineLights.showLeverLight = false;
			}

			yield return new WaitForSeconds (0.5f);

			HCMAudio.PlayBeveragePour();

			cocoaMachineAnimator.SetBool("Working", true);

			if (steamWorkingFX != null)
			{
				steamWorkingFX.gameObject.SetActive (true);
			}

			yield return new WaitForSeconds (1f);

			liquidAnimator.gameObject.SetActive (true);
			// The liquid animation picks its clip from cup type and cocoa type.
			liquidAnimator.SetInteger ("CupType", selectedCup.cupType);
			liquidAnimator.SetInteger ("CocoaType", (int)_cocoaSelection);

			pourEffect.StartPour ((int)_cocoaSelection);

			yield return new WaitForSeconds (1f);


			cocoaMachineAnimator.SetBool("Working", false);

			pourEffect.StopPour ();

			// State 0 shows the hot effect, 1 the warm effect, 2 neither.
			if (lever.LeverState == 0)
			{
				temperatureHotEffect.SetActive(true);
			}
			else if (lever.LeverState == 1)
			{
				temperatureWarmEffect.SetActive (true);
			}

			yield return new WaitForSeconds (0.5f);

			toppingSelector1.Show();

			HCMAudio.PlayWhipMarshOption();

			while (!_topping1Selected)
			{
				yield return null;
			}

			choicesForEmote[2] = (int)_primaryToppingSelection;

			if (machineLights != null)
			{
				machineLights.sequence = HCMLights.LightSequence.Four;
			}

			// topping 1 selected
			if (_primaryToppingSelection == HCMPrimaryToppingSelector.PrimaryToppingType.WhipCream)
			{
				topping1EffectCream.SetActive (true);
			}
			else
			{
				topping1EffectMarshmallows.SetActive (true);
			}

			toppingSelector2.Show ();

			while (!_topping2Selected)
			{
				yield return null;
			}

			int topping2Index = (int)_secondaryToppingSelection;

			// Packs both toppings into one index: the first four second toppings pair with each
			// first topping for 0 to 7 (CinnamonDust 3 with Marshmallow gives 3*2+1 = 7); the two
			// stick toppings ignore the first topping and map to 8 and 9.
			if (topping2Index < 4)
			{
				topping2Index *= 2;
				if (_primaryToppingSelection == HCMPrimaryToppingSelector.PrimaryToppingType.Marshmallow)
				{
					topping2Index++;
				}
			}
			else
			{
				topping2Index += 4;
			}

			choicesForEmote[3] = topping2Index;

			if (machineLights != null)
			{
				machineLights.sequence = HCMLights.LightSequence.Three;
			}

			toppings2Parent.SetActive (true);

			// Only the chosen entry in the list for the chosen first topping is shown.
			GameObject[] toppingList = _primaryToppingSelection == HCMPrimaryToppingSelector.PrimaryToppingType.WhipCream ? secondaryToppingsCream : secondaryToppingsMarshmallows;

			for (int a = 0; a < toppingList.Length; ++a)
			{
				toppingList[a].SetActive(a == (int)_secondaryToppingSelection);
			}

			HideCloseButton ();

			// The coroutine keeps running after GameOver to play the final tween, store the
			// choices and exit 2.5 seconds later.
			GameOver (EWinCondition.NOT_AVAILABLE);
			HCMAudio.PlayEnjoy ();

			yield return new WaitForSeconds (0.25f);

			finalSelectionTween.PlayForward ();
			enjoyText.SetActive (true);

			// SharedUtils packs the choice array into one integer, stored as text under a fixed
			// key.
			int emoteData = SharedUtils.GetIntFromPersistentEmoteIndices (choicesForEmote);
			SetPersistentEmote ("3578", emoteData.ToString ());

			yield return new WaitForSeconds (2.5f);

			ExitGame ();
		}

		// -------------------------------------------------
		public override void ExitGame ()
		{
			base.ExitGame ();
		}

		// -------------------------------------------------
		public void CupSelected(int inCupIndex, int inColorIndex)
		{
			_cupSelected = true;
			selectedCup.gameObject.SetActive (true);
			selectedCup.cupType = inCupIndex;
			selectedCup.cupColorIndex = inColorIndex;
			selectedCup.UpdateCupGraphics ();
		}

		// -------------------------------------------------
		public void CocoaSelected(HCMCocoaSelector.CocoaType inCocoaType)
		{
			_cocoaSelected = true;
			_cocoaSelection = inCocoaType;
			// The enum value is the array index, so only the chosen cocoa's display object stays
			// active.
			for (int a = 0; a < cocoaSelections.Length; ++a)
			{
				cocoaSelections [a].SetActive (a == (int)inCocoaType);
			}

			HCMAudio.PlayBeverageSelect();
		}

		// -------------------------------------------------
		public void Topping1Selected(HCMPrimaryToppingSelector.PrimaryToppingType inToppingType)
		{
			_topping1Selected = true;
			_primaryToppingSelection = inToppingType;

			if (inToppingType == HCMPrimaryToppingSelector.PrimaryToppingType.WhipCream)
			{
				HCMAudio.PlayWhipCream();
			}
			else
			{
				HCMAudio.PlayMarshmallow();
			}
		}

		// -------------------------------------------------
		public void Topping2Selected(HCMSecondaryToppingSelector.SecondaryToppingType inToppingType)
		{
			_topping2Selected = true;
			_secondaryToppingSelection = inToppingType;
		}

		// -------------------------------------------------
		public void BtnClicked_TryClose()
		{
			// The close button hides itself, shows the quit popup and pauses only if not already
			// paused.
			HideCloseButton ();
			ShowQuitConfirmation ();

			if (!IsPaused ())
			{
				Pause ();
			}
		}

		// -------------------------------------------------
		public void HideCloseButton()
		{
			if (closeButton != null)
			{
				closeButton.SetActive(false);
			}
		}

		// -------------------------------------------------
		public void ShowCloseButton()
		{
			if (closeButton != null)
			{
				closeButton.SetActive(true);
			}
		}

		// -------------------------------------------------
		public void RestartGame()
		{
			// Stopping coroutines first ends GameFlow wherever it waits, so the old run cannot go
			// on after Init clears the flags.
			StopAllCoroutines ();

			cocoaMachineAnimator.SetBool ("Working", false);

			cupSelector.Restart ();
			cocoaSelector.Hide ();
			toppingSelector1.Hide ();
			toppingSelector2.Hide ();
			machineLights.Restart ();

			Init ();

			StartGame ();
		}


		// ------------------------------------------------------
		public void ShowQuitConfirmation()
		{
			popup_QuitConfirmation.SetActive(true);
			UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn, true);
		}
		// -------------------------------------------------
		public void HideQuitConfirmation()
		{
			UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenOut, true);
		}

		// ------------------------------------------------------
		public void BtnClicked_QuitConfirmationYes()
		{
			UnPause();
			ExitGame();
		}
		// ------------------------------------------------------
		public void BtnClicked_QuitConfirmationNo()
		{
			// Resumes play: unpauses, brings back the close button hidden by BtnClicked_TryClose
			// and slides the popup out.
			UnPause();
			ShowCloseButton ();
			HideQuitConfirmation();
		}
		// ------------------------------------------------------
		public void BtnClicked_QuitConfirmationRestart()
		{
			// Unpauses before restarting, since opening the popup paused the game.
			UnPause();
			RestartGame();
			HideQuitConfirmation();
		}
	}
}
