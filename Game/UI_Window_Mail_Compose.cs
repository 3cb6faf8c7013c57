/*
 * Runs the mail compose window, where the user picks a background image and a stamp from two paged
 * lists, writes a message or picks a bubble-chat phrase, and sends it to another user through
 * JagXtHandler. Open starts OpenBundled, which loads the window and passes the recipient to
 * SetMailComposeInfo. That method filters the chart-data image lists by calendar and starts
 * InitPageSystems, which selects the first background and stamp. MUpdate enables the send button
 * once both page systems report items ready. _currentChatType, inputSetManually and the two
 * current def IDs are shared state that the button handlers and OnMessageTextChanged read and
 * change.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FENSANOR.NGUI;
using UnityEngine;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// One window is tracked through the static instance property, which MAwake sets and MOnDestroy
/// clears.
/// </summary>
public class UI_Window_Mail_Compose : AJPWWindow
{
    /// <summary>
    /// Two text inputs are kept side by side. Every read or write picks one of them through
    /// KeyboardManager.CustomKeyboardAvailable.
    /// </summary>
    [SerializeField]
    private UIInputAJ MessageInputAJ;

    [SerializeField]
    private UIInput MessageInput;

    /// <summary>
    /// Reads and writes only the input in use, so the other input's value is left as it was.
    /// </summary>
    public string Message
    {
        get
        {
            if (KeyboardManager.CustomKeyboardAvailable)
            {
                return this.MessageInputAJ.value;
            }
            else
            {
                return this.MessageInput.value;
            }
        }
        set
        {
            if (KeyboardManager.CustomKeyboardAvailable)
            {
                this.MessageInputAJ.value = value;
            }
            else
            {
                this.MessageInput.value = value;
            }
        }
    }

    /// <summary>
    /// Resolves the display name from _userName on each read, so it is only meaningful after
    /// SetMailComposeInfo has stored a name.
    /// </summary>
    public string Username
    {
        get
        {
            return UserInfo.GetByUserName(_userName).GetUserName(true);
        }
    }

    /// <summary>
    /// Both IDs stay null until the first background and stamp are chosen, and
    /// BtnClicked_SendMessage returns early while either is null.
    /// </summary>
    public string currentBackgroundDefID { get; private set; }
    public string currentStampDefID { get; private set; }

    /// <summary>
    /// Filled by InitPageSystems. MUpdate reads their itemsReady flags to gate the send button.
    /// </summary>
    public UI_PageSystem.PageSystemInfo pageSystemInfoStamp;
    public UI_PageSystem.PageSystemInfo pageSystemInfoImage;


    public static UI_Window_Mail_Compose instance { get; private set; }

    public UILabel labelTo;
    public UILabel labelMessage;
    public GameObject groupLoading;

    public GameObject buttonBubbleChat;
    public GameObject groupBubbleChat;



    public UITexture textureImage;
    public UITexture textureStamp;

    public UIGrid imagesGrid;
    public UIScrollView imagesScrollView;
    public UI_Btn_JagImage imagesButtonPrefab;

    public UIGrid stampsGrid;
    public UIScrollView stampsScrollView;
    public UI_Btn_JagStamp stampsButtonPrefab;
    public GameObject stampFX;


    public UIGrid bubbleGrid;
    public UIScrollView bubbleScrollView;
    public UI_Btn_ChatBubble bubbleButtonPrefab;
    public GameObject bubbleButtonScrollBG;

    [Header("Audio")]
    public CoreAudioSource jagStampSound;
    public CoreAudioSource textTypeSound;

    private string _userName;
    /// <summary>
    /// Becomes BUBBLE only in SetSelectedBubbleButton. Typing, opening bubble chat or selecting the
    /// input sets it back to LIMITED, and BtnClicked_SendMessage uses it to choose what to send.
    /// </summary>
    private JagInfo.JagMessageType _currentChatType = JagInfo.JagMessageType.LIMITED;
    /// <summary>
    /// Makes the list building in SetMailComposeInfo run once per window instance, so later calls
    /// only change the recipient.
    /// </summary>
    private bool _imagesDownloaded;
    private UI_BubbleChat _bubbleChat;
    private UI_Btn_ChatBubble selectedBubbleButton;

    /// <summary>
    /// Set just before code writes the message, so the next OnMessageTextChanged only recolours the
    /// label and skips filtering and the typing sound.
    /// </summary>
    private bool inputSetManually;

    public GameObject groupLoadingJags;
    public GameObject groupLoadingStamps;

    public UILabel coloredLabel;
    private string _defaultString;
    public GameObject groupTextureLoading;
    public UIButton buttonSend;
    private float _keyboadFocusTimer;

    public override void MAwake()
    {
        base.MAwake();
        instance = this;
        // The coroutine polls the window manager until it returns the window named
        // UI_Window_Mail_Compose, then caches that window's UI_BubbleChat. ChangeBubbleButtonList,
        // SetSelectedBubbleButton and BtnClicked_BubbleChat dereference _bubbleChat and need this
        // to have finished first.
        GCR.instance.StartCoroutine(InitBubbleChat());
    }

    private IEnumerator InitBubbleChat()
    {
        FENSANOR.NGUI.AJPWWindow bubble = AJPWWindowManager.GetWindow("UI_Window_Mail_Compose");

        // The first lookup runs before any yield, so no frame passes if the window is found at
        // once.
        while (bubble == null)
        {
            bubble = AJPWWindowManager.GetWindow("UI_Window_Mail_Compose");
            yield return null;
        }

        _bubbleChat = bubble.gameObject.GetComponent<UI_BubbleChat>();
    }
    #region Open/Close
    protected override void OnOpen()
    {
        base.OnOpen();
        // The send button starts disabled and stays that way until MUpdate sees both page systems
        // ready.
        Loading(false);
        buttonSend.isEnabled = false;
        if (UI_HUD.instance != null)
        {
            UI_HUD.instance.Loading(false);
        }

        CoreAudioManager.PlayUISound(jagStampSound);
        // Only the first entry of the list is used. Its localized text must hold at least two
        // '|'-separated parts, because the part at index 1 becomes the default text for
        // BtnClicked_SetLabelMessage.
        List<string> defaultTextID = ListChartData.GetListWithDefID("2928");

        // Localized string returns both a "normal" string and a limited character set string.
        var strings = LocalizationChartData.GetString(defaultTextID[0]).Split('|');
        var limitedString = strings[1];

        _defaultString = limitedString;
        // Marks the next text change as programmatic.
        inputSetManually = true;

        // The same permission is checked again in BtnClicked_SetLabelMessage and
        // OnMessageTextChanged.
        bool canType = UserInfo.Me.CanTypeInJamAGrams;

        if (KeyboardManager.CustomKeyboardAvailable)
        {
            MessageInputAJ.enabled = canType;
        }
        else
        {
            MessageInput.enabled = canType;
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        SingletonManagerBase<KeyboardManager>.instance.Close();
    }

    protected override void OnCloseComplete()
    {
        base.OnCloseComplete();
        if (UI_Inbox.instance != null && UI_Inbox.instance.stampTexture != null)
        {
            SharedUtils.SetActiveUI(UI_Inbox.instance.stampTexture.gameObject, false);
            SharedUtils.SetActiveUI(UI_Inbox.instance.stampTexture.gameObject, true);
        }
    }
    #endregion
    public override void MUpdate()
    {
        base.MUpdate();
        // Recomputed every update, so it overrides the false set in OnOpen. OnPageLoadStart and
        // OnPageLoadFinish change buttonSend.enabled, which is a different property from
        // isEnabled.
        buttonSend.isEnabled = (pageSystemInfoStamp.itemsReady && pageSystemInfoImage.itemsReady);
    }
    #region Set Info
    /// <summary>
    /// The header shows the resolved display name, while _userName keeps the raw name for the buddy
    /// check and the send request.
    /// </summary>
    public void SetMailComposeInfo(string inUserName)
    {
        string userName = UserInfo.GetByUserName(inUserName).GetUserName(true);
        this.labelTo.text = LocalizationChartData.GetString("2537") + " " + userName;
        this._userName = inUserName;

        if (!this._imagesDownloaded)
        {
            List<ImageDef> bgSpotlight = new List<ImageDef>();
            // Each listed ID is lowercased and looked up. It is skipped if it has no ImageDef, or
            // if any valid calendar reference names an existing calendar that is not available.
            // For example, references [available A, unavailable B] exclude the image. Invalid IDs
            // or unknown calendars are ignored, so an image with none of its calendars found is
            // kept.
            List<string> jagBGIDs = ListChartData.GetListWithDefID("17388");
            for (int i = 0; i < jagBGIDs.Count; ++i)
            {
                string backgroundID = jagBGIDs[i].ToLower();
                ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(backgroundID);

                if (imageDef == null)
                {
                    continue;
                }

                bool hasCalendarThatsActive = true;

                for (int j = 0; j < imageDef.calendarRefArray.Count; ++j)
                {
                    if (BaseDef.isValidDefID(imageDef.calendarRefArray[j]))
                    {
                        CalendarDef def = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(imageDef.calendarRefArray[j]);

                        if (def != null && !def.IsAvailable)
                        {
                            hasCalendarThatsActive = false;
                            break;
                        }
                    }
                }

                if (!hasCalendarThatsActive)
                {
                    continue;
                }

                bgSpotlight.Add(imageDef);
            }

            // Stamps go through the same lowercase, lookup and calendar filter as backgrounds.
            List<string> ListJagAJStampIDs = ListChartData.GetListWithDefID("17387");
            List<ImageDef> Stamps_AJ = new List<ImageDef>();
            for (int i = 0; i < ListJagAJStampIDs.Count; ++i)
            {
                string stampID = ListJagAJStampIDs[i].ToLower();
                ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(stampID);

                if (imageDef == null)
                {
                    continue;
                }

                bool hasCalendarThatsActive = true;

                for (int j = 0; j < imageDef.calendarRefArray.Count; ++j)
                {
                    if (BaseDef.isValidDefID(imageDef.calendarRefArray[j]))
                    {
                        CalendarDef def = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(imageDef.calendarRefArray[j]);

                        if (def != null && !def.IsAvailable)
                        {
                            hasCalendarThatsActive = false;
                            break;
                        }
                    }
                }

                if (!hasCalendarThatsActive)
                {
                    continue;
                }

                Stamps_AJ.Add(imageDef);
            }


            // Started on this component, so Unity stops it if the window's GameObject is disabled
            // or destroyed.
            this.StartCoroutine(this.InitPageSystems(bgSpotlight, Stamps_AJ));

            // Set when the coroutine starts, not when it finishes.
            _imagesDownloaded = true;
        }

        Loading(false);
    }

    /// <summary>
    /// Waits for both page systems to initialize, quitting if the window has been destroyed
    /// (Unity's overloaded null check). It then waits one more frame and waits for both to report
    /// items ready. After that it polls each list of button assets every three frames until it is
    /// non-empty.
    /// </summary>
    private IEnumerator InitPageSystems(List<ImageDef> inBackgrounds, List<ImageDef> inStamps)
    {
        UI_PageSystem.PageSystemInfo.CreatePageSystem(pageSystemInfoImage, inBackgrounds, imagesButtonPrefab.gameObject);
        UI_PageSystem.PageSystemInfo.CreatePageSystem(pageSystemInfoStamp, inStamps, stampsButtonPrefab.gameObject);

        while (!pageSystemInfoImage.initialized || !pageSystemInfoStamp.initialized)
        {
            if (this == null)
            {
                yield break;
            }
            yield return null;
        }
        yield return null;
        while (!pageSystemInfoImage.itemsReady || !pageSystemInfoStamp.itemsReady)
        {
            yield return null;
        }
        List<UI_Btn_JagImage> images = pageSystemInfoImage.GetPageItemAssets<UI_Btn_JagImage>();

        while (images.Count == 0)
        {
            images = pageSystemInfoImage.GetPageItemAssets<UI_Btn_JagImage>();
            yield return null;
            yield return null;
            yield return null;
        }

        List<UI_Btn_JagStamp> stamps = pageSystemInfoStamp.GetPageItemAssets<UI_Btn_JagStamp>();

        while (stamps.Count == 0)
        {
            stamps = pageSystemInfoStamp.GetPageItemAssets<UI_Btn_JagStamp>();
            yield return null;
            yield return null;
            yield return null;
        }

        // Invokes the first button's own click handler in each list, as a user click would, which
        // leads to the current background and stamp being set.
        images[0].BtnClicked_JagImage();
        stamps[0].BtnClicked_JagStamp();
    }
    #endregion
    #region Bubble Chat
    private void ResetBubbleChatPosition()
    {
        bubbleScrollView.ResetPosition();
    }

    private void ClearBubbleChatContents()
    {
    }

    /// <summary>
    /// Forwards to the cached UI_BubbleChat. A null inBubble is passed through unchanged.
    /// </summary>
    public void ChangeBubbleButtonList(int inCategory, UI_Btn_ChatBubble inBubble = null)
    {
        _bubbleChat.SetCategory(inCategory, inBubble);
    }

    /// <summary>
    /// Buttons of type JagCategory read entry (ID - 1, 0), and others read (Category, ID). For
    /// example, a JagCategory button with ID 3 reads GetString(2, 0).
    /// </summary>
    public void SetSelectedBubbleButton(UI_Btn_ChatBubble inBubbleButton)
    {
        selectedBubbleButton = inBubbleButton;
        // Must come before the Message assignment, so the change event raised by setting the value
        // skips filtering.
        inputSetManually = true;
        if (inBubbleButton.ButtonType == UI_BubbleChat.BubbleButtonType.JagCategory)
        {
            this.Message = BubbleChat.Jag.GetString(selectedBubbleButton.ID - 1, 0);
        }
        else
        {
            this.Message = BubbleChat.Jag.GetString(selectedBubbleButton.Category, selectedBubbleButton.ID);
        }
        // Both labels get the text and white colour, so whichever input is visible matches.
        MessageInput.label.text = Message;
        MessageInputAJ.label.text = Message;

        MessageInputAJ.label.color = Color.white;
        MessageInput.label.color = Color.white;
        _bubbleChat.ClearCategory();

        // Switching to BUBBLE makes BtnClicked_SendMessage send the phrase's localization def ID
        // rather than the typed text.
        _currentChatType = JagInfo.JagMessageType.BUBBLE;
    }

    #endregion
    /// <summary>
    /// Non-buddies get a popup and the window closes. Bubble messages skip text filtering. Typed
    /// text is run through ChatManager with the final flag set before sending.
    /// </summary>
    public void BtnClicked_SendMessage()
    {
        if (currentBackgroundDefID == null || currentStampDefID == null)
        {
            return;
        }


        if (SharedUtils.IsBuddy(this._userName))
        {
            if (_currentChatType == JagInfo.JagMessageType.BUBBLE)
            {
                // The loading overlay is hidden again only if RequestSendJag returns false. On
                // success a send animation popup is queued and the overlay stays.
                Loading(true);
                string bubbleLocDefID = BubbleChat.Jag.GetLocalizationDefId(selectedBubbleButton.Category, selectedBubbleButton.ID);
                if (JagXtHandler.RequestSendJag(this._userName, this.currentBackgroundDefID, currentStampDefID, _currentChatType, bubbleLocDefID, -1))
                {
                    AJPWWindowManager.QueuePopupSendAnim(string.Format(LocalizationChartData.GetString("18669"), Username), null, null, null, "jag");
                }
                else
                {
                    Loading(false);
                }
            }
            else
            {
                ChatAdjustResult result;
                if (KeyboardManager.CustomKeyboardAvailable)
                {
                    result = FENSANORMonoSingleton<ChatManager>.instance.AdjustTextAJInput(MessageInputAJ, true, CommunicationMethod.JAG);
                }
                else
                {
                    result = FENSANORMonoSingleton<ChatManager>.instance.AdjustText(MessageInput, coloredLabel, true, CommunicationMethod.JAG);
                }

                if (result == ChatAdjustResult.Valid)
                {
                    Loading(true);
                    if (JagXtHandler.RequestSendJag(this._userName, this.currentBackgroundDefID, currentStampDefID, _currentChatType, Message))
                    {
                        AJPWWindowManager.QueuePopupSendAnim(string.Format(LocalizationChartData.GetString("18669"), Username), null, null, null, "jag");
                    }
                    else
                    {
                        Loading(false);
                    }
                }
                else if (result == ChatAdjustResult.Invalid)
                {
                    // Invalid text shows a popup, and dismissing it starts FocusMessageInput on
                    // GCR so the user can edit again.
                    AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("20426"), string.Empty, (string button) =>
                    {
                        GCR.instance.StartCoroutine(this.FocusMessageInput());
                    });
                }
                else
                {
                    // Covers every result other than Valid and Invalid. The current input's text
                    // is reported and the window closes.
                    FacilitatorXtHandler.SaidSuperNaughtyWord(KeyboardManager.CustomKeyboardAvailable ? MessageInputAJ.value : MessageInput.value);
                    Close();
                }
            }
        }
        else
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("20445"), string.Empty);
            Close();
        }
    }

    #region Destroy
    /// <summary>
    /// Textures are released on every disable, not only on destroy.
    /// </summary>
    public override void MOnDisable()
    {
        base.MOnDisable();
        DisableTextures();
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
        DisableTextures();
    }

    /// <summary>
    /// Clears the textures on every page button and on both preview textures, then calls
    /// CoreSharedUtils.ClearAssets(true, true).
    /// </summary>
    private void DisableTextures()
    {
        List<UI_Btn_JagImage> images = this.pageSystemInfoImage.GetPageItemAssets<UI_Btn_JagImage>();
        for (int i = 0; i < images.Count; i++)
        {
            images[i].ClearTextures();
        }

        List<UI_Btn_JagStamp> stamps = this.pageSystemInfoStamp.GetPageItemAssets<UI_Btn_JagStamp>();
        for (int i = 0; i < stamps.Count; i++)
        {
            stamps[i].ClearTextures();
        }

        if (textureImage != null)
        {
            textureImage.mainTexture = null;
        }
        if (textureStamp != null)
        {
            textureStamp.mainTexture = null;
        }

        CoreSharedUtils.ClearAssets(true, true);

    }
    #endregion

    #region Buttons

    /// <summary>
    /// Waits for the end of the frame before moving selection. The default input waits one more
    /// frame, then collapses its selection to the end position.
    /// </summary>
    IEnumerator FocusMessageInput()
    {
        yield return new WaitForEndOfFrame();

        if (KeyboardManager.CustomKeyboardAvailable)
        {
            UICamera.selectedObject = MessageInputAJ.gameObject;
            MessageInput.selectionStart = MessageInputAJ.label.text.Length;
        }
        else
        {
            UICamera.selectedObject = MessageInput.gameObject;

            yield return null;
            MessageInput.selectionStart = MessageInput.selectionEnd;
        }

    }

    /// <summary>
    /// Opens the bubble panel at category -1 with no bubble, and resets the chat type to LIMITED.
    /// </summary>
    public void BtnClicked_BubbleChat()
    {
        _currentChatType = JagInfo.JagMessageType.LIMITED;
        SharedUtils.SetActiveUI(groupBubbleChat, true);
        _bubbleChat.SetCategory(-1, null);
    }

    public void BtnClicked_BubbleChatClose()
    {
        SharedUtils.SetActiveUI(groupBubbleChat, false);
    }

    public void BtnClicked_SelectChatInput()
    {
        // While Russian is unsupported and the game language is Russian, a popup is shown and the
        // input is not selected.
        if (!SharedUtils.RussianSupported && GlobalSettingsManager.instance.language == SystemLanguage.Russian)
        {
            string text = LocalizationChartData.GetString("43032");
            string button0Title = string.Empty;
            AJPWWindowManager.QueuePopupOK(text, button0Title, null, null);
            return;
        }

        _currentChatType = JagInfo.JagMessageType.LIMITED;
        if (KeyboardManager.CustomKeyboardAvailable)
        {
            MessageInputAJ.returnType = KeyboardReturnType.Submit;
            MessageInputAJ.keyboardType = KeyboardType.JAG;

            if (SingletonManagerBase<KeyboardManager>.instance != null)
            {
                SingletonManagerBase<KeyboardManager>.instance.jagInputField = MessageInputAJ;
            }

            // A change handler is added each time this runs, routing edits to KeyboardManager as
            // JAG input.
            EventDelegate.Add(MessageInputAJ.onChange, () => SingletonManagerBase<KeyboardManager>.instance.OnChatInputChanged(CommunicationMethod.JAG));

            UICamera.selectedObject = MessageInputAJ.gameObject;
        }
        else
        {
            UICamera.selectedObject = MessageInput.gameObject;
        }

        // Turns a null message into an empty string.
        if (string.IsNullOrEmpty(this.Message))
        {
            this.Message = string.Empty;
        }
    }

    /// <summary>
    /// Clears UI selection after waiting two frames.
    /// </summary>
    IEnumerator ClearKeyboardFocus()
    {
        yield return null;
        yield return null;

        UICamera.selectedObject = null;
    }

    public void BtnClicked_SetLabelMessage()
    {

        // Users who cannot type get a popup, and the active input loses focus.
        if (UserInfo.Me.CanTypeInJamAGrams)
        {
            _currentChatType = JagInfo.JagMessageType.LIMITED;
        }
        else
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("2803"), string.Empty);

            if (KeyboardManager.CustomKeyboardAvailable)
            {
                MessageInputAJ.isFocused = false;
            }
            else
            {
                MessageInput.isSelected = false;
            }
        }

        // In either case an empty message is replaced with the default text taken in OnOpen.
        if (string.IsNullOrEmpty(this.Message))
        {
            this.Message = _defaultString;
        }
    }

    /// <summary>
    /// Only the first button with a matching defId is affected, and the tween group plays only when
    /// a match is found.
    /// </summary>
    private void DeselectJagImages(string inBackgroundDefID)
    {
        List<UI_Btn_JagImage> images = this.pageSystemInfoImage.GetPageItemAssets<UI_Btn_JagImage>();
        for (int i = 0; i < images.Count; i++)
        {
            if (images[i].defId == inBackgroundDefID)
            {
                UIUtils.PlayTweenGroup("JagImageTween", true, true);

                images[i].SetSelected(false);
                break;
            }
        }
    }

    /// <summary>
    /// Marks the first button whose defId matches as selected. No match leaves every button
    /// unchanged.
    /// </summary>
    private void SelectJagImage(string inBackgroundDefID)
    {
        List<UI_Btn_JagImage> images = this.pageSystemInfoImage.GetPageItemAssets<UI_Btn_JagImage>();
        for (int i = 0; i < images.Count; i++)
        {
            if (images[i].defId == inBackgroundDefID)
            {
                images[i].SetSelected(true);
                break;
            }
        }
    }

    /// <summary>
    /// Runs as the SetIconUsingImageDefID callback. The texture argument is not used, and the
    /// selection comes from currentBackgroundDefID.
    /// </summary>
    void ImageLoaded(Texture2D inTexture)
    {
        SelectJagImage(currentBackgroundDefID);
        TextureLoading(false);
    }

    /// <summary>
    /// Sizes the stamp to its pixel dimensions, then turns stampFX off and on before playing the
    /// stamp tween.
    /// </summary>
    void StampLoaded(Texture2D inTexture)
    {
        SelectStampImage(currentStampDefID);
        textureStamp.MakePixelPerfect();
        SharedUtils.SetActiveUI(stampFX, false);
        SharedUtils.SetActiveUI(stampFX, true);
        UIUtils.PlayTweenGroup("JagStampTween", true, true);
    }

    /// <summary>
    /// Choosing the already current background does nothing. Otherwise the old texture and its
    /// cache entry are cleared, the spinner is shown and the new image loads at high quality, with
    /// ImageLoaded hiding the spinner.
    /// </summary>
    public void BtnClicked_JagImage(string inBackgroundDefID)
    {
        if (currentBackgroundDefID != inBackgroundDefID)
        {
            textureImage.mainTexture = null;
            ObjectCacheManager.instance.ClearCachedObject(textureImage.gameObject);
            CoreSharedUtils.ClearAssets(false, true);
            TextureLoading(true);
            DeselectJagImages(inBackgroundDefID);
            currentBackgroundDefID = inBackgroundDefID;
            SharedUtils.SetIconUsingImageDefID(currentBackgroundDefID, textureImage, SharedUtils.EImageQuality.High, ImageLoaded, false, true);
        }
    }

    /// <summary>
    /// Deselection must run before currentStampDefID is reassigned, because it uses the previous
    /// ID. The new stamp loads at DeviceLow quality.
    /// </summary>
    public void BtnClicked_JagStamp(string inStampDefID)
    {
        if (currentStampDefID != inStampDefID)
        {
            textureStamp.mainTexture = null;
            ObjectCacheManager.instance.ClearCachedObject(textureStamp.gameObject);
            CoreSharedUtils.ClearAssets(false, true);
            DeselectStampImages(currentStampDefID);
            currentStampDefID = inStampDefID;
            SharedUtils.SetIconUsingImageDefID(currentStampDefID, textureStamp, SharedUtils.EImageQuality.DeviceLow, StampLoaded, true, true);
        }
    }

    private void DeselectStampImages(string inStampDefID)
    {
        List<UI_Btn_JagStamp> stamps = this.pageSystemInfoStamp.GetPageItemAssets<UI_Btn_JagStamp>();
        for (int i = 0; i < stamps.Count; i++)
        {
            if (stamps[i].defId == inStampDefID)
            {
                stamps[i].SetSelected(false);
                break;
            }
        }
    }

    private void SelectStampImage(string inStampDefID)
    {
        List<UI_Btn_JagStamp> stamps = this.pageSystemInfoStamp.GetPageItemAssets<UI_Btn_JagStamp>();
        for (int i = 0; i < stamps.Count; i++)
        {
            if (stamps[i].defId == inStampDefID)
            {
                stamps[i].SetSelected(true);
                break;
            }
        }
    }

    public void SelectNextBG()
    {

    }

    /// <summary>
    /// A programmatic change only consumes the flag and wraps the text in NGUI colour markup, so
    /// "Hi" becomes "[5E3617]Hi[-]". Typed changes play a sound and run non-final filtering on
    /// MessageInput.
    /// </summary>
    public void OnMessageTextChanged()
    {
        if (inputSetManually)
        {
            inputSetManually = false;
            coloredLabel.text = "[5E3617]" + Message + "[-]";
            return;
        }

        if (UserInfo.Me.CanTypeInJamAGrams)
        {
            _currentChatType = JagInfo.JagMessageType.LIMITED;
            CoreAudioManager.PlayUISound(textTypeSound);
            ChatAdjustResult result = FENSANORMonoSingleton<ChatManager>.instance.AdjustText(MessageInput, coloredLabel, false, CommunicationMethod.JAG);

            // A SuperNaughty result reports the text and closes the window immediately.
            if (result == ChatAdjustResult.SuperNaughty)
            {
                FacilitatorXtHandler.SaidSuperNaughtyWord(MessageInput.value);
                Close();
            }
        }
        else
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("2803"), string.Empty);
            // The flag is set before clearing, so the change event from the clear takes the
            // programmatic branch.
            inputSetManually = true;
            Message = string.Empty;
        }
    }

    /// <summary>
    /// Toggles the button component's enabled state during page loads.
    /// </summary>
    void OnPageLoadStart(GameObject centeredObject)
    {
        buttonSend.enabled = false;
    }

    void OnPageLoadFinish()
    {
        buttonSend.enabled = true;
    }

    public void Loading(bool inBool)
    {
        SharedUtils.SetActiveUI(groupLoading, inBool);
    }

    public void LoadingJags(bool inBool)
    {
        SharedUtils.SetActiveUI(groupLoadingJags, inBool);
    }

    public void LoadingStamps(bool inBool)
    {
        SharedUtils.SetActiveUI(groupLoadingStamps, inBool);
    }

    /// <summary>
    /// Fire-and-forget wrapper that runs OpenBundled on GCR, so it can be called from static code.
    /// </summary>
    public static void Open(string inToUserName = null)
    {
        GCR.instance.StartCoroutine(OpenBundled(inToUserName));
    }

    public static IEnumerator OpenBundled(string inToUserName = null)
    {
        UI_Window_Mail_Compose window = null;
        yield return GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Mail_Compose", (loadedWindow) => window = loadedWindow as UI_Window_Mail_Compose));

        // If the loaded window is not this type or no name is given, SetMailComposeInfo is skipped
        // and no image lists are built.
        if (window && inToUserName != null)
        {
            window.SetMailComposeInfo(inToUserName);
        }
    }

    private void TextureLoading(bool inValue)
    {
        SharedUtils.SetActiveUI(this.groupTextureLoading, inValue);
    }

    /// <summary>
    /// Wired to the close button and calls Close directly.
    /// </summary>
    public void BtnClicked_Close()
    {
        Close();
    }
    #endregion


}
