using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The social part's scene objects: in Main the buddy viewer (the buddy card's and the buddy
	/// confirm popup's avatar, shown through the avatar viewer's places); in the pack hideout (level
	/// 45959, a den of its own kind) the spawn points of its loyalty chest and gem tree and one statue
	/// a pack allegiance, which starts a pack of that allegiance when touched.
	/// </summary>
	public static partial class Scenes
	{
		static partial void AddSocialScenes(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("PackHideout", (inRoot, inManager) =>
			{
				// Where the hideout spawns its loyalty chest and gem tree, a few steps before the player.
				DenManager.HideoutInfo hideout = inRoot.GetComponent<DenManager>().hideoutInfo;
				hideout.chestSpawnPoint = NewChild<Transform>(inRoot, "HideoutChestSpawnPoint");
				hideout.chestSpawnPoint.position = new Vector3(-3f, 0f, 3f);
				hideout.gemTreeSpawnPoint = NewChild<Transform>(inRoot, "HideoutGemTreeSpawnPoint");
				hideout.gemTreeSpawnPoint.position = new Vector3(3f, 0f, 3f);
				NewChild<HideoutItemModelParts>(inRoot, "HideoutItemModelParts");
				// The statues stand in a row behind them, world objects touched on the World touch layer.
				foreach (PackAlpha alpha in Enum.GetValues(typeof(PackAlpha)))
				{
					if (alpha != PackAlpha.ANY)
					{
						Touchable_PackAllegiance statue = NewChild<Touchable_PackAllegiance>(inRoot, "Allegiance" + alpha);
						statue.packAllegiance = alpha;
						statue.transform.position = new Vector3(2f * (int)alpha - 5f, 1f, 8f);
						statue.gameObject.layer = GetLayer.InteractableCollision();
						statue.gameObject.AddComponent<BoxCollider>();
						Touchable touch = statue.gameObject.AddComponent<Touchable>();
						touch.UsesTouchLayerID = "34330";
						touch.isSelectable = false;
					}
				}
			});
		}

		static partial void AddMainSocial(GameObject inUIRoot)
		{
			// Its own parts (the avatars it shows are spawned at run time).
			GameObject viewerObject = new GameObject("UI_BuddyViewer");
			viewerObject.SetActive(false);
			UI_BuddyViewer viewer = viewerObject.AddComponent<UI_BuddyViewer>();
			viewer.groupOnOff = NewChild(viewerObject, "OnOff");
			viewer.buddyCardParent = NewChild(viewer.groupOnOff, "BuddyCard").transform;
			viewer.buddyConfirmParent = NewChild(viewer.groupOnOff, "BuddyConfirm").transform;
			viewer.buddyCardCamera = NewChild<Camera>(viewer.buddyCardParent.gameObject, "Camera");
			viewer.buddyConfirmCamera = NewChild<Camera>(viewer.buddyConfirmParent.gameObject, "Camera");
			GameObject sound = NewChild(viewerObject, "AvatarSpawnSound");
			sound.AddComponent<AudioSource>().playOnAwake = false;
			viewer.avatarSpawnSound = sound.AddComponent<CoreAudioSource>();
			viewerObject.SetActive(true);
		}
	}

	/// <summary>
	/// The hideout's part of the engine's prefabs: the chest and gem tree the hideout spawns load a
	/// den item's blank model (from a bundle that names no item), so each gets its parts once it is
	/// spawned.
	/// </summary>
	public class HideoutItemModelParts : MonoBehaviour
	{
		void Update()
		{
			foreach (HideoutItem item in FindObjectsOfType<HideoutItem>())
			{
				if (item.transform.Find("NotRedeemed") == null)
				{
					Prefabs.AddHideoutItemParts(item.gameObject, item is HideoutGemTree);
				}
			}
		}
	}
}
