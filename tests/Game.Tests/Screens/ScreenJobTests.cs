/*
 * Opens the game's screens through the program's own code on a booted screen world. The tests
 * check HUD buttons, the popup queue, saved settings and scene changes. The constructor boots a
 * fresh world for every test and Dispose leaves it. Windows are reached by prefab ID through the
 * window manager, and ScreenWorld.WaitOpen runs frames until the window is open. OpenGate and
 * DropChoice drive the parent gate: open it from settings, then drag the right or a wrong answer
 * onto its answer label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENSANOR.NGUI;
using GameStart;
using UnityEngine;
using Xunit;

namespace Game.Tests.Screens
{
	/// <summary>
	/// The screens through the program's own code: each opens through the window
	/// manager by its prefab id, on a blank root when its prefab is missing.
	/// </summary>
	public class ScreenJobTests : IDisposable
	{
		public ScreenJobTests()
		{
			ScreenWorld.Boot();
		}

		public void Dispose()
		{
			ScreenWorld.Leave();
		}

		[Fact]
		public void HudButtonsOpenTheirWindowsAndBackClosesTheTop()
		{
			Assert.NotNull(UI_HUD.instance);

			UI_HUD.instance.BtnClicked_Settings();
			UI_Settings settings = ScreenWorld.WaitOpen<UI_Settings>("UI_Window_Settings");
			Assert.NotNull(settings);

			UI_HUD.instance.BtnClicked_Games();
			UI_Window_Games games = ScreenWorld.WaitOpen<UI_Window_Games>("UI_Window_Games");
			Assert.NotNull(games);

			// Escape closes only the top window, games, and leaves settings open beneath it.
			Input.TapKey(KeyCode.Escape);
			Player.Run(5);
			Assert.False(games.IsOpen);
			Assert.True(settings.IsOpen);
		}

		[Fact]
		public void PopupQueueShowsOkYesNoAndNeedGemsOneAtATimeInOrder()
		{
			List<string> answers = new List<string>();
			AJPWWindowManager.QueuePopupOK("first", "t1", b => answers.Add("ok:" + b));
			AJPWWindowManager.QueuePopupYesNo("second", "t2", b => answers.Add("yn:" + b));
			AJPWWindowManager.QueuePopupNeedGems("third", "t3");

			UIPopup ok = ScreenWorld.WaitOpen<UIPopup>("UI_Popup_OK");
			Assert.Equal("first", ok.Message);
			// Only one popup shows at a time, so the yes/no waits in the queue until the OK is
			// answered.
			Assert.Null(AJPWWindowManager.GetWindow("UI_Popup_YesNo"));

			ScreenWorld.Click(ok, "btn_ok");
			UIPopup yesNo = ScreenWorld.WaitOpen<UIPopup>("UI_Popup_YesNo");
			Assert.Equal("second", yesNo.Message);
			Assert.Null(AJPWWindowManager.GetWindow<UI_Popup_NeedGems>("UI_Popup_NeedGems"));

			ScreenWorld.Click(yesNo, "btn_no");
			UI_Popup_NeedGems needGems = ScreenWorld.WaitOpen<UI_Popup_NeedGems>("UI_Popup_NeedGems");
			Assert.Equal("third", needGems.Message);
			// Each callback gets the name of the button that closed its popup. The need-gems popup
			// was queued without a callback, so it adds nothing.
			Assert.Equal(new[] { "ok:btn_ok", "yn:btn_no" }, answers);
		}

		[Fact]
		public void SettingsTogglesAndVolumesAreSavedAndReadBack()
		{
			UI_Settings settings = ScreenWorld.Open<UI_Settings>("UI_Window_Settings");
			settings.BtnClicked_ToggleBuddyRequestsOff();
			settings.BtnClicked_ToggleGameInvitesOff();
			settings.sliderMusic.value = 0.25f;
			settings.sliderFX.value = 0.5f;
			// Frames run before and after closing so the changes are applied before the checks
			// read them.
			Player.Run(2);
			settings.BtnClicked_Close();
			Player.Run(30);

			Assert.False(UserInfo.Me.AllowBuddyRequests);
			Assert.False(UserInfo.Me.AllowGameInvites);
			Assert.Equal(0.25f, CoreManagerBase<CoreAudioManager>.coreInstance.MusicVolume, 3);
			Assert.Equal(0.5f, CoreManagerBase<CoreAudioManager>.coreInstance.SoundVolume, 3);

			// The reopened window must read the saved values back into its slider and its toggle
			// groups.
			settings = ScreenWorld.Open<UI_Settings>("UI_Window_Settings");
			Player.Run(2);
			Assert.Equal(0.25f, settings.sliderMusic.value, 3);
			Assert.False(settings.groupBuddyRequestsOn.activeSelf);
			Assert.True(settings.groupBuddyRequestsOff.activeSelf);
		}

		[Fact]
		public void ParentGateKeepsTheLinkClosedOnAWrongAnswerAndOpensItOnTheRightOne()
		{
			// The gate's labels, its grid of choices, the drag of a choice and the popup's button
			// all run through the widget library.
			UI_Window_ParentChallenge gate = OpenGate();
			// The five choices must sit at five different positions in the grid.
			Assert.Equal(5, gate.gridChoices.GetComponentsInChildren<UI_ParentChallengeItem>().Select(c => c.transform.localPosition).Distinct().Count());
			DropChoice(gate, false);
			// ScreenWorld.Logs records OpenURL calls, and a wrong answer must not produce one.
			Assert.DoesNotContain(ScreenWorld.Logs, l => l.StartsWith("OpenURL"));
			ScreenWorld.Click(ScreenWorld.WaitOpen<UIPopup>("UI_Popup_OK"), "btn_ok");
			Player.Run(5);
			// gate != null uses Unity's null check, so a destroyed gate passes as well as a closed
			// one.
			Assert.False(gate != null && gate.IsOpen);

			DropChoice(OpenGate(), true);
			Assert.Contains(ScreenWorld.Logs, l => l.StartsWith("OpenURL"));
		}

		static UI_Window_ParentChallenge OpenGate()
		{
			ScreenWorld.Open<UI_Settings>("UI_Window_Settings").BtnClicked_PrivacyPolicy();
			return ScreenWorld.WaitOpen<UI_Window_ParentChallenge>("UI_Window_ParentChallenge");
		}

		/// <summary>Drags the right (or a wrong) choice onto the answer slot, the prefab's drop target.</summary>
		static void DropChoice(UI_Window_ParentChallenge inGate, bool inRight)
		{
			// The right answer is the product of the two labelled numbers; for example, 6 and 7
			// give 42.
			string answer = (int.Parse(inGate.labelNum1.text) * int.Parse(inGate.labelNum2.text)).ToString();
			GameObject slot = inGate.labelAnswer.gameObject;
			// Picks the first choice whose text equals the product when inRight is true, or
			// differs from it when inRight is false.
			UI_ParentChallengeItem choice = inGate.gridChoices.GetComponentsInChildren<UI_ParentChallengeItem>().First(c => (c.label.text == answer) == inRight);
			// Drags the choice 120 units up, with the answer label as the drop target.
			UICamera.Drag(choice.gameObject, new Vector2(0f, 120f), slot);
			Player.Run(5);
		}

		[Fact]
		public void TheHudsLanguageButtonIsAnsweredAndTheGameStartsAgainAtTheLoginMenu()
		{
			UI_HUD.instance.BtnClicked_BackToOriginLanguage();
			// Passes once the HUD is either gone or closed as the game restarts, within 600
			// frames.
			Assert.True(Player.RunUntil(() => UI_HUD.instance == null || !UI_HUD.instance.IsOpen, 600));
			ScreenWorld.WaitOpen<UI_Window_Account_Login>(UIWindowId.Login);
			// The game comes back to the room it left.
			Assert.Equal("TownCenter", NetworkManager.AutoLoginRoomName);
		}

		[Fact]
		public void TheCurrencyBarsSapphiresAndTicketsOpenTheirNeedPopupsAndGetTicketsGoesToTheCarnival()
		{
			UI_HUD.instance.currency.BtnCLicked_Sapphires();
			UI_Popup_NeedSapphires sapphires = ScreenWorld.WaitOpen<UI_Popup_NeedSapphires>("UI_Popup_NeedSapphires");
			// The bonus of the smallest sapphire offer (IAPChartData 36748).
			Assert.Equal("+" + IAPChartData.GetDefWithDefID("36748").sapphires, sapphires.labelSapphireBonus.text);
			sapphires.Close();

			UI_HUD.instance.currency.BtnClicked_Tickets();
			ScreenWorld.WaitOpen<UI_Popup_NeedTickets>("UI_Popup_NeedTickets").BtnCLicked_GetTickets();
			// Get Tickets loads level 37842, and the test waits for loading to end.
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "37842" && !CoreLoadingManager.IsLoading, 600));
		}

		[Fact]
		public void TheLoadingScreenShowsATipWhileAGameLoads()
		{
			UI_HUD.instance.BtnClicked_Games();
			ScreenWorld.WaitOpen<UI_Window_Games>("UI_Window_Games");
			UI_Btn_MiniGame tile = null;
			Assert.True(Player.RunUntil(() => (tile = UnityEngine.Object.FindObjectOfType<UI_Btn_MiniGame>()) != null, 300));
			tile.BtnClicked_PlayGame();
			// The tips are the localized texts of loading def 20594, and any one of them on the
			// loading label passes.
			List<string> tips = LoadingChartData.GetDefWithDefID("20594").localizationRef.ConvertAll(LocalizationChartData.GetString);
			Assert.True(Player.RunUntil(() => tips.Contains(UI_Loading.instance.labelBody.text), 300));
		}

		[Fact]
		public void InADevelopmentBuildTheDebugMenuShowsAndHidesWithTheHudsButtonsAndItsSoundMixerListsACategorysSoundsAndItsSliderSetsTheVolumeTheyPlayAt()
		{
			// The debug menu of the main scene, shown by its holder in a development build.
			Scenes.DevMode = true;
			// DevMode is switched back off in finally even if Boot throws, so other tests start in
			// a normal build.
			try
			{
				ScreenWorld.Boot();
			}
			finally
			{
				Scenes.DevMode = false;
			}
			UI_Debug debug = UI_Debug.instance;
			Assert.True(debug != null && debug.gameObject.activeInHierarchy);
			debug.BtnCLicked_HUDOFF();
			Assert.False(debug.groupOnOff.activeSelf);
			// Hiding the debug menu shows the HUD's debug button group, whose DebugShowUI brings
			// the menu back.
			Assert.True(UI_HUD.instance.groupDebugHUDOn.activeSelf);
			UI_HUD.instance.DebugShowUI();
			Assert.True(debug.groupOnOff.activeSelf);

			UI_Window_SoundMixer mixer = debug.soundMixer.GetComponent<UI_Window_SoundMixer>();
			debug.BtnClicked_SoundMixer();
			Player.Run(3);
			// Before a category is picked, the mixer has one slider per audio def in the chart.
			Assert.Equal(ChartDataObject<AudioDef, AudioChartData>.instance.defList.Count, mixer.Sliders.Count);

			// The SFX category lists only its sounds.
			UICamera.Click(mixer.categories.SortButtons.First(b => b.id == "SFX").gameObject);
			Player.Run(3);
			// Assert.Single requires the SFX category to list exactly one sound.
			UI_SoundSlider sfx = Assert.Single(mixer.Sliders);
			AudioDef def = sfx.audioDef;
			Assert.Equal("SFX", def.runtimeCategoryDef.defName);
			float chartVolume = def.volume;
			try
			{
				// The prefab's slider calls the mixer's handler when it moves; the sound then plays at
				// its new volume.
				sfx.slider.value = 0.5f;
				sfx.BtnClicked_Play();
				RuntimeAudioObject played = AudioManager.instance.GetActiveAudioObjectsWithDefID(def.defID).Single();
				// The played volume is slider value × category volume × the manager's sound
				// volume. For example, 0.5 × a category at 0.8 × a sound volume of 1.0 gives 0.4.
				Assert.Equal(0.5f * def.runtimeCategoryDef.volume * AudioManager.instance.SoundVolume, played.audioSource.volume, 3);
			}
			finally
			{
				// The slider wrote into the shared chart def, so its chart volume is restored for
				// later tests.
				def.volume = chartVolume;
			}

			// The smoke menu: a wrong press starts the sequence again; the whole sequence
			// (GlobalChartData 20597) opens its developer login window.
			UI_SmokeMenu smoke = UnityEngine.Object.FindObjectOfType<UI_SmokeMenu>();
			// Presses 1 then 3 as a wrong start, and the login window must stay closed.
			smoke.BtnClicked_SmokeEnable1();
			smoke.BtnClicked_SmokeEnable3();
			Assert.False(smoke.windowSmokeLogin.IsOpen);
			foreach (char digit in GlobalChartData.GetStringWithDefID("20597"))
			{
				// Each character of the chart string picks, by reflection, the handler whose name
				// ends in that digit, so the presses follow the chart's sequence.
				typeof(UI_SmokeMenu).GetMethod("BtnClicked_SmokeEnable" + digit).Invoke(smoke, null);
			}
			Assert.True(smoke.windowSmokeLogin.IsOpen);
		}
	}
}
