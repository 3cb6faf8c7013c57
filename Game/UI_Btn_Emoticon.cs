/*
 * One emote button in the emotes window. Enabling sets its scale to zero, so it stays invisible
 * until something scales it up. Setup loads the emote's icon through the object cache on
 * GCR.instance, showing the loading group until the frame after the texture is applied. Clicking
 * plays the emote on the local avatar if one exists, plays a sound and closes the emotes window.
 */
using System.Collections;
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_Emoticon : ManagedBehaviour
{
	private AvatarEmoteDef _def;

	public UITexture textureEmote;

	public GameObject groupLoading;

	public CoreAudioSource chatBubbleGrowSound;

	public override void MOnEnable()
	{
		base.MOnEnable();
		base.transform.localScale = CoreSharedUtils.Zero;
	}

	public void Setup(AvatarEmoteDef inDef, UI_Window_Emotes inWindow)
	{
		_def = inDef;
		GCR.instance.StartCoroutine(SpawnEmote());
	}

	private IEnumerator SpawnEmote()
	{
		Loading(true);
		Texture2D tempIcon = null;
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(_def.bundleID, base.gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate(Texture2D loadedTexture)
		{
			tempIcon = loadedTexture;
		}));
		textureEmote.mainTexture = tempIcon;
		yield return new WaitForEndOfFrame();
		Loading(false);
	}

	public void Emote()
	{
		if ((bool)Avatar_Local.instance)
		{
			Avatar_Local.instance.Emote(_def);
		}
		CoreAudioManager.PlayUISound(chatBubbleGrowSound);
		AJPWWindowManager.CloseWindow("UI_Window_Emotes");
	}

	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}
}
