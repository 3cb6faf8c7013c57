/*
 * Drives a page-turning e-book: it turns pages on horizontal drags, shows the right face of each
 * page, fills localized labels and stores progress bits. A drag sets a desired direction in
 * TouchDrag, and MUpdate consumes it on the next frame by moving _pageIdx. MUpdate also rotates
 * every page toward 0 or 180 degrees around Y, and shows or hides each PageInfo front and back
 * from those angles. Progress is one bit list in a user variable, mirrored in tempSave for this
 * session: bits 0–5 are badges, 6–24 are stickers and 25 is used by the badge game as a one-time
 * reward flag. StartRoutine waits for both e-book cameras before it builds the drag collider,
 * panel depths, the fact popup and the labels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EBookGAF : EBookObject 
{
    public enum ETouchType
    {
        NONE,
        STICKER,
    }

    /// <summary>
    /// Self Reference
    /// </summary>
    public static EBookGAF instance { get; private set; }

    /// <summary>
    /// Set when MUpdate starts a turn and cleared when a drag starts or is released, so each drag
    /// gesture can trigger at most one page turn.
    /// </summary>
    public bool turningPage { get; private set; }

    [System.Serializable]
    public class PageInfo
    {
        public Transform front;
        public Transform back;
    }

    /// <summary>
    /// Links a localization chart ID to the label that receives its string. An empty ID or "-1"
    /// clears the label.
    /// </summary>
    [System.Serializable]
    public class LocRef
    {
        [RootSelectorAttribute("Localization", "LocalizationChartData", false, true)]
        public string localizationDefID;

        public UILabel labelRef;
    }

    /// <summary>
    /// Holds every localized label of the book, grouped by section. Localize walks all of them, and
    /// each array must be non-null because its Length is read.
    /// </summary>
    [System.Serializable]
    public class LabelFields
    {
        [HeaderAttribute("Cover")]
        public LocRef coverTitle;
        public LocRef coverTabTitle;
        public LocRef coverTabDescription;

        [HeaderAttribute("All About")]
        public LocRef allAboutTitle;
        public LocRef allAboutDescription;
        public LocRef didYouKnowTitle;
        public LocRef didYouKnowDescription;
        public LocRef factsAndFiguersTitle;
        public LocRef factsAndFiguresDescription;
        public LocRef factsAndFiguresDescription2;
        public LocRef factsAndFiguresDescription3;

        [HeaderAttribute("Map/Species - OLD (fox only)")]
        public LocRef mapSpeciesTitle;
        public LocRef mapSpeciesDescription;

        public LocRef[] mapSpeciesSubTitles;
        public LocRef[] mapSpeciesSubDescriptions;

        [HeaderAttribute("Distribution and Range")]
        public LocRef distributionAndRangeTitle;
        public LocRef distributionAndRangeDescription;

        [HeaderAttribute("Habitat/Diet")]
        public LocRef habitatDietTitle;
        public LocRef habitatDietDescription;
        public LocRef habitatDietBadgeTitle;
        public LocRef habitatDietBadgeDescription;

        [HeaderAttribute("Anatomy/Skill")]
        public LocRef anatomySkillTitle;
        public LocRef anatomySubDescription;
        public LocRef[] anatomyPartTitles;
        public LocRef[] anatomyPartDescriptions;
        public LocRef anatomySkillBadgeTitle;
        public LocRef anatomySkillBadgeDescription;

        [HeaderAttribute("Lore")]
        public LocRef loreTitle;
        public LocRef[] loreSubTitles;
        public LocRef[] loreSubDescriptions;

        [HeaderAttribute("Fun")]
        public LocRef funTitle;
        public LocRef funAreYouLikeATitle;
        public LocRef[] funTraitSubTitles;
        public LocRef[] funTraitSubDescriptions;
        public LocRef funBadgeTitle;
        public LocRef funDescription;
        public LocRef funDrawA;
        public LocRef[] funSteps;

        [HeaderAttribute("Experiment")]
        public LocRef experimentTitle;
        public LocRef experimentDescription;
        public LocRef experimentWhatYouNeedTitle;
        public LocRef experimentWhatYouNeedDescription;
        public LocRef experimentInstructionsTitle;
        public LocRef experimentInstructionsDescription;
        public LocRef experimentQuestionsToAskTitle;
        public LocRef experimentQuestionsToAskDescription;
        public LocRef experimentQuestionsToAskDescription2;
        public LocRef experimentBadgeTitle;
        public LocRef experimentBadgeDescription;

        [HeaderAttribute("Stickers")]
        public LocRef stickersTitle;
        public LocRef stickersDescription;

        [HeaderAttribute("Looking for more fun - OLD (fox only)")]
        public LocRef lastPageTitle;
        public LocRef lastPageDailyExplorerTitle;
        public LocRef lastPageDailyExplorerDescription;
        public LocRef lastPageAJAcademyTitle;
        public LocRef lastPageAJAcademyDescription;
        public LocRef lastPageAJTitle;
        public LocRef lastPageAJDescription;
    }

    /// <summary>
    /// Holds the Shader.Find results collected in MStart until MOnDestroy clears the list. Shader
    /// names that are not found are left out.
    /// </summary>
    private List<Shader> _tempShaders = new List<Shader>();

    /// <summary>
    /// When true, StartRoutine skips Localize, so the labels keep their existing text.
    /// </summary>
    [SerializeField]
    public bool localizeOnLabels;

    public enum EPageTurnDir
    {
        NONE,
        NEXT,
        PRIOR,
    }

    [RootSelector("UserVar Reference", "UserVarsChartData")]
	public string userVarDefID;

    [RootSelector("EBook References", "EBookChartData")]
	public string ebookDefID;

    /// <summary>
    /// Number of pages turned so far. MUpdate keeps it between 0 and pages.Length, and every page
    /// with a lower index is rotated to 180 degrees.
    /// </summary>
    private int _pageIdx;
    public Transform[] pages;
    private EPageTurnDir _currentPageDir;
    private EPageTurnDir _desiredPageDir;

    public UI_EBookFact ebookFactPrefab;
    public UI_EBookFact ebookFact
    {
        get;
        private set;
    }

    public PageInfo[] pageInfos;
    public LabelFields labelFields;

    /// <summary>
    /// Angle limits, in degrees, that MUpdate uses to decide whether a page's front or back is
    /// visible. The 89–91 overlap lets both faces show while a page is edge-on.
    /// </summary>
    private int frontDegreeAvailable = 91;
    private int frontDegreeAvailableNext = 79;

    private int backDegreeAvailable = 89;
    private int backDegreeAvailableNext = 99;

    /// <summary>
    /// A drag must travel more than 150 units horizontally from its start to request a turn. Pages
    /// rotate at 250 degrees per second, so a full 180 degree turn takes 0.72 seconds.
    /// </summary>
    private float _turnThreshold = 150;
    private float rotationSpeed = 250;

    /// <summary>
    /// Session copy of found bits, indexed by bit number. It is grown on demand with false entries
    /// so any requested index exists.
    /// </summary>
    List<bool> tempSave = new List<bool>();

    /// <summary>
    /// Pads tempSave up to inBit, then reports the bit as set if either the stored user variable or
    /// the session copy has it. For example, with an empty tempSave, inBit 25 adds 26 false entries
    /// first.
    /// </summary>
    public bool GetFoundBit(int inBit)
    {
        bool b = false;

        while(inBit >= tempSave.Count)
        {
            tempSave.Add(false);
        }

        b = UserInfo.Me.GetUserVarBit(this.userVarDefID, inBit) || tempSave[inBit];
        return b;
    }

    /// <summary>
    /// Writes only when the bit is not already found. It writes to both the user variable and
    /// tempSave, so GetFoundBit reports true through the local list whatever UserInfo returns.
    /// </summary>
    public void SetFoundBit(int inBit)
    {
        bool b = GetFoundBit(inBit);
     
        while(inBit >= tempSave.Count)
        {
            tempSave.Add(false);
        }

        if(!b)
        {
            UserInfo.Me.SetUserVar(this.userVarDefID, inBit, true);
            tempSave[inBit] = true;
        }
    }

    /// <summary>
    /// Badge index n maps directly to found bit n. Only indices 0 to 5 have a mapping.
    /// </summary>
    public bool GetBadgeBit(int inIdx)
    {
        int bit = -1;

        switch(inIdx)
        {
            case 0: bit = 0; break;
            case 1: bit = 1; break;
            case 2: bit = 2; break;
            case 3: bit = 3; break;
            case 4: bit = 4; break;
            case 5: bit = 5; break;
        }

        bool b = GetFoundBit(bit);
        return b;
    }

    /// <summary>
    /// Returns early for an already-earned badge, so repeated calls do not write the user variable
    /// again.
    /// </summary>
    public void SetBadgeBit(int inIdx)
    {
        bool b = GetBadgeBit(inIdx);

        if(b)
            return;

        int bit = -1;

        switch(inIdx)
        {
            case 0: bit = 0; break;
            case 1: bit = 1; break;
            case 2: bit = 2; break;
            case 3: bit = 3; break;
            case 4: bit = 4; break;
            case 5: bit = 5; break;
        }

        SetFoundBit(bit);
    }

    /// <summary>
    /// Sticker index n maps to found bit n + 6, for indices 0 to 18; for example, sticker 18 uses
    /// bit 24.
    /// </summary>
    public bool GetStickerBit(int inIdx)
    {
        int bit = -1;

        switch(inIdx)
        {
            case 0: bit = 6; break;
            case 1: bit = 7; break;
            case 2: bit = 8; break;
            case 3: bit = 9; break;
            case 4: bit = 10; break;
            case 5: bit = 11; break;

            case 6: bit = 12; break;
            case 7: bit = 13; break;
            case 8: bit = 14; break;
            case 9: bit = 15; break;
            case 10: bit = 16; break;
            case 11: bit = 17; break;

            case 12: bit = 18; break;
            case 13: bit = 19; break;
            case 14: bit = 20; break;
            case 15: bit = 21; break;
            case 16: bit = 22; break;
            case 17: bit = 23; break;

            case 18: bit = 24; break;
        }

        bool b = GetFoundBit(bit);
        return b;
    }

    /// <summary>
    /// Mirrors SetBadgeBit: nothing is written if the sticker is already found.
    /// </summary>
    public void SetStickerBit(int inIdx)
    {
        bool b = GetStickerBit(inIdx);

        if(b)
            return;

        int bit = -1;

        switch(inIdx)
        {
            case 0: bit = 6; break;
            case 1: bit = 7; break;
            case 2: bit = 8; break;
            case 3: bit = 9; break;
            case 4: bit = 10; break;
            case 5: bit = 11; break;

            case 6: bit = 12; break;
            case 7: bit = 13; break;
            case 8: bit = 14; break;
            case 9: bit = 15; break;
            case 10: bit = 16; break;
            case 11: bit = 17; break;

            case 12: bit = 18; break;
            case 13: bit = 19; break;
            case 14: bit = 20; break;
            case 15: bit = 21; break;
            case 16: bit = 22; break;
            case 17: bit = 23; break;

            case 18: bit = 24; break;
        }

        SetFoundBit(bit);
    }

    /// <summary>
    /// Only records a desired direction, and MUpdate applies it. The next, prior and current page
    /// angles default to -1 when that page is not checked, and -1 counts as settled. So a turn is
    /// requested only when no page near the current one is partway through rotating.
    /// </summary>
    public void TouchDrag(Touchable inTouchable)
    {
        if(turningPage)
            return;

        Vector2 delta = inTouchable.deltaFromTouchStart;
        float deg = -1;
        int p = _pageIdx+1;

        if(p < pages.Length) 
        {
            deg = pages[p].transform.localEulerAngles.y;
            deg = Mathf.Abs(deg);
        }

        float deg2 = -1;
        int p2 = _pageIdx-1;

        if(p2 > 0) 
        {
            deg2 = pages[p2].transform.localEulerAngles.y;
            deg2 = Mathf.Abs(deg2);
        }

        float deg3 = -1;
        if(_pageIdx < pages.Length)
        {
            deg3 = pages[_pageIdx].transform.localEulerAngles.y;
            deg3 = Mathf.Abs(deg3);
        }

        bool b = CloseToNumber(deg, 0) || CloseToNumber(deg, 180) || CloseToNumber(deg, -1);
        bool b2 = CloseToNumber(deg2, 0) || CloseToNumber(deg2, 180) || CloseToNumber(deg2, -1);
        bool b3 = CloseToNumber(deg3, 0) || CloseToNumber(deg3, 180) || CloseToNumber(deg3, -1);
        bool allAngleCheck = b&&b2&&b3;

        // Dragging left past the threshold (delta.x below -150) requests the next page, and
        // dragging right past 150 requests the prior page. Smaller drags leave the request
        // unchanged.
        bool goesNext = delta.x < -_turnThreshold && allAngleCheck;
        bool goesPrior = delta.x > _turnThreshold && allAngleCheck;

        if(goesNext)
        {
            _desiredPageDir = EPageTurnDir.NEXT;
        }
        else if(goesPrior)
        {
            _desiredPageDir = EPageTurnDir.PRIOR;
        }
    }

    /// <summary>
    /// Inclusive tolerance of 0.01 on either side. For example, 179.995 counts as 180 and 179.98
    /// does not.
    /// </summary>
    private bool CloseToNumber(float inValue, float inExpected)
    {
        return inValue <= inExpected + 0.01f && inValue >= inExpected - 0.01f;
    }

    /// <summary>
    /// Clearing the flag at the start and end of a drag re-enables TouchDrag after a turn MUpdate
    /// began during an earlier gesture.
    /// </summary>
    public void TouchDragStart(Touchable inTouchable)
    {
        turningPage = false;
    }

    public void TouchDragRelease(Touchable inTouchable)
    {
        turningPage = false;
    }

    /// <summary>
    /// Skips a null entry. An empty ID or "-1" produces an empty string, which blanks the label
    /// instead of leaving stale text. A null labelRef is skipped after the lookup.
    /// </summary>
    private void SetLabel(LocRef inLocRef)
    {
        if(inLocRef == null)
            return;

        string s = string.Empty;

        if(inLocRef.localizationDefID.Length > 0 && inLocRef.localizationDefID != "-1")
        {
            s = LocalizationChartData.GetString(inLocRef.localizationDefID);
        }

        if(inLocRef.labelRef != null) 
        {
            inLocRef.labelRef.text = s;

            // force depths to refresh
            Vector3 d = inLocRef.labelRef.transform.localPosition;
            inLocRef.labelRef.transform.localPosition = d;
        }
    }

    /// <summary>
    /// Fills every label section in order. Each array is iterated in full, so its entries are
    /// independent of one another.
    /// </summary>
    private void Localize()
    {
        SetLabel(labelFields.coverTitle);
        SetLabel(labelFields.coverTabTitle);
        SetLabel(labelFields.coverTabDescription);

        SetLabel(labelFields.allAboutTitle);
        SetLabel(labelFields.allAboutDescription);
        SetLabel(labelFields.didYouKnowTitle);
        SetLabel(labelFields.didYouKnowDescription);
        SetLabel(labelFields.factsAndFiguersTitle);
        SetLabel(labelFields.factsAndFiguresDescription);
        SetLabel(labelFields.factsAndFiguresDescription2);
        SetLabel(labelFields.factsAndFiguresDescription3);

        SetLabel(labelFields.mapSpeciesTitle);
        SetLabel(labelFields.mapSpeciesDescription);

        for(int i=0; i<labelFields.mapSpeciesSubTitles.Length; i++)
        {
            SetLabel(labelFields.mapSpeciesSubTitles[i]);
        }

        for(int i=0; i<labelFields.mapSpeciesSubDescriptions.Length; i++)
        {
            SetLabel(labelFields.mapSpeciesSubDescriptions[i]);
        }

        SetLabel(labelFields.distributionAndRangeTitle);
        SetLabel(labelFields.distributionAndRangeDescription);

        SetLabel(labelFields.habitatDietTitle);
        SetLabel(labelFields.habitatDietDescription);
        SetLabel(labelFields.habitatDietBadgeTitle);
        SetLabel(labelFields.habitatDietBadgeDescription);

        SetLabel(labelFields.anatomySkillTitle);
        SetLabel(labelFields.anatomySubDescription);

        for(int i=0; i<labelFields.anatomyPartTitles.Length; i++)
        {
            SetLabel(labelFields.anatomyPartTitles[i]);
        }

        for(int i=0; i<labelFields.anatomyPartDescriptions.Length; i++)
        {
            SetLabel(labelFields.anatomyPartDescriptions[i]);

        }
        SetLabel(labelFields.anatomySkillBadgeTitle);
        SetLabel(labelFields.anatomySkillBadgeDescription);

        SetLabel(labelFields.loreTitle);
        
        for(int i=0; i<labelFields.loreSubTitles.Length; i++)
        {
            SetLabel(labelFields.loreSubTitles[i]);
        }

        for(int i=0; i<labelFields.loreSubDescriptions.Length; i++)
        {
            SetLabel(labelFields.loreSubDescriptions[i]);
        }

        SetLabel(labelFields.funTitle);
        SetLabel(labelFields.funAreYouLikeATitle);

        for(int i=0; i<labelFields.funTraitSubTitles.Length; i++)
        {
            SetLabel(labelFields.funTraitSubTitles[i]);
        }

        for(int i=0; i<labelFields.funTraitSubDescriptions.Length; i++)
        {
            SetLabel(labelFields.funTraitSubDescriptions[i]);
        }

        SetLabel(labelFields.funBadgeTitle);
        SetLabel(labelFields.funDescription);
        SetLabel(labelFields.funDrawA);

        for(int i=0; i<labelFields.funSteps.Length; i++)
        {
            SetLabel(labelFields.funSteps[i]);
        }

        SetLabel(labelFields.experimentTitle);
        SetLabel(labelFields.experimentDescription);
        SetLabel(labelFields.experimentWhatYouNeedTitle);
        SetLabel(labelFields.experimentWhatYouNeedDescription);
        SetLabel(labelFields.experimentInstructionsTitle);
        SetLabel(labelFields.experimentInstructionsDescription);
        SetLabel(labelFields.experimentQuestionsToAskTitle);
        SetLabel(labelFields.experimentQuestionsToAskDescription);
        SetLabel(labelFields.experimentQuestionsToAskDescription2);
        SetLabel(labelFields.experimentBadgeTitle);
        SetLabel(labelFields.experimentBadgeDescription);

        SetLabel(labelFields.stickersTitle);
        SetLabel(labelFields.stickersDescription);

        SetLabel(labelFields.lastPageTitle);
        SetLabel(labelFields.lastPageDailyExplorerTitle);
        SetLabel(labelFields.lastPageDailyExplorerDescription);
        SetLabel(labelFields.lastPageAJAcademyTitle);
        SetLabel(labelFields.lastPageAJAcademyDescription);
        SetLabel(labelFields.lastPageAJTitle);
        SetLabel(labelFields.lastPageAJDescription);
    }

    /// <summary>
    /// The singleton is set before the setup coroutine starts, so other e-book objects can use it
    /// while StartRoutine is still waiting for cameras.
    /// </summary>
    public override void MStart()
    {
        base.MStart();

        instance = this;

        AddTempShader("GAF/GAFBlur");
        AddTempShader("GAF/GAFObjectsGroup");
        AddTempShader("GAF/GAFFilteredObject");
        AddTempShader("GAF/GAFFilteredObject");
        AddTempShader("GAF/GAFGlow");
        AddTempShader("GAF/GAFMask");
        
        StartCoroutine(StartRoutine());
    }

    private void AddTempShader(string inShader)
    {
        Shader s = Shader.Find(inShader);

        if(s == null)
            return;

        _tempShaders.Add(s);
    }

    /// <summary>
    /// The setup needs both cameras: the Touchable uses the 3D camera and the fact popup is
    /// parented under the UI camera. It yields one frame at a time until each singleton exists.
    /// </summary>
    IEnumerator StartRoutine()
    {
        while(EBookCamera3D.instance == null)
        {
            yield return null;
        }

        while(EBookCameraUI.instance == null)
        {
            yield return null;
        }

        // The collider spans the whole spread so a drag anywhere on the book reaches TouchDrag. It
        // is 1450 by 1110 with no depth, centered 512 units below the object's origin.
        BoxCollider bc = gameObject.AddComponent<BoxCollider>();
        bc.center = new Vector3(0, -512, 0);
        bc.size = new Vector3(1450, 1110, 0);
        bc.isTrigger = false;

        Touchable touchable = gameObject.AddComponent<Touchable>();
        touchable.colliderRef = bc;
        touchable.isSelectable = false;
        touchable.requiresTapToSelect = false;
        // Only dragging is enabled and drag starts with no delay. Taps, selection and rotation are
        // disabled, so this surface produces only drag events.
        touchable.isDraggable = true;
        touchable.isRotatable = false;
        touchable.isTappable = false;
        touchable.UsesTouchLayerID = 34329.ToString();
        touchable.timeBeforeDrag = 0;
        touchable.customCamera = EBookCamera3D.instance.cachedCamera;

        for(int i=0; i<pages.Length; ++i)
        {
            pages[i].gameObject.layer = gameObject.layer;
        }

        List<UIPanel> panels = SharedUtils.GetPanels(gameObject.transform, false);
        List<UILabel> labels = SharedUtils.GetLabels(gameObject.transform, false);

        // Every panel is placed at local z of -1, and its depth counts down in steps of 5 by
        // order. For example, with three panels the depths are 15, 10 and 5, so earlier panels get
        // the higher depth.
        for(int i=0;i<panels.Count;++i)
        {
            Vector3 d = CoreSharedUtils.Zero;
            d.z = -1;
            panels[i].transform.localPosition = d;
            int x = 5 * (panels.Count - i);
            panels[i].depth = x;
        }

        for(int i=0;i<labels.Count;++i)
        {
            // force depths to refresh
            Vector3 d = labels[i].transform.localPosition;
            labels[i].transform.localPosition = d;
        }

        // The fact popup is instantiated once and placed at the UI camera's origin with identity
        // rotation and unit scale. Other code reaches it through the ebookFact property.
        ebookFact = (UI_EBookFact)SharedUtils.Instance(ebookFactPrefab);
        ebookFact.transform.parent = EBookCameraUI.instance.cachedCamera.transform;
        ebookFact.transform.localScale = CoreSharedUtils.One;
        ebookFact.transform.localRotation = CoreSharedUtils.Identity;
        ebookFact.transform.localPosition = CoreSharedUtils.Zero;

        if(localizeOnLabels == false)
        {
            Localize();
        }

        // Clears any turn state left from setup, then moves the whole hierarchy onto the e-book
        // layer.
        turningPage = false;
        gameObject.SetLayerRecursively(GetLayer.EBook(false));
    }

    /// <summary>
    /// Looks up the gem amount for inDefID in the minigame balance chart, defaulting to 0. It
    /// credits that amount through the minigame handler using the book's minigame reference, and
    /// opens the gift popup. It then polls the window manager once per frame until the popup window
    /// exists, so a caller that yields on this coroutine resumes only after the popup appears.
    /// </summary>
    public IEnumerator GiveGems(string inDefID)
    {
        EBookDef ebookDef = ChartDataObject<EBookDef, EBookChartData>.GetDefWithDefID(ebookDefID, true);

        MinigameXtHandler.GiveGems(MiniGameBalanceChartData.GetIntWithDefID(inDefID, 0), ebookDef.miniGameRef);
        
        UI_Popup_Gift.GiveGems(MiniGameBalanceChartData.GetIntWithDefID(inDefID, 0), GiftFromType.Minigame);

        UI_Popup_Gift window = null;

        while(window == null)
        {
            window = AJPWWindowManager.GetWindow("UI_Popup_Gift") as UI_Popup_Gift;
            yield return null;
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // _currentPageDir stays at NONE, so any pending NEXT or PRIOR request is handled here on
        // the next frame and then reset. A request at either end of the book is discarded.
        if(_currentPageDir != _desiredPageDir)
        {
            switch(_desiredPageDir)
            {
                case EPageTurnDir.NEXT:
                {
                    // NEXT may raise _pageIdx up to pages.Length, at which point every page is
                    // turned. PRIOR stops at 0.
                    if(_pageIdx < pages.Length)
                    {
                        _pageIdx++;
                        turningPage = true;
                        EBookAudio.PlayPageTurnNext();
                    }
                }
                break;

                case EPageTurnDir.PRIOR:
                {
                    if(_pageIdx > 0)
                    {
                        _pageIdx--;
                        turningPage = true;
                        EBookAudio.PlayPageTurnPrev();
                    }
                }
                break;
            }

            _desiredPageDir = EPageTurnDir.NONE;
        }

        // Pages before _pageIdx move toward 180 degrees about Y and the others move toward 0, at
        // up to rotationSpeed degrees per second. Inactive pages are left where they are.
        for(int i=0; i<pages.Length; ++i)
        {
            if(!pages[i].gameObject.activeInHierarchy)
                continue;

            bool gtPageIdx = i < _pageIdx;

            float ty = 0;

            if(gtPageIdx)
            {
                ty = 180;
            }

            Vector3 r = pages[i].transform.localEulerAngles;
            r.y = ty;
            pages[i].transform.localEulerAngles = Vector3.MoveTowards(pages[i].transform.localEulerAngles, r, Time.deltaTime * rotationSpeed);
        }

        // Visibility comes from the fronts' world Y angles. For example, with _pageIdx 1, page 0
        // at 180 and page 1 at 0: page 0 hides its front and shows its back because 180 > 89 and
        // page 1 is below 99. Page 1 shows its front. Page 2 stays hidden because page 1 has not
        // passed 79 degrees.
        for(int i=0; i<pageInfos.Length; ++i)
        {
            int priorPageIdx = i - 1;

            int nextPageIdx = i + 1;

            float priorDeg = -1;
            float nextDeg = -1;

            if(priorPageIdx >= 0) 
            {
                priorDeg = pageInfos[priorPageIdx].front.transform.eulerAngles.y;
                priorDeg = Mathf.Abs(priorDeg);
            }

            if(nextPageIdx < pageInfos.Length) 
            {
                nextDeg = pageInfos[nextPageIdx].front.transform.eulerAngles.y;
                nextDeg = Mathf.Abs(nextDeg);
            }

            float deg = pageInfos[i].front.transform.eulerAngles.y;
            deg = Mathf.Abs(deg);

            // A page at or before the current index shows its front while under 91 degrees. The
            // page just after it also shows its front once the page before it has turned past 79
            // degrees, so it becomes visible during the turn.
            bool frontAvailable = 
                (i <= _pageIdx && deg<frontDegreeAvailable) 
                || (i<=_pageIdx+1 && deg<frontDegreeAvailable && priorDeg > frontDegreeAvailableNext);

            // The back shows only once the page has passed 89 degrees and the following page is
            // still below 99 degrees. With no following page, its -1 default always passes.
            bool backAvailable =
                i <= _pageIdx
                && deg > backDegreeAvailable
                && nextDeg < backDegreeAvailableNext;
            
            if(i < pageInfos.Length)
            {
                if(pageInfos[i].front != null)
                {
                    SharedUtils.SetActiveUI(pageInfos[i].front.gameObject, frontAvailable);
                }

                if(pageInfos[i].back != null)
                {
                    SharedUtils.SetActiveUI(pageInfos[i].back.gameObject, backAvailable);
                }
            }
        }
    }

    /// <summary>
    /// Releases the shader references and clears the singleton, so later callers see no instance.
    /// </summary>
    public override void MOnDestroy()
    {
        base.MOnDestroy();

        _tempShaders.Clear();

        instance = null;
    }
}
