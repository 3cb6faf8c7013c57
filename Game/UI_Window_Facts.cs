/*
 * Shows a fact card: a title, a description split into pages on '&', a background texture and
 * photos loaded from bundles that the player flips through. Setup reads the FactsDef, colours the
 * window, logs an analytics event, places the open tween and starts SetupFactsText. That coroutine
 * loads the background and first photo, then InitalizeGameObjectState starts SetupFactsImages for
 * the rest. Two photo slots alternate: TweenImage slides one in and one out, ChangeImage loads the
 * next texture and text page into whichever slot is in, and OkToRotateImages clears the slide
 * state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class UI_Window_Facts : AJPWWindow
{
    public UITexture textureSkin;

    public UIWidget widgetLabelBG;
    public UILabel labelTitle;
    public UILabel labelFactDescription;

    public UITexture texturePhotoBG1;
    public UITexture texturePhotoBG2;
    public UITexture textureFactPic1;
    public UITexture textureFactPic2;
    public BoxCollider boxColliderPic1;
    public BoxCollider boxColliderPic2;
    public UI_Window_Facts_Carousel_Item carouselItemPic1;
    public UI_Window_Facts_Carousel_Item carouselItemPic2;

    public GameObject instructions;
    public GameObject groupPic01;
    public GameObject groupPic02;
    public GameObject tweenGroup;
    public GameObject loadingIcon1;
    public GameObject loadingIcon2;
    public GameObject loadingIconBackground;

    public UIButton buttonLeft;
    public UIButton buttonRight;
            
    [Header("Audio")]
    public CoreAudioSource factRollEnterSound;
    public CoreAudioSource factRollLeftSound; 
    /// <summary>
    /// True from TweenImage until OkToRotateImages; while set, TweenImage starts no new slide and
    /// MUpdate does not re-enable dragging.
    /// </summary>
    private bool inAnimation = false;
    private const string defaultBackgroundPath = "Facts/Backgrounds/Generic_Background";
    /// <summary>
    /// Static, so shared by all instances; Reset clears it, and while it is set MUpdate skips its
    /// drag re-enable.
    /// </summary>
    private static bool paused;
    /// <summary>
    /// Which photo slot is shown; TweenImage sets the two opposite each other, and ChangeImage,
    /// SetImageBlockAnimationsEnabled and BtnClicked_CloseFacts read them to pick a slot.
    /// </summary>
    private bool img1_isIn;
    private bool img2_isIn;

    /// <summary>
    /// Set by SetupFactsImages when the def lists more than one image; it swaps which drag handler
    /// each arrow button calls.
    /// </summary>
    private bool swipeDirectionInverted = false;

    public static UI_Window_Facts instance = null;

    private FactsDef _factsDef;

    private float picChangeTime = -5f;

    public float PicChangeTime
    {
        get
        {
            return picChangeTime;
        }
    }

    /// <summary>
    /// Photos loaded so far; ClearTextures unloads the textures held here and in factsList.
    /// </summary>
    private List<Texture2D> _factImages = new List<Texture2D>();

    protected override void OnOpen()
    {
        base.OnOpen();
        UI_HUD.instance.Loading(false);
        // The bit is only written when not already set, avoiding a redundant SetUserVar call.
        if (!UserInfo.Me.GetUserVarBit(_factsDef.userVarRef, _factsDef.userVarBit))
        {
            UserVarXtHandler.SetUserVar(_factsDef.userVarRef, _factsDef.userVarBit, true);
        }
    }

    /// <summary>
    /// Plays the forward tween but steps backward through the list: with slot 1 shown,
    /// TweenImage(false) plays groups 11 and 20 and marks slot 2 as in, so ChangeImage(false) puts
    /// the previous image and text page into slot 2.
    /// </summary>
    public void DragHandleRight()
    {
        TweenImage(!img1_isIn);
        ChangeImage(false);
    }

    /// <summary>
    /// Mirror of DragHandleRight: reversed tweens and a step forward through the list, into
    /// whichever slot TweenImage just marked as in.
    /// </summary>
    public void DragHandleLeft()
    {
        TweenImage(img1_isIn, false);
        ChangeImage(true);
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
        // A lost connection closes and deactivates the window; the listener is removed again in
        // MOnDisable.
        CoreMessageManager.AddListener("Network.OnSfsConnectionLost", LogoutHandler);

        // The second slot starts hidden; TweenImage turns it on before the first slide.
        if (groupPic02 != null)
            SharedUtils.SetActiveUI(groupPic02, false);

        if (instructions != null)
        {
            SharedUtils.SetActiveUI(instructions, false);
        }
        instance = this;
    }

    private void LogoutHandler(Message inMessage)
    {
        BtnClicked_CloseFacts();
        CoreSharedUtils.SetActive(gameObject, false);
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
        // Disabling unloads every loaded texture and resets the photo groups, so the window needs
        // Setup again before reuse.
        ClearTextures();
        CoreMessageManager.RemoveListener("Network.OnSfsConnectionLost", LogoutHandler);
        Reset();
        instance = null;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
    }

    /// <summary>
    /// Detaches textures from the widgets, unloads the entries of both _factImages and factsList,
    /// then empties the lists so nothing keeps pointing at unloaded textures.
    /// </summary>
    void ClearTextures()
    {
        if (textureFactPic1 != null)
        {
            textureFactPic1.mainTexture = null;
        }
        if (textureFactPic2 != null)
        {
            textureFactPic2.mainTexture = null;
        }
        if (textureSkin != null)
        {
            textureSkin.mainTexture = null;
        }
        for (int i = 0; i < _factImages.Count; ++i)
        {
            Resources.UnloadAsset(_factImages[i]);
        }
        if (factsList != null)
        {
            foreach (Texture2D t in factsList)
            {
                Resources.UnloadAsset(t);
            }
        }

        if (currentNode != null && currentNode.List != null)
            currentNode.List.Clear();
        if (_factImages != null)
            _factImages.Clear();
        if (factsList != null)
            factsList.Clear();
    }


    LinkedListNode<Texture2D> currentNode;
    LinkedList<Texture2D> factsList;
    LinkedList<string> facts;
    LinkedListNode<string> currentString;
    

    public override void MUpdate()
    {
        base.MUpdate();

        if (factsList != null && factsList.Count > 0)
            if (facts != null)
            {
                if (paused)
                {
                    return;
                }

                // Re-enables the drag items on mouse release once more than one photo is loaded
                // and no slide is running.
                if (factsList.Count > 1 && !inAnimation && Input.GetMouseButtonUp(0))
                {
                    SetImageBlockAnimationsEnabled(true);
                }
            }
    }

    public void Setup(string inFactsID, Transform inLoc)
    {
        // The list is cleared before the coroutine refills it; the def fetched next must exist,
        // because later lines read it without a null check.
        _factImages.Clear();

        //Pull values off of facts chart
        _factsDef = ChartDataObject<FactsDef, FactsChartData>.GetDefWithDefID(inFactsID);

        if (texturePhotoBG1 != null && texturePhotoBG2 != null && textureSkin != null)
        {
            texturePhotoBG1.color = _factsDef.imageBackgroundColor;
            texturePhotoBG2.color = _factsDef.imageBackgroundColor;
            textureSkin.color = _factsDef.backgroundColor;
            textureSkin.alpha = 1f;
        }

        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef analitic = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17464");
            AnalyticsManager.instance.AJEvent(analitic, _factsDef.defName);
        }

        GCR.instance.StartCoroutine(SetupFactsText());

        // With both cameras present, the open tween starts at the screen spot of inLoc, converted
        // from the player camera through the UI camera into tweenPos space; otherwise it starts at
        // the local origin. In both cases the scale starts at zero.
        if (PlayerCamera.instance != null && UICamera.mainCamera != null && tweenPos != null && tweenScale != null)
        {
            Vector3 p = NGUIMath.WorldToLocalPoint(inLoc.position, PlayerCamera.instance.CachedCamera, UICamera.mainCamera, tweenPos.transform);
            tweenPos.transform.localPosition = p;
            tweenPos.transform.localScale = CoreSharedUtils.Zero;
            tweenPos.from = p;
        }
        else if (tweenPos != null && tweenScale != null)
        {
            tweenPos.transform.localPosition = CoreSharedUtils.Zero;
            tweenPos.transform.localScale = CoreSharedUtils.Zero;
            tweenPos.from = CoreSharedUtils.Zero;
        }
    }

    IEnumerator SetupFactsText()
    {
        // The tween group stays hidden until the text, background and first photo are in place.
        SharedUtils.SetActiveUI(tweenGroup, false);
        
        if (labelTitle != null && labelFactDescription != null && widgetLabelBG != null)
        {
            labelTitle.text = LocalizationChartData.GetString(_factsDef.localizedNameID);
            labelFactDescription.text = LocalizationChartData.GetString(_factsDef.fact);
            widgetLabelBG.ResetAndUpdateAnchors();

            // The localized fact is split into pages on '&': 'A&B&C' gives three pages, while 'A'
            // gives one page, which is shown first.
            facts = new LinkedList<string>(labelFactDescription.text.Split('&'));

            currentString = facts.First;
            labelFactDescription.text = facts.First.Value;
            widgetLabelBG.ResetAndUpdateAnchors();

            if (textureSkin != null && _factsDef.backgroundBundleID != null && _factsDef.backgroundBundleID != string.Empty)
            {
                // Waits for the background bundle before moving on; the callback clears
                // mainTexture before assigning the loaded one.
                yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(_factsDef.backgroundBundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate (Texture2D loadedTexture) { textureSkin.mainTexture = null; textureSkin.mainTexture = loadedTexture; }));
            }

            if (_factsDef.imageBundleIDs.Count > 0 && _factsDef.imageBundleIDs[0] != null && _factsDef.imageBundleIDs[0] != string.Empty)
            {
                // Only the first image loads here; a null result leaves _factImages empty and the
                // first loading icon on.
                yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(_factsDef.imageBundleIDs[0], gameObject, BundleLoadType.LoadAsset, BundleQueue.UI,
                delegate (Texture2D loadedTexture)
                {
                    if (loadedTexture != null)
                    {
                        _factImages.Add(loadedTexture);

                        if (loadingIcon1 != null)
                        {
                            loadingIcon1.SetActive(false);
                        }
                    }
                }));
            }
            if (carouselItemPic1 != null)
            {
                carouselItemPic1.enabled = false;
            }
            // The collider of photo 1 is enabled only when that image arrived.
            if (_factImages.Count > 0)
            {
                if (boxColliderPic1 != null)
                    boxColliderPic1.enabled = true;
            }

            if (loadingIconBackground != null)
                loadingIconBackground.SetActive(false);

            //Last Step
            SharedUtils.SetActiveUI(tweenGroup, true);
            InitalizeGameObjectState();
        }
    }

    void InitalizeGameObjectState()
    {
        // With an image, factsList starts with just that one and SetupFactsImages loads the rest;
        // with none, the first photo group is hidden. img1_isIn is set in both cases, since slot 1
        // is the one shown.
        if (_factImages.Count > 0 && textureFactPic1 != null)
        {
            factsList = new LinkedList<Texture2D>(_factImages);
            currentNode = factsList.First;
            textureFactPic1.mainTexture = currentNode.Value;
            GCR.instance.StartCoroutine(SetupFactsImages());
        }
        else if (groupPic01 != null)
        {
            groupPic01.SetActive(false);
        }

        img1_isIn = true;
    }

    private IEnumerator SetupFactsImages()
    {
        List<Texture2D> tempFactImages = new List<Texture2D>();
        if (_factsDef.imageBundleIDs.Count > 1)
        {
            swipeDirectionInverted = true;

            // Loads images from index 1 on, each awaited before the next; empty IDs and null
            // results are skipped.
            for (int i = 1; i < _factsDef.imageBundleIDs.Count; ++i)
            {
                if (_factsDef.imageBundleIDs[i] != null && _factsDef.imageBundleIDs[i] != string.Empty)
                {
                    yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(_factsDef.imageBundleIDs[i], gameObject, BundleLoadType.LoadAsset, BundleQueue.UI,
                     delegate (Texture2D loadedTexture)
                     {
                         if (loadedTexture != null)
                         {
                             tempFactImages.Add(loadedTexture);
                             if (loadingIcon2 != null)
                             {
                                 loadingIcon2.SetActive(false);
                             }
                         }
                     }));
                }
            }
        }

        // Appended after the first image, so the list order follows the def's order minus skipped
        // entries.
        for (int i = 0; i < tempFactImages.Count; ++i)
        {
            Texture2D tex = tempFactImages[i];
            _factImages.Add(tex);
        }

        if (_factImages.Count > 1)
        {
            // Rebuilds factsList with all images and resets currentNode to the first; with a
            // single image, the list from InitalizeGameObjectState stays.
            factsList = new LinkedList<Texture2D>(_factImages);
            // Once the linked list owns the images, _factImages is emptied; later checks count
            // factsList.
            _factImages.Clear();
            currentNode = factsList.First;
            if (instructions != null)
            {
                if (_factsDef.imageBundleIDs.Count > 1)
                {
                    SharedUtils.SetActiveUI(instructions, true);
                }
                else
                {
                    SharedUtils.SetActiveUI(instructions, false);
                }

            }
        }

        if (carouselItemPic1 != null)
        {
            if (_factImages.Count == 1)
            {
                carouselItemPic1.enabled = false;
            }
            else
            {
                carouselItemPic1.enabled = true;
            }
        }
    }

    /// <summary>
    /// In picks the tween groups (10 and 21 when true, 11 and 20 when false), and forward plays
    /// them forward or in reverse. Slot 1 ends up shown exactly when In equals forward, and slot 2
    /// otherwise.
    /// </summary>
    void TweenImage(bool In, bool forward = true)
    {
        // A call during a slide starts no tween; it only refreshes the colliders and turns the
        // drag items off.
        if (inAnimation)
        {
            SetImageBlockAnimationsEnabled(false);
            return;
        }

        // Both photos stop taking clicks while sliding; SetImageBlockAnimationsEnabled turns the
        // shown one back on.
        if (boxColliderPic1 != null && boxColliderPic2 != null)
        {
            boxColliderPic1.enabled = false;
            boxColliderPic2.enabled = false;
        }

        if (groupPic02 != null)
            groupPic02.SetActive(true);

        //turn on sounds
        if (forward)
        {
            CoreAudioManager.PlayUISound(factRollEnterSound);
        }
        else
        {
            CoreAudioManager.PlayUISound(factRollLeftSound);
        }

        if (In)
        {
            UIUtils.PlayTweenGroup(gameObject, 10, forward);
            UIUtils.PlayTweenGroup(gameObject, 21, forward);
            img1_isIn = forward;
            img2_isIn = !forward;
        }
        else
        {
            UIUtils.PlayTweenGroup(gameObject, 11, forward);
            UIUtils.PlayTweenGroup(gameObject, 20, forward);
            img1_isIn = !forward;
            img2_isIn = forward;
        }

        inAnimation = true;
        SetImageBlockAnimationsEnabled(false);
    }

    public void OkToRotateImages()
    {
        // Drag items come back here only if the mouse is up; otherwise MUpdate re-enables them on
        // release.
        if (!Input.GetMouseButton(0))
        {
            SetImageBlockAnimationsEnabled(true);
        }

        inAnimation = false;
    }

    public bool GetInAnimation()
    {
        return inAnimation;
    }

    /// <summary>
    /// Always re-enables the collider of whichever slot is in; b only drives the drag items, which
    /// stay off with fewer than two images. When b is true, the hidden slot's texture is cleared.
    /// </summary>
    void SetImageBlockAnimationsEnabled(bool b)
    {
        if (img1_isIn && boxColliderPic1 != null)
        {
            boxColliderPic1.enabled = true;
        }

        if (img2_isIn && boxColliderPic2 != null)
        {
            boxColliderPic2.enabled = true;
        }

        if (carouselItemPic1 != null &&
            carouselItemPic2 != null)
        {
            if (factsList != null && factsList.Count > 1)
            {
                carouselItemPic1.enabled = b;
                carouselItemPic2.enabled = b;
            }
            else
            {
                carouselItemPic1.enabled = false;
                carouselItemPic2.enabled = false;
            }
        }

        if (b)
        {
            if (img1_isIn)
            {

                textureFactPic2.mainTexture = null;
            }
            else if (img2_isIn)
            {
                textureFactPic1.mainTexture = null;
            }
        }
    }

    /// <summary>
    /// Moves currentNode one step with wraparound and returns it: forward from the last node gives
    /// the first, backward from the first gives the last. Returns null before any images exist.
    /// </summary>
    LinkedListNode<Texture2D> GetNewNode(bool forward)
    {
        if (currentNode == null || factsList == null)
        {
            return null;
        }

        if (forward)
        {
            if (currentNode == factsList.Last)
                return currentNode = factsList.First;
            else
                return currentNode = currentNode.Next;
        }
        else
        {
            if (currentNode == factsList.First)
                return currentNode = factsList.Last;
            else
                return currentNode = currentNode.Previous;
        }
    }

    /// <summary>
    /// Same wraparound over the text pages; with no pages it returns a detached empty-string node,
    /// and with one page both directions return that page.
    /// </summary>
    LinkedListNode<string> GetNewString(bool forward)
    {
        if (facts == null)
        {
            return currentString = new LinkedListNode<string>(string.Empty);
        }
        if (forward)
        {
            if (currentString == facts.Last)
                return currentString = facts.First;
            else
                return currentString = currentString.Next;
        }
        else
        {
            if (currentString == facts.First)
                return currentString = facts.Last;
            else
                return currentString = currentString.Previous;
        }
    }

    /// <summary>
    /// After TweenImage only one slot flag is true, so image and text each move one step per call:
    /// with 3 images and 2 pages, three forward steps show image 1 with page 2.
    /// </summary>
    public void ChangeImage(bool forward = true)
    {
        if (img1_isIn)
        {
            LinkedListNode<Texture2D> node = GetNewNode(forward);
            if (node != null)
                if (textureFactPic1 != null)
                    textureFactPic1.mainTexture = node.Value;
            if (labelFactDescription != null)
                labelFactDescription.text = GetNewString(forward).Value;
            if (widgetLabelBG != null)
                widgetLabelBG.ResetAndUpdateAnchors();
        }

        if (img2_isIn)
        {
            LinkedListNode<Texture2D> node = GetNewNode(forward);
            if (node != null)
                if (textureFactPic2 != null)
                    textureFactPic2.mainTexture = node.Value;
            if (labelFactDescription != null)
                labelFactDescription.text = GetNewString(forward).Value;
            if (widgetLabelBG != null)
                widgetLabelBG.ResetAndUpdateAnchors();
        }
    }


    public void BtnClicked_CloseFacts()
    {

        GCR.instance.StopCoroutine(SetupFactsText());
        GCR.instance.StopCoroutine(SetupFactsImages());

        // Hides the group of the slot that is not shown before closing.
        if (img1_isIn && groupPic02 != null)
        {
            groupPic02.SetActive(false);
        }
        else if (groupPic01 != null)
        {
            groupPic01.SetActive(false);
        }

        Close();
    }

    public void Reset()
    {
        // Puts both photo groups back at a fixed local position and unpauses; MOnDisable calls
        // this.
        Vector3 groupVector3 = new Vector3(-2000f, 330, 0);
        if (groupPic01 != null && groupPic02 != null)
        {

            groupPic01.transform.localPosition = groupVector3;
            groupPic01.transform.localPosition = groupVector3;
            groupPic02.transform.localPosition = groupVector3;
            groupPic02.transform.localPosition = groupVector3;
        }

        paused = false;
    }

    public void BtnClicked_RightArrow()
    {
        // Both arrows stay disabled until EnableCarousel; with several images
        // swipeDirectionInverted is set, so the right arrow steps forward through the list.
        buttonLeft.isEnabled = false;
        buttonRight.isEnabled = false;
        if (swipeDirectionInverted)
            DragHandleLeft();
        else
            DragHandleRight();
    }

    public void BtnClicked_LeftArrow()
    {
        buttonLeft.isEnabled = false;
        buttonRight.isEnabled = false;
        if (swipeDirectionInverted)
            DragHandleRight();
        else
            DragHandleLeft();
    }

    public TweenPosition tweenPos;
    public TweenScale tweenScale;
    public void Scale()
    {
        // The label tween plays forward when photo 1 is about to scale up and in reverse when it
        // is about to scale down, so this check comes before photo 1 flips its state. Photo 2
        // toggles with no label move.
        if (carouselItemPic1.carouselItemScale != null)
        {
            if (carouselItemPic1.carouselItemScale.IsScaledUp)
            {
                _factLabelPositionTween.PlayReverse();
            }
            else
            {
                _factLabelPositionTween.PlayForward();
            }
            carouselItemPic1.carouselItemScale.ScaleHandler();
        }

        if (carouselItemPic2.carouselItemScale != null)
            carouselItemPic2.carouselItemScale.ScaleHandler();
    }

    public TweenPosition _factLabelPositionTween;


    public void EnableCarousel()
    {
        // Counterpart to the arrow handlers: re-enables both drag items and both arrows.
        carouselItemPic1.enabled = true;
        carouselItemPic2.enabled = true;
        buttonLeft.isEnabled = true;
        buttonRight.isEnabled = true;
    }
}
