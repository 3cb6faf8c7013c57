using System;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The den and shop part of the prefabs: a den item's model (its art is missing: a blank model
	/// with the "box_collider" child a placed item is touched, dragged and turned by) and the store
	/// entrance's button.
	/// </summary>
	public static partial class Prefabs
	{
		static partial void AddDenShopLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts)
		{
			// The home editor fills its furniture list when enabled: its copy is made inactive, like a
			// bundled window's, so that it wakes up once, when the window manager shows it.
			Func<string, GameObject> denCustomize = ioLayouts["ui_window_dencustomize"];
			ioLayouts["ui_window_dencustomize"] = name =>
			{
				GameObject prefab = denCustomize(name);
				prefab.SetActive(false);
				// Its furniture list stands in the group the window hides while no den is loaded (between two rooms).
				UI_DenCustomize den = prefab.GetComponent<UI_DenCustomize>();
				den.pageSystemInfo.pageSystemParent.SetParent(den.m_groupAll.transform, false);
				return prefab;
			};
			// The pet shop's look step: its colour wheels (body, second body, eye colours) set the shop's pet
			// (UIColorWheel.customizer).
			ioLayouts.Add("ui_window_petshop_customize", inName => NewWindow<UI_Window_PetShop_Customize>(inName, look =>
			{
				SetUpColorWheel(look.colorWheel_Color1, UIColorWheel.EColorWheelType.BODY_PRIMARY);
				SetUpColorWheel(look.colorWheel_Color2, UIColorWheel.EColorWheelType.BODY_SECONDARY);
				SetUpColorWheel(look.colorWheel_Eyes, UIColorWheel.EColorWheelType.EYES);
				foreach (UIColorWheel wheel in new[] { look.colorWheel_Color1, look.colorWheel_Color2, look.colorWheel_Eyes })
				{
					wheel.customizer = look;
					// One ring of colour buttons (widgets), a tap picks one.
					wheel.RingMenu.Rings = new List<UIRingMenu.Ring> { new UIRingMenu.Ring { maxItems = 24, radius = 120f } };
					wheel.ButtonTemplate.gameObject.AddComponent<UIWidget>();
				}
				look.petEyeWheel.customizer = look;
			}));
			ioLayouts.Add("ui_btn_enterstore", name =>
			{
				GameObject prefab = NewPrefab(name);
				UI_Btn_EnterStore enter = prefab.AddComponent<UI_Btn_EnterStore>();
				WindowClassMap.AddBlankParts(enter);
				UIButton button = Scenes.NewChild<UIButton>(prefab, "Button");
				button.onClick.Add(new EventDelegate(enter, "BtnClicked"));
				return prefab;
			});
		}

		/// <summary>The customiser's pet mode parts: the pet's name, a button that renames the pet (shown in pet mode), the pet clothing store and the animals menu's pet store.</summary>
		internal static void AddCustomizerPetParts(UI_AvatarCustomizer inCustomizer)
		{
			UI_AvatarName petName = Scenes.NewChild<UI_AvatarName>(inCustomizer.gameObject, "PetName");
			petName.type = UI_AvatarName.Type.PET;
			WindowClassMap.AddBlankParts(petName);
			petName.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(petName, "BtnClicked_ChangeAvatarName"));
			petName.gameObject.SetActive(false);
			inCustomizer.groupModePet = new[] { petName.gameObject };
			// Its clothing menu's shopping button opens the pet clothing store (no avatar mannequin).
			StoreManager2D store = inCustomizer.windowClothing.storePetAccessories;
			store.storeChartDefID = "9970";
			UnityEngine.Object.DestroyImmediate(store.mannequinAttachPoint);
			store.mannequinAttachPoint = null;
			// Its animals menu's add-pet button opens the pet store (the pet shop's steps), held on the menu itself.
			StoreManager2D petStore = inCustomizer.windowClothing.menuAvatarSwitch.gameObject.AddComponent<StoreManager2D>();
			petStore.storeChartDefID = "29434";
			petStore.storeSkin = UI_Shop.EStoreSkin.SAPPHIRE;
		}

		/// <summary>
		/// A den song's clip (Scenes.DenSongs; its audio is missing): a minute of silence, so that it plays on as
		/// music does; null for other clips (the bundle's blank placeholder).
		/// </summary>
		private static AudioClip MusicClip(AssetBundle inBundle, string inAssetName)
		{
			return Scenes.DenSongs.ContainsValue(inAssetName) ? AudioClip.Create(inAssetName, 60 * 44100, 1, 44100, false) : null;
		}

		/// <summary>The pet shop's pet (actor 30212) walks in and out with its clips "petEnter" and "petExit" (blank).</summary>
		private static void AddShopPetAnimation(GameObject inPet)
		{
			Animation animation = inPet.AddComponent<Animation>();
			animation.AddClip(new AnimationClip(), "petEnter");
			animation.AddClip(new AnimationClip(), "petExit");
		}

		/// <summary>
		/// A "Model" asset (a den item's, a den room's or a currency's model, shown in the den and the
		/// stores): its Animator, a unit box child named "box_collider" (Interactable.CreateBoxCollider)
		/// and the "storepivot" a store shows it by.
		/// </summary>
		private static GameObject DenItemModel(string inName)
		{
			GameObject model = NewPrefab(inName);
			model.AddComponent<Animator>();
			foreach (string part in new[] { "box_collider", "storepivot" })
			{
				new GameObject(part).transform.SetParent(model.transform, false);
			}
			return model;
		}
	}
}
