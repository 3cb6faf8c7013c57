/*
 * Drives the pack crest editor window. It builds scrollable grids of shape, icon, pattern and
 * colour buttons from chart data, lets the player pick one of each, and paints each pick into a
 * preview material and into the other buttons' materials. Each pick writes a def id into the
 * PackInfo's crestInfo and starts a debounce: three seconds after the last change, MUpdate asks
 * the server whether the crest is free, and OnCrestChecked shows the yes or no group. The player
 * steps through three screens (shape, background, icon) with Next and Back. Done either creates
 * the pack or, for a player already in a pack, requests a crest change and waits for the reply.
 */
using System.Collections;
using System.Collections.Generic;
using DG.DeInspektor;
using DG.DeInspektor.Attributes;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_Pack_CrestCreator : AJPWWindow
{
    /// <summary>
    /// Key used both to open and to close this window through AJPWWindowManager.
    /// </summary>
    public    const  string        windowId   = "UI_Window_Pack_CrestCreator";

    /// <summary>
    /// The three menu buttons' Selected state tells Next and Back which step is current. Each Show
    /// method turns on the 'Unselected' groups of the two screens that are not current.
    /// </summary>
    [Header("Menu Buttons")]
    public  GameObject          groupMenuShapeUnselected;
    public  GameObject          groupMenuIconUnselected;
    public  GameObject          groupMenuBGUnselected;
    public  UI_Btn_Master_02    buttonShapes;
    public  UI_Btn_Master_02    buttonBackgrounds;
    public  UI_Btn_Master_02    buttonIcons;

    [DeHeader("Pack Crest Creator")]
    public  CrestCreatorButton  crestSpriteButtonPrefab;
    public  CrestCreatorButton  crestColorButtonPrefab;
    public  float               buttonPadding;
    /// <summary>
    /// Def id of the list chart that supplies the colour palette. It is also passed to
    /// RandomizeCrestInfo, so random crests draw from the same palette.
    /// </summary>
    [RootSelectorCompact("Color List Def", "ListChartData")]
    public  string              colorListDefId;

    public  GameObject  screenShapeSelection;
    public  UIScrollView shapeScrollView;
    public  UIScrollView shapeColorScrollView;

    public  GameObject  screenIconSelection;
    public  UIScrollView iconScrollView;
    public  UIScrollView iconColor1ScrollView;
    public  UIScrollView iconColor2ScrollView;
    public  UIScrollView iconPatternScrollView;

    public  GameObject  screenBackgroundSelection;
    public  UIScrollView backgroundPatternScrollView;
    public  UIScrollView backgroundColor1ScrollView;
    public  UIScrollView backgroundColor2ScrollView;

    /// <summary>
    /// Crest being edited. Every selection callback writes into its crestInfo, and both the
    /// availability check and the final create or change request send it.
    /// </summary>
    private PackInfo                _packInfo;
    /// <summary>
    /// Chart def lists loaded in Setup. _crestPatterns feeds both the icon-pattern and the
    /// background-pattern grids. Index 0 of _crestPatterns and of _crestColors is read specially by
    /// the two pattern callbacks.
    /// </summary>
    private List<PackCrestShapeDef>     _crestShapes;
    private List<PackCrestIconDef>      _crestIcons;
    private List<PackCrestPatternDef>   _crestPatterns;
    private List<ColorDef>              _crestColors;

    /// <summary>
    /// Both preview images share the shape texture, while crestPreviewMat carries the colours,
    /// icon, patterns and icon scale for the preview.
    /// </summary>
    public  UI_CrestImage   crestPreview;
    public  UI_CrestImage   crestPreview2;
    public  Material        crestPreviewMat;

    /// <summary>
    /// Template materials; each sprite button receives its own copy of one of these.
    /// </summary>
    public  Material    shapeSelectionMat;
    public  Material    iconSelectionMat;
    public  Material    iconPatternSelectionMat;
    public  Material    backgroundSelectionMat;

    /// <summary>
    /// Per-button material copies gathered after the grids are built, so a colour or texture pick
    /// can be pushed to every button of one kind at once.
    /// </summary>
    private List<Material>  _crestShapeMaterials;
    private List<Material>  _crestIconMaterials;
    private List<Material>  _crestIconPatternMaterials;
    private List<Material>  _crestBackgroundPatternMaterials;

    public  UIWidget        widgetSelection;

    /// <summary>
    /// Buttons per grid, in def order; SelectCurrentOption scans these by defId.
    /// </summary>
    private List<CrestCreatorButton>  _shapeButtons;
    private List<CrestCreatorButton>  _shapeColorButtons;

    private List<CrestCreatorButton>  _iconButons;
    private List<CrestCreatorButton>  _iconPatternButtons;
    private List<CrestCreatorButton>  _iconColor1Buttons;
    private List<CrestCreatorButton>  _iconColor2Buttons;

    private List<CrestCreatorButton>  _backgroundPatternButtons;
    private List<CrestCreatorButton>  _backgroundColor1Buttons;
    private List<CrestCreatorButton>  _backgroundColor2Buttons;

    /// <summary>
    /// Secondary colour ids kept while the first pattern is chosen, so they can be put back when
    /// another pattern is picked.
    /// </summary>
    private string                  _savedIconSecondaryColorDefID;
    private string                  _savedBGSecondaryColorDefID;

    public  UILabel         labelPreviewUsername;
    public  GameObject      groupFinishButton;
    public  GameObject      groupNextButton;
    public  GameObject[]    groupOffIfExpanded;

    public  PackInfo PackInfo {
        get { return _packInfo; }
    }

    /// <summary>
    /// Debounce state: _changed marks an edit not yet checked, and _lastChangedTime holds the time
    /// of the latest edit.
    /// </summary>
    private bool        _changed;
    private float       _lastChangedTime;

    public GameObject groupLoadingOn;
    public UIButton buttonClose;
    public UIButton buttonFinish;

    /// <summary>
    /// While true, OnCrestChanged returns at once. It is set for two seconds whenever selections
    /// are reapplied from crestInfo without an availability check.
    /// </summary>
    private bool    _blockRequest;

    /// <summary>
    /// Availability indicators. groupLoadingCheck shows while a check is pending, then groupYes or
    /// groupNo; groupYes also gates the finish button.
    /// </summary>
    [Header("Availability")]
    public GameObject groupLoadingCheck;
    public GameObject groupYes;
    public GameObject groupNo;

    [Header("Shape")]
    public UI_Window_Pack_CrestCreator_Selector selectorShape;
    public UI_Window_Pack_CrestCreator_Selector selectorShapeColor;
    public UI_Window_Pack_CrestCreator_Selector selectorBackgroundPattern;
    public UI_Window_Pack_CrestCreator_Selector selectorBackgroundColor1;
    public UI_Window_Pack_CrestCreator_Selector selectorBackgroundColor2;
    public UI_Window_Pack_CrestCreator_Selector selectorIcon;
    public UI_Window_Pack_CrestCreator_Selector selectorIconPattern;
    public UI_Window_Pack_CrestCreator_Selector selectorIconColor1;
    public UI_Window_Pack_CrestCreator_Selector selectorIconColor2;

	[Header("EditCrest")]
    private bool _edit;
    public GameObject[] groupOffIfEdit;
    public GameObject[] groupOnIfEdit;

    #region Interface

    /// <summary>
    /// Opens the bundled window on a coroutine run by GCR.instance, then casts the opened window
    /// and calls Setup. Setup registers the availability listener, so check replies are handled
    /// only for windows opened through here.
    /// </summary>
    public static void OpenWindow(PackInfo inPackInfo, bool initRandomCrest)
    {
        System.Action<AJPWWindow> onWindowOpen = (AJPWWindow window) =>
        {
            var       creator = window as UI_Window_Pack_CrestCreator;

            creator.Setup(inPackInfo, initRandomCrest);
        };

        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow(windowId, onWindowOpen));
    }

    public static void CloseWindow()
    {
        AJPWWindowManager.CloseWindow(windowId);
    }

    /// <summary>
    /// Points at the open window from OnOpen or Setup until OnClose or MOnDestroy, and is null
    /// otherwise.
    /// </summary>
    public    static        UI_Window_Pack_CrestCreator    instance                = null;

    protected   override    void        OnOpen()
    {
        base.OnOpen();
        instance    = this;

        // Clears any pending debounce so a reopened window does not send a stale check.
        _changed    = false;

    }

    protected   override    void        OnClose()
    {
        base.OnClose();
        instance    = null;
        // Pairs with the AddListener in Setup, so a closed window no longer handles check replies.
        CoreMessageManager.RemoveListener<PackCrestCheckMessage>("Network.#pcv", OnCrestChecked, string.Empty);
    }
    #endregion

    /// <summary>
    /// Shows or hides the loading overlay. The close button is disabled only when both arguments
    /// are true; any other call re-enables it, so Loading(false) after Loading(true, true) allows
    /// closing again.
    /// </summary>
    void Loading(bool inValue, bool inDisableClose = false)
    {
        SharedUtils.SetActiveUI(groupLoadingOn, inValue);

        if (inDisableClose && inValue)
        {
            buttonClose.isEnabled = false;
        }
        else
        {
            buttonClose.isEnabled = true;
        }
    }

    public    override    void        MOnDestroy()
    {
        base.MOnDestroy();
        instance    = null;
    }

    #region Basic Setup 

    public    override    void        MUpdate()
    {
        base.MUpdate();

        // Next is offered on the shape and background screens and Finish only on the icon screen.
        // Finish stays disabled unless the last availability check reported yes.
        SharedUtils.SetActiveUI(groupNextButton, !screenIconSelection.activeSelf);
        SharedUtils.SetActiveUI(groupFinishButton, screenIconSelection.activeSelf);

        buttonFinish.isEnabled = groupYes.activeSelf;

        // Debounce: each edit moves _lastChangedTime, so the request goes out on the first frame
        // more than three seconds after the latest edit. For edits at 10 s and 12 s, a single
        // request is sent just after 15 s. Clearing _changed first keeps it to one request per
        // burst.
        if (_changed && Time.time > _lastChangedTime + 3)
        {
            _changed = false;

            if (_packInfo != null)
            {
                PackXtHandler.RequestCheckCrest(_packInfo.crestInfo);
            }
        }
    }

    /// <summary>
    /// Loads the chart data, builds all nine button grids and collects their materials. It then
    /// either randomizes a crest and waits for the server to accept it, or treats the given crest
    /// as available and reapplies its selections.
    /// </summary>
    void Setup(PackInfo inPackInfo, bool initRandomCrest)
    {
        instance    = this;
        Loading(true);
        // The same handler serves both the random-crest search below and the debounced checks from
        // MUpdate.
        CoreMessageManager.AddListener<PackCrestCheckMessage>("Network.#pcv", OnCrestChecked, string.Empty);
        _packInfo   = inPackInfo;
        // Resolves each id of the colour list to a ColorDef; this one list backs all five colour
        // grids.
        _crestColors        = ListChartData.GetGenericListWithDefID(inDef => ColorChartData.GetDefWithDefID(inDef, true), colorListDefId);
        _crestShapes        = PackCrestShapeChartData.instance.defList;
        _crestIcons         = PackCrestIconChartData.instance.defList;
        _crestPatterns      = PackCrestPatternChartData.instance.defList;

        _shapeButtons               = SetupCrestSpriteButtons(_crestShapes, crestSpriteButtonPrefab, shapeSelectionMat, shapeScrollView, CrestOption.Shape);
        _shapeColorButtons          = SetupCrestColorButtons(_crestColors, crestColorButtonPrefab, shapeColorScrollView, CrestOption.ShapeColor);

        _iconButons                  = SetupCrestSpriteButtons(_crestIcons, crestSpriteButtonPrefab, iconSelectionMat, iconScrollView, CrestOption.Icon);
        _iconPatternButtons          = SetupCrestSpriteButtons(_crestPatterns, crestSpriteButtonPrefab, iconPatternSelectionMat, iconPatternScrollView, CrestOption.IconPattern);
        _iconColor1Buttons           = SetupCrestColorButtons(_crestColors, crestColorButtonPrefab, iconColor1ScrollView, CrestOption.IconColor1);
        _iconColor2Buttons           = SetupCrestColorButtons(_crestColors, crestColorButtonPrefab, iconColor2ScrollView, CrestOption.IconColor2);

        _backgroundPatternButtons   = SetupCrestSpriteButtons(_crestPatterns, crestSpriteButtonPrefab, backgroundSelectionMat, backgroundPatternScrollView, CrestOption.BackgroundPattern);
        _backgroundColor1Buttons    = SetupCrestColorButtons(_crestColors, crestColorButtonPrefab, backgroundColor1ScrollView, CrestOption.BackgroundColor1);
        _backgroundColor2Buttons    = SetupCrestColorButtons(_crestColors, crestColorButtonPrefab, backgroundColor2ScrollView, CrestOption.BackgroundColor2);

        // Must follow the grid setup, because the material lists are read from the buttons just
        // created. Textures arrive later, straight into these same materials.
        SaveMaterialRefsFromButtons(_shapeButtons, ref _crestShapeMaterials);
        SaveMaterialRefsFromButtons(_iconButons, ref _crestIconMaterials);
        SaveMaterialRefsFromButtons(_iconPatternButtons, ref _crestIconPatternMaterials);
        SaveMaterialRefsFromButtons(_backgroundPatternButtons, ref _crestBackgroundPatternMaterials);

        // Random start: the loading overlay stays up, and OnCrestChecked keeps randomizing and
        // re-requesting until the server answers SUCCESS. Only then does it reapply the selections
        // and drop the overlay.
        if (initRandomCrest && _packInfo != null)
        {
            _packInfo.crestInfo.RandomizeCrestInfo(colorListDefId);
            PackXtHandler.RequestCheckCrest(_packInfo.crestInfo);
            Loading(true);
        }
        else
        {
            // Given crest: it is shown as available without a request, and its selections and
            // preview are reapplied through deferred calls.
            Loading(false);
            SharedUtils.SetActiveUI(groupLoadingCheck, false);
            SharedUtils.SetActiveUI(groupNo, false);
            SharedUtils.SetActiveUI(groupYes, true);
            RefreshFromPackInfo(false);

            LCR.instance.DoAfterThreeYields(() => {
                crestPreview.UpdateTextureWithCrestInfo(_packInfo.crestInfo);
            });
        }

        // All screens start hidden. The shape screen and allegiance colours are applied after
        // deferral, and ShowShapesSelection reapplies crestInfo once more with requests blocked.
        HideAllScreen();

        LCR.instance.DoAfterThreeYields(() => {
            ShowShapesSelection();
            PackUtils.SetChildAllegianceColorWidgets(gameObject, inPackInfo.packAllegiance);
        });

        labelPreviewUsername.text = UserInfo.Me.User.GetUserName();

        // Edit mode is decided by whether the player is already in a pack.
        _edit = UserInfo.Me.User.IsInPack;

        if (_edit)
        {
            foreach (GameObject groupOff in groupOffIfEdit)
            {
                SharedUtils.SetActiveUI(groupOff, !_edit);
            }

            foreach (GameObject groupOn in groupOnIfEdit)
            {
                SharedUtils.SetActiveUI(groupOn, _edit);
            }

            // In edit mode the finish button's label is replaced with a localized string.
            groupFinishButton.GetComponentInChildren<UILabel>().text = LocalizationChartData.GetString("47420");
        }
    }

    /// <summary>
    /// Reapplies crestInfo to all nine grids by calling BtnClicked_Selected on each matching
    /// button, deferred through LCR.instance. With false, OnCrestChanged is blocked for two seconds
    /// so these reapplied selections do not count as edits; with true, as Randomize passes, nothing
    /// is blocked.
    /// </summary>
    void RefreshFromPackInfo(bool inCheckIsAvailable)
    {
        if (!inCheckIsAvailable)
        {
            _blockRequest = true;

            MonoBehaviorExt.DoAfterSeconds(this, 2.0f, () => {
                _blockRequest = false;
            });
        }

        LCR.instance.DoAfterThreeYields(() => {
            SelectCurrentOption(_packInfo.crestInfo.iconDefId, _iconButons);
            SelectCurrentOption(_packInfo.crestInfo.iconPatternDefId, _iconPatternButtons);
            SelectCurrentOption(_packInfo.crestInfo.iconPatternColor1DefId, _iconColor1Buttons);
            SelectCurrentOption(_packInfo.crestInfo.iconPatternColor2DefId, _iconColor2Buttons);
            SelectCurrentOption(_packInfo.crestInfo.shapePatternDefId, _backgroundPatternButtons);
            SelectCurrentOption(_packInfo.crestInfo.shapePatternColor1DefId, _backgroundColor1Buttons);
            SelectCurrentOption(_packInfo.crestInfo.shapePatternColor2DefId, _backgroundColor2Buttons);
            SelectCurrentOption(_packInfo.crestInfo.shapeDefId, _shapeButtons);
            SelectCurrentOption(_packInfo.crestInfo.shapeColorDefId, _shapeColorButtons);
        });
    }

    /// <summary>
    /// Finds the first button whose defId equals inDefId, turns its animation off and triggers its
    /// selected handler. If no button matches, for example an id absent from the chart list,
    /// nothing happens and the grid keeps its previous selection.
    /// </summary>
    void SelectCurrentOption(string inDefId, List<CrestCreatorButton> inButtons)
    {
        CrestCreatorButton foundButton = null;

        for (int i = 0; i < inButtons.Count; i++)
        {
            if (inButtons[i].defId == inDefId)
            {
                foundButton = inButtons[i];
                foundButton.animate = false;
                foundButton.BtnClicked_Selected();
                break;
            }
        }
    }

    void OnCrestChanged()
    {
        // Edits made while requests are blocked leave the debounce and the indicators untouched.
        if (_blockRequest) return;

        _changed                                = true;
        _lastChangedTime                        = Time.time;
        // Shows the pending state until OnCrestChecked answers.
        SharedUtils.SetActiveUI(groupLoadingCheck, true);
        SharedUtils.SetActiveUI(groupNo, false);
        SharedUtils.SetActiveUI(groupYes, false);
    }

    /// <summary>
    /// Handles every availability reply. While the loading overlay is up, as during the
    /// random-crest search started in Setup, success ends the search and failure rolls a new random
    /// crest and asks again. Otherwise only the yes or no indicator changes.
    /// </summary>
    void OnCrestChecked(PackCrestCheckMessage inMsg)
    {
        var response    = inMsg.PackResponse;

        if (response == PackResponse.SUCCESS)
        {
            Debug.Log("Crest Check SUCCESS!");
            SharedUtils.SetActiveUI(groupNo, false);
            SharedUtils.SetActiveUI(groupYes, true);

            if (groupLoadingOn.activeSelf)
            {
                RefreshFromPackInfo(false);
                Loading(false);
            }
        }
        else
        {
            Debug.Log("Crest Check Failed: " + inMsg.PackResponse);
            SharedUtils.SetActiveUI(groupNo, true);
            SharedUtils.SetActiveUI(groupYes, false);

            if (groupLoadingOn.activeSelf)
            {
                _packInfo.crestInfo.RandomizeCrestInfo(colorListDefId);
                PackXtHandler.RequestCheckCrest(_packInfo.crestInfo);
            }
        }

        // Reached on both outcomes, ending the pending state set by OnCrestChanged.
        SharedUtils.SetActiveUI(groupLoadingCheck, false);
    }

    #endregion

    #region Button Callbacks

    public void BtnClicked_ToIconSelection()
    {
        HideAllScreen();
        ShowIconSelection();
    }

    public void BtnClicked_ToBackgroundSelection()
    {
        HideAllScreen();
        ShowBackgroundSelection();
    }

    /// <summary>
    /// Randomizes crestInfo, then after deferral reapplies it with requests allowed and marks a
    /// change, so the debounce in MUpdate checks the new crest.
    /// </summary>
    public void BtnClicked_Randomize()
    {
        _packInfo.crestInfo.RandomizeCrestInfo(colorListDefId);

        LCR.instance.DoAfterThreeYields(() => {
            RefreshFromPackInfo(true);
            OnCrestChanged();
        });
    }

    public void BtnClicked_Close()
    {
        Close();
    }

    /// <summary>
    /// Steps forward from shape to background and from background to icon, using the menu buttons'
    /// Selected state as the current step. On the icon screen, where MUpdate hides Next, it does
    /// nothing.
    /// </summary>
    public void BtnClicked_Next()
    {
        if (buttonShapes.Selected)
        {
            buttonBackgrounds.OnClick();
            ShowBackgroundSelection();
        }
        else if (buttonBackgrounds.Selected)
        {
            buttonIcons.OnClick();
            ShowIconSelection();
        }
    }

    /// <summary>
    /// Steps back from icon to background to shape. From the shape screen it closes the window and,
    /// when not editing, passes the pack to PackUtils.CreatePackName.
    /// </summary>
    public void BtnClicked_Back()
    {
        if (buttonIcons.Selected)
        {
            buttonBackgrounds.OnClick();
            ShowBackgroundSelection();
        }
        else if (buttonBackgrounds.Selected)
        {
            buttonShapes.OnClick();
            ShowShapesSelection();
        }
        else if (buttonShapes.Selected)
        {
            Close();

            if (!_edit)
            {
                PackUtils.CreatePackName(_packInfo);
            }
        }
    }

    #endregion

    /// <summary>
    /// Does nothing without a PackInfo. When editing, it shows loading with close disabled and
    /// registers the change listener before sending the request. When creating, it hands the pack
    /// to PackManager with a callback, then closes the allegiance window and this one.
    /// </summary>
    public void BtnClicked_Done()
    {
        if (_packInfo != null)
        {
            if (_edit)
            {
                Loading(true, true);

                CoreMessageManager.AddListener<PackCrestChangeMessage>("Network.#pcc", OnPackCrestChange, string.Empty);
                PackXtHandler.RequestPackCrestChange(_packInfo.crestInfo);
            }
            else
            {
                PackManager.CreatePack(_packInfo, PackCreatedCallback);
                AJPWWindowManager.CloseWindow("UI_Window_PackAllegiance");
                Close();
            }
        }
    }

    /// <summary>
    /// Either reply clears the loading and removes the listener; a refusal leaves the window open to
    /// try again or close. On success the certificate opens with the updated group info.
    /// </summary>
    public void OnPackCrestChange(PackCrestChangeMessage msg)
    {
        Loading(false);
        CoreMessageManager.RemoveListener<PackCrestChangeMessage>("Network.#pcc", OnPackCrestChange, string.Empty);
        if (!msg.Success) return;

        UI_Window_PackCertificate.OpenWindow(PackManager.myPackInfo, true);
        Close();
    }

    /// <summary>
    /// Callback given to PackManager.CreatePack; it opens the certificate in the hideout for the
    /// returned pack.
    /// </summary>
    void PackCreatedCallback(PackInfo inPackInfo)
    {
        PackUtils.OpenPackCertificateInHideout(inPackInfo);
    }

    #region Setup Crest Buttons

    /// <summary>
    /// Creates one button per def under the scroll view, each with its own material copy, its def
    /// id, its option type and the selector found on the scroll view. The def's texture then loads
    /// asynchronously. It becomes the main texture for shapes, or fills the _IconTex,
    /// _IconPatternTex or _ShapePatternTex slot for icons, icon patterns and background patterns.
    /// The returned list keeps def order.
    /// </summary>
    private List<CrestCreatorButton> SetupCrestSpriteButtons<T>(List<T> inDefList, CrestCreatorButton inButtonPrefab,
                                                                        Material inCrestSpriteMaterial,
                                                                        UIScrollView inParentScrollView,
                                                                        CrestOption inButtonOption)
                                                                        where T : BundledDef
    {
        var       buttonList  = new List<CrestCreatorButton>(inDefList.Count);

        for (int i = 0; i < inDefList.Count; i++)
        {
            var                 button      = Instantiate(inButtonPrefab, inParentScrollView.transform);
            button.transform.localPosition  = Vector3.zero;

            button.buttonType                           = inButtonOption;
            button.defId                                = inDefList[i].defID;
            // A shared material would make every button show whichever texture loaded last; the
            // copy keeps each button's texture and colours separate.
            var         newMat                          = new Material(inCrestSpriteMaterial);
            button.TextureUI.material                   = newMat;

            buttonList.Add(button);
            var       matSelector     = inParentScrollView.GetComponent<UI_Window_Pack_CrestCreator_Selector>();

            if (matSelector)
            {
                button.Selector = matSelector;
            }
            else
            {
                Debug.LogError("selector script is null");
            }
            
            // The button variable is declared inside the loop body, so each callback fills its own
            // button whatever order the loads finish in.
            GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(inDefList[i].fullBundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate(Texture2D loaded)
            {
                if (inButtonOption == CrestOption.Shape)
                {
                    button.TextureUI.mainTexture = loaded;
                }
                else if (inButtonOption == CrestOption.Icon)
                {
                    button.TextureUI.material.SetTexture("_IconTex", loaded);
                }
                else if (inButtonOption == CrestOption.IconPattern)
                {
                    button.TextureUI.material.SetTexture("_IconPatternTex", loaded);
                }
                else if (inButtonOption == CrestOption.BackgroundPattern)
                {
                    button.TextureUI.material.SetTexture("_ShapePatternTex", loaded);
                }
            }));

        }

        // Flags the table to lay out the new buttons on a later update rather than immediately.
        inParentScrollView.GetComponent<UITable>().repositionNow    = true;

        return buttonList;
    }

    /// <summary>
    /// Creates one button per colour, tinted with the colour's primaryColor in the default, hover
    /// and disabled states. The pressed state is darkened by subtracting SharedUtils.SetColor(50,
    /// 50, 50, 0). Unlike the sprite grid, this logs no error for a missing selector and
    /// repositions the table at once.
    /// </summary>
    private List<CrestCreatorButton> SetupCrestColorButtons(List<ColorDef> inColors, CrestCreatorButton inButtonPrefab,
                                                            UIScrollView inParentScrollView,
                                                            CrestOption inButtonOption)
    {
        var       buttonList  = new List<CrestCreatorButton>(inColors.Count);

        for (int i = 0; i < inColors.Count; i++)
        {
            var     button      = Instantiate(inButtonPrefab, inParentScrollView.transform);

            var     pos         = Vector3.zero;

            button.transform.localPosition  = pos;

            button.buttonType                           = inButtonOption;
            button.defId                                = inColors[i].defID;
            buttonList.Add(button);

            button.Selector = inParentScrollView.GetComponent<UI_Window_Pack_CrestCreator_Selector>();

            button.ButtonUI.defaultColor                = inColors[i].primaryColor;
            button.ButtonUI.hover                       = inColors[i].primaryColor;
            button.ButtonUI.pressed                     = inColors[i].primaryColor - SharedUtils.SetColor(50f, 50f, 50f, 0f);
            button.ButtonUI.disabledColor               = inColors[i].primaryColor;
        }

        inParentScrollView.GetComponent<UITable>().Reposition();

        return buttonList;
    }

    /// <summary>
    /// Fills outMats with each button's ButtonMaterial in button order. It creates the list on
    /// first use and clears it on later calls, so repeated setup does not append duplicates.
    /// </summary>
    private void SaveMaterialRefsFromButtons(List<CrestCreatorButton> inButtons, ref List<Material> outMats)
    {
        if (outMats == null)
        {
            outMats     = new List<Material>();
        }
        else
        {
            outMats.Clear();
        }

        for (int i = 0; i < inButtons.Count; i++)
        {
            outMats.Add(inButtons[i].ButtonMaterial);
        }
    }

    /// <summary>
    /// Writes the shape's icon scale into the material's _IconScale property.
    /// </summary>
    private void SetIconScaleOnMaterial(Material inMat, float inScale)
    {
        inMat.SetFloat("_IconScale", inScale);
    }

    #endregion 

    #region Button Selection Callbacks

    /// <summary>
    /// Stores the shape id, then pushes the shape's sprite to both previews and to every
    /// background-pattern button, and sets the preview icon scale from the shape def. A shape with
    /// no def falls back to an icon scale of 0.5.
    /// </summary>
    public void OnShapeSelected(CrestCreatorButton inButtonSelected)
    {
        if (_packInfo != null)
        {
            _packInfo.crestInfo.shapeDefId      = inButtonSelected.defId;
        }

        OnCrestChanged();

        var     shapeDef    = PackCrestShapeChartData.GetDefWithDefID(inButtonSelected.defId);
        float       iconScale   = 0.5f;

        if (shapeDef != null)
        {
            iconScale   = shapeDef.iconScale;
        }

        var         tex     = inButtonSelected.TextureUI.mainTexture;

        crestPreview.CrestUITexture.mainTexture     = tex;
        crestPreview.CrestUITexture.Update();

        crestPreview2.CrestUITexture.mainTexture    = tex;
        crestPreview2.CrestUITexture.Update();

        SetIconScaleOnMaterial(crestPreviewMat, iconScale);

        // Every background-pattern button takes the selected shape as its main texture.
        foreach (var bgMat in _crestBackgroundPatternMaterials)
        {
            bgMat.mainTexture = tex;
        }

        RefreshPanels();
    }

    /// <summary>
    /// Fades _ShapeColor to the button's colour on the preview, on every shape button and on every
    /// background-pattern button.
    /// </summary>
    public void OnShapeColorSelected(CrestCreatorButton inButtonSelected)
    {
        if (_packInfo != null)
        {
            _packInfo.crestInfo.shapeColorDefId = inButtonSelected.defId;
        }

        OnCrestChanged();


        List<Material> materialsToChange   = new List<Material>();
        materialsToChange.Add(crestPreviewMat);
        materialsToChange.AddRange(_crestShapeMaterials);
        materialsToChange.AddRange(_crestBackgroundPatternMaterials);

        var     inColor                     = inButtonSelected.ButtonUI.defaultColor;

        SetColorOnMaterials("_ShapeColor", inColor, materialsToChange.ToArray());
    }

    /// <summary>
    /// Only the preview material receives the icon texture, which is read from the selected
    /// button's own material.
    /// </summary>
    public void OnIconSelected(CrestCreatorButton inButtonSelected)
    {
        if (_packInfo != null)
        {
            _packInfo.crestInfo.iconDefId   = inButtonSelected.defId;
        }

        OnCrestChanged();

        var         tex     = inButtonSelected.ButtonMaterial.GetTexture("_IconTex");

        List<Material>  materialsToChange   = new List<Material>();
        materialsToChange.Add(crestPreviewMat);

        SetTextureOnMaterials("_IconTex", tex, materialsToChange.ToArray());
    }

    /// <summary>
    /// Choosing the first pattern in _crestPatterns saves the current secondary icon colour id and
    /// replaces it with the first palette colour; any other pattern may restore it. Both lists must
    /// be non-empty here. Only crestInfo changes; no colour button is reselected. The pattern
    /// texture goes to the preview and to every icon button.
    /// </summary>
    public void OnIconPatternSelected(CrestCreatorButton inButtonSelected)
    {
        if (_packInfo != null)
        {
            if (inButtonSelected.defId == _crestPatterns[0].defID)
            {
                _savedIconSecondaryColorDefID                       = _packInfo.crestInfo.iconPatternColor2DefId;
                _packInfo.crestInfo.iconPatternColor2DefId          = _crestColors[0].defID;
            }
            else
            {
                // Restore only a colour kept above, and only if the secondary colour is still the
                // placeholder first colour. A colour picked by the player since then is left alone.
                if (_savedIconSecondaryColorDefID != null && selectorIconColor2.SelectedButton != null && _packInfo.crestInfo.iconPatternColor2DefId == _crestColors[0].defID)
                {
                    _packInfo.crestInfo.iconPatternColor2DefId      = _savedIconSecondaryColorDefID;
                }
            }

            _packInfo.crestInfo.iconPatternDefId                    = inButtonSelected.defId;


        }

        OnCrestChanged();

        var         tex     = inButtonSelected.ButtonMaterial.GetTexture("_IconPatternTex");

        List<Material>  materialsToChange   = new List<Material>();
        materialsToChange.Add(crestPreviewMat);
        materialsToChange.AddRange(_crestIconMaterials);

        SetTextureOnMaterials("_IconPatternTex", tex, materialsToChange.ToArray());
    }

    /// <summary>
    /// Fades _IconPatternColor1 on the preview, on every icon button and on every icon-pattern
    /// button.
    /// </summary>
    public void OnIconColor1Selected(CrestCreatorButton inButtonSelected)
    {
        if (_packInfo != null)
        {
            _packInfo.crestInfo.iconPatternColor1DefId  = inButtonSelected.defId;
        }

        OnCrestChanged();

        List<Material>  materialsToChange   = new List<Material>();
        materialsToChange.Add(crestPreviewMat);
        materialsToChange.AddRange(_crestIconMaterials);
        materialsToChange.AddRange(_crestIconPatternMaterials);

        var     inColor = inButtonSelected.ButtonUI.defaultColor;

        SetColorOnMaterials("_IconPatternColor1", inColor, materialsToChange.ToArray());
    }

    /// <summary>
    /// Same targets as OnIconColor1Selected, for the second icon colour slot.
    /// </summary>
    public void OnIconColor2Selected(CrestCreatorButton inButtonSelected)
    {
        if (_packInfo != null)
        {
            _packInfo.crestInfo.iconPatternColor2DefId  = inButtonSelected.defId;
        }

        OnCrestChanged();

        List<Material>  materialsToChange   = new List<Material>();
        materialsToChange.Add(crestPreviewMat);
        materialsToChange.AddRange(_crestIconMaterials);
        materialsToChange.AddRange(_crestIconPatternMaterials);

        var     inColor = inButtonSelected.ButtonUI.defaultColor;

        SetColorOnMaterials("_IconPatternColor2", inColor, materialsToChange.ToArray());
    }

    /// <summary>
    /// Does for the background what OnIconPatternSelected does for the icon. The first pattern
    /// saves the secondary background colour and swaps in the first palette colour; another pattern
    /// may restore it. The pattern texture goes only to the preview.
    /// </summary>
    public void OnBackgroundTextureSelected(CrestCreatorButton inButtonSelected)
    {
        if (_packInfo != null)
        {
            if (inButtonSelected.defId == _crestPatterns[0].defID)
            {
                _savedBGSecondaryColorDefID                     = _packInfo.crestInfo.shapePatternColor2DefId;
                _packInfo.crestInfo.shapePatternColor2DefId     = _crestColors[0].defID;
            }
            else
            {
                if (_savedBGSecondaryColorDefID != null && selectorBackgroundColor1.SelectedButton != null && _packInfo.crestInfo.shapePatternColor2DefId == _crestColors[0].defID)
                {
                    _packInfo.crestInfo.shapePatternColor2DefId = _savedBGSecondaryColorDefID;
                }
            }

            _packInfo.crestInfo.shapePatternDefId               = inButtonSelected.defId;
        }

        OnCrestChanged();

        var         tex     = inButtonSelected.ButtonMaterial.GetTexture("_ShapePatternTex");

        SetTextureOnMaterials("_ShapePatternTex", tex, new Material[] { crestPreviewMat });
    }

    /// <summary>
    /// Fades _ShapePatternColor1 on the preview and on every background-pattern button.
    /// </summary>
    public void OnBackgroundColor1Selected(CrestCreatorButton inButtonSelected)
    {
        if (_packInfo != null)
        {
            _packInfo.crestInfo.shapePatternColor1DefId = inButtonSelected.defId;
        }

        OnCrestChanged();

        List<Material>  materialsToChange   = new List<Material>();
        materialsToChange.Add(crestPreviewMat);
        materialsToChange.AddRange(_crestBackgroundPatternMaterials);

        var     inColor = inButtonSelected.ButtonUI.defaultColor;

        SetColorOnMaterials("_ShapePatternColor1", inColor, materialsToChange.ToArray());
    }

    /// <summary>
    /// Second background colour, with the same targets as the first.
    /// </summary>
    public void OnBackgroundColor2Selected(CrestCreatorButton inButtonSelected)
    {
        if (_packInfo != null)
        {
            _packInfo.crestInfo.shapePatternColor2DefId = inButtonSelected.defId;
        }

        OnCrestChanged();

        List<Material>  materialsToChange   = new List<Material>();
        materialsToChange.Add(crestPreviewMat);
        materialsToChange.AddRange(_crestBackgroundPatternMaterials);

        var     inColor = inButtonSelected.ButtonUI.defaultColor;

        SetColorOnMaterials("_ShapePatternColor2", inColor, materialsToChange.ToArray());
    }

    /// <summary>
    /// Hides the groupOffIfExpanded objects while a selector is expanded and shows them again when
    /// it collapses.
    /// </summary>
    public void OnSelectorExpanded(UI_Window_Pack_CrestCreator_SelectionExpand inExpander, bool inValue)
    {
        foreach (GameObject groupGameObject in groupOffIfExpanded)
        {
            SharedUtils.SetActiveUI(groupGameObject, !inValue);
        }
    }


    #endregion

    #region Material Effects

    /// <summary>
    /// Sets a texture property on each material immediately, then refreshes the panels so the
    /// change is drawn.
    /// </summary>
    private void SetTextureOnMaterials(string inName, Texture inTexture, params Material[] inMaterials)
    {
        for (int i = 0; i < inMaterials.Length; i++)
        {
            inMaterials[i].SetTexture(inName, inTexture);
        }

        RefreshPanels();
    }

    /// <summary>
    /// Starts a coroutine that fades one colour property across the given materials.
    /// </summary>
    private void SetColorOnMaterials(string inName, Color inColor, params Material[] inMaterials)
    {
        StopCoroutine("SetColorOnMaterialsCoroutine");
        StartCoroutine(SetColorOnMaterialsCoroutine(inName, inColor, inMaterials));
    }

    /// <summary>
    /// Records each material's current colour, then blends toward inColor once per frame. The step
    /// is Time.deltaTime times 3, so the fade lasts about a third of a second: at 60 fps each frame
    /// adds about 0.05, for roughly 20 frames. A final pass sets the exact colour, since the last
    /// blended value usually stops short of 1.
    /// </summary>
    private IEnumerator SetColorOnMaterialsCoroutine(string inName, Color inColor, params Material[] inMaterials)
    {
        RefreshPanels();

        List<Color>     startColors     = new List<Color>();

        for (int i = 0; i < inMaterials.Length; i++)
        {
            startColors.Add(inMaterials[i].GetColor(inName));
        }

        const   float   lerpIncrement   = 3.0f;

        for (float iLerp = 0; iLerp <= 1.0f; iLerp += Time.deltaTime * lerpIncrement)
        {
            for (int i = 0; i < inMaterials.Length; i++)
            {
                var             mat = inMaterials[i];

                mat.SetColor(inName, Color.Lerp(startColors[i], inColor, iLerp));
            }

            RefreshPanels();

            yield return null;
        }

        for (int i = 0; i < inMaterials.Length; i++)
        {
            var             mat = inMaterials[i];
            mat.SetColor(inName, inColor);
        }

        RefreshPanels();
    }

    /// <summary>
    /// Refreshes the window's panel and the panels of the four sprite scroll views, skipping any
    /// that are missing. The colour grids are not refreshed here.
    /// </summary>
    private void RefreshPanels()
    {
        _panel.Refresh();

        if (shapeScrollView && shapeScrollView.panel)
            shapeScrollView.panel.Refresh();

        if (iconScrollView && iconScrollView.panel)
            iconScrollView.panel.Refresh();

        if (iconPatternScrollView && iconPatternScrollView.panel)
            iconPatternScrollView.panel.Refresh();

        if (backgroundPatternScrollView && backgroundPatternScrollView.panel)
            backgroundPatternScrollView.panel.Refresh();
    }
    #endregion

    #region Screen States

    /// <summary>
    /// Each Show method activates one screen and shows the 'unselected' menu groups of the other
    /// two. It then reapplies crestInfo with requests blocked for two seconds.
    /// </summary>
    public void ShowShapesSelection()
    {
        screenShapeSelection.SetActive(true);
        screenIconSelection.SetActive(false);
        screenBackgroundSelection.SetActive(false);

        SharedUtils.SetActiveUI(groupMenuShapeUnselected, false);
        SharedUtils.SetActiveUI(groupMenuBGUnselected, true);
        SharedUtils.SetActiveUI(groupMenuIconUnselected, true);

        RefreshFromPackInfo(false);
    }

    public void ShowIconSelection()
    {
        screenShapeSelection.SetActive(false);
        screenIconSelection.SetActive(true);
        screenBackgroundSelection.SetActive(false);

        SharedUtils.SetActiveUI(groupMenuShapeUnselected, true);
        SharedUtils.SetActiveUI(groupMenuBGUnselected, true);
        SharedUtils.SetActiveUI(groupMenuIconUnselected, false);

        RefreshFromPackInfo(false);
    }

    public void ShowBackgroundSelection()
    {
        screenShapeSelection.SetActive(false);
        screenIconSelection.SetActive(false);
        screenBackgroundSelection.SetActive(true);

        SharedUtils.SetActiveUI(groupMenuShapeUnselected, true);
        SharedUtils.SetActiveUI(groupMenuBGUnselected, false);
        SharedUtils.SetActiveUI(groupMenuIconUnselected, true);

        RefreshFromPackInfo(false);
    }

    /// <summary>
    /// Called before switching screens, and in Setup, where the first screen appears only after
    /// deferral.
    /// </summary>
    public void HideAllScreen()
    {
        screenShapeSelection.SetActive(false);
        screenIconSelection.SetActive(false);
        screenBackgroundSelection.SetActive(false);
    }

    #endregion
}
