/*
 * Shows the name of either the avatar or the pet above the 3D viewer model, depending on the type
 * field. On enable it fills the label, or destroys its own object in two levels, and subscribes to
 * rename and selection messages that MOnDisable removes with the same keys, handlers and filters.
 * LateUpdate shows the name group only while UI_AvatarViewer.instance exists and the customizer's
 * mode matches the type. The name comes from the actor spawned in the viewer while the customizer
 * is open, and from the local user's current avatar or pet otherwise.
 */
using System;
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_AvatarName : ManagedBehaviour
{
    public enum Type
    {
        AVATAR,
        PET
    }

	public UILabel label;
	public GameObject groupOnOff;
	/// <summary>
	/// Last computed visibility, kept between frames: when no customizer exists LateUpdate reuses
	/// it, so it stays false until a customizer has been seen.
	/// </summary>
	bool _show;

    public Type type;

	// Use this for initialization
	public override void MOnEnable()
    {
        // Destroy only takes effect at the end of the frame, so the listener registration after
        // this branch still runs for a destroyed label.
        base.MOnEnable();

        if (RoomManager.instance.CurrentLevelID == "21886" || RoomManager.instance.CurrentLevelID == "18713") // Bestdressed and ABP
        {
            Destroy(gameObject);
        }
        else
        {
            SetAvatarName();
        }

        if (type == Type.PET)
        {
            // Rename messages are filtered by the local user's name, and MOnDisable passes the
            // identical key, handler and filter so each subscription is dropped again.
            CoreMessageManager.AddListener<PetRenameMessage>("Network.prn", OnPetUpdateName, UserInfo.Me.UserName);
            CoreMessageManager.AddListener("onSelectPet", OnUpdateNameOld, string.Empty);
        } else {
            CoreMessageManager.AddListener<AvatarRenameMessage>("Network.arn", OnAvatarUpdateName, UserInfo.Me.UserName);
            CoreMessageManager.AddListener("onSelectAvatar", OnUpdateNameOld, string.Empty); 
        }
    }

    public override void MOnDisable()
    {
        base.MOnDisable();

        if (type == Type.PET)
        {
            CoreMessageManager.RemoveListener<PetRenameMessage>("Network.prn", OnPetUpdateName, UserInfo.Me.UserName);
            CoreMessageManager.RemoveListener("onSelectPet", OnUpdateNameOld, string.Empty);
        } else {
            CoreMessageManager.RemoveListener<AvatarRenameMessage>("Network.arn", OnAvatarUpdateName, UserInfo.Me.UserName);
            CoreMessageManager.RemoveListener("onSelectAvatar", OnUpdateNameOld, string.Empty);
        }
    }

    void LateUpdate()
    {
        if (UI_AvatarViewer.instance == null)
        {
            // Without a viewer there is no model to label, so the group is forced off every frame
            // and the customizer check is skipped.
            SharedUtils.SetActiveUI(groupOnOff, false);
            return;
        }

        if (UI_AvatarCustomizer.instance != null)
        {
            // A pet label stays hidden while no pet mesh is spawned, whatever mode the customizer
            // is in.
            if(UI_AvatarViewer.instance.spawnedPetMesh == null && type == Type.PET)
            {
                _show = false;
            } else {
                // For example, with the customizer in Mode.Pet an AVATAR label gets false and a
                // PET label gets true.
                _show = (UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Avatar && type == Type.AVATAR) || (UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Pet && type == Type.PET);
            }
        }

        SharedUtils.SetActiveUI(groupOnOff, _show);
    }

    public void SetAvatarName()
    {
        AvatarInfo avatarInfo = null;
        PetInfo petInfo = null;

        // Inside the customizer the label follows the actor shown in the viewer, so it matches
        // what is on the dais rather than the user's saved selection.
        if (UI_AvatarCustomizer.instance != null) {
            if (type == Type.AVATAR) {
                avatarInfo = UI_AvatarViewer.instance.spawnedAvatar.avatarInfo;
            } else if (UI_AvatarViewer.instance.spawnedPetAvatar != null) {
                petInfo = UI_AvatarViewer.instance.spawnedPetAvatar.petInfo;
            }
        } else {

            if (type == Type.AVATAR) {
                avatarInfo = UserInfo.Me.User.CurrentAvatar.avatarInfo;
            } else {
                petInfo = UserInfo.Me.User.CurrentPetInfo;
            }
        }

        // When the chosen info is null the previous label text is kept, but the label is still
        // activated below.
        switch(type)
        {
            case Type.AVATAR:
                if(avatarInfo != null) {
                   label.text = avatarInfo.LocalizedName;
                }
                break;

            case Type.PET:
                if(petInfo != null) {
                    label.text = petInfo.LocalizedName;
                }
                break;
        }

        SharedUtils.SetActiveUI(label.gameObject, true);
    }

	public void BtnClicked_ChangeAvatarName()
    {
        if (type == Type.AVATAR)
        {
            // The pet window is opened with a value of the avatar window's Mode enum.
            UI_Window_CreateAName.Open(UI_Window_CreateAName.Mode.EDIT);
        } else {
            UI_Window_PetShop_CreateName.Open(UI_Window_CreateAName.Mode.EDIT);

        }
    }

    void OnUpdateNameOld(Message inMsg)
    {
        // Selection messages carry no name, so this takes the empty-name path and rereads the name
        // after a delay.
        UpdateName();
    }

    void OnAvatarUpdateName(AvatarRenameMessage inMessage)
    {
        // Failed renames are ignored and the label keeps its current text.
        if(inMessage.Success) {
            UpdateName(inMessage.AvatarInfo.LocalizedName);
        }
    }

    void OnPetUpdateName(PetRenameMessage inMessage)
    {
        if(inMessage.Success) {
            UpdateName(inMessage.PetInfo.LocalizedName);
        }
    }

    /// <summary>
    /// An empty or null name schedules SetAvatarName by its string name after 0.2 s, so renaming
    /// that method silently breaks this path; a non-empty name is written to the label at once and
    /// into the viewer's spawned info, so a later SetAvatarName reads the new name.
    /// </summary>
    void UpdateName(string inName = "")
    {
        if(string.IsNullOrEmpty(inName))
        {
            Invoke("SetAvatarName", 0.2f);
        } else {
            label.text = inName;

            if (type == Type.AVATAR)
            {
                // Unity's bool conversion is false for a missing or destroyed actor, which skips
                // the write.
                if (UI_AvatarViewer.instance.spawnedAvatar)
                {
                    UI_AvatarViewer.instance.spawnedAvatar.avatarInfo.LocalizedName = inName;
                }
            }  else if (type == Type.PET) {

                if (UI_AvatarViewer.instance.spawnedPetAvatar)
                {
                    UI_AvatarViewer.instance.spawnedPetAvatar.petInfo.LocalizedName = inName;
                }
            }

        }

        // Both paths restart the first TweenRotation found in the children from its start.
        TweenRotation tweenRot = GetComponentInChildren<TweenRotation>();
        if(tweenRot)
        {
            tweenRot.ResetToBeginning();
            tweenRot.PlayForward();
        }
    }

    /// <summary>
    /// Maps a world point seen by the viewer camera to the HUD camera's screen, then to UIRoot
    /// units centred on the screen; e.g. manualHeight 720, Screen.height 1440, aspect 16/9 gives
    /// scale 0.5 and nw 1280, so screen point (1280, 720) becomes (0, 0).
    /// </summary>
    public Vector3 GetScreenPos(Vector3 inWorldPos)
    {
        Camera cam = UI_AvatarViewer.instance.camViewer;
        Camera camHUD = UI_HUD.instance.GetComponentInParent<Camera>();
        UIRoot ui = UI_HUD.instance.GetComponentInParent<UIRoot>();

        var viewport = cam.WorldToViewportPoint(inWorldPos);
        var newPos = camHUD.ViewportToScreenPoint(viewport);

        // Converts real pixels to UIRoot's fixed-height virtual units.
        var scale = (float)ui.manualHeight / Screen.height;
        var nw = camHUD.aspect * ui.manualHeight; // new width
        newPos.x = (newPos.x)*scale - nw * 0.5f;
        newPos.y = (newPos.y) * scale - ui.manualHeight * 0.5f;
        newPos.z = 0f;
        return newPos;
    }
}
