/*
 * Routes button presses from the painting screen to PaintingGameManager, fetched into _game in
 * Start, and its art canvas, and keeps icons, highlights and popups in step with the chosen tool,
 * size and color. The color picker, tools drawer and brush size popup are kept mutually exclusive:
 * each toggle first closes the other two, then reports its own open or close through
 * OnToolbarOpened or OnToolbarClosed. One shared popup serves every confirmation and message: a
 * Show method stores the Yes and No actions, the button handlers run them and then hide the popup,
 * and closing clears them. Color history starts from default colors, is overwritten by any entries
 * found in CoreLocalSaveManager, and is drawn with the newest entry first.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MiniGames.ArtStudio
{
    // this class handles UI events coming from the UI nubs. Non-prefab specific UI events should
    // be handled by PaintingGameManager instead.
    public class PaintingUI : MonoBehaviour
    {
        /// <summary>
        /// Serializable so JsonUtility can write each entry to local saves and read it back;
        /// colorPickPos is handed back to the picker together with the color.
        /// </summary>
        [System.Serializable]
        public class ColorHistoryInfo
        {
            public Color color;
            public Vector3 colorPickPos;
        }

        #region EXPOSED ATTRIBUTES
        [Header("Color Picker")]
        public GameObject colorPickerContainer = null;
        public ColorPickerUI colorPicker = null;
        /// <summary>
        /// Its Count sets how many entries SetupColorHistory creates, so the history can never
        /// outgrow the sprites that draw it.
        /// </summary>
        public List<UITexture> colorHistorySprites = null;

        // colors saved to favorites
        public List<UITexture> colorFavoriteSprites = null; // sprites used to render the favorite colors
        /// <summary>
        /// Parallel to colorFavoriteSprites by index; SetActiveFavoriteColor leaves exactly one of
        /// these active, and OnColorPicked recolors the favorite whose highlight is active.
        /// </summary>
        public List<UITexture> colorFavoriteHighlights = null; // sprites that highlight the active color

        [Header("Tools Drawer")]
        public GameObject brushToolsContainer = null;
        public int brushToolsTweenGroupIn;
        public int brushToolsTweenGroupOut;
        public GameObject eraserToolsContainer = null;
        public int eraserToolsTweenGroupIn;
        public int eraserToolsTweenGroupOut;

        // Brush / Eraser Icons
        [EnumListAttribute(typeof(BrushType), 0.35f)]
        public List<GameObject> activeIcons = null;

        public List<GameObject> activeIcons_TintInformation = null;

        // Does the Picker Pop-up contain all the icons? If so, set that here
        public List<GameObject> activeIcons_toolSelectPickerPopup_TintInformation = null;

        [EnumListAttribute(typeof(BrushType), 0.35f)]
        public List<GameObject> activeHighlight = null;

        [Header("Brush Size Popup")]
        public GameObject brushSizePopup = null;

        /// <summary>
        /// Indexed by EnumListAttribute.EnumValueToIndex&lt;BrushSize&gt;; SetBrushSize reads
        /// currentSizeHighlight at the same index, so that list must be at least as long as this
        /// one.
        /// </summary>
        [EnumListAttribute(typeof(BrushSize), 0.35f)]
        public List<GameObject> currentSizeIcons = null;

        public List<GameObject> currentSizeIcons_TintInformation = null;

        // Does the Picker Pop-up contain all the icons? If so, set that here
        public List<GameObject> currentSizeIcons_sizeSelectPopup_TintInformation = null;

        [EnumListAttribute(typeof(BrushSize), 0.35f)]
        public List<GameObject> currentSizeHighlight = null;

        [Header("Undo")]
        public GameObject undoRedoSprite = null;
        public GameObject undoDisabledBlocker = null;
        public UIButton undoButton = null;

        [Header("Recycle Popup")]
        public GameObject recyclePopup = null;
        const int recycleTweenGroup = 21;

        [Header("Quit Popup")]
        public GameObject quitPopup = null;
        const int quitTweenGroup = 20;

        [Header("Yes/No Popup")]
        public GameObject yesNoPopup = null;
        const int yesNoTweenGroup = 20;
        public UILabel messageText = null;
        public UILabel buttonTextYes = null;
        public UILabel buttonTextNo = null;
        public UILabel buttonTextOk = null;
        public GameObject cancelButton = null;

        [Header("Save/Load Screen")]
        public PaintingSaveLoadScreen saveLoadScreen;

        public GameObject saveLoadScreen_firstSavePop;
        public UIButton btn_firstSavePop_ok;
        public UILabel lbl_firstSavePop_message;

        public UIButton buttonSendToAJ;
        public GameObject buttonSendToAJDisableBLocker;

        /// <summary>
        /// Filled in by the Show methods just before the shared popup opens and set back to null
        /// when it closes, so a popup that assigns only Yes leaves No doing nothing beyond closing.
        /// </summary>
        private Action onPopupButton_Yes = null;
        private Action onPopupButton_No = null;

        [Space(6f)]
        public float dragThreshold = 10.0f;
        #endregion

        /// <summary>
        /// Stays null until SetupColorHistory runs; the history methods below dereference it
        /// without checking.
        /// </summary>
        private List<ColorHistoryInfo> colorHistory = null;

        /// <summary>
        /// The drawer is tracked with this flag, while the other two panels are read from their
        /// GameObject's activeSelf.
        /// </summary>
        bool _toolsDrawerOpen = false;
        /// <summary>
        /// The entry index is appended to form one key per entry, e.g. entry 2 is stored under this
        /// prefix followed by "2".
        /// </summary>
        private const string colorHistoryKey = "ArtStudioPainting_ColorHistory_";

        /// <summary>
        /// The intended state, which can be false while the popup object is still active;
        /// HideYesNoPopupDelayed and OnYesNoPopupTweenFinished rely on it.
        /// </summary>
        bool _yesNoPopupOpen = false;
        /// <summary>
        /// Set only by ShowSaveOverwritePopup and cleared by the delayed hide it triggers.
        /// </summary>
        bool _yesNoPopupDelayClose = false;
        PaintingGameManager _game = null;

        /// <summary>
        /// Remembered so RestoreDragThreshold resets the same camera; while it is null,
        /// RestoreDragThreshold does nothing.
        /// </summary>
        UICamera _eventHandlerCam = null;
        /// <summary>
        /// True only for a save started from the quit prompt; ShowSaveSuccessPopup then exits the
        /// game instead of showing the saved message.
        /// </summary>
        bool _exitOnSave = false;

        public bool ColorPickerOpen { get { return colorPickerContainer.activeSelf; } }

        void Start()
        {
            // get a handle to the game instance for later use
            _game = PaintingGameManager.instance;
        }

        public void SetDragThreshold()
        {
            _eventHandlerCam = UICamera.eventHandler;
            if (_eventHandlerCam)
            {
                _eventHandlerCam.touchDragThreshold = dragThreshold;
                _eventHandlerCam.mouseDragThreshold = dragThreshold;
            }
        }

        public void RestoreDragThreshold()
        {
            if (_eventHandlerCam)
            {
                _eventHandlerCam.ResetThresholds();
            }
        }

        public void btnClicked_closeSaveLoadPopFirstSaveMessage()
        {
        }

        /// <summary>
        /// Panels are closed first so their toolbar-closed notifications fire before the quit
        /// prompt, whose wording and actions depend on unsaved changes.
        /// </summary>
        public void BtnClicked_Exit()
        {
            PaintingGameAudio.PlayButtonExit();
            CloseAllTools();
            ShowQuitConfirmation(_game.HasUnsavedChanages);
        }

        public void BtnClicked_PopupYes()
        {
            if (onPopupButton_Yes != null) onPopupButton_Yes();
            HideYesNoPopup();
        }

        public void BtnClicked_PopupNo()
        {
            if (onPopupButton_No != null) onPopupButton_No();
            HideYesNoPopup();
        }

        public void BtnClicked_PopupCancel()
        {
            HideYesNoPopup();
        }

        public void BtnClicked_ConfirmQuitYes()
        {
            _game.ExitGame();
        }

        public void BtnClicked_ConfirmQuitNo()
        {
            if (_game.HasUnsavedChanages)
            {
                _game.ExitGame();
            }
        }

        /// <summary>
        /// Activates the save screen and starts the save straight away; when it succeeds,
        /// ShowSaveSuccessPopup sees _exitOnSave and exits.
        /// </summary>
        public void BtnClicked_ConfirmSaveBeforeQuittingYes()
        {
            _exitOnSave = true;
            saveLoadScreen.gameObject.SetActive(true);
            saveLoadScreen.BtnClicked_Save();
        }

        public void BtnClicked_ConfirmSaveBeforeQuittingNo()
        {
            _game.ExitGame();
        }

        /// <summary>
        /// Yes runs _game.SendPaintingToAJ; No is not assigned here, so it only closes the popup.
        /// </summary>
        public void BtnClicked_SendToAJ()
        {
            onPopupButton_Yes = _game.SendPaintingToAJ;
            ShowYesNoPopup("38532", false, "2588", "2561");
            PaintingGameAudio.PlaySendToAJClicked();
        }

        public void BtnClicked_Recycle()
        {
            PaintingGameAudio.PlayButtonRecycle();
            CloseAllTools();
            ShowRecycleConfirmation();
        }

        /// <summary>
        /// Runs as the Yes action of the recycle prompt, which ShowRecycleConfirmation sets up.
        /// </summary>
        public void BtnClicked_ConfirmRecycleYes()
        {
            _game.Recycle();
            PaintingGameAudio.PlayButtonReset();
        }

        public void BtnClicked_ConfirmRecycleNo()
        {
        }

        /// <summary>
        /// A toggle, also called by the other panels and CloseAllTools purely to close the picker;
        /// the checks below only fire when the other panel is open, so they always close it.
        /// </summary>
        public void BtnClicked_ColorPicker()
        {
            // close other tools
            if (_toolsDrawerOpen) BtnClicked_ToolsDrawer();
            if (brushSizePopup.activeSelf) BtnClicked_BrushSizePopup();

            bool show = !colorPickerContainer.activeSelf;
            if (show)
            {
                _game.OnToolbarOpened();
                PaintingGameAudio.PlayColorPickerOpen();
            }
            else
            {
                _game.OnToolbarClosed();
                PaintingGameAudio.PlayColorPickerClose();
            }
            colorPickerContainer.SetActive(show);
        }

        public void BtnClicked_CloseColorPickerPopup()
        {
        }

        public void BtnClicked_Undo()
        {
            _game.Undo();
        }

        /// <summary>
        /// Clears _exitOnSave so that a normal save ends with the success message rather than
        /// quitting.
        /// </summary>
        public void BtnClicked_Save()
        {
            PaintingGameAudio.PlayButtonSave();
            _exitOnSave = false;
            if (saveLoadScreen)
            { 
                saveLoadScreen.ShowScreen();
            }
        }

        /// <summary>
        /// Buttons are numbered from 1 while favorites are indexed from 0, e.g. Favorite1 selects
        /// index 0 and Favorite8 selects index 7.
        /// </summary>
        public void BtnClicked_ColorFavorite1()
        {
            SetActiveFavoriteColor(0);
        }

        public void BtnClicked_ColorFavorite2()
        {
            SetActiveFavoriteColor(1);
        }

        public void BtnClicked_ColorFavorite3()
        {
            SetActiveFavoriteColor(2);
        }

        public void BtnClicked_ColorFavorite4()
        {
            SetActiveFavoriteColor(3);
        }

        public void BtnClicked_ColorFavorite5()
        {
            SetActiveFavoriteColor(4);
        }

        public void BtnClicked_ColorFavorite6()
        {
            SetActiveFavoriteColor(5);
        }

        public void BtnClicked_ColorFavorite7()
        {
            SetActiveFavoriteColor(6);
        }

        public void BtnClicked_ColorFavorite8()
        {
            SetActiveFavoriteColor(7);
        }

        /// <summary>
        /// Shows only the chosen highlight and loads that favorite's color into the picker with
        /// Vector3.zero as the pick position; inIndex must be valid for colorFavoriteSprites.
        /// </summary>
        private void SetActiveFavoriteColor(int inIndex)
        {
            PaintingGameAudio.PlayColorFavoriteSelect();
            for (int i = 0; i < colorFavoriteHighlights.Count; i++)
            {
                colorFavoriteHighlights[i].gameObject.SetActive(i == inIndex);
            }
            if (colorPicker)
            {
                colorPicker.SetColor(colorFavoriteSprites[inIndex].color, Vector3.zero);
            }
        }

        public void BtnClicked_BrushSize1()
        {
            SetBrushSize(BrushSize.Size1);
        }

        public void BtnClicked_BrushSize2()
        {
            SetBrushSize(BrushSize.Size2);
        }

        public void BtnClicked_BrushSize3()
        {
            SetBrushSize(BrushSize.Size3);
        }

        public void BtnClicked_BrushSize4()
        {
            SetBrushSize(BrushSize.Size4);
        }

        public void BtnClicked_BrushSize5()
        {
            SetBrushSize(BrushSize.Size5);
        }

        public void BtnClicked_BrushSize6()
        {
            SetBrushSize(BrushSize.Size6);
        }

        /// <summary>
        /// BtnClicked_BrushSizePopup toggles, so with the default true it closes the popup when it
        /// is open but would open it when it is closed.
        /// </summary>
        public void SetBrushSize(BrushSize inSize, bool autoCloseBrushSizePopup = true)
        {
            PaintingGameAudio.PlayBrushSizeSelected();
            _game.artCanvas.SetSize(inSize);

            if (autoCloseBrushSizePopup)
                BtnClicked_BrushSizePopup();

            // For example, if the chosen size maps to index 2, only the icon and highlight at
            // index 2 stay active and the rest are hidden; null slots are skipped.
            int sizeIndex = EnumListAttribute.EnumValueToIndex<BrushSize>(inSize);
            for (int i = 0; i < currentSizeIcons.Count; i++)
            {
                if (currentSizeIcons[i] != null)
                {
                    currentSizeIcons[i].SetActive(i == sizeIndex);
                }

                if (currentSizeHighlight[i] != null)
                {
                    currentSizeHighlight[i].SetActive(i == sizeIndex);
                }
            }
        }

        /// <summary>
        /// Toggles the drawer after closing the picker and size popup; brushToolsContainer mirrors
        /// the new flag.
        /// </summary>
        public void BtnClicked_ToolsDrawer()
        {
            // close other tools
            if (colorPickerContainer.activeSelf) BtnClicked_ColorPicker();
            if (brushSizePopup.activeSelf) BtnClicked_BrushSizePopup();

            _toolsDrawerOpen = !_toolsDrawerOpen;
            if (_toolsDrawerOpen)
            {
                _game.OnToolbarOpened();
                PaintingGameAudio.PlayToolsOpen();
            }
            else
            {
                _game.OnToolbarClosed();
                PaintingGameAudio.PlayToolsClose();
            }

            brushToolsContainer.SetActive(_toolsDrawerOpen);
        }

        /// <summary>
        /// Toggles the size popup after closing the picker and drawer; its own activeSelf is the
        /// state that gets flipped.
        /// </summary>
        public void BtnClicked_BrushSizePopup()
        {
            // close other tools
            if (colorPickerContainer.activeSelf) BtnClicked_ColorPicker();
            if (_toolsDrawerOpen) BtnClicked_ToolsDrawer();

            bool show = !brushSizePopup.activeSelf;
            if (show)
            {
                _game.OnToolbarOpened();
                PaintingGameAudio.PlayToolsOpen();
            }
            else
            {
                _game.OnToolbarClosed();
                PaintingGameAudio.PlayToolsClose();
            }
            brushSizePopup.SetActive(show);
        }

        public void BtnClicked_BrushFill()
        {
            SetBrush(BrushType.Fill, StrokeShape.None);
        }

        public void BtnClicked_BrushSprayPaint()
        {
            SetBrush(BrushType.SprayPaint, StrokeShape.None);
        }

        public void BtnClicked_BrushPaint()
        {
            SetBrush(BrushType.PaintBrush, StrokeShape.None);
        }

        public void BtnClicked_BrushShapeLine()
        {
            SetBrush(BrushType.Line, StrokeShape.Line);
        }

        public void BtnClicked_BrushShapeCircle()
        {
            SetBrush(BrushType.Circle, StrokeShape.Circle);
        }

        public void BtnClicked_BrushShapeSquare()
        {
            SetBrush(BrushType.Square, StrokeShape.Square);
        }

        public void BtnClicked_BrushShapeTriangle()
        {
            SetBrush(BrushType.Triangle, StrokeShape.Triangle);
        }

        public void BtnClicked_BrushShapeDiamond()
        {
            SetBrush(BrushType.Diamond, StrokeShape.Diamond);
        }

        public void BtnClicked_BrushSmudge()
        {
            SetBrush(BrushType.Smudge, StrokeShape.None);
        }

        public void BtnClicked_BrushEraser()
        {
            SetBrush(BrushType.EraserBrush, StrokeShape.None);
        }

        public void BtnClicked_BrushEraserPaw()
        {
            SetBrush(BrushType.PawBrush, StrokeShape.None);
        }

        public void BtnClicked_BrushEraserStar()
        {
            SetBrush(BrushType.StarBrush, StrokeShape.None);
        }

        public void BtnClicked_BrushEraserHeart()
        {
            SetBrush(BrushType.HeartBrush, StrokeShape.None);
        }

        public void BtnClilcked_BrushEyeDropper()
        {
            SetBrush(BrushType.EyeDropper, StrokeShape.None);
        }

        /// <summary>
        /// Sets the brush on the canvas, then toggles the tools drawer, so picking a tool from the
        /// open drawer closes it; icons and highlights then follow the same index rule as
        /// SetBrushSize.
        /// </summary>
        public void SetBrush(BrushType inBrushType, StrokeShape inShapeType)
        {
            PaintingGameAudio.PlayToolSelect(inBrushType);
            _game.artCanvas.SetBrush(inBrushType, inShapeType);

            // underlayer needs to be cached for these brush types
            if (inBrushType == BrushType.Fill || inBrushType == BrushType.Smudge)
            {
                // Runs after SetBrush on the canvas, so the cache holds the canvas as it is when
                // the new tool is chosen.
                _game.artCanvas.CacheCanvas();
            }

            BtnClicked_ToolsDrawer();

            int brushIndex = EnumListAttribute.EnumValueToIndex<BrushType>(inBrushType);
            for (int i = 0; i < activeIcons.Count; i++)
            {
                if (activeIcons[i] != null)
                {
                    activeIcons[i].SetActive(i == brushIndex);
                }

                if (activeHighlight[i] != null)
                {
                    activeHighlight[i].SetActive(i == brushIndex);
                }
            }
        }

        public void SetSize(int inSizeIndex)
        {
        }

        public void OnBrushSizeChanged()
        {
        }

        private void SetColorHistory(int inIndex)
        {
            if (inIndex < 0 || inIndex >= colorHistory.Count)
                return;

            ColorHistoryInfo historyItem = colorHistory[inIndex];
            colorPicker.SetColor(historyItem.color, historyItem.colorPickPos); // color picker callback will call OnColorPicked();
        }

        /// <summary>
        /// Must run before the history is used: entries are built first, then saved entries replace
        /// them, then sprites are drawn, then the picker's color is applied again.
        /// </summary>
        public void SetupColorHistory()
        {
            // initialize color history
            colorHistory = new List<ColorHistoryInfo>(colorHistorySprites.Count);
            for (int i = 0; i < colorHistorySprites.Count; i++)
            {
                ColorHistoryInfo historyItem = new ColorHistoryInfo();
                // For example, with 8 history sprites and 5 default colors, entries 0 to 4 take
                // the defaults and entries 5 to 7 become white at the picker's current position.
                if (i < PaintingGameManager.data.defaultColors.Count)
                {
                    // set default color history
                    historyItem.color = PaintingGameManager.data.defaultColors[i].color;
                    historyItem.colorPickPos = PaintingGameManager.data.defaultColors[i].colorPickPos;
                }
                else
                {
                    // default color history to white
                    historyItem.color = Color.white;
                    historyItem.colorPickPos = colorPicker.CurrentColorPickerPos;
                }
                colorHistory.Add(historyItem);
            }

            // load color history if possible
            LoadColorHistoryPrefs();
            // Passing false keeps just-loaded or default values from being written straight back
            // to the save.
            UpdateColorHistoryUI(false);

            // set initial color
            if (colorPicker)
            {
                // Re-applies the picker's own color and position so its callback runs once with
                // the starting state.
                colorPicker.SetColor(colorPicker.CurrentColor, colorPicker.CurrentColorPickerPos);
            }
        }

        public void AddColorToHistory(Color inColor, Vector3 inColorPickPos)
        {
        }

        /// <summary>
        /// Draws the list in reverse: with 3 entries, sprite 0 shows entry 2, sprite 1 shows entry
        /// 1 and sprite 2 shows entry 0. This needs colorHistory.Count to be no larger than
        /// colorHistorySprites.Count, which SetupColorHistory ensures.
        /// </summary>
        private void UpdateColorHistoryUI(bool inSaveToPrefs = true)
        {
            int historyPosition = colorHistory.Count-1;
            int i = 0;
            while (historyPosition >= 0)
            {
                colorHistorySprites[i].color = colorHistory[historyPosition].color;
                historyPosition--;
                i++;
            }

            // save color history to prefs
            if (inSaveToPrefs)
            {
                SaveColorHistoryPrefs();
            }
        }

        /// <summary>
        /// Writes one JSON string per entry under its indexed key, then calls Save once after every
        /// entry is set.
        /// </summary>
        private void SaveColorHistoryPrefs()
        {
            for (int i = 0; i < colorHistory.Count; i++)
            {
                string jsonDump = JsonUtility.ToJson(colorHistory[i]);

                CoreLocalSaveManager.instance.SetString(colorHistoryKey + i, (ObscuredString)jsonDump, true, false);
            }
            CoreLocalSaveManager.instance.Save(true);
        }

        /// <summary>
        /// Reads every indexed key; an entry whose string is empty or missing keeps its current
        /// value, and the result is true when at least one entry was replaced.
        /// </summary>
        private bool LoadColorHistoryPrefs()
        {
            bool didLoad = false;
            for (int i = 0; i < colorHistory.Count; i++)
            {
                string colorJson = CoreLocalSaveManager.instance.GetString(colorHistoryKey + i, true);
                if (!string.IsNullOrEmpty(colorJson)) // successfully loaded
                {
                    colorHistory[i] = JsonUtility.FromJson<ColorHistoryInfo>(colorJson);
                    didLoad = true; //<- something was loaded, so return true at the end
                }
            }

            return didLoad;
        }

        private int FindColorInHistory(Color inColor)
        {
            for (int i = colorHistory.Count - 1; i >= 0; i--)
            {
                if (colorHistory[i].color == inColor)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Both members are null-checked, so either may be left unassigned.
        /// </summary>
        public void DisableUndoButton()
        {
            if(undoButton) undoButton.enabled = false;
            if (undoDisabledBlocker) undoDisabledBlocker.SetActive(true);
        }

        public void EnableUndoButton()
        {
            if (undoButton) undoButton.enabled = true;
            if (undoDisabledBlocker) undoDisabledBlocker.SetActive(false);
        }

        /// <summary>
        /// The icon is turned 180 degrees about z after an undo and back to 0 otherwise; the x and
        /// y angles are kept.
        /// </summary>
        public void UpdateUndoButton(bool didUndo)
        {
            if (undoRedoSprite)
            {
                Vector3 angles = undoRedoSprite.transform.localRotation.eulerAngles;
                if(didUndo)
                {
                    angles.z = 180;
                }
                else
                {
                    angles.z = 0;
                }

                undoRedoSprite.transform.localRotation = Quaternion.Euler(angles);
            }
        }

        /// <summary>
        /// Each toggle runs only when its panel is open, so every call here closes that panel and
        /// sends its closed notification.
        /// </summary>
        public void CloseAllTools()
        {
            if (colorPickerContainer.activeSelf) BtnClicked_ColorPicker();
            if (_toolsDrawerOpen) BtnClicked_ToolsDrawer();
            if (brushSizePopup.activeSelf) BtnClicked_BrushSizePopup();
        }

        /// <summary>
        /// Only Yes is assigned, to BtnClicked_ConfirmRecycleYes, which recycles the canvas.
        /// </summary>
        public void ShowRecycleConfirmation()
        {
            onPopupButton_Yes = BtnClicked_ConfirmRecycleYes;
            ShowYesNoPopup("38107", false, "38624", "2561");
        }

        /// <summary>
        /// With unsaved work, Yes saves and then exits, No exits without saving, and the cancel
        /// button is shown; without unsaved work, Yes exits and no cancel button is shown.
        /// </summary>
        public void ShowQuitConfirmation(bool inUnSaved)
        {
            if (inUnSaved)
            {
                onPopupButton_Yes = BtnClicked_ConfirmSaveBeforeQuittingYes;
                onPopupButton_No = BtnClicked_ConfirmSaveBeforeQuittingNo;
            }
            else
            {
                onPopupButton_Yes = BtnClicked_ConfirmQuitYes;
                onPopupButton_No = BtnClicked_ConfirmQuitNo;
            }

            string message = inUnSaved ? "38101" : "38106";
            string yes = inUnSaved ? "2573" : "2570";
            string no = inUnSaved ? "26672" : "2561";
            ShowYesNoPopup(message, inUnSaved, yes, no);
        }

        /// <summary>
        /// Asks for a delayed close, so the save step that follows in the next frame can still put
        /// its own message in the same popup.
        /// </summary>
        public void ShowSaveOverwritePopup(Action inOverwriteCallback)
        {
            onPopupButton_Yes = inOverwriteCallback;
            _yesNoPopupDelayClose = true; // <- need to close popup when the save/load thread has actually loaded the files
            ShowYesNoPopup("38558", false, "38108", "2561");
            PaintingGameAudio.PlayButtonOverwrite();
        }

        public void ShowLoadFailurePopup()
        {
            ShowOKPopup("38549");
        }

        /// <summary>
        /// Called when a save finishes; after a save started from the quit prompt it exits at once
        /// without any message.
        /// </summary>
        public void ShowSaveSuccessPopup()
        {
            if (_exitOnSave)
            {
                _game.ExitGame();
            }
            else
            {
                ShowOKPopup("38104");
                _game.OnPaintingSaved();
            }
        }

        public void ShowSaveFailurePopup()
        {
            ShowOKPopup("38549");
        }

        /// <summary>
        /// The painting is cleared before the success message is shown.
        /// </summary>
        public void ShowSendToAJSuccess()
        {
            _game.Recycle(); // <- clear the painting, because it's been sent to AJ
            ShowOKPopup("38589");
            PaintingGameAudio.PlaySendToAJSent();
        }

        public void ShowSendToAJFailure()
        {
            ShowOKPopup("38549");
            PaintingGameAudio.PlaySendToAJFail();
        }

        /// <summary>
        /// No button label IDs are passed, so both buttons keep the default labels, and the cancel
        /// button is shown.
        /// </summary>
        public void ShowLoadAutoSave(Action inLoadAutoSaveCallback, Action inCancelAutoSaveCallback)
        {
            onPopupButton_Yes = inLoadAutoSaveCallback;
            onPopupButton_No = inCancelAutoSaveCallback;
            ShowYesNoPopup("42405", true);
        }

        /// <summary>
        /// Shows the Yes and No buttons, hides OK and fills in the text; a button keeps its default
        /// label unless its given ID passes BaseDef.isValidDefID. Action callbacks are not changed
        /// here, so callers set them before calling.
        /// </summary>
        public void ShowYesNoPopup(string inMessageLocId, bool showCancel = false, string inButtonYesLocId = null, string inButtonNoLocId = null)
        {
            buttonTextYes.transform.parent.gameObject.SetActive(true);
            buttonTextNo.transform.parent.gameObject.SetActive(true);
            buttonTextOk.transform.parent.gameObject.SetActive(false);
            cancelButton.SetActive(showCancel);
            string yesMsg = LocalizationChartData.GetString(inMessageLocId);
            string btnYesMsg = LocalizationChartData.GetString("2550");
            if (BaseDef.isValidDefID(inButtonYesLocId))
                btnYesMsg = LocalizationChartData.GetString(inButtonYesLocId);
            string btnNoMsg = LocalizationChartData.GetString("2551");
            if (BaseDef.isValidDefID(inButtonNoLocId))
                btnNoMsg = LocalizationChartData.GetString(inButtonNoLocId);
            if (messageText)
            {
                messageText.text = yesMsg;
            }
            if (btnYesMsg != null && buttonTextYes != null)
            {
                buttonTextYes.text = btnYesMsg;
            }
            if (btnNoMsg != null && buttonTextNo != null)
            {
                buttonTextNo.text = btnNoMsg;
            }
            yesNoPopup.SetActive(true);
            _yesNoPopupOpen = true;
        }

        /// <summary>
        /// Reuses the same popup with only the OK button visible; onPopupButton_Yes and
        /// onPopupButton_No are left as they are.
        /// </summary>
        public void ShowOKPopup(string inMessageLocId, string inButtonOkLocId = null, bool showCancel = false)
        {
            buttonTextYes.transform.parent.gameObject.SetActive(false);
            buttonTextNo.transform.parent.gameObject.SetActive(false);
            buttonTextOk.transform.parent.gameObject.SetActive(true);
            cancelButton.SetActive(showCancel);
            string yesMsg = LocalizationChartData.GetString(inMessageLocId);
            string btnOkMsg = LocalizationChartData.GetString("2568");
            if (BaseDef.isValidDefID(inButtonOkLocId))
                btnOkMsg = LocalizationChartData.GetString(inButtonOkLocId);
            if (messageText)
            {
                messageText.text = yesMsg;
            }
            if (btnOkMsg != null && buttonTextOk != null)
            {
                buttonTextOk.text = btnOkMsg;
            }
            yesNoPopup.SetActive(true);
            _yesNoPopupOpen = true;
        }

        /// <summary>
        /// Closes at once, unless ShowSaveOverwritePopup asked for a delay, in which case closing
        /// waits one frame.
        /// </summary>
        public void HideYesNoPopup()
        {
            if (_yesNoPopupDelayClose)
            {
                StartCoroutine(HideYesNoPopupDelayed());
            }
            else
            {
                YesNoPopupClose();
            }
        }

        /// <summary>
        /// State and callbacks are cleared before the wait, so a popup shown during that frame sets
        /// _yesNoPopupOpen to true again and stays on screen with its new text.
        /// </summary>
        private IEnumerator HideYesNoPopupDelayed()
        {
            // set state to popup closing
            _yesNoPopupOpen = false;
            onPopupButton_Yes = null;
            onPopupButton_No = null;

            _yesNoPopupDelayClose = false;

            // delay HideyesNo because the save/load thread may still want to show a message to the user
            yield return null;

            // if the popup state has been changed to OPEN, then another popup has been queued, so do NOT actually close the popup
            if (!_yesNoPopupOpen)
            {
                YesNoPopupClose();
            }
        }

        /// <summary>
        /// Closes the popup for good: it hides the object and clears both actions.
        /// </summary>
        private void YesNoPopupClose()
        {
            _yesNoPopupOpen = false;
            yesNoPopup.SetActive(false);
            onPopupButton_Yes = null;
            onPopupButton_No = null;
        }

        /// <summary>
        /// Hides the popup when its tween ends only if no popup has been opened in the meantime.
        /// </summary>
        public void OnYesNoPopupTweenFinished()
        {
            if(!_yesNoPopupOpen)
            {
                yesNoPopup.SetActive(false);
            }
        }

        /// <summary>
        /// Closes the color picker only if it is open, which also sends its closed notification.
        /// </summary>
        public void OnInvalidColorPicked()
        {
            if (colorPickerContainer.activeSelf) BtnClicked_ColorPicker();
        }

        public void PreloadSaves()
        {
            if (saveLoadScreen)
            { 
                saveLoadScreen.LoadThumbnails();
            }
        }

        /// <summary>
        /// Recolors the favorite whose highlight is active; if no highlight is active, no favorite
        /// changes.
        /// </summary>
        public void OnColorPicked(Color inColor)
        {
            // set color on appropriate favorite sprite
            for (int i = 0; i < colorFavoriteHighlights.Count; i++)
            {
                if (colorFavoriteHighlights[i].gameObject.activeSelf)
                {
                    colorFavoriteSprites[i].color = inColor;
                }
            }
        }

        #region SEND TO AJ
        /// <summary>
        /// The blocker is shown while the button is disabled and hidden while it is enabled; either
        /// object may be unassigned.
        /// </summary>
        public void SetSendToAJEnabled(bool isEnabled)
        {
            if (buttonSendToAJDisableBLocker)
            {
                buttonSendToAJDisableBLocker.SetActive(!isEnabled);
            }
            if(buttonSendToAJ)
            {
                buttonSendToAJ.isEnabled = isEnabled;
            }
        }
        #endregion
    }
}
