/*
 * Keeps a child UITexture showing the icon of the current avatar or pet, as mode chooses. On
 * enable it loads the icon if the texture is empty and listens for the matching select message,
 * which reloads it. Disable removes that listener. Each reload waits three frames and prefers what
 * the avatar viewer shows while its group is active, otherwise the user's current avatar or pet.
 * It changes the image only when that info differs from the last one, then SetWidth waits three
 * more frames and fixes the width.
 */
using System;using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_AnimalIcon : ManagedBehaviour
{
	public enum Mode
	{
		Avatar,
		Pet,
	}

	private UITexture _texture;

	public int width = 90;
	public Mode mode = Mode.Avatar;

	private UnityEngine.Texture2D _avatarIcon;

	/// <summary>
	/// The prior fields hold the info last shown, compared by reference to skip reloading an
	/// unchanged icon.
	/// </summary>
	private PetInfo _petInfoToCheck;
	private PetInfo _priorPetInfo;

	private AvatarInfo _avatarInfoToCheck;
	private AvatarInfo _priorAvatarInfo;

	public override void MOnEnable()
	{
		base.MOnEnable();

		_texture = GetComponentInChildren<UITexture>();
		if (mode == Mode.Avatar)
		{
			if (_texture.mainTexture == null)
			{
				// Started on GCR.instance, which is why the coroutine later checks whether this
				// component still exists.
				GCR.instance.StartCoroutine(UpdateAvatarIcon());
			}

			CoreMessageManager.AddListener("onSelectAvatar", OnSelectAvatar);
		}
		else
		{
			if (_texture.mainTexture == null)
			{
				GCR.instance.StartCoroutine(UpdatePetIcon());
			}

			CoreMessageManager.AddListener("onSelectPet", OnSelectPet);
		}
	}

	public override void MOnDisable()
	{
		base.MOnDisable();

		if (mode == Mode.Avatar)
		{
			CoreMessageManager.RemoveListener("onSelectAvatar", OnSelectAvatar);
		}
		else
		{
			CoreMessageManager.RemoveListener("onSelectPet", OnSelectPet);
		}
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();

		if (_texture)
		{
			_texture.mainTexture = null;
		}
	}

	void OnSelectAvatar(Message inMsg)
	{
		GCR.instance.StartCoroutine(UpdateAvatarIcon());
	}

	void OnSelectPet(Message inMsg)
	{
		GCR.instance.StartCoroutine(UpdatePetIcon());
	}

	IEnumerator UpdateAvatarIcon()
	{
		if (_texture == null)
		{
			yield break;
		}

		yield return null;
		yield return null;
		yield return null;

		// Unity's overloaded equality makes a destroyed component equal null, so the coroutine
		// stops if the icon was destroyed while it waited.
		if (this == null)
		{
			yield break;
		}
		
		// Free aspect while the new image is assigned; SetWidth switches back to BasedOnWidth
		// afterwards.
		_texture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		if (UI_AvatarViewer.instance.groupOnOff.activeSelf && UI_AvatarViewer.instance.spawnedAvatar != null)
		{
			_avatarInfoToCheck = UI_AvatarViewer.instance.spawnedAvatar.avatarInfo;
		}
		else
		{
			_avatarInfoToCheck = UserInfo.Me.User.CurrentAvInfo;
		}
		// If the same info object is found again the image is left as is, but the width is still
		// reapplied.
		if (_avatarInfoToCheck != null && _avatarInfoToCheck != _priorAvatarInfo)
		{
			AvatarDef def = AvatarChartData.GetDefWithDefID(_avatarInfoToCheck.defID, true);
			SharedUtils.SetAvatarIcon(def, _texture);
		}
		_priorAvatarInfo = _avatarInfoToCheck;

		// Unlike the reloads, this runs on this component itself.
		StartCoroutine(SetWidth());
	}

	IEnumerator UpdatePetIcon()
	{
		if (_texture == null)
		{
			yield break;
		}

		yield return null;
		yield return null;
		yield return null;

		if (this == null)
		{
			yield break;
		}

		_texture.keepAspectRatio = UIWidget.AspectRatioSource.Free;

		if (UI_AvatarViewer.instance.groupOnOff.activeSelf && UI_AvatarViewer.instance.spawnedPetAvatar != null)
		{
			_petInfoToCheck = UI_AvatarViewer.instance.spawnedPetAvatar.petInfo;
		}
		else
		{
			_petInfoToCheck = UserInfo.Me.User.CurrentPetInfo;
		}
		
		// When the pet is missing, a fixed image is shown.
		if (_petInfoToCheck != null && _petInfoToCheck != _priorPetInfo)
		{
			string id = _petInfoToCheck.defID;

			// SetPetTypeIcon takes a list of IDs, so the pet's def ID goes in as a one-element
			// list.
			List<string> types = new List<string>();
			types.Add(id);

			SharedUtils.SetPetTypeIcon(types, _texture);
		}
		else if (_petInfoToCheck == null)
		{
			ImageDef def = ImageChartData.GetDefWithDefID("29565", true);
			SharedUtils.SetIconUsingImageDef(def, _texture, null, true);
		}
		_priorPetInfo = _petInfoToCheck;

		StartCoroutine(SetWidth());
	}

	public void UpdateWithMode(Mode inMode)
	{
		mode = inMode;
		// Refreshes the icon that matches the new mode.
		GCR.instance.StartCoroutine(mode == Mode.Avatar ? UpdateAvatarIcon() : UpdatePetIcon());
	}

	IEnumerator SetWidth()
	{
		yield return null;
		yield return null;
		yield return null;
		// With width 90 the texture becomes 90 wide and its height follows the image's aspect
		// ratio.
		_texture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		_texture.width = width;
	}
}
