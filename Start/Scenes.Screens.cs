using System;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The screens part of scene "Main": the debug menu (UI_Debug, with its level list and sound
	/// mixer), which its EnableWhenDebug holder shows in a development build, and the smoke menu,
	/// whose button sequence opens its developer login window.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>A development build (the start's --dev): the settings object's devMode, which the debug menu shows in.</summary>
		public static bool DevMode;

		static partial void AddMainScreens(GameObject inUIRoot)
		{
			GameObject nonWindows = inUIRoot.transform.Find("Camera/Non-Windows").gameObject;

			// The debug menu, shown by its holder only in a development build.
			GameObject debugObject = NewChild(nonWindows, "UI_Debug");
			debugObject.SetActive(false);
			UI_Debug debug = debugObject.AddComponent<UI_Debug>();
			UI_Debug.LevelList levels = debug.levelList;
			levels.groupOpen = NewChild(debugObject, "LevelList");
			levels.scrollView = NewChild<UIScrollView>(levels.groupOpen, "ScrollView");
			levels.grid = NewChild<UIGrid>(levels.scrollView.gameObject, "Grid");
			GameObject levelTemplate = NewChild(debugObject, "LevelItem (template)");
			levelTemplate.SetActive(false);
			levels.buttonPrefab = NewChild<UI_Btn_Dbg_LevelItem>(levelTemplate, "UI_Btn_Dbg_LevelItem");
			WindowClassMap.AddBlankParts(levels.buttonPrefab);
			levels._spawnedButtons = new List<UI_Btn_Dbg_LevelItem>();
			debug.levelList = levels;

			// Its sound mixer: a window that opens as its button shows it, with the category list
			// and the slider template, whose slider tells the mixer's slider when it moves.
			GameObject mixerObject = NewChild(debugObject, "UI_Window_SoundMixer");
			mixerObject.SetActive(false);
			mixerObject.AddComponent<UIPanel>();
			mixerObject.AddComponent<UIWindow>().OpenOnStart = true;
			UI_Window_SoundMixer mixer = mixerObject.AddComponent<UI_Window_SoundMixer>();
			WindowClassMap.AddBlankParts(mixer);
			WindowClassMap.AddBlankParts(mixer.categories);
			UI_SoundSlider slider = mixer.soundSliderPrefab;
			EventDelegate.Add(slider.slider.onChange, new EventDelegate(slider, "OnSliderChangedValue"));
			debug.soundMixer = mixerObject;
			WindowClassMap.AddBlankParts(debug);
			NewChild<EnableWhenDebug>(nonWindows, "EnableWhenDebug").enableObj = debugObject;

			// The smoke menu: its login window (name and password) and the window shown once logged in.
			GameObject smokeObject = NewChild(nonWindows, "UI_SmokeMenu");
			smokeObject.SetActive(false);
			UI_SmokeMenu smoke = smokeObject.AddComponent<UI_SmokeMenu>();
			smoke.windowSmokeLogin = NewWindow(smokeObject, "UI_Window_SmokeLogin");
			smoke.inputSmokeUsername = NewChild<UIInput>(smoke.windowSmokeLogin.gameObject, "inputSmokeUsername");
			smoke.inputSmokePassword = NewChild<UIInput>(smoke.windowSmokeLogin.gameObject, "inputSmokePassword");
			smoke.windowSmoke = NewWindow(smokeObject, "UI_Window_Smoke");
			WindowClassMap.AddBlankParts(smoke);
			smokeObject.SetActive(true);
		}

		private static AJPWWindow NewWindow(GameObject inParent, string inName)
		{
			GameObject windowObject = NewChild(inParent, inName);
			windowObject.SetActive(false);
			AJPWWindow window = windowObject.AddComponent<AJPWWindow>();
			WindowClassMap.AddBlankParts(window);
			return window;
		}
	}
}
