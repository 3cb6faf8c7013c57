/*
 * Shows one treasure hunt before it starts and sends the start request. The Setup override stores
 * the def in the inherited _treasureHuntDef, sets the required-avatar icon and picks which go
 * button shows. It also starts one coroutine per prize slot and one for the hunt title image. Each
 * slot coroutine picks a def from its prize chest, writes the label and loads a model into the
 * slot's parent. Enabling or closing the window destroys the first model under each slot,
 * disabling drops the texture references, and the go buttons either start the hunt with a matching
 * avatar or open the required-avatar popup.
 */
using FENSANOR.NGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Window_TreasureHunt_Start : UI_Window_TreasureHuntCreate
{
    [Header("References")]
    public UILabel labelHuntName;
    public UITexture textureHuntName;
    public GameObject groupButtonCanGo;
    public GameObject groupButtonCantGo;
    public UITexture textureRequiredAnimalHead;
    public Transform requiredAvatarGroup;
    public Transform unknownItemGroup;
    public GameObject groupLoading;
    /// <summary>
    /// Setup reads indexes 0 to 2, so at least three slots must be assigned; index 1 is the middle
    /// prize.
    /// </summary>
    public List<Slot> slots = new List<Slot>();

    /// <summary>
    /// Serializable so each slot's model parent, label, spinner and texture can be assigned in the
    /// Inspector.
    /// </summary>
    [Serializable]
    public class Slot
    {
        public Transform modelParent;
        public UILabel label;
        public GameObject groupLoading;
        public UITexture texture;
    }



    #region System

    /// <summary>
    /// Drops the title, required-avatar and slot texture references so the hidden window keeps none
    /// of them.
    /// </summary>
    public override void MOnDisable()
    {
        base.MOnDisable();
        if (textureHuntName.mainTexture != null)
        {
            textureHuntName.mainTexture = null;
        }
        if (textureRequiredAnimalHead.mainTexture != null)
        {
            textureRequiredAnimalHead.mainTexture = null;
        }
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i] != null)
            {
                if (slots[i].texture.mainTexture != null)
                {
                    slots[i].texture.mainTexture = null;
                }
            }
        }
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
        // Destroys only the first child of each model parent; any further children stay.
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i] != null)
            {
                if (slots[i].modelParent != null)
                {
                    if (slots[i].modelParent.childCount > 0)
                    {
                        UnityEngine.Object.Destroy(slots[i].modelParent.GetChild(0).gameObject);
                    }
                }
            }
        }

        SingletonManagerBase<AudioManager>.instance.PlaySound("21094");
		Loading (false);
    }

    /// <summary>
    /// Shows the loading group, then starts the hunt by inventory id with the first avatar in the
    /// user's list whose defID is allowed. If no avatar matches or the def is null, no request is
    /// sent and the loading group stays visible.
    /// </summary>
    public void BtnClicked_StartHunt()
    {
        Loading(true);
        if (_treasureHuntDef != null)
        {
            SingletonManagerBase<AudioManager>.instance.PlaySound("17929");
            for (int r = 0; r < UserInfo.Me.User.AvatarList.Count; r++)
            {
                AvatarInfo avatarInfo = UserInfo.Me.User.AvatarList[r];
                if (_treasureHuntDef.allowedAvatars.Contains(avatarInfo.defID))
                {
                    TreasureHuntHandler.StartTreasureHunt(_treasureHuntDef.defID, avatarInfo.invId);
                    break;
                }
            }
        }
        else
        {
            Dbg.LogError("TreasureHunt Def is NULL");
        }
    }

    /// <summary>
    /// Removes itself first, so it runs once per registration, then starts the hunt with whichever
    /// avatar is now current.
    /// </summary>
    private void AvatarSwitchHandler(IMessage msg)
    {
        MessageDispatcher.RemoveListener("Network.as", this.AvatarSwitchHandler);
        TreasureHuntHandler.StartTreasureHunt(_treasureHuntDef.defID, UserInfo.Me.User.CurrentAvInfo.invId);
    }

    /// <summary>
    /// The popup's open callback hides the loading group again.
    /// </summary>
    public void BtnClicked_StartHunt_CantGo()
    {        
        Loading(true);
        WindowManager.OpenWindow("UI_Popup_RequiredAvatar", OnRequiredPopupDownloaded);
    }

    private void OnRequiredPopupDownloaded(UIWindow inWindow)
    {
		Loading (false);
        // Fetched by name because the callback's window argument is not used.
        UI_Popup_RequiredAvatar window = WindowManager.GetWindow("UI_Popup_RequiredAvatar") as UI_Popup_RequiredAvatar;
        window.Setup(_treasureHuntDef, null, string.Empty);
    }
    #endregion

    /// <summary>
    /// Assumes _thDef is not null. The required-avatar head is shown only for exactly one allowed
    /// avatar; with several it is hidden, and with none its state is left as it was. The two go
    /// groups are mutually exclusive and follow HasAvatarOfAnyType. Prizes, title text and title
    /// image are set only when the prize lists more than two chests; otherwise they keep what they
    /// showed before.
    /// </summary>
    public override void Setup(TreasureHuntDef _thDef)
    {
        _treasureHuntDef = _thDef;

        if (_thDef.allowedAvatars.Count == 1)
        {
            GCR.instance.StartCoroutine(SetAvatarIcon(textureRequiredAnimalHead, _thDef.allowedAvatars[0]));
            SharedUtils.SetActive(requiredAvatarGroup, true);
        }
        else if (_thDef.allowedAvatars.Count > 1)
        {
            SharedUtils.SetActive(requiredAvatarGroup, false);
        }

        bool goButtonEnabled = UserInfo.Me.HasAvatarOfAnyType(_thDef.allowedAvatars); 

        SharedUtils.SetActive(groupButtonCanGo, goButtonEnabled);
        SharedUtils.SetActive(groupButtonCantGo, !goButtonEnabled);

        PrizeDef tgDef = PrizeChartData.GetDefWithDefID(_thDef.prizeRef);
        // Only the first three chests are shown; chest 1 goes to the middle slot, which alone may
        // show the unknown-item group.
        if (tgDef.prizeChestRefArray.Count > 2)
        {
            PrizeChestDef pcdef1 = PrizeChestChartData.GetDefWithDefID(tgDef.prizeChestRefArray[0]);
            PrizeChestDef pcdef2 = PrizeChestChartData.GetDefWithDefID(tgDef.prizeChestRefArray[1]);
            PrizeChestDef pcdef3 = PrizeChestChartData.GetDefWithDefID(tgDef.prizeChestRefArray[2]);

            StartCoroutine(GetPrizeGameObjectFromPrizeChestDef(pcdef1, slots[0].modelParent, slots[0].groupLoading, slots[0].label, slots[0].texture,false));
            StartCoroutine(GetPrizeGameObjectFromPrizeChestDef(pcdef2, slots[1].modelParent, slots[1].groupLoading, slots[1].label, slots[1].texture,true));
            StartCoroutine(GetPrizeGameObjectFromPrizeChestDef(pcdef3, slots[2].modelParent, slots[2].groupLoading, slots[2].label, slots[2].texture,false));

            labelHuntName.text = LocalizationChartData.GetString(_thDef.localizedNameID);
            StartCoroutine(GetTreasureHuntImage(_thDef));
        }
    }

    /// <summary>
    /// Loads the first animation bundle id as a Texture; the callback applies it and sizes the
    /// widget to the texture's width and height.
    /// </summary>
    private IEnumerator GetTreasureHuntImage(TreasureHuntDef _jDef)
    {
        System.Action<Texture> callback = delegate(Texture loadedAsset)
        {
            textureHuntName.mainTexture = loadedAsset;
            textureHuntName.width = loadedAsset.width;
            textureHuntName.height = loadedAsset.height;
        };
        string path = _jDef.animationPathBundleIDs[0];
        yield return GCR.instance.StartCoroutine(BundleManager2.instance.LoadBundledAsset<Texture>(path, callback));
    }

    /// <summary>
    /// Waits one frame, then fills the label and loads a model into parent for one chest, and hides
    /// the spinner on every path. The four listed chest types use a fixed choice, and any other
    /// type picks at random among all of the chest's contents.
    /// </summary>
    private IEnumerator GetPrizeGameObjectFromPrizeChestDef(PrizeChestDef prizeChestDef, Transform parent, GameObject spinner, UILabel label, UITexture texture, bool isMiddlePrize = false)
    {
        yield return null;
        BaseDef itemBaseDef = null;
        // Counts only avatar and den accessories, so gems and sapphires never make a chest count
        // as multiple. One avatar accessory plus one den accessory gives 2, so the result is true.
        bool multiplePrizes = ((prizeChestDef.avatarAccessoryRefArray.Count + prizeChestDef.denAccessoryRefArray.Count) > 1) ? true : false;
        // Only the middle slot shows the unknown-item group and a fixed label with no model; a
        // side slot with several accessories goes on to the normal branches.
        if (isMiddlePrize && multiplePrizes)
        {
            SharedUtils.SetActive(unknownItemGroup, true);
            label.text = LocalizationChartData.GetString("28093");
        }
        else
        {
            // Hides the unknown-item group that an earlier middle-slot load may have shown.
            if (isMiddlePrize)
            {
                SharedUtils.SetActive(unknownItemGroup, false);
            }

            if (prizeChestDef.chestType == EChestType.AVATAR_ACCESSORY)
            {
                // Only the first accessory is shown, with the first of its color sets, whose four
                // color ids are passed to GetModel.
                if (prizeChestDef.avatarAccessoryRefArray.Count > 0)
                {
                    itemBaseDef = AvatarAccessoryChartData.GetDefWithDefID(prizeChestDef.avatarAccessoryRefArray[0]);
                }
                AvatarAccessoryDef aad = itemBaseDef as AvatarAccessoryDef;
                label.text = LocalizationChartData.GetString(aad.localizedNameID);
                yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, aad, aad.colorDefIDs[0][0], aad.colorDefIDs[0][1], aad.colorDefIDs[0][2], aad.colorDefIDs[0][3]));
            }
            else if (prizeChestDef.chestType == EChestType.DEN_ACCESSORY)
            {
                if (prizeChestDef.denAccessoryRefArray.Count > 0)
                {
                    itemBaseDef = DenAccessoryChartData.GetDefWithDefID(prizeChestDef.denAccessoryRefArray[0]);
                }
                DenAccessoryDef dad = itemBaseDef as DenAccessoryDef;
                label.text = LocalizationChartData.GetString(dad.localizedNameID);
                yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, dad, dad.colorDefIDs[0][0], dad.colorDefIDs[0][1], dad.colorDefIDs[0][2], dad.colorDefIDs[0][3]));
            }
            else if (prizeChestDef.chestType == EChestType.GEMS)
            {
                CurrencyDef cd = null;
                // Thresholds come from the global chart and are tested in the order "19009",
                // "19011", "19010". The first one whose value is not below the gem count picks the
                // currency def, and a count above all three picks "19607".
                if (prizeChestDef.gems <= GlobalChartData.GetIntWithDefID("19009"))
                {
                    cd = CurrencyChartData.GetDefWithDefID("19608");
                }
                else if (prizeChestDef.gems <= GlobalChartData.GetIntWithDefID("19011"))
                {
                    cd = CurrencyChartData.GetDefWithDefID("19605");
                }
                else if (prizeChestDef.gems <= GlobalChartData.GetIntWithDefID("19010"))
                {
                    cd = CurrencyChartData.GetDefWithDefID("19609");
                }
                else
                {
                    cd = CurrencyChartData.GetDefWithDefID("19607");
                }
                itemBaseDef = cd;
                // The label shows the gem count, not anything from the chosen def.
                label.text = prizeChestDef.gems + " " + LocalizationChartData.GetString("20462");
                yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, itemBaseDef, "0", "0", "0", "0"));
            }
            else if (prizeChestDef.chestType == EChestType.SAPPHIRES)
            {
                CurrencyDef cd = null;
                // The label defaults to the "20461" string and switches to "20463" for a count of
                // 1. Counts other than 1, 2 or 3 leave cd null, and that null is passed to
                // GetModel.
                label.text = prizeChestDef.sapphires + " " + LocalizationChartData.GetString("20461");
                if (prizeChestDef.sapphires == 1)
                {
                    cd = CurrencyChartData.GetDefWithDefID("19606");
                    label.text = prizeChestDef.sapphires + " " + LocalizationChartData.GetString("20463");
                }
                else if (prizeChestDef.sapphires == 2)
                {
                    cd = CurrencyChartData.GetDefWithDefID("19603");
                }
                else if (prizeChestDef.sapphires == 3)
                {
                    cd = CurrencyChartData.GetDefWithDefID("19604");
                }
                itemBaseDef = cd;
                yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, itemBaseDef, "0", "0", "0", "0"));
            }
            else
            {
                // For any other chest type, every avatar and den accessory becomes a candidate.
                // One currency def is added for gems and one for sapphires when those amounts are
                // above 0, chosen by the same rules as above. For example, a chest with two avatar
                // accessories and 5 gems gives three candidates.
                List<BaseDef> baseDefs = new List<BaseDef>();
                if (prizeChestDef.avatarAccessoryRefArray.Count > 0)
                {
                    for (int ii = 0; ii < prizeChestDef.avatarAccessoryRefArray.Count; ii++)
                    {
                        AvatarAccessoryDef avAccDef = AvatarAccessoryChartData.GetDefWithDefID(prizeChestDef.avatarAccessoryRefArray[ii]);
                        baseDefs.Add(avAccDef);
                    }
                }
                if (prizeChestDef.denAccessoryRefArray.Count > 0)
                {
                    for (int ii = 0; ii < prizeChestDef.denAccessoryRefArray.Count; ii++)
                    {
                        DenAccessoryDef denAccDef = DenAccessoryChartData.GetDefWithDefID(prizeChestDef.denAccessoryRefArray[ii]);
                        baseDefs.Add(denAccDef);
                    }
                }
                if (prizeChestDef.gems > 0)
                {
                    CurrencyDef cd = null;
                    if (prizeChestDef.gems <= GlobalChartData.GetIntWithDefID("19009"))
                    {
                        cd = CurrencyChartData.GetDefWithDefID("19608");
                    }
                    else if (prizeChestDef.gems <= GlobalChartData.GetIntWithDefID("19011"))
                    {
                        cd = CurrencyChartData.GetDefWithDefID("19605");
                    }
                    else if (prizeChestDef.gems <= GlobalChartData.GetIntWithDefID("19010"))
                    {
                        cd = CurrencyChartData.GetDefWithDefID("19609");
                    }
                    else
                    {
                        cd = CurrencyChartData.GetDefWithDefID("19607");
                    }
                    baseDefs.Add(cd);
                }
                if (prizeChestDef.sapphires > 0)
                {
                    CurrencyDef cd = null;
                    if (prizeChestDef.sapphires == 1)
                    {
                        cd = CurrencyChartData.GetDefWithDefID("19606");
                    }
                    else if (prizeChestDef.sapphires == 2)
                    {
                        cd = CurrencyChartData.GetDefWithDefID("19603");
                    }
                    else if (prizeChestDef.sapphires == 3)
                    {
                        cd = CurrencyChartData.GetDefWithDefID("19604");
                    }
                    baseDefs.Add(cd);
                }

                // Picks one candidate index through SharedUtils.Randomize with bounds 0 and Count
                // - 1, so the slot's item can differ on each Setup.
                int rndIdx = SharedUtils.Randomize(0, baseDefs.Count - 1);

                BaseDef randomDef = baseDefs[rndIdx];
                // A null entry, added when sapphires are above 3, fails all three casts and
                // reaches the log branch.
                AvatarAccessoryDef avAccRandomDef = randomDef as AvatarAccessoryDef;
                DenAccessoryDef denAccRandomDef = randomDef as DenAccessoryDef;
                CurrencyDef curRandomDef = randomDef as CurrencyDef;

                if (avAccRandomDef != null)
                {
                    label.text = LocalizationChartData.GetString(avAccRandomDef.localizedNameID);
                    yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, avAccRandomDef, avAccRandomDef.colorDefIDs[0][0], avAccRandomDef.colorDefIDs[0][1], avAccRandomDef.colorDefIDs[0][2], avAccRandomDef.colorDefIDs[0][3]));
                }
                else if (denAccRandomDef != null)
                {
                    label.text = LocalizationChartData.GetString(denAccRandomDef.localizedNameID);
                    yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, denAccRandomDef, denAccRandomDef.colorDefIDs[0][0], denAccRandomDef.colorDefIDs[0][1], denAccRandomDef.colorDefIDs[0][2], denAccRandomDef.colorDefIDs[0][3]));
                }
                else if (curRandomDef != null)
                {
                    // The label follows the currency id. The 1-sapphire id uses "20463" and the 2-
                    // and 3-sapphire ids use "20461", both with the sapphire count. Any other id
                    // came from the gem tiers and is labeled with the gem count.
                    if (curRandomDef.defID == "19606")
                    {
                        label.text = prizeChestDef.sapphires + " " + LocalizationChartData.GetString("20463");
                    }
                    else if (curRandomDef.defID == "19603" || curRandomDef.defID == "19604")
                    {
                        label.text = prizeChestDef.sapphires + " " + LocalizationChartData.GetString("20461");
                    }
                    else
                    {
                        label.text = prizeChestDef.gems + " " + LocalizationChartData.GetString("20462");
                    }
                    yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(parent.gameObject, texture, curRandomDef, "0", "0", "0", "0"));
                }
                else
                {
                    Dbg.LogError("No def available");
                }
            }
        }

        // Reached on every branch, the unknown-item case included, so the spinner hides once any
        // model load has returned.
        SharedUtils.SetActiveUI(spinner, false);
    }

    /// <summary>
    /// Also destroys the first model under each slot, as MOnEnable does, so a closed window keeps
    /// no prize model there.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
		Loading (false);
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i] != null)
            {
                if (slots[i].modelParent != null)
                {
                    if (slots[i].modelParent.childCount > 0)
                    {
                        UnityEngine.Object.Destroy(slots[i].modelParent.GetChild(0).gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same lookup and load as the map window's version, but without MakePixelPerfect, so the
    /// widget keeps its set size.
    /// </summary>
    private IEnumerator SetAvatarIcon(UITexture texture, string defID)
    {
        AvatarDef avatarDef = AvatarChartData.GetDefWithDefID(defID);
        ImageDef imageDef = ImageChartData.GetDefWithDefID(avatarDef.iconDefID);
        Texture2D asset = null;
        System.Action<Texture2D> callback = delegate(Texture2D loadedAsset)
        {
            asset = loadedAsset;
        };
        string path = imageDef.bundleID;
        yield return GCR.instance.StartCoroutine(BundleManager2.instance.LoadBundledAsset<Texture2D>(path, callback));
        if (asset != null)
        {
            texture.mainTexture = asset;
        }
    }

	/// <summary>
	/// Toggles this window's own loading group, which is separate from each slot's spinner.
	/// </summary>
	private void Loading (bool inValue)
	{
		SharedUtils.SetActiveUI (groupLoading, inValue);
	}
}
