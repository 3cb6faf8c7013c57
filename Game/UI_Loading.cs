/*
 * Runs a single loading screen that other code opens and closes with the OnLoadingUIOpen and
 * OnLoadingUIClose messages. A fade state orders the two coroutines. FadeIn waits for its ready
 * state, shows the canvas, picks theme colors and a fact, scales in one model, and waits on chart
 * downloads before it allows a fade out. FadeOut waits for its own ready state, shrinks the model,
 * clears assets, lets MUpdate fade the alpha to zero, then hides the canvas and re-arms fade in.
 * MUpdate also eases the displayed progress toward the value set by SetProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_Loading : ManagedBehaviour
{
    /// <summary>
    /// The state cycles from ready-for-fade-in, to fade in, to ready-for-fade-out, to fade out, and
    /// back to ready-for-fade-in. Each fade coroutine waits until its own ready state, so a close
    /// that arrives while the screen is opening waits for the open to finish.
    /// </summary>
    public enum EFadeState //Make sure to update this if we use new states
    {
        NONE = 0,
        READY_FOR_FADE_IN = 1,
        FADE_IN = 2, // fading into view
        READY_FOR_FADE_OUT = 3,
        FADE_OUT = 4, //fading out of view
    }
    private EFadeState _fadeState = EFadeState.NONE;
	public static UI_Loading instance { get; private set; }

	private UI_Window_InputBlocker _windowInputBlocker;

	/// <summary>
	/// MUpdate moves the displayed progress toward the target by at most Time.deltaTime per frame,
	/// so going from 0 to 1 takes about one second.
	/// </summary>
	private float _desiredProgress;
	private float _currentProgress;
	private Canvas _canvas;

	//Labels
	public UnityEngine.UI.Text labelDidYouKnow;
	public UnityEngine.UI.Text labelBody;

	public GameObject panelProgressBar;
	public UnityEngine.UI.Image imageProgressBar;
	public UnityEngine.UI.Text labelProgressBarPercentage;
	public UnityEngine.UI.Text labelDownloadingLevel;
	public GameObject groupClose;

	private bool _modelWasHidden = false;

	[System.Serializable]
	public class ModelInfo
	{
		public GameObject model;
	}
	public List<ModelInfo> models = new List<ModelInfo>();

	[System.Serializable]
	public class CustomDateInfo 
	{
        [RootSelector("CalendarRef", "CalendarChartData")]
        public string calendarDefID;
		public Color scrimColor;
		public Color textureGlowColor;
	}
	public CustomDateInfo[] customDateInfo;

    /// <summary>
    /// Index into models of the model shown for the current load. DisableCanvas advances it after
    /// each close.
    /// </summary>
    private int _loadIdx;

	public GameObject activeModel { get; private set; }

	public UnityEngine.GameObject groupFact;
	
	[Header("Themes")]
	public Image spriteScrim;
	public Image textureGlow;

	[Header("Events")]
	public UnityEvent OnLoadingCompleteEvent;
	
	
	public Canvas canvas
	{
		get 
		{
			if (_canvas == null)
			{
				_canvas = GetComponentInChildren<Canvas>();
			}
			return _canvas;
		}
	}

	public override void MAwake()
	{
		base.MAwake();
		// A second instance destroys itself, so only the first one holds instance and the message
		// listeners.
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;

			CoreMessageManager.AddListener("OnLoadingUIOpen", OnLoadingUIOpen);
			CoreMessageManager.AddListener("OnLoadingUIClose", OnLoadingUIClose);
			CoreMessageManager.AddListener<LanaguageChangedMessage>("OnLanguageChanged", OnLanguageChanged);
			
           // The listeners are already registered, so this arms the first FadeIn. While the state
           // is NONE, neither fade coroutine can get past its wait loop.
           _fadeState = EFadeState.READY_FOR_FADE_IN;

            for (int i = 0; i < fadingElements.Length; i++)
            {
                fadingElements[i].SetAlpha(_alpha);
            }

            _modelResolutionScale = 1f;

            // The UI camera may not exist yet, so the canvas camera is assigned in a coroutine
            // that waits frame by frame until it does.
            StartCoroutine(SetWorldCamera());

            labelDidYouKnow.text = LocalizationChartData.GetString("17531");
            labelDownloadingLevel.text = LocalizationChartData.GetString("41290");
        }
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		
		// Only the registered instance removes the listeners, which matches MAwake, where a
		// destroyed duplicate never added any.
		if (instance == this) {
			instance = null;
			CoreMessageManager.RemoveListener("OnLoadingUIOpen", OnLoadingUIOpen);
			CoreMessageManager.RemoveListener("OnLoadingUIClose", OnLoadingUIClose);
			CoreMessageManager.RemoveListener<LanaguageChangedMessage>("OnLanguageChanged", OnLanguageChanged);
		}
	}
	
	public void OnLanguageChanged(LanaguageChangedMessage msg) {
		if (Application.isPlaying) {
			LocalizeFact();
		}
	}
	
	
	void OnApplicationFocus(bool inFocused) {
		// Losing focus passes true and regaining focus passes false, so a reset is only considered
		// when the app loses focus.
		ForceReset(!inFocused);
	}
	
	void ForceReset(bool inForce) {
		// trying to fix android keyboard crash, destroy all assets when resuming from homescreen on mini-games
		
		if (!CorePlatformUtils.IsEditor && CorePlatformUtils.IsMobile) {
			
			if (inForce && canvas.gameObject.activeInHierarchy && SingletonManagerBase<RoomManager>.instance != null) {
				// Because && binds tighter than ||, the condition reads: the current level is a
				// minigame, or the previous level was a minigame and the current level's ID
				// differs from the excluded one. The check only runs on mobile builds while the
				// loading canvas is active.
				LevelDef currentLevel = SingletonManagerBase<RoomManager>.instance.CurrentLevelDef;
				LevelDef previousLevel = SingletonManagerBase<RoomManager>.instance.PreviousLevelDef;
				
				// going to minigame, reset assets
				if (currentLevel != null && currentLevel.levelType == ELevelType.MINIGAME
				    || (previousLevel != null && previousLevel.levelType == ELevelType.MINIGAME
				    && currentLevel.defID != "45159")) // don't reset if were going into new game, clear assets happen, then re-enter mini-game
				{
					NetworkManager.AutoLogin = true;
					CoreSharedUtils.CoreReset(SplashError.NONE, string.Empty);
				}
			}
		}
	}


    private IEnumerator SetWorldCamera()
    {
        while (Camera_UnityUI.instance == null || Camera_UnityUI.instance.cachedCamera == null)
        {
            yield return null;
        }
        canvas.worldCamera = Camera_UnityUI.instance.cachedCamera;
    }

	void OnLoadingUIOpen(Message inMessage)
	{
		StartCoroutine(FadeIn());
	}

	void OnLoadingUIClose(Message inMessage)
	{
		StartCoroutine(FadeOut());		
	}

	private void ScaleAllModelsToZero()
	{
		for (int modelIdx = 0; modelIdx < models.Count; ++modelIdx)
			models[modelIdx].model.transform.localScale = CoreSharedUtils.Zero;
	}

	private IEnumerator EnableCanvas()
	{
	    // Fade leaves _alpha at or below zero after a close. Opening therefore restores full
	    // opacity on every renderer at once, with no animated fade in.
	    _alpha = 1f;

	    for (int i = 0; i < fadingElements.Length; i++)
	    {
	        fadingElements[i].SetAlpha(_alpha);
	    }

        CoreMessageManager.SendMessageOld("LoadingScreenOpen");

        // start spacera  mage off clean (fixes bug of animating from off screen if no progress message arrived)
        ScaleAllModelsToZero();
		
		SharedUtils.SetActiveUI(canvas.gameObject, true);

		ToggleInputBlocker(true);
		if (SingletonManagerBase<KeyboardManager>.instance != null)
		{
			SingletonManagerBase<KeyboardManager>.instance.Close();
		}


		// Uses the first customDateInfo entry whose calendar date is available. If no entry is
		// available, the scrim and glow keep the colors they last had.
		int idxAvailable = -1;
		for (int customDateIdx = 0; customDateIdx < customDateInfo.Length; customDateIdx++)
		{
            CustomDateInfo info = customDateInfo[customDateIdx];
            bool available = SharedUtils.CalendarDateIsAvailable(info.calendarDefID);
			if (available)
			{
				idxAvailable = customDateIdx;
				break;
			}
		}

		if (idxAvailable >= 0)
		{
            CustomDateInfo info = customDateInfo[idxAvailable];
            bool available = SharedUtils.CalendarDateIsAvailable(info.calendarDefID);
            if (available)
			{
				spriteScrim.color = info.scrimColor;
				textureGlow.color = info.textureGlowColor;
			}
		}

        // Waiting here means FadeIn only moves on once the model has scaled in and the fact has
        // been shown.
        yield return StartCoroutine(EnableRoutine());
    }

	private IEnumerator DisableCanvas()
	{
        CoreMessageManager.SendMessageOld("LoadingScreenClosed");
		
		if (SingletonManagerBase<AnalyticsManager>.instance != null)
		{
			AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17483");
			SingletonManagerBase<AnalyticsManager>.instance.AJEventTimedEnd(analyticsDef);
		}
		
		// increment model idx for next load
		_loadIdx++;
		// Wraps back to the first model after the last. For example, with three models, successive
		// loads show models 0, 1, 2 and then 0 again.
		if (_loadIdx > models.Count - 1)
		{
			_loadIdx = 0;
		}
		
		SharedUtils.SetActiveUI(canvas.gameObject, false);
		
		ToggleInputBlocker(false);
		
		yield break;
	}
	
	
	//Var for alpha
	float _alpha = 1f;
	/// <summary>
	/// Fade speed. Alpha drops by twice the frame time, so from 1 it reaches zero in about half a
	/// second.
	/// </summary>
	float _alphaMultiplier = 2f;
	
	CanvasRenderer[] _fadingElements;
	public CanvasRenderer[] fadingElements
	{
		get 
		{
			if (_fadingElements == null)
			{
				_fadingElements = GetComponentsInChildren<CanvasRenderer>(true);
			}
			return _fadingElements;
		}
	}
	
	
	float MaxDelta
	{
		get
		{
			return Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Runs only during FADE_OUT. The last step can take _alpha slightly below zero, which still
	/// ends FadeOut's wait for alpha.
	/// </summary>
	void Fade()
	{
        if (_fadeState != EFadeState.FADE_OUT)
        {
            return;
        }
		if(_alpha > 0)
		{
			_alpha -= Time.deltaTime * _alphaMultiplier;
		}
		
		for (int i = 0; i < fadingElements.Length; i++)
		{
			fadingElements[i].SetAlpha(_alpha);
		}
	}
	
	/// <summary>
	/// Target scale for the model's scale-in tween; MAwake sets it to 1.
	/// </summary>
	float _modelResolutionScale;
	
	

	/// <summary>
	/// A zero snaps the displayed value to zero instead of easing down, which hides the bar on the
	/// next update. Any other value is eased toward.
	/// </summary>
	public void SetProgress(float inProgress)
	{
		if (inProgress == 0f)
		{
			_currentProgress = 0f;
		}
		_desiredProgress = inProgress;
	}


    public override void MUpdate()
    {
        base.MUpdate();
		
		Fade();
		
		_currentProgress = Mathf.MoveTowards(_currentProgress, _desiredProgress, MaxDelta);

		// The bar is hidden when the progress is empty or full. Otherwise it shows the fill and a
		// rounded percentage; for example, 0.456 gives RoundToInt(45.6), which is 46%.
		if (_currentProgress == 0f || _currentProgress >= 1f)
		{
			if (panelProgressBar.activeSelf)
			{
				panelProgressBar.SetActive(false);
			}
		}
		else if (_currentProgress > 0f)
		{
			if (!panelProgressBar.activeSelf)
			{
				panelProgressBar.SetActive(true);
			}
			imageProgressBar.fillAmount = _currentProgress;
			
			int progVal = Mathf.RoundToInt(imageProgressBar.fillAmount * 100f);
			labelProgressBarPercentage.text = progVal + "%";
		}
    }
	
	
	private IEnumerator EnableRoutine() 
	{
		HideFact();
		HideAllModels();
		ResetFact();

		yield return null;
		SetFact();

		ShowActiveModel();

		yield return null;
		yield return null; // give packages time to destroy before show fact (some assets are held by package container, so destroy takes a frame)
		yield return null;
		// Scales the current model from 0 to _modelResolutionScale over 0.2 seconds. The fact
		// appears after a matching 0.2-second wait.
		TweenScale(models[_loadIdx], 0f, _modelResolutionScale);
		
		yield return new WaitForSeconds(0.2f);
		
		ShowFact();
	}
	
	void HideAllModels() {
		for (int modelIdx = 0; modelIdx < models.Count; modelIdx++)
		{
			CoreSharedUtils.SetActive(models[modelIdx].model, false);
		}
		activeModel = null;
	}
	
	void ShowActiveModel() {
		CoreSharedUtils.SetActive(models[_loadIdx].model, true);
		activeModel = models[_loadIdx].model;
	}
	
	void TweenScale(ModelInfo inModelInfo, float inScaleFrom, float inScaleTo) {
		inModelInfo.model.transform.localScale = CoreSharedUtils.One * inScaleFrom;
		inModelInfo.model.transform.DOScale(CoreSharedUtils.One * inScaleTo, 0.2f);
	}
	
	/// <summary>
	/// Shrinks the model from its present scale, so a close during the scale-in starts from
	/// wherever the scale-in had reached. After 0.15 seconds it hides all models and clears assets.
	/// </summary>
	IEnumerator DoCloseAnim() 
	{
		HideFact();
		float curScale = models[_loadIdx].model.transform.localScale.x;
		TweenScale(models[_loadIdx], curScale, 0f);
		yield return new WaitForSeconds(0.15f);
		
		HideAllModels();
		CoreSharedUtils.ClearAssets(true, true);
		yield return new WaitForEndOfFrame();
		
	}
	
	void ShowFact() {
		// If LocalizeFact found no fact, _factText is still empty from ResetFact and the fact
		// group stays hidden.
		if (_factText.Length > 0) 
        {
			SharedUtils.SetActiveUI(groupFact, true);
			labelBody.text = _factText;
			labelDidYouKnow.text = LocalizationChartData.GetString("17531");
		}
	}
	
	void HideFact() {
		ResetFact();
		SharedUtils.SetActiveUI(groupFact, false);
	}
	
	void ResetFact() {
		_factText = string.Empty;
		labelBody.text = string.Empty;
		labelDidYouKnow.text = string.Empty;
		labelDownloadingLevel.text = string.Empty;
	}
	
	void SetFact() {
		LocalizeFact();
	}
	
	void LocalizeFact() 
	{
		labelDidYouKnow.text = LocalizationChartData.GetString("17531");
		labelDownloadingLevel.text = LocalizationChartData.GetString("41290");
		
		LoadingDef loadDef = ChartDataObject<LoadingDef, LoadingChartData>.GetDefWithDefID("20594");
		if (loadDef != null) {
			LocalizationDef factDef = null;
			
			// Draws a random index into the loading def's localizationRef list. The Count check
			// skips the lookup when the drawn index is out of range, which leaves no fact text.
			int rand = SharedUtils.Randomize(0, loadDef.localizationRef.Count - 1);
			if (loadDef.localizationRef.Count > rand)
			{
				factDef = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(loadDef.localizationRef[rand]);
			}
			
			if (factDef != null) {
				string localizedKey = LocalizationChartData.GetString(factDef.defID);
				_factText = localizedKey;
			}
		}
	}
	
	
	string _factText;
	
	
	public void BtnClicked_LoadingScreen() 
	{
	}
	
	public void BtnClicked_Close()
	{
		// Uses the same core reset as ForceReset but does not set AutoLogin first.
		CoreSharedUtils.CoreReset(SplashError.NONE, string.Empty);
	}

	#region NEW

     private IEnumerator FadeIn()
    {
        // A second open while already fading in is dropped. An open during a fade out is not
        // dropped; it waits until FadeOut re-arms the fade-in state.
        if (_fadeState == EFadeState.FADE_IN)
        {
            yield break;
        }
        while (_fadeState != EFadeState.READY_FOR_FADE_IN)
        {
            yield return null;
        }
        _fadeState = EFadeState.FADE_IN;

        CoreMessageManager.SendMessageOld("OnLoadingUIOpened");
        yield return StartCoroutine(EnableCanvas());
       
        if (!GlobalSettingsManager.instance.IsDevMode)//skip for dev mode. GetCurrentHashes... will download all DBs and will reset the charts
	        yield return GCR.instance.StartCoroutine(ChartDataManager.instance.GetCurrentHashesAndDownloadDBsIfNeeded());
        // Fade out stays blocked until the download check above finishes, so a close message waits
        // for it.
        _fadeState = EFadeState.READY_FOR_FADE_OUT;

    }
	
	/// <summary>
	/// Looks up an existing blocker window and caches the reference across calls. It opens a new
	/// window only when the blocker is wanted and none is found, and it calls Open or Close only
	/// when the window's state differs from the one requested.
	/// </summary>
	private void ToggleInputBlocker(bool inActive)
	{
		if (SingletonManagerBase<AJPWWindowManager>.instance != null)
		{
            // null fix idea for mini-games packing
            if (_windowInputBlocker == null)
            {
                _windowInputBlocker = AJPWWindowManager.GetWindow<UI_Window_InputBlocker>("UI_Window_InputBlocker");
            }

            if (inActive)
            {
                if (_windowInputBlocker == null)
                {
                    _windowInputBlocker = AJPWWindowManager.OpenWindow<UI_Window_InputBlocker>("UI_Window_InputBlocker", null);
                }
 
                if (_windowInputBlocker != null && !_windowInputBlocker.IsOpenOrOpening)
                {
                    _windowInputBlocker.Open();
                }
            }
            else
            {
                if (_windowInputBlocker != null && _windowInputBlocker.IsOpenOrOpening)
                {
                    _windowInputBlocker.Close();
                }
            }
        }
	}

    private IEnumerator FadeOut()
    {
        if (_fadeState == EFadeState.FADE_OUT)
        {
            yield break;
        }
        while (_fadeState != EFadeState.READY_FOR_FADE_OUT)
        {
            yield return null;
        }
        _fadeState = EFadeState.FADE_OUT;

		yield return GCR.instance.StartCoroutine(DoCloseAnim());
		// Waits for MUpdate's Fade, which is active now that the state is FADE_OUT, to bring alpha
		// down to zero.
		while (_alpha > 0f)
		{
			yield return null;
		}

        CoreMessageManager.SendMessageOld("OnLoadingUIClosed");
        // DisableCanvas has no yield before its end, so it completes inside this call. The next
        // model index is chosen and the canvas hidden before the completion event fires.
        StartCoroutine(DisableCanvas());
        ToggleInputBlocker(false);

		OnLoadingCompleteEvent.Invoke();

        // Re-arms fade in; any open that arrived during the close has been waiting for this.
        _fadeState = EFadeState.READY_FOR_FADE_IN;
    }

    #endregion
}
