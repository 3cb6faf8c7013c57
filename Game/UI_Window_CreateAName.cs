/*
 * Drives the avatar name picker built from three name selectors. It has a create mode used during
 * avatar creation and an edit mode that renames the current avatar for a sapphire price. Open sets
 * the mode in the window-load callback, and OnOpenComplete passes it to Setup, which toggles
 * mode-specific objects and either randomizes the name or loads the current one. In edit mode,
 * SetCurrentName counts OnFoundName calls to decide whether the loaded name is kept. BtnClicked_OK
 * hands the name and three localization IDs to OnNameSelected, while BtnClicked_EditName sends a
 * rename request if the price is affordable and the name differs.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using FENSANOR.NGUI;

public class UI_Window_CreateAName : AJPWWindow
{
    /// <summary>
    /// Set only in OnOpen and cleared in OnClose and MOnDestroy.
    /// </summary>
    public static UI_Window_CreateAName instance;
    [Serializable]
    public class NameGeneratorSelectors
    {
        public UI_SelectName nameSelector01;
        public UI_SelectName nameSelector02;
        public UI_SelectName nameSelector03;
    }
    public NameGeneratorSelectors nameGenerator;
    public string generatedName;
    public UILabel labelGeneratedName;
    public UIButton buttonPurchase;
    public UIButton buttonPlay;

    public GameObject groupInitialLoading;

    public enum Mode
    {
        CREATE = 1,
        EDIT = 2
    }
    public Mode mode;
    [Header("Audio")]
    public CoreAudioSource nameGeneratorSelectSound;
    public CoreAudioSource nameGeneratorRandomSound;

    public UILabel labelTitle;
    public GameObject[] onIfCreate;
    public GameObject[] onIfEdit;

    /// <summary>
    /// Number of valid names found by the name selectors.
    ///  This is used to determine whether the initial generated name should be randomized.
    /// </summary>
    private int _foundNameCount;

    /// <summary>
    /// The price of changing a name to be displayed in the CURRENCY units
    /// </summary>
    private int _changeNamePrice;

    /// <summary>
    /// Price label
    /// </summary>
    public UILabel labelPriceTag;

    public UISprite spritePriceTagCurrency;

    /// <summary>
    /// Price tag container used to tint red when we don't have enough currency
    /// </summary>
    public UISprite spritePriceTag;

    private bool _canAfford;
    public Transform groupScaleIfEdit;


    public Action<string, string, string, string> OnNameSelected = null;

    public bool randomizeOnEnable = true;
    public static void Open(Mode inMode = Mode.CREATE)
    {
        // Looks the window up by name and sets its mode, which OnOpenComplete then passes to
        // Setup.
        Action<AJPWWindow> callBack = (window) =>
        {
            UI_Window_CreateAName instance = AJPWWindowManager.GetWindow("UI_Window_CreateAName") as UI_Window_CreateAName;
            instance.mode = inMode;
        };

        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_CreateAName", callBack));
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        instance = this;

        AJPWWindowManager.CloseWindow("UI_Popup_Currency");

    }

    public void Setup(Mode inMode)
    {
        mode = inMode;

        // Each listed object is shown only in its own mode. An object placed in both arrays ends
        // up following onIfEdit, because that loop runs last.
        for (int i = 0; i < onIfCreate.Length; i++)
        {
            SharedUtils.SetActiveUI(onIfCreate[i].gameObject, inMode == Mode.CREATE);
        }

        for (int i = 0; i < onIfEdit.Length; i++)
        {
            SharedUtils.SetActiveUI(onIfEdit[i].gameObject, inMode == Mode.EDIT);
        }

        if (inMode == Mode.CREATE)
        {
            // When the flag is set, a placeholder shows and RandomizeName runs 0.5 s later through
            // name-based Invoke. RandomizeName clears the flag and BtnClicked_OK sets it again.
            if (randomizeOnEnable)
            {
                labelGeneratedName.text = "...";
                Invoke("RandomizeName", 0.5f);
            }
            else
            {
                UpdateName();
                SharedUtils.SetActiveUI(groupInitialLoading, false);
            }
            buttonPlay.isEnabled = false;
            buttonPurchase.isEnabled = false;
            // Both confirm buttons stay disabled for 1.5 s, then EnableNextButton turns them on.
            Invoke("EnableNextButton", 1.5f);

            if (UI_Window_AvatarCreate.instance != null)
            {
                // The visible confirm button follows the avatar creator's mode: Purchase shows
                // buttonPurchase and AccountCreation shows buttonPlay.
                SharedUtils.SetActiveUI(buttonPurchase.gameObject, UI_Window_AvatarCreate.instance.selectionMode.mode == UI_Window_AvatarCreate.SelectionMode.Mode.Purchase);
                SharedUtils.SetActiveUI(buttonPlay.gameObject, UI_Window_AvatarCreate.instance.selectionMode.mode == UI_Window_AvatarCreate.SelectionMode.Mode.AccountCreation);
                UI_Window_AvatarCreate.instance.HideUI(true, false);
            }

            if (UI_Window_Account_Register.instance != null)
            {
                UI_Window_Account_Register.instance.Close();
            }
        }
        else
        {
            StartCoroutine(SetCurrentName());
            groupScaleIfEdit.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            UI_Window_Currency.Open(CurrencyType.Gems, false);


            // The price defaults to 0 when the chart row is missing. _canAfford is computed once
            // here and later read by BtnClicked_EditName. Because the test is <=, a price of 50
            // with exactly 50 sapphires counts as affordable.
            _changeNamePrice = GlobalChartData.GetIntWithDefID("35268", 0);
            labelPriceTag.text = _changeNamePrice.ToString();

            SharedUtils.SetCurrencyIcon(CurrencyType.Sapphires, spritePriceTagCurrency, 140);

            labelTitle.text = LocalizationChartData.GetString("35443"); //Change name

            _canAfford = _changeNamePrice <= UserInfo.Me.Sapphires;
            if (_canAfford)
            {
                // Green tint when affordable, red otherwise.
                spritePriceTag.color = SharedUtils.SetColor(159f, 255f, 103f);
                labelPriceTag.color = SharedUtils.SetColor(35f, 116f, 46f);
            }
            else
            {
                spritePriceTag.color = SharedUtils.SetColor(221f, 96f, 71f);
                labelPriceTag.color = SharedUtils.SetColor(116f, 44f, 29f);
            }
        }
    }

    void EnableNextButton()
    {
        buttonPlay.isEnabled = true;
        buttonPurchase.isEnabled = true;
    }

    protected override void OnOpenComplete()
    {
        base.OnOpenComplete();
        Setup(mode);
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (UI_Window_AvatarCreate.instance != null)
        {
            UI_Window_AvatarCreate.instance.TweenLogInOut(true);
        }

        // Closes the surrounding creation windows. The parent email and username windows also have
        // their static instances cleared after closing.
        AJPWWindowManager.CloseWindow("UI_Window_CreateUsername");
        if (UI_Window_ParentEmail.instance != null)
        {
            UI_Window_ParentEmail.instance.Close();
            UI_Window_ParentEmail.instance = null;
        }

        if (UI_Window_CreateUsername.instance != null)
        {
            UI_Window_CreateUsername.instance.Close();
            UI_Window_CreateUsername.instance = null;
        }

        if (UI_Window_AvatarCreate.instance != null)
        {
            UI_Window_AvatarCreate.instance.HideUI(false, true);
        }

        if (UI_Window_Account_Register.instance != null)
        {
            UI_Window_Account_Register.instance.Close();
        }


        AJPWWindowManager.CloseWindow("UI_Popup_Currency");
        instance = null;
    }
    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
    }

    public void UpdateThirdBarrelLabelsWithGender(bool inFemale)
    {
        nameGenerator.nameSelector03.UpdateLabelsWithGender(inFemale);
    }

    public void UpdateName()
    {
        if (!groupInitialLoading.activeSelf)
        {
            // Nothing changes while the loading group is active. The first two parts are joined
            // with a space and the third is appended directly, so "Big", "Happy" and "Fox" give
            // "Big HappyFox".
            generatedName = nameGenerator.nameSelector01.selectedName + " " + nameGenerator.nameSelector02.selectedName + nameGenerator.nameSelector03.selectedName;
            labelGeneratedName.text = generatedName;
            // The label pops from 0.9 to 1.1 scale over 0.5 s using the UI manager's squiggle
            // ease.
            labelGeneratedName.transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.5f).ChangeStartValue(new Vector3(0.9f, 0.9f, 1f)).SetEase(GameUIManager.instance.squiggle);
            CoreAudioManager.PlayUISound(nameGeneratorSelectSound);
        }
    }

    public void RandomizeName()
    {
        // Hides the loading group before the selectors change, so an UpdateName call made
        // meanwhile passes its activeSelf check.
        SharedUtils.SetActiveUI(groupInitialLoading, false);
        nameGenerator.nameSelector01.SelectRandomName();
        nameGenerator.nameSelector02.SelectRandomName();
        nameGenerator.nameSelector03.SelectRandomName();
        CoreAudioManager.PlayUISound(nameGeneratorRandomSound);
        randomizeOnEnable = false;
    }

    public void BtnClicked_OK()
    {
        buttonPlay.isEnabled = false;
        buttonPurchase.isEnabled = false;

        if (UI_Window_AvatarSwitch.instance != null)
        {
            AJPWWindowManager.CloseWindow("UI_Window_AvatarSwitch");
        }

        if (OnNameSelected != null)
        {
            string locID01 = nameGenerator.nameSelector01.localizedID;
            // When AvatarNameUtils reports a reversed language, the second and third IDs are
            // swapped before being passed on. The first ID is never swapped.
            string locID02 = AvatarNameUtils.IsCurrentLanguageReversed() ? nameGenerator.nameSelector03.localizedID : nameGenerator.nameSelector02.localizedID;
            string locID03 = AvatarNameUtils.IsCurrentLanguageReversed() ? nameGenerator.nameSelector02.localizedID : nameGenerator.nameSelector03.localizedID;
            OnNameSelected.Invoke(generatedName, locID01, locID02, locID03);
        }

        // Re-armed so the next create-mode Setup randomizes again.
        randomizeOnEnable = true;
        Close();
    }

    public void BtnClicked_Back()
    {
        if (UI_Window_AvatarCreate.instance != null && UI_Window_AvatarCreate.instance.selectionMode.mode != UI_Window_AvatarCreate.SelectionMode.Mode.AccountCreation)
        {
            // Outside account creation, backing out reopens the gem currency popup.
            UI_Window_Currency.Open(CurrencyType.Gems, false);
        }
        Close();
    }

    IEnumerator SetCurrentName()
    {
        // The counter is reset before the one-frame wait. Unless the three selectors produce three
        // or more OnFoundName calls, the name falls back to a random one; two matches, for
        // example, lead to RandomizeName.
        _foundNameCount = 0;
        yield return null;//The yield is important since the name data needs to get initialized.
        string avatarName = UI_AvatarViewer.instance.spawnedAvatar.avatarInfo.LocalizedName;
        nameGenerator.nameSelector01.SelectNameByString(avatarName);
        nameGenerator.nameSelector02.SelectNameByString(avatarName);
        nameGenerator.nameSelector03.SelectNameByString(avatarName);
        SharedUtils.SetActiveUI(groupInitialLoading, false);

        if (_foundNameCount >= 3)
        {
            UpdateName();
        }
        else
        {
            RandomizeName();
        }
    }

    public void BtnClicked_EditName()
    {
        if (_canAfford)
        {
            // A name identical to the current one shows a popup instead of sending a request.
            if (generatedName == UI_AvatarViewer.instance.spawnedAvatar.avatarInfo.LocalizedName)
            {
                AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("35563"), string.Empty);
                return;
            }
            string locID01 = nameGenerator.nameSelector01.localizedID;
            string locID02 = AvatarNameUtils.IsCurrentLanguageReversed() ? nameGenerator.nameSelector03.localizedID : nameGenerator.nameSelector02.localizedID;
            string locID03 = AvatarNameUtils.IsCurrentLanguageReversed() ? nameGenerator.nameSelector02.localizedID : nameGenerator.nameSelector03.localizedID;
            // The window closes and the stars popup opens straight after sending, without waiting
            // for a reply.
            AvatarXtHandler.RequestAvatarRename(UI_AvatarViewer.instance.spawnedAvatar.avatarInfo.invId, locID01, locID02, locID03);
            Close();
            UI_Popup_Particles.Open(UI_Popup_Particles.Style.Stars);
        }
        else
        {
            // When the price is not affordable, the shared can't-afford popup opens for the
            // sapphire cost.
            SharedUtils.ShowCantAffordPopup(_changeNamePrice, CurrencyType.Sapphires, "35443");
        }


    }

    public void OnFoundName()
    {
        _foundNameCount++;
    }
}
