using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The engine's part for the actor prefabs, which the game loads from asset bundles that are not
	/// here (like its scenes): answers AssetBundle.assetResolver with what each bundle asset holds.
	/// An actor prefab of AvatarActorChartData ("Avatar_*": Avatar_Local, Avatar_Network,
	/// Avatar_FakeClone by name, any other an AvatarBase; a pet "Pet_*" an Actor_Pet, "Pet_Network"
	/// with its state machine) gets a character controller with its
	/// pivot at the feet, the actor, its ActorMesh and Actor_Mover_World; an actor model
	/// (".../Model/") and the actors' animator ("Avatars/Shared/Animators/World") its Animator; the
	/// actor UI ("UI/Windows/UI_Actor") a UI_Actor with blank
	/// parts; the paged list ("UI/Windows/UI_PageSystem") a UI_PageSystem with blank parts and page,
	/// its arrows turning the pages;
	/// the games list ("UI_Window_Games") its page system's settings, a UI_Btn_MiniGame tile a game;
	/// the e-book shelf ("UI_Window_EBook") the same, a UI_Btn_EBook button a book.
	/// The avatar customiser ("UI_Window_AvatarCustomize") holds its clothing window and its menus.
	/// Everything else is left to the bundle folder or the blank placeholder.
	/// </summary>
	public static partial class Prefabs
	{
		private static GameObject _holder;

		/// <summary>
		/// Window and part layouts by lower-case asset name: each makes the prefab (under the inactive
		/// holder, see NewPrefab) from the asset's name. Each partial file of Prefabs adds its part's
		/// layouts in its own Add...Layouts method.
		/// </summary>
		public static readonly Dictionary<string, Func<string, GameObject>> Layouts = NewLayouts();

		private static Dictionary<string, Func<string, GameObject>> NewLayouts()
		{
			Dictionary<string, Func<string, GameObject>> layouts = new Dictionary<string, Func<string, GameObject>>();
			AddWindowLayouts(layouts);
			AddLoginLayouts(layouts);
			AddWorldLayouts(layouts);
			AddSocialLayouts(layouts);
			AddDenShopLayouts(layouts);
			AddDenShopBundleLayouts(layouts);
			AddScreenLayouts(layouts);
			AddMiniGameLayouts(layouts);
			AddMiniGameLayoutsMatch3Pushy(layouts);
			AddWheelLayouts(layouts);
			AddDenShopPortalLayouts(layouts);
			return layouts;
		}

		static partial void AddWindowLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts);
		static partial void AddLoginLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts);
		static partial void AddWorldLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts);
		static partial void AddSocialLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts);
		static partial void AddDenShopLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts);
		static partial void AddDenShopBundleLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts);
		static partial void AddScreenLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts);
		static partial void AddMiniGameLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts);
		static partial void AddMiniGameLayoutsMatch3Pushy(Dictionary<string, Func<string, GameObject>> ioLayouts);
		static partial void AddWheelLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts);
		static partial void AddDenShopPortalLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts);

		public static UnityEngine.Object Resolve(AssetBundle inBundle, string inAssetName, Type inType)
		{
			if (inType == typeof(DenAccessoryDataObject))
			{
				return DenItemData(inAssetName);
			}
			if (inType == typeof(AudioClip))
			{
				return MusicClip(inBundle, inAssetName);
			}
			if (!typeof(GameObject).IsAssignableFrom(inType))
			{
				return null;
			}
			string key = (inBundle.name + "/" + inAssetName).ToLowerInvariant();
			string name = inAssetName.ToLowerInvariant();
			Func<string, GameObject> layout;
			if (Layouts.TryGetValue(name, out layout))
			{
				return layout(inAssetName);
			}
			if (key.EndsWith("/ui_actor"))
			{
				GameObject ui = NewPrefab(inAssetName);
				UI_Actor actorUI = ui.AddComponent<UI_Actor>();
				WindowClassMap.AddBlankParts(actorUI);
				// The chat bubble's background lays out its title and text.
				actorUI.chatBubbleBG.gameObject.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
				return ui;
			}
			if (name == "ui_pagesystem")
			{
				GameObject pages = NewPrefab(inAssetName);
				UI_PageSystem pageSystem = pages.AddComponent<UI_PageSystem>();
				WindowClassMap.AddBlankParts(pageSystem);
				WindowClassMap.AddBlankParts(pageSystem.pageSystemItemPrefab);
				// Its arrows turn the pages.
				pageSystem.btnPageL.AddComponent<UIButton>().onClick.Add(new EventDelegate(pageSystem, "OnClick_PriorPage"));
				pageSystem.btnPageU.AddComponent<UIButton>().onClick.Add(new EventDelegate(pageSystem, "OnClick_PriorPage"));
				pageSystem.btnPageR.AddComponent<UIButton>().onClick.Add(new EventDelegate(pageSystem, "OnClick_NextPage"));
				pageSystem.btnPageD.AddComponent<UIButton>().onClick.Add(new EventDelegate(pageSystem, "OnClick_NextPage"));
				return pages;
			}
			if (name == "ui_window_games")
			{
				GameObject window = NewPrefab(inAssetName);
				UI_Window_Games games = window.AddComponent<UI_Window_Games>();
				WindowClassMap.AddBlankParts(games);
				GameObject tile = NewPrefab("UI_Btn_MiniGame");
				WindowClassMap.AddBlankParts(tile.AddComponent<UI_Btn_MiniGame>());
				games.pageSystemInfo.prefab = tile;
				return window;
			}
			if (name == "ui_window_ebook")
			{
				// The e-book shelf: its page system shows a book button for each listed e-book.
				GameObject window = NewPrefab(inAssetName);
				UI_Window_EBook shelf = window.AddComponent<UI_Window_EBook>();
				WindowClassMap.AddBlankParts(shelf);
				GameObject book = NewPrefab("UI_Btn_EBook");
				WindowClassMap.AddBlankParts(book.AddComponent<UI_Btn_EBook>());
				shelf.pageSystemInfo.prefab = book;
				return window;
			}
			if (name == "ui_window_avatarcustomize")
			{
				// The customiser holds its clothing window (shown with it), which holds the outfits and
				// animal switch menus (opened from it).
				GameObject window = NewPrefab(inAssetName);
				UI_AvatarCustomizer customizer = window.AddComponent<UI_AvatarCustomizer>();
				WindowClassMap.AddBlankParts(customizer);
				UI_Window_AvatarClothing clothing = customizer.windowClothing;
				clothing.OpenOnStart = true;
				clothing.gameObject.SetActive(true);
				WindowClassMap.AddBlankParts(clothing.menuAvatarOutfits);
				clothing.menuAvatarOutfits.maxFreeOutfitsDefId = "45801";
				// The sort button the outfits menu restores is the one chosen when it opens; the prefab holds none.
				UnityEngine.Object.DestroyImmediate(clothing.menuAvatarOutfits.lastSorted.gameObject);
				clothing.menuAvatarOutfits.lastSorted = null;
				WindowClassMap.AddBlankParts(clothing.menuAvatarSwitch);
				AddCustomizerParts(customizer);
				AddCustomizerPetParts(customizer);
				return window;
			}
			if (name == "model")
			{
				return DenItemModel(inAssetName);
			}
			if (key.Contains("model") || name == "world")
			{
				GameObject model = NewPrefab(inAssetName);
				model.AddComponent<Animator>();
				return model;
			}
			if (!name.StartsWith("avatar_") && !name.StartsWith("pet_"))
			{
				return null;
			}
			GameObject prefab = NewPrefab(inAssetName);
			if (name.StartsWith("avatar_"))
			{
				// An avatar's prefab is on the Player layer, which trigger volumes check.
				prefab.layer = GetLayer.Player();
			}
			prefab.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
			ActorBase actor;
			if (name == "avatar_local")
			{
				actor = prefab.AddComponent<Avatar_Local>();
			}
			else if (name == "avatar_network")
			{
				actor = prefab.AddComponent<Avatar_Network>();
			}
			else if (name == "avatar_fakeclone")
			{
				actor = prefab.AddComponent<Avatar_FakeClone>();
			}
			else if (name.StartsWith("pet_"))
			{
				Actor_Pet pet = prefab.AddComponent<Actor_Pet>();
				if (name == "pet_network" || name == "pet_local")
				{
					// The player's own pet and another player's follow their owner; a den item's pet
					// (Pet_Network, no owner) wanders about its item.
					pet.stateMachine = prefab.AddComponent<Actor_Pet_StateMachine>();
					pet.stateMachine._aiMode = Actor_Pet_StateMachine.PetAIMode.FollowOwnerOrWander;
				}
				else if (name == "pet_ui")
				{
					AddShopPetAnimation(prefab);
				}
				actor = pet;
			}
			else
			{
				actor = prefab.AddComponent<AvatarBase>();
			}
			actor.usesActorUI = true;
			// The world's avatars bring their current pets.
			actor.usesPets = name == "avatar_local" || name == "avatar_network";
			prefab.AddComponent<ActorMesh>();
			prefab.AddComponent<Actor_Mover_World>();
			return prefab;
		}

		/// <summary>A prefab is kept under an inactive holder, so that only its copies run.</summary>
		internal static GameObject NewPrefab(string inName)
		{
			if (_holder == null)
			{
				_holder = new GameObject("Prefabs");
				_holder.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(_holder);
			}
			GameObject prefab = new GameObject(inName);
			prefab.transform.SetParent(_holder.transform, false);
			return prefab;
		}
	}
}
