/*
 * Drives the button on a secret-area gate. At start it finds the parent LevelGate and looks up the
 * avatar definition for the gate's first secret avatar id. It hides the button when that id is
 * invalid and otherwise loads the avatar's icon. The gate type decides whether the button may pop
 * up. A click loads the target level when the user owns one of the gate's secret avatars.
 * Otherwise it opens a popup that offers the missing avatars, or reports that none can be
 * obtained.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using FENSANOR.Core;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_InteractiveButtonSecretArea : UI_InteractiveButton
{
    public UITexture avatarIcon;
    
    // Local storage
    LevelGate _parentGate;
    string _primaryID;
    AvatarDef _primaryDef;

    // Called on MB Start
    public override void MStart()
    {
        base.MStart();

        // Get the parent LevelGate
        _parentGate = GetComponentInParent<LevelGate>();
        if (_parentGate != null)
        {
            // Only the first entry of secretAvatarIds drives the icon and the button's visibility.
            _primaryID = _parentGate.secretAvatarIds[0];

            if (BaseDef.isValidDefID(_primaryID))
            {
                _primaryDef =  ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(_primaryID, true);

                if (_primaryDef == null)
                {
                    // A valid id whose definition is missing returns here, leaving the object's
                    // active state and icon unchanged.
                    return; 
                }
            }

            // The definition can be null here only when the id was invalid, and that hides the
            // button.
            bool enableButton = _primaryDef != null;
            SharedUtils.SetActiveUI(gameObject, enableButton);
            if (enableButton)
            {
                SetIcon();
            }
        }
    }

    public override bool AllowButtonTween()
    {
        // Plain teleport gates never pop up and secret-area teleports always may. Obstacles pop up
        // only while the local avatar is not a valid secret avatar. Any other gate type falls
        // through to false.
        switch (_parentGate.type)
        {
            case LevelGateType.Teleport:
                return false;

            case LevelGateType.SecretAreaTeleport:
                return true;

            case LevelGateType.SecretAreaObstacle:
                return (!_parentGate.IsLocalAValidSecretAvatar());
        }
        return false;
    }


    // Set the thumb icon
    void SetIcon()
    {
        StartCoroutine(SetAvatarIcon());
    }

    IEnumerator SetAvatarIcon()
    {
        // Skipped when the icon already has a texture, so an existing texture is kept.
        if (avatarIcon.mainTexture == null)
        {
            // Waits until both chart data tables exist, because the definition lookups below
            // depend on them.
            while (ChartDataObject<AvatarDef, AvatarChartData>.instance == null || ChartDataObject<ImageDef, ImageChartData>.instance == null)
            {
                yield return null;
            }

            if (_primaryDef == null)
            {
                SharedUtils.SetActiveUI(gameObject, false);
                yield break;
            }

            ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(_primaryDef.iconDefID, true);
            if (imageDef == null)
            {
                yield break;
            }

            SharedUtils.SetIconUsingImageDef(imageDef, avatarIcon);
        }

    }
    // Clicked on the teleport button
    public override void BtnClicked()
    {
        base.BtnClicked();

        // An invalid destination id, or a level that is missing or not available, ends the click
        // with no feedback.
        if (!BaseDef.isValidDefID(_parentGate.toLevelID)) 
        { 
            return;
        }

        // Load the target level
        LevelDef lDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(_parentGate.toLevelID, true);
        if (lDef == null || !lDef.IsAvailable)
        {
            return;
        }

        // See if the local avatar matches
        bool doTeleport = UserInfo.Me.HasAvatarOfAnyType(_parentGate.secretAvatarIds);
        // Owning any one of the gate's secret avatars is enough to teleport.
        if (doTeleport)
        {
            _parentGate.LoadLevel();
        }
        else
        {
            // Determine if user can get the required avatars
            List<string> avatDefIDs = _parentGate.GetSecretAvatarIDs();  // Returns all avatars not hidden, not secret, and not owned
            if (avatDefIDs.Count > 0)
            {
                // The popup is set up with this gate in the load callback, after the window has
                // opened.
                AJPWWindowManager.OpenWindow<UI_Popup_RequiredAvatar>("UI_Popup_RequiredAvatar", OnRequiredPopupDownloaded );
            }
            else
            {
                string title = LocalizationChartData.GetString("36123");
                string message = LocalizationChartData.GetString("36124");
                // Shown when the list is empty, so there are no avatars to offer.
                SharedUtils.QueuePopup(title, message, null);     // No action;
            }
        }
    }

    void OnRequiredPopupDownloaded(AJPWWindow inWindow)
    {
        UI_Popup_RequiredAvatar popup = inWindow as UI_Popup_RequiredAvatar;
        popup.Setup(_parentGate);
    }


    /// <summary>
    /// Handles the answer to the "Buy is Y/N" popup
    /// </summary>
    void GotoAvatarStore(string inMessage)
    {
        // Any answer other than btn_yes does nothing.
        if (inMessage == "btn_yes")
        {
            // Show loading screen first
            UI_HUD.instance.Loading(true);

            // Open the Avatar Create window in Purchase mode
            AJPWWindowManager.OpenWindow<UI_Window_AvatarCreate>("UI_Window_AvatarCreate", SetupAvatarCreate);
        }
    }

    // Called sfter the Avatay Create window opens
    void SetupAvatarCreate(AJPWWindow window)
    {
        // The id list is fetched again here. The window opens in Purchase mode only when both the
        // id list and the resolved definitions are non-empty.
        if (UI_Window_AvatarCreate.instance != null)
        {
            // Open in purchase mode to do a bulk avatar purchase
            List<string> avatDefIDs = _parentGate.GetSecretAvatarIDs();
            if (avatDefIDs.Count > 0)
            {
                List<AvatarDef> avatDefs = ChartDataObject<AvatarDef, AvatarChartData>.GetDefsWithDefIDs(avatDefIDs, true);
                if (avatDefs.Count > 0)
                {
                    UI_Window_AvatarCreate.Open(avatDefs, UI_Window_AvatarCreate.SelectionMode.Mode.Purchase, null, null, null);
                }
            }
        }
    }

    // Goto the avatar switch screen
    void SwitchToAvatar(string inMessage)
    {
        // Only a btn_yes answer opens the avatar switch window.
        if (inMessage == "btn_yes")
        {
            AJPWWindowManager.OpenWindow<UI_Window_AvatarSwitch>("UI_Window_AvatarSwitch", null);
        }
    }



}
