/*
 * Shows a pick-list of preset bubble chat phrases, grouped under colored category buttons, and
 * sends the chosen phrase either as the local avatar's chat or through the packs window. Opening
 * the window runs Init, which reads the category lists and starts SpawnAll. SpawnAll creates one
 * button per phrase plus an optional repost category, then FilterCategory and Organize lay out the
 * visible buttons. Incoming chat network messages call OnChat, which refreshes repost highlighting
 * and clears the waiting-for-server flag that Send sets. Category index -1 means no filter and 99
 * means the repost category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UI_Window_BubbleChat : FENSANOR.NGUI.AJPWWindow
{
    private const string _windowId = "UI_Window_BubbleChat";
    
    /// <summary>
    /// Assigned in the OpenWindow load callback and cleared by CloseWindow.
    /// </summary>
    public static UI_Window_BubbleChat instance { get; private set; }

    public UI_BubbleChatCategoryLabel categoryLabel;
    public UI_Btn_ChatBubble02 bubbleChatButtonPrefab;
    public UIScrollView scrollView;
    private int _categoryCount;
    /// <summary>
    /// Filled by Init with one ListDef per category. The first ref of each list marks that
    /// category's header entry, and the list's position is the category index used for colors and
    /// filtering.
    /// </summary>
    public List<ListDef> categoryList = new List<ListDef>();
    /// <summary>
    /// One entry per phrase ID from the all-phrases list, built in SpawnAll and walked to spawn
    /// buttons.
    /// </summary>
    List<BubbleChatEntry> _bubbleChatList = new List<BubbleChatEntry>();

    public class BubbleChatEntry
    {
        /// <summary>
        /// Holds either a localization def ID or raw message text, and also serves as the key for
        /// duplicate checks and repost matching.
        /// </summary>
        public string messageOrDefID;

        public ChatType chatType;
    }

    /// <summary>
    /// Phrase buttons in the scroll view; buttons of the repost category are inserted at the front.
    /// </summary>
    private List<UI_Btn_ChatBubble02> _spawnedButtonList = new List<UI_Btn_ChatBubble02>();
    private UI_Btn_InventorySearch _searchScript;

    /// <summary>
    /// Rebuilt by each FilterCategory call with the buttons left visible, in list order, and then
    /// handed to Organize.
    /// </summary>
    private List<UI_Btn_ChatBubble02> _activeButtonList = new List<UI_Btn_ChatBubble02>();
    public Transform transformFilterTween;

    /// <summary>
    /// Category header buttons parented under tableCategories; FilterCategory selects or darkens
    /// them.
    /// </summary>
    private List<UI_Btn_ChatBubble02> _spawnedCategoryButtons = new List<UI_Btn_ChatBubble02>();
    /// <summary>
    /// Last index passed to FilterCategory. It starts at 0, so the first FilterCategory(-1) from
    /// SpawnAll lays out without animation.
    /// </summary>
    private int _currentCategory;
    public UILabel labelFilter;
    
    /// <summary>
    /// Picked by category index modulo the array length, so the array must hold at least one entry
    /// or SpawnButton throws.
    /// </summary>
    public BubbleColors[] categoryColors;
    public UITable tableCategories;
    public enum Mode { Chat, Jag, Pack }
    public Mode mode { get; private set; }

    [Serializable]
    public class BubbleColors
    {
        public Color bg;
        public Color label;
    }

    /// <summary>
    /// When the user may not bubble chat, shows a popup whose callback closes the regular chat
    /// window. Otherwise it loads the bundled window through a coroutine on GCR and, once loaded,
    /// stores it as instance and applies the mode.
    /// </summary>
    public static void OpenWindow(Mode mode)
    {
        if (!UserInfo.Me.CanBubbleChat)
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("2803"), null, str =>
            {
                AJPWWindowManager.CloseWindow("UI_Window_Chat", true);

            }, null);
        }
        else
        {
        
            GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow(_windowId, window =>
            {
                (instance = (window as UI_Window_BubbleChat)).Setup(mode);
            }));
        }


    }

    bool _waitingForServer = false;
    /// <summary>
    /// Static so IsBubbleChatWindowOpen can be read with no instance; set in OnOpen and cleared in
    /// OnClose.
    /// </summary>
    static bool _isOpen = false;
    public static bool IsBubbleChatWindowOpen { get { return _isOpen; } }
    
    public static void CloseWindow()
    {
        instance = null;
        CoreWindowManager.CloseWindow(_windowId, true);
    }

    #region Event Functions

    /// <summary>
    /// Typed and bubble chat network messages both route to OnChat. Listeners are added on enable
    /// and removed on disable, so a disabled window receives neither.
    /// </summary>
    public override void MOnEnable()
    {
        base.MOnEnable();
        CoreMessageManager.AddListener<ChatTypedMessage>("Network.uct", OnChat);
        CoreMessageManager.AddListener<ChatBubbleMessage>("Network.ucb", OnChat);
    }

    public override void MOnDisable()
    {
        base.MOnDisable();

        CoreMessageManager.RemoveListener<ChatTypedMessage>("Network.uct", OnChat);
        CoreMessageManager.RemoveListener<ChatBubbleMessage>("Network.ucb", OnChat);
    }

    #endregion  

    #region Functions

    private void Setup(Mode mode)
    {
        this.mode = mode;
    }
    void Init()
    {
        _searchScript = GetComponentInChildren<UI_Btn_InventorySearch>();
        SharedUtils.DestroyChildren(tableCategories.transform);

        ListDef tempListDef = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("29413", true);
        List<string> tempRefs = new List<string>(tempListDef.refs);

        for (int i = 0; i < tempRefs.Count; i++)
        {
            ListDef catDef = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID(tempRefs[i], true);
            categoryList.Add(catDef);
        }

        StartCoroutine(SpawnAll());
        tableCategories.repositionNow = true;
    }

    private List<string> _allStringDefs = new List<string>();

    /// <summary>
    /// Builds phrase entries from the all-phrases list and records bubble reposts. After one frame
    /// it spawns the repost header and every phrase button, then shows everything unfiltered.
    /// </summary>
    public System.Collections.IEnumerator SpawnAll()
    {
        _spawnedButtonList.Clear();

        SharedUtils.DestroyChildren(scrollView.transform);
        ListDef allStrings = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("37664", true);

        _allStringDefs = new List<string>(allStrings.refs);

        for (int i = 0; i < _allStringDefs.Count; i++)
        {
            BubbleChatEntry entry = new BubbleChatEntry();
            entry.messageOrDefID = _allStringDefs[i];
            entry.chatType = ChatType.Bubble;
            _bubbleChatList.Add(entry);
        }

        // Only bubble-type history entries count as reposts; their message text is what later
        // matches button keys.
        if (UI_ChatHistory.instance.repostChatList.Count > 0)
        {
            for (int i = 0; i < UI_ChatHistory.instance.repostChatList.Count; i++)
            {
                if(UI_ChatHistory.instance.repostChatList[i].chatType != ChatType.Bubble)
                {
                    continue;
                }
                else
                {
                    _allRepostStrings.Add(UI_ChatHistory.instance.repostChatList[i].message);
                }
            }
        }
        yield return null;

        //INCLUDING ADDITIONAL CATEGORY FOR REPOST
        CheckRepostCategoryButton();

        // Each phrase's category comes from GetCatListDef, which gives 99 when no category list
        // holds the phrase. IsCategory decides whether the phrase becomes a header button instead
        // of a phrase button.
        for (int i = 0; i < _bubbleChatList.Count; i++)
        {            
            SpawnButton(inMessageDefID: _bubbleChatList[i].messageOrDefID, inIsCat: IsCategory(_bubbleChatList[i].messageOrDefID), inCatIndex: GetCatListDef(_bubbleChatList[i].messageOrDefID), inChatType: _bubbleChatList[i].chatType);
        }

        tableCategories.repositionNow = true;


        yield return null;
        // Index -1 shows every phrase button. The scroll reset below runs three frames later, and
        // Organize also schedules one after 0.2 seconds.
        FilterCategory(-1);
        yield return null;
        yield return null;
        yield return null;
        ResetScroll();
    }

    public bool WaitingForServer { get { return _waitingForServer; } }
    /// <summary>
    /// Pack mode counts as sent only when UI_Window_Packs exists and its BubbleChat returns true.
    /// Jag mode has no case, so it sends nothing and leaves the waiting flag as is. A send sets
    /// WaitingForServer until OnChat clears it.
    /// </summary>
    public void Send(string localizationDefId)
    {
        bool sent = false;

        switch (mode)
        {
            case Mode.Chat:
                {
                    Avatar_Local.instance.Chat(localizationDefId, ChatType.Bubble);
                    sent = true;
                    break;
                }

            case Mode.Pack:
                {
                    if (UI_Window_Packs.instance != null)
                    {
                        if (UI_Window_Packs.instance.BubbleChat(localizationDefId))
                        {
                            // Pack chats are followed by a local OnChat call after one second,
                            // which clears the waiting flag.
                            StartCoroutine(OnPackChatRequested());
                            sent = true;
                        }
                    }
                    break;
                }
        }

        if (sent)
        {
            SetWaitingForServer(true);
        }
    }

    /// <summary>
    /// Waits in unscaled time, so a zero time scale does not stall it. Unity's null check skips the
    /// call if the window was destroyed during the wait.
    /// </summary>
    private System.Collections.IEnumerator OnPackChatRequested()
    {
        yield return new WaitForSecondsRealtime(1.0f);
        if (this != null)
        {
            if (IsOpen)
            {
                OnChat(null);
            }
        }
    }

    void RefreshRepost(bool inValue)
    {
        RefreshRepostCoroutine(inValue);
    }

    private List<string> _allSpawnedMessagesOrIds = new List<string>();
    private bool _repostCategorySpawned = false;
    private List<string> _allRepostStrings = new List<string>();
    /// <summary>
    /// Runs only when chat history exists and holds entries. It rebuilds the repost strings from
    /// bubble-type history alone, so other chat types never count.
    /// </summary>
    void RefreshRepostCoroutine(bool inOnOpen)
    {
        if (UI_ChatHistory.instance != null && UI_ChatHistory.instance.repostChatList.Count > 0)
        {
            _allRepostStrings.Clear();
            for (int i = 0; i < UI_ChatHistory.instance.repostChatList.Count; i++)
            {
                if (UI_ChatHistory.instance.repostChatList[i].chatType == ChatType.Bubble)
                {
                    _allRepostStrings.Add(UI_ChatHistory.instance.repostChatList[i].message);
                }
            }

            // Existing buttons whose key is now a reposted message get the repost tint, and their
            // loading state is turned off.
            for (int i = _spawnedButtonList.Count - 1; i >= 0; i--)
            {
                if (_allRepostStrings.Contains(_spawnedButtonList[i].MessageOrDefID))
                {
                    _spawnedButtonList[i].SetButtonColor(_spawnedButtonList[i].buttonBubble, SharedUtils.SetColor(186, 255, 255));

                    _spawnedButtonList[i].Loading(false);
                }
            }

            CheckRepostCategoryButton();
        }
    }

    /// <summary>
    /// Spawns the repost category header at most once, and only after at least one bubble repost is
    /// known. Its label is localized and its index is 99.
    /// </summary>
    void CheckRepostCategoryButton()
    {
        if (_allRepostStrings.Count <= 0) return;


        if (!_repostCategorySpawned && _allRepostStrings.Count > 0)
        {
            SpawnButton(LocalizationChartData.GetString("32063"), true, 99, true, ChatType.Bubble);

            tableCategories.padding.x = 5;
            tableCategories.repositionNow = true;

            categoryLabel.OnRepostCategorySpawned();

            _repostCategorySpawned = true;
        }
    }

    void ResetScroll()
    {
        scrollView.ResetPosition();        
    }

    /// <summary>
    /// Clears selection and darkening on all category headers, then shows every phrase again.
    /// </summary>
    public void FilterOff()
    {
        for (int i = 0; i < _spawnedCategoryButtons.Count; i++)
        {
            _spawnedCategoryButtons[i].SetSelected(false);
            SharedUtils.SetActiveUI(_spawnedCategoryButtons[i].groupDarken, false);
        }

        ToggleFilterTween(false);
        FilterCategory(-1);
    }

    void ToggleFilterTween(bool inValue)
    {
    }

    /// <summary>
    /// A message is a header when it is the first ref of some category list. For example, if
    /// category 2's refs start with its header ID, that ID spawns under tableCategories.
    /// </summary>
    bool IsCategory(string inMessageDefID)
    {
        for (int i = 0; i < categoryList.Count; i++)
        {
            if (categoryList[i].refs[0] == inMessageDefID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first category whose refs contain the ID, so an ID listed in two categories
    /// belongs to the earlier one. The fallback 99 is the same index used for reposts.
    /// </summary>
    int GetCatListDef(string inMessageDefID)
    {
        for (int i = 0; i < categoryList.Count; i++)
        {
            if (categoryList[i].refs.Contains(inMessageDefID))
            {
                //The index of category relative to all spawned arrays
                return i;
            }
        }

        return 99;
    }

    public void OnFilterCategory(UI_Btn_ChatBubble02 inButton)
    {
        labelFilter.text = inButton.label.text;
        labelFilter.color = inButton.label.color;

        FilterCategory(inButton.catNumber);
    }

    /// <summary>
    /// Headers that are not selected are darkened only while a filter is active. With index 99, a
    /// phrase is shown if its key is a bubble repost or its own category is 99. Any other index
    /// shows only phrases of that category. Filtering the current category again animates
    /// positions, while switching category snaps them.
    /// </summary>
    void FilterCategory(int inCatIndex)
    {
        bool inOff = (inCatIndex == -1);

        if (inOff)
        {
            //Message to categoryLabel that Filter inOff is true;
            categoryLabel.FilterOff();
        }

        for (int i = 0; i < _spawnedCategoryButtons.Count; i++)
        {
            bool thisOneIsTheOne = _spawnedCategoryButtons[i].catNumber == inCatIndex;

            _spawnedCategoryButtons[i].SetSelected(thisOneIsTheOne);
            SharedUtils.SetActiveUI(_spawnedCategoryButtons[i].groupDarken, !thisOneIsTheOne && inCatIndex != -1);

            if (!inOff)
            {
                if (thisOneIsTheOne)
                {
                    //Message to categoryLabel that a filter happened, so it sets the text and reorganizes the containers
                    categoryLabel.OnFilterCategory(_spawnedCategoryButtons[i]);
                }
            }
        }

        _activeButtonList.Clear();

        for (int i = 0; i < _spawnedButtonList.Count; i++)
        {
            bool showButton = false;

            if (!inOff)
            {
                if (inCatIndex == 99)
                {
                    if (_allRepostStrings.Contains(_spawnedButtonList[i].MessageOrDefID))
                        showButton = true;
                }

                if (_spawnedButtonList[i].catNumber == inCatIndex)
                {
                    showButton = true;
                }
            }
            else
            {
                showButton = true;
            }

            SharedUtils.SetActiveUI(_spawnedButtonList[i].gameObject, showButton);

            if (showButton)
            {
                _activeButtonList.Add(_spawnedButtonList[i]);
            }
        }

        Organize(_activeButtonList, _currentCategory == inCatIndex, _currentCategory != inCatIndex);

        ToggleFilterTween(!inOff);

        _currentCategory = inCatIndex;
    }

    /// <summary>
    /// Skips any key already spawned, so calling again with the same phrase does nothing. Headers
    /// go under tableCategories and phrases go into the scroll view, with category 99 inserted at
    /// the front. With 5 colors, index 99 uses color 99 % 5 = 4.
    /// </summary>
    void SpawnButton(string inMessageDefID, bool inIsCat, int inCatIndex, bool inIncludeCat = true, ChatType inChatType = ChatType.Bubble)
    {
        //Return out if the message has already been spawned
        if (_allSpawnedMessagesOrIds.Contains(inMessageDefID)) return;
        UI_Btn_ChatBubble02 newButtonFromPrefab = null;

        if (inIsCat) //If the chat is a category chat enum/string
        {
            // A header with inIncludeCat false returns before its key is recorded, so a later call
            // can still spawn it.
            if (!inIncludeCat)
            {
                return;
            }
            else
            {
                newButtonFromPrefab = SharedUtils.Instance(bubbleChatButtonPrefab) as UI_Btn_ChatBubble02;
            }

            newButtonFromPrefab.transform.parent = tableCategories.transform;
            newButtonFromPrefab.transform.localPosition = Vector3.zero;
            _spawnedCategoryButtons.Add(newButtonFromPrefab);
        }
        else
        {
            newButtonFromPrefab = SharedUtils.Instance(bubbleChatButtonPrefab) as UI_Btn_ChatBubble02;

            if (inCatIndex == 99)
            {
                _spawnedButtonList.Insert(0, newButtonFromPrefab);
            }
            else
            {
                _spawnedButtonList.Add(newButtonFromPrefab);
            }

            newButtonFromPrefab.transform.parent = scrollView.transform;
        }

        newButtonFromPrefab.transform.localScale = CoreSharedUtils.One;

        _allSpawnedMessagesOrIds.Add(inMessageDefID);

        int colorIndex = inCatIndex % categoryColors.Length;
        BubbleColors colors = categoryColors[colorIndex];

        newButtonFromPrefab.Setup(inMessageDefID, inIsCat, inCatIndex, UI_BubbleChat.BubbleButtonType.Chat, colors, inChatType);

        // Phrases already in the bubble repost history are tinted at creation, with the same tint
        // RefreshRepostCoroutine applies later.
        if (UI_ChatHistory.instance.repostChatList.Count > 0)
        {
            for (int j = 0; j < UI_ChatHistory.instance.repostChatList.Count; j++)
            {
                if (UI_ChatHistory.instance.repostChatList[j].message == inMessageDefID && UI_ChatHistory.instance.repostChatList[j].chatType == ChatType.Bubble)
                {
                    newButtonFromPrefab.SetButtonColor(newButtonFromPrefab.buttonBubble, SharedUtils.SetColor(186, 255, 255));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Lays buttons out in columns of four going down. For button n = i+1, the distance from n/4 up
    /// to the next whole number picks row 1 to 4, and the row sets y = -(row-1)*100. Button 1 lands
    /// in row 1 at y 0, button 4 in row 4 at y -300, and button 5 wraps to row 1. From button 5 on,
    /// x is the x of the button four places earlier plus its label width plus 50, so column spacing
    /// follows label lengths.
    /// </summary>
    void Organize( System.Collections.Generic.List<UI_Btn_ChatBubble02> inButtonList, bool inAnimatePosition = false, bool inScaleIn = false)
    {
        Vector2[] newPositions = new Vector2[inButtonList.Count];

        for (int i = 0; i < inButtonList.Count; i++)
        {
            SharedUtils.SetActiveUI(inButtonList[i].gameObject, false);

            //How many containers across
            int perLine = 4;

            int index = i + 1;

            Vector2 newPos = new Vector2(0, 0);

            // containers to the right
            float totalCutOff = (index * 1f) / (perLine * 1f);
            int roundedTotalContainer = Mathf.RoundToInt(Mathf.Ceil(totalCutOff));
            int legacycontainerPos = 0;

            float remCount = Mathf.Abs(roundedTotalContainer - totalCutOff);

            // Quarter steps are exact in binary floating point, so these equality checks match the
            // computed remainders.
            if (remCount == .75f)
            {
                legacycontainerPos = 1;
            }
            else if (remCount == .5f)
            {
                legacycontainerPos = 2;
            }
            else if (remCount == .25f)
            {
                legacycontainerPos = 3;
            }
            else if (remCount == 0)
            {
                legacycontainerPos = 4;
            }

            //Containers to the right
            float containersXpos = 0f;
            float containersYoffset = 0;

            if (index > perLine)
            {
                //Objects to the right
                int counter = index - 1 - perLine;

                //Get the buttons accordingly
                UI_Btn_ChatBubble02 prevButton = inButtonList[counter];
                Vector2 parentButtonPos = newPositions[counter];

                float labelWidth = prevButton.label.width;

                float width2 = labelWidth + 50f;

                containersXpos = parentButtonPos.x + width2;

                //Keep track of the item to the left for next item
                inButtonList[i].prevInRow = prevButton;
            }

            //Containers up-down offset
            containersYoffset = ((legacycontainerPos - 1) * 100f) * -1;
            newPos = new Vector2(containersXpos, containersYoffset);

            newPositions[i] = newPos;

            //activate the game object
            SharedUtils.SetActiveUI(inButtonList[i].gameObject, true);
        }

        for (int i = 0; i < newPositions.Length; i++)
        {
            if (inAnimatePosition)
            {
                // Animated moves take half a second through DOTween; otherwise positions snap at
                // once.
                inButtonList[i].transform.DOLocalMove(newPositions[i], .5f);
            }
            else
            {
                inButtonList[i].transform.localPosition = newPositions[i];
            }

            inButtonList[i].transform.localScale = Vector3.one;
        }

        // ResetScroll is invoked by name, so renaming that method breaks this delayed call.
        Invoke("ResetScroll", 0.2f);

    }

    /// <summary>
    /// Closes other chat-related windows first and tells keyboard listeners the window is up. It
    /// then runs Init, so every open rebuilds the categories and buttons.
    /// </summary>
    protected override void OnOpen()
    {
        base.OnOpen();

        AJPWWindowManager.CloseWindow("window_JamCam_Menu", true);
        AJPWWindowManager.CloseWindow("UI_Window_Chat", true);
        AJPWWindowManager.CloseWindow("UI_Window_Emotes", true);
        AJPWWindowManager.CloseWindow("UI_Window_Actions", true);
        AJPWWindowManager.CloseWindow("UI_Window_BuddyCard", true);
        AJPWWindowManager.CloseWindow("UI_Window_BuddyList", true);

        CoreMessageManager.SendMessage("OnKeyboard", new KeyboardMessage(true, 280));
        _isOpen = true;
        Init();
    }

    /// <summary>
    /// Hides the world game close group when that manager exists, and sends the matching
    /// keyboard-off message.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        _isOpen = false;
        if (SingletonManagedBehaviour<MiniGames.WorldGameUIManager>.instance != null)
        {
            SharedUtils.SetActiveUI(SingletonManagedBehaviour<MiniGames.WorldGameUIManager>.instance.Group_BubbleChatClose, false);
        }
        
        CoreMessageManager.SendMessage("OnKeyboard", new KeyboardMessage(false, 280));
    }

    void ClearBubbleChatContents()
    {

    }

    public void OnSearch()
    {
        string str = _searchScript.CurrentSearchString;
    }

    #endregion

    #region Network

    /// <summary>
    /// Ignores the message argument, so OnPackChatRequested can call this with null.
    /// </summary>
    public void OnChat(IMessage inMessage)
    {
        RefreshRepost(false);
        SetWaitingForServer(false);
    }

    public void SetWaitingForServer(bool inValue)
    {
        _waitingForServer = inValue;
    }

    #endregion
}
