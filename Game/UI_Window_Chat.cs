/*
 * Runs the chat entry window. Opening selects and clears the input, then checks whether the user
 * may type chat. Each edit goes through ChatManager.AdjustText, which colours the text and catches
 * banned words, and Chat either sends the line from the local avatar or reacts to a rejection.
 * Clicking a suggestion button replaces the word around the saved cursor position found by
 * GetWordBounds, and the focus and caret are restored a few frames later. Closing on desktop turns
 * chatOnEnter off briefly.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class UI_Window_Chat : AJPWWindow
{
    //references
    public UIInput chatInput;
    public UILabel coloredLabel;

    public GameObject groupRegChat;
    public GameObject groupChatBar;
    public GameObject groupChatOnOff;
    public GameObject groupCloseButton;

    //audio
    [Header("Audio")]
    public CoreAudioSource textEnterSound;
    public CoreAudioSource textTypeSound;

    public GameObject groupEmoteButton;
    public GameObject groupEmoteWindow;

    private static Queue<string> _chatQueue;
    /// <summary>
    /// Creates the queue lazily on first read, so ChatQueue never returns null; if it is set to
    /// null, the next read replaces it with an empty queue.
    /// </summary>
    public static Queue<string> ChatQueue { get { return _chatQueue = _chatQueue ?? new Queue<string>(); } private set { _chatQueue = value; } }

    static Action<string> bwm;
    [SerializeField]
    UIChatHelper chatHelper;
    string _tapToType = string.Empty;

    /// <summary>
    /// Caret position saved on each input change. HelperButtonClicked splices text around this
    /// value rather than the live cursorPosition, and SetSelectedObject restores the caret to it.
    /// </summary>
    int _actualCursorPosition;
    float _keyboardOffsetMultiplier = 1;

    [System.Serializable]
    public class UIChatHelper
    {
        // Public vars
        public UI_Btn_ChatHelper itemPrefab;            // Our 'word suggestion' button prefab
        public GameObject groupChatHelper;              // Container of suggestions (shown by default)
        public const int MAX_SUGGESTIONS = 5;           // The maximum amount of suggestions we'll allow ('free' is always the last suggestion)
        [HideInInspector] public bool hasBuiltWordTree = false; // Flag to make sure we only do this once
        public List<UI_Btn_ChatHelper> helperButtons = new List<UI_Btn_ChatHelper>();
        public List<Transform> helperButtonParents = new List<Transform>();

        // Our tree
        [HideInInspector] public CustomDataStructures.Trie wordTree = new CustomDataStructures.Trie();
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
        // The chart row's intValue is applied as the character limit every time the window is
        // enabled.
        GlobalDef outDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("17457");
        if (chatInput != null)
        {
            chatInput.characterLimit = outDef.intValue;
        }
    }

    public override void MAwake()
    {
        base.MAwake();
        if (!chatHelper.hasBuiltWordTree)
        {
            BuildWordTree();
        }
        _tapToType = LocalizationChartData.GetString("2741"); //"Tap to type";
    }

    public override void MUpdate()
    {
        base.MUpdate();
        bool IsMobile = false;
        IsMobile = TouchScreenKeyboard.visible;

        // Shows the placeholder only while the input is empty and unfocused. Comparing against the
        // current label text avoids reassigning the same string every frame.
        if (chatInput.value == string.Empty && !chatInput.isSelected && chatInput.label.text != _tapToType)
        {
            chatInput.label.text = _tapToType;
        }

        Vector3 chatBarPos = Vector3.zero;

        groupChatBar.transform.localPosition = chatBarPos;
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        UI_HUD.instance.CloseBubbleChatWindow();
        UI_HUD.instance.CloseEmoteWindow();
        UI_HUD.instance.TweenOut();
        UI_HUD.instance.PlayClickTween_Chat();
        UI_HUD.instance.ToggleChatCloseButton(true);

        //often on desktop the window is open but we haven't clicked on the input
        chatInput.enabled = true;
        chatInput.isSelected = true;
        chatInput.value = string.Empty;
        Setup();
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (!CorePlatformUtils.IsMobile)
        {
            //this guarantees that pressing the 'Close' button will not send the input content as a chat message
            UI_HUD.instance.chatOnEnter = false;
            // EnableChatOnEnter runs 0.01 seconds later through Unity's name-based Invoke, so
            // renaming that method would silently stop chatOnEnter from coming back on.
            Invoke("EnableChatOnEnter", 0.01f);
        }
        UI_HUD.instance.TweenIn();
        UI_HUD.instance.PlayClickTween_Chat();
        UI_HUD.instance.ToggleChatCloseButton(false);
        chatInput.isSelected = false;
        chatInput.enabled = false;
    }

    private void Setup()
    {
        SharedUtils.SetActiveUI(groupRegChat, UserInfo.Me.CanTypeChat);
        if (!UserInfo.Me.CanTypeChat)
        {
            // A user who may not type gets an OK popup, and its callback closes this window by
            // name.
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("2803"), LocalizationChartData.GetString("18154"), (lambda) =>
            {
                AJPWWindowManager.CloseWindow("UI_Window_Chat");
            });
        }
    }

    public void Chat() 
    {

        //ensure this text is not null nor empty
        if (string.IsNullOrEmpty(chatInput.value.Trim())) 
        {
            // Whitespace-only input counts as empty, so sending it just closes the window.
            Close();
            return;
        }

        ClearChatHelperButtonsList();
        // A banned word clears the input, so the line is kept for the report.
        string said = chatInput.value;
        // Passing true marks this as the submit pass, and AdjustText may rewrite chatInput and
        // coloredLabel. Valid sends the possibly adjusted text, Invalid keeps the window open
        // behind a popup, and any other result reports the saved original and closes.
        ChatAdjustResult result = ChatManager.instance.AdjustText(chatInput, coloredLabel, true, CommunicationMethod.Chat);
        if (result == ChatAdjustResult.Valid) 
        {
            Avatar_Local.instance.Chat(chatInput.value, ChatType.Safe);


            //reset our chat input
            chatInput.isSelected = false;
            chatInput.value = string.Empty;
            coloredLabel.text = string.Empty;
            
            //play sound effect
            CoreAudioManager.PlayUISound(textEnterSound);
            Close();
        }
        else if (result == ChatAdjustResult.Invalid)
        {
            //show popup that the chat they tried to submit was naughty
            chatInput.isSelected = false;
            string baseString = LocalizationChartData.GetString("20391");
            // Dismissing the popup calls FocusChatInput, which reselects the input so the rejected
            // text can be edited.
            AJPWWindowManager.QueuePopupOK(baseString, string.Empty, FocusChatInput, null);
        }
        else
        {
            //close out and notify us of bad bad string
            FacilitatorXtHandler.SaidSuperNaughtyWord(said);
            Close();
        }
    }

    void FocusChatInput(string inButton)
    {
        GCR.instance.StartCoroutine(FocusChatInputCoroutine());
    }

    IEnumerator FocusChatInputCoroutine()
    {
        chatInput.isSelected = true;
        // Waits one frame after selecting, then collapses any selection to its end point.
        yield return null;
        chatInput.selectionStart = chatInput.selectionEnd;
    }

    private void EnableChatOnEnter() {
        UI_HUD.instance.chatOnEnter = true;
    }


    private void BuildWordTree() {
    }

    public void OnChatInputChange() {

        _actualCursorPosition = chatInput.cursorPosition;

        //we play our audio here
        CoreAudioManager.PlayUISound(textTypeSound);
        string said = chatInput.value;
        // Passing false marks a per-keystroke pass. Only SuperNaughty is acted on here, and it
        // reports the text as it was before adjustment.
        ChatAdjustResult result = ChatManager.instance.AdjustText(chatInput, coloredLabel, false, CommunicationMethod.Chat);
        if (result == ChatAdjustResult.SuperNaughty)
        {
            FacilitatorXtHandler.SaidSuperNaughtyWord(said);
            Close();
            return;
        }
    }

    /** 
		 * Gets the current focused word bounds. Helps out with mobile hitting backspace and such.
	     */
    void GetWordBounds(string inText, int inCursorPosition, out int wordStartIndex, out int wordEndIndex, out int wordLength, out bool isEndOfInput){

        // The defaults treat the whole text as one word. For example, with "hi there" and cursor
        // 5, the backward scan hits the space at 2, so start is 3; no space follows, so end stays
        // 7, length is 5 and isEndOfInput is true.
        wordStartIndex = 0;
        wordEndIndex = inText.Length - 1;
        isEndOfInput = true;

        for (int i = inCursorPosition - 1; i >= 0; --i)
        {
            if (i < chatInput.value.Length && chatInput.value[i] == ' ')
            {
                wordStartIndex = i + 1;
                break;
            }
        }

        // A space at or after the cursor ends the word just before it. For example, "hi there"
        // with cursor 2 gives start 0, end 1, length 2 and isEndOfInput false.
        for (int i = inCursorPosition; i < chatInput.value.Length; ++i)
        {
            if (i < chatInput.value.Length && chatInput.value[i] == ' ')
            {
                wordEndIndex = i - 1;
                isEndOfInput = false;
                break;
            }
        }
        wordLength = wordEndIndex - wordStartIndex + 1;
    }

    void ClearChatHelperButtonsList()
    {
        foreach (UI_Btn_ChatHelper button in chatHelper.helperButtons)
        {
            // The bool cast uses Unity's object test, which skips buttons already destroyed.
            if ((bool)button)
            {
                Destroy(button.gameObject);
            }
        }
        chatHelper.helperButtons.Clear();
    }

    public void HelperButtonClicked(string word)
    {
        int start, end, length;
        bool isEndOfInput;

        GetWordBounds(chatInput.value, _actualCursorPosition, out start, out end, out length, out isEndOfInput);

        string copyInputValue = chatInput.value;
        // A trailing space is added only when the word was last in the input. For example, "hi th"
        // with saved cursor 5 and the word "there" gives start 3 and end 4, so the value becomes
        // "hi there " and the cursor moves to 9.
        chatInput.value = copyInputValue.Substring(0, start) + word + (isEndOfInput ? " " : string.Empty) + copyInputValue.Substring(end + 1);
        _actualCursorPosition = start + word.Length + (isEndOfInput ? 1 : 0);

        GCR.instance.StartCoroutine(SetSelectedObject());
    }

    IEnumerator SetSelectedObject()
    {
        // Gives NGUI focus back to the input at the end of the frame. It then waits five times the
        // current frame time before placing the caret at _actualCursorPosition and redrawing the
        // label.
        yield return new WaitForEndOfFrame();

        UICamera.selectedObject = chatInput.gameObject;

        yield return new WaitForSeconds(Time.deltaTime * 5);

        chatInput.cursorPosition = chatInput.selectionStart = chatInput.selectionEnd = _actualCursorPosition;

        chatInput.UpdateLabel();
    }
}
