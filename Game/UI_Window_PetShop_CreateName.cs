/*
 * Runs the window where a player builds a pet name from two name selectors, either to name a pet
 * being bought (CREATE) or to rename an existing pet (EDIT). Open sets the window's mode through
 * the window manager, and OnOpen passes that mode to Setup, which fills the price tag and shows
 * the objects for that mode. In CREATE mode the name is randomized or rebuilt once opening
 * completes. In EDIT mode, a coroutine tries to match the pet's current name in both selectors and
 * falls back to a random name. The purchase button saves the two selectors' IDs, then either hands
 * off to the pet shop's purchase or sends a rename request after checking cost and that the name
 * changed.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using ICSharpCode.SharpZipLib.GZip;
using System;
using FENSANOR.NGUI;

public class UI_Window_PetShop_CreateName : AJPWWindow
{
    #region Class Vars

    /// <summary>
    /// Set in OnOpen and cleared in OnClose, so it is null whenever the window is closed.
    /// </summary>
    public static UI_Window_PetShop_CreateName instance;

    /// <summary>
    /// The two selectors' names joined with no separator; it is rebuilt only by UpdateName.
    /// </summary>
    public string generatedName { get; private set; }

    /// <summary>
    /// Static so the chosen IDs can be read without a window instance; they are written only by
    /// BtnClicked_Purchase, in the order the current language uses.
    /// </summary>
    public static string name1 { get; private set; }
    public static string name2 { get; private set; }

    [Header("Generated Name")]
    public UILabel label_generatedName;

    [Header("Loading")]
    public GameObject groupInitialLoading;

    [Header("PriceTag")]
    public GameObject groupPriceTag;
    public UILabel labelPriceTag;
    public UISprite spriteCurrency;
    public UISprite spriteBG;
    public UIButton buttonNext;


    [Header("Change/Edit")]
    public UILabel labelTitle;

    /// <summary>
    /// Objects shown only in CREATE mode; Setup hides them in EDIT mode.
    /// </summary>
    public GameObject[] onIfCreate;
    public GameObject[] onIfEdit;

    [System.Serializable]
    public class NameGeneratorSelectors
    {
        public UI_SelectName nameSelector01;
        public UI_SelectName nameSelector02;
    }
    public NameGeneratorSelectors nameGenerator;

    [Header("Audio")]
    public CoreAudioSource nameGeneratorSelectSound;
    public CoreAudioSource nameGeneratorRandomSound;

    /// <summary>
    /// Counts OnFoundName calls during SetCurrentName; a value of 2 or more means both selectors
    /// reported a match.
    /// </summary>
    int _foundNameCount;
    #endregion

    #region Class Static Functions
    public static void Open(UI_Window_CreateAName.Mode inMode = UI_Window_CreateAName.Mode.CREATE)
    {
        // The callback ignores its window argument and fetches the window by name, then only sets
        // the mode if that lookup succeeds.
        System.Action<UI_Window_PetShop_CreateName> onOpenAjpwWindowAction = delegate (UI_Window_PetShop_CreateName window)
        {
            UI_Window_PetShop_CreateName namevVindow = AJPWWindowManager.GetWindow("UI_Window_PetShop_CreateName") as UI_Window_PetShop_CreateName;
            if (namevVindow != null)
                namevVindow.mode = inMode;
        };
        AJPWWindowManager.OpenWindow("UI_Window_PetShop_CreateName", onOpenAjpwWindowAction);
    }
    #endregion

    #region Virtual Functions
    protected override void OnOpen()
    {
        base.OnOpen();

        // Opens the gem currency display; OnClose closes a window named "UI_Popup_Currency".
        UI_Window_Currency.Open(CurrencyType.Gems, false);

        instance = this;

        // Setup receives whatever mode holds at this moment, so the mode must already be set when
        // OnOpen runs.
        Setup(mode);
    }

    public void Setup(UI_Window_CreateAName.Mode inMode)
    {
        mode = inMode;

        if (mode == UI_Window_CreateAName.Mode.CREATE)
        {
            if (UI_Window_PetShop.instance != null && UI_Window_PetShop.instance.purchasableDefSelected != null)
            {
                PurchasableDef purchasableDef = UI_Window_PetShop.instance.purchasableDefSelected;

                // In CREATE mode, the price tag is filled only when the pet shop is open and has a
                // selection; otherwise it keeps its previous contents.
                labelPriceTag.text = SharedUtils.FormatNumber(purchasableDef.GetCost());
                StoreManager.UpdatePriceTagColor(purchasableDef, spriteBG, labelPriceTag, this.gameObject);
                SharedUtils.SetCurrencyIcon(purchasableDef.CurrencyType, spriteCurrency);
            }
        }
        else
        {
            // Starts the attempt to pre-select the pet's existing name; that coroutine also hides
            // the loading group.
            StartCoroutine(SetCurrentName());

            labelTitle.text = LocalizationChartData.GetString("35443"); // Change Pet Name

            _changeNamePrice = GlobalChartData.GetIntWithDefID("35268");
            labelPriceTag.text = SharedUtils.FormatNumber(_changeNamePrice);
            // Renaming is paid in Sapphires; for example, a price of 100 with 80 Sapphires makes
            // this false, and BtnClicked_EditName will then show the can't-afford popup.
            _canAfford = _changeNamePrice <= UserInfo.Me.Sapphires;
            // Sets one colour pair for the price tag when affordable and another when not.
            if (_canAfford)
            {
                spriteBG.color = SharedUtils.SetColor(159f, 255f, 103f);
                labelPriceTag.color = SharedUtils.SetColor(35f, 116f, 46f);
            }
            else
            {
                spriteBG.color = SharedUtils.SetColor(221f, 96f, 71f);
                labelPriceTag.color = SharedUtils.SetColor(116f, 44f, 29f);
            }

            buttonNext.GetComponentInChildren<UILabel>().text = LocalizationChartData.GetString("35444"); // Done Editing

            if (UI_AvatarViewer.instance != null)
            {
                UI_AvatarViewer.instance.MoveToPetRename();
                // Turns the pet around its Y axis to face the avatar camera over 1 second.
                UI_AvatarViewer.instance.petParent.DOLookAt(UI_AvatarViewer.instance.avatarCamera.camera.transform.position, 1f, DG.Tweening.AxisConstraint.Y, Vector3.up);
            }

            if (UI_AvatarCustomizer.instance != null)
            {
                UI_AvatarCustomizer.instance.TweenButtonsOut(true, true);
            }
        }

        for (int i = 0; i < onIfCreate.Length; i++)
        {
            SharedUtils.SetActiveUI(onIfCreate[i].gameObject, inMode == UI_Window_CreateAName.Mode.CREATE);
        }
        for (int i = 0; i < onIfEdit.Length; i++)
        {
            SharedUtils.SetActiveUI(onIfEdit[i].gameObject, inMode == UI_Window_CreateAName.Mode.EDIT);
        }
    }

    public override void MUpdate()
    {
        // Keeps the next/done button inactive while the loading group is still shown.
        buttonNext.enabled = !groupInitialLoading.activeSelf;
    }

    protected override void OnOpenComplete()
    {
        base.OnOpenComplete();

        // In EDIT mode nothing happens here, because SetCurrentName handles the first name and
        // hides the loading group.
        if (mode == UI_Window_CreateAName.Mode.CREATE)
        {
            if (randomizeOnEnable)
            {
                // Invoke calls the method by its name after 0.5 seconds, so this string must match
                // RandomizeName.
                Invoke("RandomizeName", 0.5f);
            }
            else
            {
                UpdateName();
                SharedUtils.SetActiveUI(groupInitialLoading, false);
            }
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        instance = null;

        AJPWWindowManager.CloseWindow("UI_Popup_Currency", true);

        // Only EDIT mode moved the viewer to the rename position, so only EDIT mode moves it back;
        // the customizer buttons are restored in either mode.
        if (mode == UI_Window_CreateAName.Mode.EDIT && UI_AvatarViewer.instance != null)
        {
            UI_AvatarViewer.instance.MoveToPet();
        }

        if (UI_AvatarCustomizer.instance != null)
        {
            UI_AvatarCustomizer.instance.TweenButtonsOut(false, true);
        }
    }
    #endregion

    #region Class Functions

    public void UpdateSecondBarrelLabelsWithGender(bool inFemale)
    {
        nameGenerator.nameSelector02.UpdateLabelsWithGender(inFemale);
    }

    public void UpdateName()
    {
        // For example, selections "Sun" and "ny" give "Sunny".
        generatedName = nameGenerator.nameSelector01.selectedName + nameGenerator.nameSelector02.selectedName;
        label_generatedName.text = generatedName;
        UIUtils.PlayTweenGroup(gameObject, 8, true, true);
        CoreAudioManager.PlayUISound(nameGeneratorSelectSound);
    }

    public void RandomizeName()
    {
        SharedUtils.SetActiveUI(groupInitialLoading, false);
        nameGenerator.nameSelector01.SelectRandomName();
        nameGenerator.nameSelector02.SelectRandomName();
        CoreAudioManager.PlayUISound(nameGeneratorRandomSound);
        // After the first randomization, later CREATE openings of this same instance take the
        // UpdateName path in OnOpenComplete.
        randomizeOnEnable = false;
    }

    public void BtnClicked_Purchase()
    {
        // In a reversed-order language the selectors are swapped, so name1 comes from the second
        // selector and name2 from the first.
        name1 = AvatarNameUtils.IsCurrentLanguageReversed()
            ? nameGenerator.nameSelector02.localizedID
            : nameGenerator.nameSelector01.localizedID;

        name2 = AvatarNameUtils.IsCurrentLanguageReversed()
            ? nameGenerator.nameSelector01.localizedID
            : nameGenerator.nameSelector02.localizedID;

        if (mode == UI_Window_CreateAName.Mode.CREATE)
        {
            UI_Window_PetShop.instance.BtnClicked_Purchase();
        }
        else
        {
            BtnClicked_EditName();
        }
    }

    public void OnFoundName() { _foundNameCount++; }
    #endregion

    public UI_Window_CreateAName.Mode mode;

    public bool randomizeOnEnable = true;

    int _changeNamePrice;
    bool _canAfford;

    public void BtnClicked_EditName()
    {
        if (!_canAfford)
        {
            SharedUtils.ShowCantAffordPopup(_changeNamePrice, CurrencyType.Sapphires, "35443", false);
        }
        else
        {
            // Compares the joined name with the pet's current localized name; an unchanged name
            // gets an OK popup instead of a rename request.
            if (generatedName == UI_AvatarViewer.instance.spawnedPetAvatar.petInfo.LocalizedName)
            {
                AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("36707"), string.Empty, null);
            }
            else
            {
                // These locals hide the static name1 and name2 and use the same reversed-language
                // swap as BtnClicked_Purchase.
                string name1 = AvatarNameUtils.IsCurrentLanguageReversed()
                    ? nameGenerator.nameSelector02.localizedID
                    : nameGenerator.nameSelector01.localizedID;

                string name2 = AvatarNameUtils.IsCurrentLanguageReversed()
                    ? nameGenerator.nameSelector01.localizedID
                    : nameGenerator.nameSelector02.localizedID;

                PetXtHandler.RequestPetRename(UI_AvatarViewer.instance.spawnedPetAvatar.petInfo.invId, name1, name2);

                // Closing before the particle popup opens runs OnClose, which returns the viewer
                // to the pet view.
                Close();

                UI_Popup_Particles.Open(UI_Popup_Particles.Style.Stars);
            }
        }
    }

    private IEnumerator SetCurrentName()
    {
        // The counter is reset before any matching runs, so only matches from this call are
        // counted.
        _foundNameCount = 0;
        // Waits one frame before reading the avatar viewer's spawned pet and using the selectors.
        yield return null;
        String petName = UI_AvatarViewer.instance.spawnedPetAvatar.petInfo.LocalizedName;
        nameGenerator.nameSelector01.SelectNameByString(petName);
        nameGenerator.nameSelector02.SelectNameByString(petName);

        SharedUtils.SetActiveUI(groupInitialLoading, false);
        // Keeps the pet's existing name only when both selectors matched; if either did not match,
        // a random name is picked instead.
        if (_foundNameCount >= 2)
        {
            UpdateName();
        }
        else
        {
            RandomizeName();
        }
    }
}
