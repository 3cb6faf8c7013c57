/*
 * Runs the pet-shop customization window, which edits the colours and eyes of the pet spawned by
 * the open pet shop and blocks moving on when the player can't afford that pet. Every setter
 * writes to the shop's spawned pet info and then calls ApplyChangesToRegisteredActors, so the
 * displayed pet updates right away. OnOpen works out affordability once and, if short, shows how
 * much currency is missing. A coroutine waits until the pet info exists before loading the colour
 * wheels. Two tabs switch between the colour group and the eye group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class UI_Window_PetShop_Customize : AJPWWindow, IWheelCustomizer
{
    public static UI_Window_PetShop_Customize instance = null;

    #region Class Vars

    public enum TabMenu
    {
        COLOR,
        EYES,
    }

    /// <summary>
    /// Returns null whenever the pet shop is closed or has not spawned a pet yet; SetColors waits
    /// on this.
    /// </summary>
    public PetInfo petInfo
    {
        get
        {
            if (UI_Window_PetShop.instance != null)
                return UI_Window_PetShop.instance.spawnedPetInfo;
            return null;
        }
    }
    // The colour wheels of its layout read and set the shop's pet.
    ActorInfo IWheelCustomizer.avatarInfo { get { return petInfo; } }
    void IWheelCustomizer.SetPatternColor(ColorDef inColor) { petInfo.colorPatternDefID = inColor.defID; petInfo.ApplyChangesToRegisteredActors(); }
    void IWheelCustomizer.SetPattern(string inID) { petInfo.patternDefID = inID; petInfo.ApplyChangesToRegisteredActors(); }
    /// <summary>
    /// The selected tab is raised by this offset and the other tab is reset to zero.
    /// </summary>
    Vector3 selectedTabOffset = new Vector3(0, 20, 0);

    PurchasableDef _petPurchasableDef;

    [Header("Tabs")]
    public GameObject tabColor;
    public GameObject tabColorUnselected;
    public GameObject tabEyes;
    public GameObject tabEyesUnselected;
    public GameObject groupEyes;
    public GameObject groupColors;

    [Header("ColorWheels")]
    float m_setRecursivelyTimer;
    public UIColorWheel colorWheel_Color1;
    public UIColorWheel colorWheel_Color2;
    public UIColorWheel colorWheel_Eyes;
    public UIPetEyeWheel petEyeWheel;

    [Header("CantAfford")]
    public GameObject groupCantAfford;
    bool _canAfford;
    public UILabel labelCantAfford;
    #endregion

    #region Virtual Functions
    public override void MAwake()
    {
        base.MAwake();
        // Starts on the colour tab each time the window awakes.
        BtnClicked_TabColor();
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        instance = this;

        // Requires the pet shop to be open with a spawned pet; the cast yields null if the pet's
        // def is not a PurchasableDef.
        _petPurchasableDef = UI_Window_PetShop.instance.spawnedPetInfo.def as PurchasableDef;
        _canAfford = UserInfo.Me.CanAfford(_petPurchasableDef);

        if (!_canAfford)
        {
            string cost;
            int cur;
            if (_petPurchasableDef.CurrencyType == CurrencyType.Gems)
            {
                cost = "20462"; // Gems
                // The shortfall: for example, a cost of 50 gems with 30 owned gives 20.
                cur = _petPurchasableDef.GetCost() - UserInfo.Me.Gems;
            }
            else
            {
                cost = "20461"; // Sapphires
                cur = _petPurchasableDef.GetCost() - UserInfo.Me.Sapphires;
            }
            // Fills the message with the shortfall, the currency name and the pet's name.
            labelCantAfford.text = LocalizationChartData.Format("39072", cur, LocalizationChartData.GetString(cost),
                LocalizationChartData.GetString(_petPurchasableDef.localizedNameID));
        }

        SharedUtils.SetActiveUI(groupCantAfford, !_canAfford);

        StartCoroutine(SetColors());
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        instance = null;
    }

    IEnumerator SetColors()
    {
        // Polls once per frame until the shop's spawned pet info is available.
        while (petInfo == null)
            yield return null;

        colorWheel_Color1.SelectedColor = ColorChartData.GetDefWithDefID(petInfo.colorBody1DefID);
        colorWheel_Color2.SelectedColor = ColorChartData.GetDefWithDefID(petInfo.colorBody2DefID);
        colorWheel_Eyes.SelectedColor = ColorChartData.GetDefWithDefID(petInfo.colorEyeDefID);
    }

    protected override void OnClose()
    {
        base.OnClose();

        instance = null;

        UITweener animatedTween = groupCantAfford.GetComponentInChildren<UITweener>();
        // Reverses the can't-afford group's tween, if it has one, as the window closes.
        if (animatedTween)
        {
            animatedTween.PlayReverse();
        }
    }
    #endregion

    #region Class Functions
    public void BtnClicked_TabColor() { SetTab(TabMenu.COLOR); }
    public void BtnClicked_TabEyes() { SetTab(TabMenu.EYES); }

    void SetTab(TabMenu inTab)
    {
        // Each tab's "unselected" art shows only while the other tab is active.
        SharedUtils.SetActiveUI(tabColorUnselected, inTab == TabMenu.EYES);
        SharedUtils.SetActiveUI(tabEyesUnselected, inTab == TabMenu.COLOR);

        SharedUtils.SetActiveUI(groupColors, inTab == TabMenu.COLOR);
        SharedUtils.SetActiveUI(groupEyes, inTab == TabMenu.EYES);

        if (inTab == TabMenu.COLOR)
        {
            tabEyes.transform.localPosition = CoreSharedUtils.Zero;
            tabColor.transform.localPosition = selectedTabOffset;
        }
        else if (inTab == TabMenu.EYES)
        {
            tabEyes.transform.localPosition = selectedTabOffset;
            tabColor.transform.localPosition = CoreSharedUtils.Zero;
        }
    }

    public void SetBodyColor1(ColorDef inColor)
    {
        UI_Window_PetShop.instance.spawnedPetInfo.colorBody1DefID = inColor.defID;
        petInfo.ApplyChangesToRegisteredActors();
    }

    public void SetBodyColor2(ColorDef inColor)
    {
        UI_Window_PetShop.instance.spawnedPetInfo.colorBody2DefID = inColor.defID;
        petInfo.ApplyChangesToRegisteredActors();
    }

    public void SetEyeColor(ColorDef inColor)
    {
        UI_Window_PetShop.instance.spawnedPetInfo.colorEyeDefID = inColor.defID;
        petInfo.ApplyChangesToRegisteredActors();
        // The eye wheel is optional and gets refreshed only when it is assigned.
        if (petEyeWheel != null) petEyeWheel.UpdateEyeColorsInUI();
    }

    public void SetEyes(string inDefID)
    {
        // Stays null if inDefID is not in the pet eye list, so an unknown ID clears the pet's eye
        // setting.
        string eyeDefID = null;
        List<AvatarEyeDef> petEyes = AvatarEyeChartData.instance.PetUserEyeList;
        for (int i = 0; i < petEyes.Count; i++)
        {
            if (petEyes[i].defID == inDefID)
            {
                eyeDefID = petEyes[i].defID;
                break;
            }
        }
        petInfo.eyeDefID = eyeDefID;
        petInfo.ApplyChangesToRegisteredActors();
    }

    public void CloseColorWheels()
    {
        colorWheel_Color1.CloseRingMenu();
        colorWheel_Color2.CloseRingMenu();
        colorWheel_Eyes.CloseRingMenu();
    }

    public void BtnClicked_Next()
    {
        if (!_canAfford)
        {
            // Shows the can't-afford popup instead of continuing to the shop's next step.
            ShowCantAfford();
            return;
        }

        UI_Window_PetShop.instance.BtnClicked_Next();
    }

    public void BtnClicked_CantAfford()
    {
        ShowCantAfford();
    }

    void ShowCantAfford()
    {
        // Does nothing when the pet is affordable.
        if (!_canAfford)
        {
            SharedUtils.ShowCantAffordPopup(_petPurchasableDef.GetCost(), _petPurchasableDef.CurrencyType, _petPurchasableDef.localizedNameID, false);
        }
    }
    #endregion
}
