using UnityEngine;

/// <summary>
/// Splash window showing a minigame's image, rules and hint pages and the play button.
/// </summary>
public class UI_MiniGameSplash : FENSANOR.NGUI.AJPWWindow {
	// Common
	public static UI_MiniGameSplash					instance				= null;

	public UITexture 			imageSplash;
	public UILabel 				labelHowToPlay;
	public UILabel 				labelHint;
	public UILabel 				labelPlayToWinJems;
	public GameObject 			groupPlayForGems;
	public GameObject 			groupRules;
	public GameObject 			groupHint;
	public GameObject			groupRulesHints;
	public TweenPosition		tweenPos;

	enum ERulePage
	{
		RULES,
		HINT
	}
	ERulePage rulePage = ERulePage.RULES;
	public UIButton 	buttonNext;
	public UIButton 	buttonPrev;

	// internal 
	MiniGameDef _miniGameDef;
	float _downloadPercentage;
	bool _rulesHintsOn = true;

	//---------------------------------MONO------------------------
	// ------------------------------------------------------------
	public override void MStart() {
		base.MStart();
		// Other code waits for this static to be set before calling Setup.
		instance = this; //since we're never not going to be on a screen once we are here...
	}

	public override void MOnEnable() {
		base.MOnEnable();
		rulePage = ERulePage.RULES;
	}

	protected override void OnOpenComplete() {
		base.OnOpenComplete();

		// Hide loading screen
		if(UI_HUD.instance != null) {
			UI_HUD.instance.Loading (false); 
		}
	}

	public override void MOnDisable () {
		base.MOnDisable();

		// free up memory
		Resources.UnloadAsset(imageSplash.mainTexture);
		imageSplash.mainTexture = null;
		
		// make sure that no one triggers the window if we are dead
		instance = null;
	}
	
	public override void MOnDestroy() {
		base.MOnDestroy();
		
		// no longer available
		instance = null;
	}
	
	void SetLevelBundleID() {
	}

	public override void MUpdate() {
		base.MUpdate();
		// have a per-page activation of our interface
		SharedUtils.SetActiveUI(groupRules, (_rulesHintsOn && (rulePage == ERulePage.RULES)));
		SharedUtils.SetActiveUI(groupHint,  (_rulesHintsOn && (rulePage == ERulePage.HINT)));

		// ---------------------------------------
		// RULES / HINTS
		// ---------------------------------------
		SharedUtils.SetActiveUI(groupRulesHints, (_rulesHintsOn));
		
		// handle buttons
		buttonNext.isEnabled = (rulePage == ERulePage.RULES);
		// With two pages, Next works only on the rules page and Prev only on the hint page.
		buttonPrev.isEnabled = (rulePage == ERulePage.HINT);
	}

	//---------------------------------Button events ---------------
	// ------------------------------------------------------------
	public void Setup(MiniGameDef inDef, Transform buttonLoc) {
		// Each setup starts again on the rules page.
		rulePage = ERulePage.RULES;
		// store off our data object
		_miniGameDef = inDef;
		
		// have a per-page activation of our interface
		SharedUtils.SetActiveUI(groupPlayForGems, (_miniGameDef.maxGemsEarnedAtOnce > 0));
		
		// set the level image
		SharedUtils.SetIconUsingImageDefID(_miniGameDef.imageRef, imageSplash, SharedUtils.EImageQuality.DeviceHigh);
		
		string hintText = LocalizationChartData.GetString(_miniGameDef.localizedHintID);
		string howToPlayText = LocalizationChartData.GetString(_miniGameDef.localizedHowToPlayID);
		labelHowToPlay.text = howToPlayText;
		labelHint.text = hintText;
		// Mini_Game_Details
		if (AnalyticsManager.instance != null)
		{
			AnalyticsDef analyticsDef = AnalyticsChartData.GetDefWithDefID("17462",true);
			// int.Parse throws if the minigame defID is not numeric.
			AnalyticsManager.instance.AJEvent(analyticsDef, string.Empty, string.Empty, int.Parse(_miniGameDef.defID));
		}
		
		// fixing up the level bundle id
		SetLevelBundleID();
		
		// can only get language from external device - not good on OSX for recording videos.
		string lang_code = LocalizationChartData.GetCurrentLanguageAbbreviation();
		lang_code = lang_code.ToLower();
		// Languages other than English show the minigame name here; the gems label is hidden only
		// for English games that pay no gems.
		if (lang_code != "en") {
			labelPlayToWinJems.text = LocalizationChartData.GetString(_miniGameDef.localizedNameID);
		}
		else {
			labelPlayToWinJems.text = LocalizationChartData.GetString("17567"); //"Play to win Gems"
			SharedUtils.SetActiveUI(labelPlayToWinJems.gameObject,  (_miniGameDef.maxGemsEarnedAtOnce > 0));
		}
	}
	
	public void BtnClicked_MiniGame() {
	}
	
	public void BtnClicked_Play() {
		SharedUtils.LoadMiniGame(_miniGameDef,null); 
	}
	
	public void BtnClicked_Rules() {
		// toggle rules
		_rulesHintsOn = true;
		
		// Plays the tween group 50 forward to show rules; BtnClicked_CloseRules plays it in
		// reverse.
		UIUtils.PlayTweenGroup(gameObject, 50, true, false);	// 50 = reserved tween
		
		// Mini_GameRules_or_Hints
		if (AnalyticsManager.instance != null)
		{
			AnalyticsDef analyticsDef = AnalyticsChartData.GetDefWithDefID("17463",true);
			AnalyticsManager.instance.AJEvent(analyticsDef, rulePage.ToString(), string.Empty, int.Parse(_miniGameDef.defID));
		}
	}
	
	public void BtnClicked_CloseRules() {
		// toggle rules
		_rulesHintsOn = false;
		UIUtils.PlayTweenGroup(gameObject, 50, false, false);	// 50 = reserved tween

		// Closing the rules closes the whole splash window.
		AJPWWindowManager.CloseWindow("UI_Window_MiniGameSplash", true);		
	}
	
	public void BtnClicked_PageNext() {
		rulePage = ERulePage.HINT;
		
		//Mini_GameRules_or_Hints
		if (AnalyticsManager.instance != null)
		{
			AnalyticsDef analyticsDef = AnalyticsChartData.GetDefWithDefID("17463",true);
			AnalyticsManager.instance.AJEvent(analyticsDef, rulePage.ToString(), string.Empty, int.Parse(_miniGameDef.defID));
		}

	}

	public void BtnClicked_PagePrior() {
		rulePage = ERulePage.RULES;
		
		//Mini_GameRules_or_Hints
		if (AnalyticsManager.instance != null)
		{
			AnalyticsDef analyticsDef = AnalyticsChartData.GetDefWithDefID("17463",true);
			AnalyticsManager.instance.AJEvent(analyticsDef, rulePage.ToString(), string.Empty, int.Parse(_miniGameDef.defID));
		}
	}
}
