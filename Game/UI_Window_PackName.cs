/*
 * Lets the player name a new pack or rename an existing one, checking the typed name against the
 * server before enabling submission. Setup switches the window between create and rename mode and
 * loads the price and length limits. While the window is open, MUpdate fires CheckPackName every
 * two seconds, and that sends a server request only when the trimmed text has changed.
 * OnPackNameCheck turns the reply into the input's YES or NO state, and isValidated reads that
 * state to enable the Next and Rename buttons.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_PackName : AJPWWindow {

    const float _sendNameCheckInterval = 2f;

    private PackInfo _packInfo;

    public UI_UserInput userInput;

    /// <summary>
    /// Seconds left before the next periodic name check. MAwake primes it to the full interval, and
    /// CheckPackName resets it on every run, so checks repeat for as long as the window updates.
    /// </summary>
    float _sendNameCheckTimer = 0f;

    int _maxChar;
    int _minChar;

    bool _canAffordRename = false;
    int _changeNamePrice = 0;

    public UILabel labelTitle;
    public UIButton btnNext;
    public UIButton btnBack;
    public UIButton btnRename;
    public GameObject btnRenameCost;

    public UISprite spritePriceTag;
    public UISprite spritePriceTagCurrency;
    public UILabel labelPriceTag;

    private string _lastCheckedName = string.Empty;
    /// <summary>
    /// Strips trailing spaces only; leading spaces stay. Missing input or null text yields an empty
    /// string, so callers never see null.
    /// </summary>
    private string _trimmedPackName {
        get {
            string trimmed = string.Empty;
            if (userInput != null && userInput.Text != null) {
                trimmed = userInput.Text.TrimEnd(' ');
            }
            return trimmed;
        }
    }

    public bool rename { get; private set; }

    static public void OpenWindow(PackInfo inPackInfo, bool inRename) {
        AJPWWindowManager.OpenWindow<UI_Window_PackName>("UI_Window_PackName", delegate(UI_Window_PackName w) {
            if(w != null) {
                w.Setup(inPackInfo, inRename);
            }
        });
    }

    public override void MStart() {
        base.MStart();
        // These listeners are removed in MOnDestroy with the same keys and handlers; both sides
        // must change together.
        CoreMessageManager.AddListener<PackNameCheckMessage>("Network.#pcn", OnPackNameCheck);
        CoreMessageManager.AddListener<PackRenameFailMessage>("Network.#pr", OnPackRenameFail);
    }

    public override void MOnDestroy() {
        base.MOnDestroy();
        CoreMessageManager.RemoveListener<PackNameCheckMessage>("Network.#pcn", OnPackNameCheck);
        CoreMessageManager.RemoveListener<PackRenameFailMessage>("Network.#pr", OnPackRenameFail);
    }

    public void OnPackRenameFail(PackRenameFailMessage msg) {
        Loading(false);
        if (msg.Failure != null && msg.Failure.Length > 0) {
            PopupRenameFailed();
        }
    }

    public override void MAwake ()
    {
        base.MAwake();
        _sendNameCheckTimer = _sendNameCheckInterval;
    }

    void PopupRenameFailed() {
        string title = LocalizationChartData.GetString("46540");
        string description = LocalizationChartData.GetString("46542");
        SharedUtils.QueuePopup(title, description);
    }

    void PopupNameSubmitted() {
        string title = LocalizationChartData.GetString("46546");
        string description = LocalizationChartData.GetString("46543");

        title = string.Format(title, _trimmedPackName);
        SharedUtils.QueuePopup(title, description);
    }

    void PopupRenameConfirm() {
        string title = LocalizationChartData.GetString("46448");
        string description = LocalizationChartData.GetString("17562");

        // The format string gets the current display name as argument 0 and the new trimmed name
        // as argument 1.
        title = string.Format(title, _packInfo.NameForDisplay, _trimmedPackName);
        AJPWWindowManager.QueuePopupYesNo(title, description, delegate(string buttonCallback) {
            // Only the yes button submits. After sending the request, the pack's local name is set
            // at once to the new name with status NEEDS_MODERATION.
            if (buttonCallback == "btn_yes") {
                Loading(true);
                PopupNameSubmitted();
                PackManager.RenamePack(_trimmedPackName);
                Close();
                _packInfo.SetName(_trimmedPackName, PackNameStatus.NEEDS_MODERATION);
            } else {
                Loading(false);
            }

        });
    }


    public override void MUpdate ()
    {
        base.MUpdate();
        if(_sendNameCheckTimer > 0f) {
            _sendNameCheckTimer -= Time.deltaTime;
            // Crossing zero runs the check with checkServer true, and CheckPackName rearms the
            // timer for the next pass.
            if(_sendNameCheckTimer <= 0f) {
                CheckPackName(true);
            }
        }

        UpdateButtons();
    }

    private void UpdateButtons() {
        
        // Runs every frame, so the buttons follow the input state as it changes. Rename mode shows
        // only the rename button, and create mode shows Next and Back.
        SharedUtils.SetActiveUI(btnNext.gameObject, !rename);
        SharedUtils.SetActiveUI(btnBack.gameObject, !rename);
        
        SharedUtils.SetActiveUI(btnRename.gameObject, rename);
        // The cost badge appears only when the player's own pack does not already need a new name.
        bool showPrice = rename && PackManager.myPackInfo != null && !PackManager.myPackInfo.NeedsNewName;
        SharedUtils.SetActiveUI(btnRenameCost, showPrice);


        btnNext.isEnabled = isValidated;
        btnRename.isEnabled = isValidated;
    }

    private bool isValidated {
        get {
            if (userInput != null) {
                // Only the YES state, which OnPackNameCheck sets after a successful server reply,
                // counts as valid. NONE, NO and LOADING all disable submission.
                return userInput.CurrentState == UI_UserInput.STATE.YES;
            }
            return false;
        }
    }

    public void Setup(PackInfo inPackInfo, bool inIsRename) {
        _packInfo = inPackInfo;
        rename = inIsRename;

        UpdateButtons();
        
        if(rename) {
            _changeNamePrice = GlobalChartData.GetIntWithDefID("46831");
            labelPriceTag.text = _changeNamePrice.ToString();
            SharedUtils.SetCurrencyIcon(CurrencyType.Sapphires, spritePriceTagCurrency, 140);
            // Affordability is worked out once, against the sapphire balance at setup time.
            // BtnClicked_Rename relies on this cached flag.
            _canAffordRename = _changeNamePrice <= UserInfo.Me.Sapphires;
            if(_canAffordRename) {
                spritePriceTag.color = SharedUtils.SetColor(159, 255, 103);
                labelPriceTag.color = SharedUtils.SetColor(35, 116, 46);
            } else {
                spritePriceTag.color = SharedUtils.SetColor(221, 96, 71);
                labelPriceTag.color = SharedUtils.SetColor(116, 44, 29);
            }
        }
        string labelTitleString = LocalizationChartData.GetString("41980");
        if(rename) {
            labelTitleString = LocalizationChartData.GetString("46453");
        }
        labelTitle.text = labelTitleString;

        GlobalDef def = GlobalChartData.GetDefWithDefID("17485");
        _maxChar = def.intValue;

        GlobalDef minDef = GlobalChartData.GetDefWithDefID("17484");
        _minChar = minDef.intValue;

        userInput.SetCharLimit(_maxChar);
        // In create mode an existing name is marked YES straight away. In rename mode it starts as
        // NONE, so Rename stays disabled until the text is edited and passes a server check.
        if (!string.IsNullOrEmpty(inPackInfo.NameNotForDisplay)) {
            userInput.Text = inPackInfo.NameNotForDisplay;
            _lastCheckedName = inPackInfo.NameNotForDisplay;
            if(!inIsRename) {
                userInput.SetState(UI_UserInput.STATE.YES);
            } else {
                userInput.SetState(UI_UserInput.STATE.NONE);
            }
        }

        // The allegiance colors are applied after a deferred callback rather than right away; the
        // lambda re-checks inPackInfo and userInput before using them.
        LCR.instance.DoAfterThreeYields(() => {
            if (inPackInfo != null) {
                PackUtils.SetChildAllegianceColorWidgets(this.gameObject, inPackInfo.packAllegiance);

                if(userInput != null) {
                    userInput.SetColor(PackUtils.GetAllegianceColor(inPackInfo.packAllegiance));
                }
            }
        });

        GetComponentInChildren<UIGrid>().repositionNow = true;
        
    }

    public void BtnClicked_Back() {
        Close();
        PackUtils.SelectPackAllegiance(_packInfo.packAllegiance);
    }

    public void BtnClicked_Rename() {
        if(!_canAffordRename) {
            SharedUtils.ShowCantAffordPopup(_changeNamePrice, CurrencyType.Sapphires);
            return;
        }

        PopupRenameConfirm();
    }

    public void BtnClicked_Next() {
        // The not-validated popup covers any state other than YES, including a server check that
        // is still pending.
        if(!isValidated) {
            string processingTitle = LocalizationChartData.GetString("46447");
            AJPWWindowManager.QueuePopupOK(processingTitle, string.Empty);
            return;
        }
        PackManager.RenamePack(_trimmedPackName);
        Close();
        _packInfo.SetName(_trimmedPackName, PackNameStatus.NEEDS_MODERATION);
        // A crest is created only for a newly named pack, not on rename.
        if(!rename) {
            PackUtils.CreatePackCrest(_packInfo);
        }
    }

    public void OnInputChanged() {
        // Clearing the last checked name makes the next timed check send a request, even when the
        // text goes back to a value checked earlier.
        _lastCheckedName = string.Empty;
        if (_trimmedPackName.Length == 0) {
            userInput.SetState(UI_UserInput.STATE.NONE);
        } else if (_trimmedPackName != _lastCheckedName) {
            userInput.SetState(UI_UserInput.STATE.LOADING);
        }
    }

    void CheckPackName(bool checkServer = false) {
        _sendNameCheckTimer = _sendNameCheckInterval;
        if (string.IsNullOrEmpty(_trimmedPackName)) {
            userInput.SetState(UI_UserInput.STATE.NO);
            return;
        } else if (_trimmedPackName.Length == 0) {
            userInput.SetState(UI_UserInput.STATE.NONE);
            return;
        } else if (_trimmedPackName.Length < _minChar) {
            userInput.SetState(UI_UserInput.STATE.NO);
            return;
        } else if (checkServer && _trimmedPackName != _lastCheckedName) {
            userInput.SetState(UI_UserInput.STATE.LOADING);
            PackXtHandler.RequestCheckName(_trimmedPackName);
            _lastCheckedName = _trimmedPackName;
        }
    }

    void OnPackNameCheck(PackNameCheckMessage message) {
        // A reply counts only if the text still matches the name that was sent. If the player
        // typed during the round trip, even a success becomes NO, and the next timed check asks
        // again.
        if ((message.PackResponse == PackResponse.SUCCESS) && (_lastCheckedName == _trimmedPackName)) {
            userInput.SetState(UI_UserInput.STATE.YES);
        } else {
            userInput.SetState(UI_UserInput.STATE.NO);
        }
    }

    private void Loading(bool inLoading) {
    }
}
