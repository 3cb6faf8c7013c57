/*
 * Displays an adoption certificate for a pet: a spawned 3D model plus its name, creation date,
 * owner, breed, three traits, favorite toy and food, and breed description. Open loads the bundled
 * window and calls Setup. Setup spawns the pet first, because the breed fields read the AvatarDef
 * from the spawned avatar. The date is formatted under a culture chosen from the game language,
 * and the thread culture is set to en-US afterward. A loading group stays visible from the spawn
 * until the avatar manager's completion callback hides it.
 */
using System;
using System.Globalization;
using System.Threading;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_PetAdoption : AJPWWindow
{
    public UILabel labelPetName;
    public UILabel labelDate;
    public UILabel labelOwner;
    public UILabel labelBreed;
    public UILabel labelPersonality1;
    public UILabel labelPersonality2;
    public UILabel labelPersonality3;
    public UILabel labelFavToy;
    public UILabel labelFavFood;
    public UILabel labelBreedInfo;
    public Transform petParent;
    public GameObject groupLoading;
    private ActorMesh _spawnedPetMesh;
    private ActorBase _spawnedPetAvatar;

    public static void Open(PetInfo inPetInfo)
    {
        Action<AJPWWindow> completeCallback = delegate (AJPWWindow window)
        {
            UI_Popup_PetAdoption popup = AJPWWindowManager.GetWindow("UI_Popup_PetAdoption") as UI_Popup_PetAdoption;
            popup.Setup(inPetInfo);

            // Hides the HUD loading indicator, and the avatar customizer's indicator if that
            // window exists, once the popup is set up.
            UI_HUD.instance.Loading(false);
            if(UI_AvatarCustomizer.instance != null)
                UI_AvatarCustomizer.instance.Loading(false);
        };
        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Popup_PetAdoption", completeCallback));
    }

    private void Setup(PetInfo inPetInfo)
    {
        if (inPetInfo != null)
        {
            SpawnPet(inPetInfo);

            string currentLocale = null;
            // English and any language without a case here fall back to en-US. For example, German
            // maps to de-DE, so ToLongDateString below gives a German long date.
            switch (GlobalSettingsManager.instance.language)
            {
                case SystemLanguage.French:
                    currentLocale = "fr-FR";
                    break;
                case SystemLanguage.German:
                    currentLocale = "de-DE";
                    break;
                case SystemLanguage.Portuguese:
                    currentLocale = "pt-BR";
                    break;
                case SystemLanguage.Spanish:
                    currentLocale = "es-MX";
                    break;
                case SystemLanguage.English:
                default:
                    currentLocale = "en-US";
                    break;
            }

            //Date Formatting
            CultureInfo culture = new CultureInfo(currentLocale);
            // Assigning the thread culture is what makes ToLongDateString use this locale. It
            // stays in effect on this thread until the reset at the end of this block.
            Thread.CurrentThread.CurrentCulture = culture;

            PetTraitDef trait1Def = PetTraitChartData.GetDefWithDefID(inPetInfo.trait1DefID);
            PetTraitDef trait2Def = PetTraitChartData.GetDefWithDefID(inPetInfo.trait2DefID);
            PetTraitDef trait3Def = PetTraitChartData.GetDefWithDefID(inPetInfo.trait3DefID);
            PetFoodDef petFoodDef = PetFoodChartData.GetDefWithDefID(inPetInfo.favoriteFoodDefID);
            // This relies on SpawnPet having assigned _spawnedPetAvatar above.
            AvatarDef avatarDef = _spawnedPetAvatar.Mesh.AvatarDef;
            labelPetName.text = inPetInfo.LocalizedName;
            labelDate.text = inPetInfo.dateCreated.ToLongDateString();

            // The owner label is visible only when the local user's name status is Moderated; its
            // text is set either way.
            SharedUtils.SetActiveUI(labelOwner.gameObject, UserInfo.Me.User.userNameStatus == UserNameStatus.Moderated);

            labelOwner.text = LocalizationChartData.Format("33331", UserInfo.Me.UserName);
            labelBreed.text = LocalizationChartData.GetString(avatarDef.localizedNameID);

            // The trait labels are filled only when all three trait defs resolve; otherwise they
            // keep whatever text they had.
            if (trait1Def != null && trait2Def != null && trait3Def != null)
            {
                labelPersonality1.text = trait1Def.localizedNameDefID.GetFromChartData<LocalizationChartData>().GetAsMaleOrFemale(false);
                labelPersonality2.text = trait2Def.localizedNameDefID.GetFromChartData<LocalizationChartData>().GetAsMaleOrFemale(false);
                labelPersonality3.text = trait3Def.localizedNameDefID.GetFromChartData<LocalizationChartData>().GetAsMaleOrFemale(false);
            }

            DenAccessoryDef toyDef = DenAccessoryChartData.GetDefWithDefID(inPetInfo.favoriteToyDefID);
            labelFavToy.text = LocalizationChartData.GetString(toyDef.localizedNameID);
            labelFavFood.text = LocalizationChartData.GetString(petFoodDef.localizedNameDefID);
            labelBreedInfo.text = LocalizationChartData.GetString(avatarDef.descriptionRef);

            // The culture is set to en-US whatever it was before Setup ran.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }
    }

    private void SpawnPet(PetInfo inPetInfo)
    {
        Loading(true);
        // Clears any previously spawned pet so that reopening the popup does not stack models.
        SharedUtils.DestroyChildren(petParent);
        // The avatar object is returned by this call, so its mesh can be positioned right away.
        // onPetSpawnedFinished hides the loading group when creation reports completion.
        _spawnedPetAvatar = AvatarManager.CreateAvatarNow("30212", inPetInfo, Vector3.zero, Quaternion.identity, onPetSpawnedFinished);
        AvatarDef avatarDef = _spawnedPetAvatar.Mesh.AvatarDef;
        _spawnedPetMesh = _spawnedPetAvatar.Mesh;
        _spawnedPetMesh.UpdateBodyColors();
        _spawnedPetMesh.transform.parent = petParent;

        // Position, rotation and uniform scale come from the breed's UI settings. The layer is
        // copied from petParent so the model sits on the same layer as its UI parent.
        _spawnedPetMesh.transform.localPosition = avatarDef.uiPosition;
        _spawnedPetMesh.transform.localRotation = Quaternion.Euler(avatarDef.uiRotation);
        _spawnedPetMesh.transform.localScale = new Vector3(avatarDef.uiScale, avatarDef.uiScale, avatarDef.uiScale);
        _spawnedPetMesh.transform.SetLayer(petParent.gameObject.layer);
    }

    private void onPetSpawnedFinished(ActorInfo inActorInfo)
    {
        Loading(false);
        // If a mouse spinner exists among the children, it is pointed at the pet's transform so
        // the player can rotate the model.
        UI_SpinWithMouse spinner = base.GetComponentInChildren<UI_SpinWithMouse>();
        if (spinner)
        {
            spinner.target = _spawnedPetMesh.transform;
        }
    }

     private void Loading(bool inValue)
     {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }
}
