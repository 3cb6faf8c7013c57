/*
 * Drives the splash screen: other code pushes progress and status text in through UpdateSlider and
 * UpdateLabel, and Update mirrors the slider as a rounded percentage, showing the bar only
 * strictly between 0% and 100%. A stall timer restarts whenever the percentage changes or chart
 * data is downloading. If neither happens for 30 seconds, a SLOW_INTERNET reset is triggered.
 * ShowErrorPopup writes localized error text and stops that timer. Update does nothing while
 * UI_Reset.resetPopup is set.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UI_Splash : MonoBehaviour
{
    public static UI_Splash instance { get; private set; }
    private Canvas _canvas;
    public Canvas canvas {
        get {
            // The canvas is looked up on first use and cached.
            if(_canvas == null) {
                _canvas = GetComponentInChildren<Canvas>();
            }
            return _canvas;
        }
    }

    [Header("Progress Bar")]
    public GameObject groupProgressBar;
    public Slider progressBar;
    public Text labelPercentage;
    public Text labelProgressText;

    // unexpected reset if stuck
    private int _progressPrior;
    /// <summary>
    /// The number of seconds the percentage may stay unchanged before a reset.
    /// </summary>
    private float _progressTime = 30f;
    private float _progressTimer = 30f;

	// Use this for initialization
	void Start () {
	    instance = this;
        _progressTime = 30f;
        _progressTimer = _progressTime;
        StartCoroutine(ForceRotateScreen());
	}

    void Update() {
        if(UI_Reset.resetPopup) {
            return;
        }

        // update percentage view
        int progressPercent = Mathf.RoundToInt(progressBar.value * 100f);
        labelPercentage.text = progressPercent.ToString() + "%";

        bool showBar = (progressPercent > 0 && progressPercent < 100) ? true : false;
        CoreSharedUtils.SetActive(groupProgressBar, showBar);

        // unexpected reset if stuck        
        if(_progressPrior != progressPercent || CoreChartDataManager.IsDownloading) {
            _progressPrior = progressPercent;
            _progressTimer = _progressTime;
        }
        // The timer only counts down while positive, so the reset fires once, on the frame it
        // crosses zero.
        if(_progressTimer > 0) {
            _progressTimer -= Time.deltaTime;
            if(_progressTimer <= 0) {
                CoreSharedUtils.CoreReset(SplashError.SLOW_INTERNET, string.Empty);
            }
        }
    }
    public void UpdateLabel(string inString) {
        labelProgressText.text = inString;
    }
    public void UpdateSlider(float inValue) {
        progressBar.value = inValue;
    }
    /// <summary>
    /// The splash error shown last and its text (from SplashManager's localized strings).
    /// </summary>
    public SplashError shownError { get; private set; }
    public string shownErrorText { get; private set; }

    public void ShowErrorPopup(SplashError inError) {
        SplashManager splash = SplashManager.instance;
        string text = null;
        if(splash != null) {
            switch(inError) {
                // Both internet errors share one message.
                case SplashError.NO_INTERNET: case SplashError.SLOW_INTERNET: text = splash.errorNoInternet; break;
                case SplashError.WRONG_VERSION: text = splash.errorWrongVersion; break;
                case SplashError.OUT_OF_SPACE: text = splash.errorOutOfSpace; break;
                case SplashError.NO_CHARTS: text = splash.errorNoCharts; break;
                case SplashError.UPDATING: text = splash.errorUpdating; break;
                case SplashError.WRONG_UNITY: text = splash.errorWrongUnity; break;
                case SplashError.UNENCRYPTED_CHART: text = splash.errorUnencryptedCharts; break;
                case SplashError.TIMEOUT: text = splash.errorTimeout; break;
                case SplashError.SUSPENDED: text = splash.errorSuspended; break;
                case SplashError.SUSPENDED_PERMANENT: text = splash.errorSuspendedPermanent; break;
                case SplashError.BUNDLE_INCOMPATIBLE: text = splash.errorBundleIncompatible; break;
                default: text = splash.errorChart; break;
            }
        }
        shownError = inError;
        // A missing text or "-1" falls back to the enum name, for example "TIMEOUT".
        shownErrorText = (string.IsNullOrEmpty(text) || text == "-1") ? inError.ToString() : text;
        // The stall timer stops, so the shown error is not replaced by a slow-internet reset.
        _progressTimer = 0f;
        if(labelProgressText != null) {
            labelProgressText.text = shownErrorText;
        }
        Dbg.LogError("Splash error " + inError + ": " + shownErrorText);
    }
    private IEnumerator ForceRotateScreen() {
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        // Landscape auto-rotation is allowed first, and the orientation is set to AutoRotation one
        // frame later.
        yield return null;
        if(Screen.orientation != ScreenOrientation.AutoRotation) {
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
    }
    private void OnDestroy() {
        instance = null;
    }
}
