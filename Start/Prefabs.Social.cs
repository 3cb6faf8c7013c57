using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The social part's window layouts: the bubble chat window with its category colours (one
	/// plain pair, black on white, that every category wraps to), the game invite, naming a pack and its
	/// crest, the pack search, a pack's info and the buddies to invite to a pack, and the daily gift calendar.
	/// </summary>
	public static partial class Prefabs
	{
		static partial void AddSocialLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts)
		{
			ioLayouts.Add("ui_window_bubblechat", inName =>
			{
				GameObject window = NewPrefab(inName);
				UI_Window_BubbleChat bubbleChat = window.AddComponent<UI_Window_BubbleChat>();
				WindowClassMap.AddBlankParts(bubbleChat);
				bubbleChat.categoryColors = new[] { new UI_Window_BubbleChat.BubbleColors { bg = Color.white, label = Color.black } };
				return window;
			});
			// A game invite's text names the inviter (LocalizationChartData 47700).
			ioLayouts.Add("ui_popup_gameinvite", inName => NewWindow<UI_Popup_GameInvite>(inName, invite => invite.localizationDefID = "47700"));
			// Naming a pack: its buttons sit in a grid.
			ioLayouts.Add("ui_window_packname", inName => NewWindow<UI_Window_PackName>(inName, name =>
			{
				UIGrid buttons = Scenes.NewChild<UIGrid>(name.gameObject, "Buttons");
				foreach (Component button in new Component[] { name.btnNext, name.btnBack, name.btnRename })
				{
					button.transform.SetParent(buttons.transform, false);
				}
			}));
			ioLayouts.Add("ui_window_pack_crestcreator", inName => NewWindow<UI_Window_Pack_CrestCreator>(inName, CrestCreatorParts));
			// A pack found: its allegiance icon is a helper that opens the allegiance's story.
			ioLayouts.Add("ui_window_packsearch", inName => NewWindow<UI_Window_PackSearch>(inName, search =>
			{
				search.packAvailablePrefab.textureAllegianceIcon.gameObject.AddComponent<UI_Btn_PackUXHelper>().type = UI_Btn_PackUXHelper.Type.Allegiance;
			}));
			// A pack's members are laid out in a table.
			ioLayouts.Add("ui_window_packinfo", inName => NewWindow<UI_Window_PackInfo>(inName, info => info.packMembersScroll.gameObject.AddComponent<UITable>()));
			// A buddy to invite is a button (a buddy already in a pack a disabled one).
			ioLayouts.Add("ui_window_packinvitebuddies", inName => NewWindow<UI_Window_PackInviteBuddies>(inName, invite => invite.btnPackInviteBuddyPrefab.gameObject.AddComponent<UIButton>()));
			ioLayouts.Add("ui_window_dailygifts", inName =>
			{
				// The daily gift calendar: a gift button turns its model (the spin script on the
				// button), and an unopened gift shows the wrapped box model with its day number.
				GameObject window = NewPrefab(inName);
				UI_Window_DailyGifts gifts = window.AddComponent<UI_Window_DailyGifts>();
				WindowClassMap.AddBlankParts(gifts);
				gifts.dailyGiftPrefab.gameObject.AddComponent<UI_SpinWithMouse>().target = gifts.dailyGiftPrefab.modelParent;
				GameObject box = NewPrefab("DailyGiftBox");
				Scenes.NewChild<UILabel>(box, "Day");
				gifts.giftModels = new[] { box };
				return window;
			});
		}

		/// <summary>
		/// A hideout loyalty chest's or gem tree's parts (its den item model is a blank one): the model shown
		/// before and after it is redeemed, and the tree's gem spawn points.
		/// </summary>
		internal static void AddHideoutItemParts(GameObject ioModel, bool inGemTree)
		{
			List<string> parts = new List<string> { "Redeemed", "NotRedeemed" };
			if (inGemTree)
			{
				parts.AddRange(new[] { "gem_spawn", "gem_spawn", "gem_spawn" });
			}
			for (int i = 0; i < parts.Count; i++)
			{
				GameObject part = new GameObject(parts[i]);
				part.transform.SetParent(ioModel.transform, false);
				part.transform.localPosition = new Vector3(i - 2f, 2f, 0f);
			}
		}

		/// <summary>
		/// The pack crest creator: each choice's scroll view lays its buttons out in a table and is
		/// its own selector (the buttons find it there); a crest button is a texture and a button, a preview
		/// a texture;
		/// the pickers' materials are plain ones; the colours are ListChartData 47720's.
		/// </summary>
		private static void CrestCreatorParts(UI_Window_Pack_CrestCreator inCreator)
		{
			inCreator.colorListDefId = "47720";
			// Its crest previews are textures.
			inCreator.crestPreview.gameObject.AddComponent<UITexture>();
			inCreator.crestPreview2.gameObject.AddComponent<UITexture>();
			// Its finish button's label, which reads Save when a pack's crest is edited.
			Scenes.NewChild<UILabel>(inCreator.groupFinishButton, "Label");
			foreach (CrestCreatorButton button in new[] { inCreator.crestSpriteButtonPrefab, inCreator.crestColorButtonPrefab })
			{
				button.gameObject.AddComponent<UITexture>();
				button.gameObject.AddComponent<UIButton>();
			}
			Shader shader = Shader.Find("Unlit/Texture");
			inCreator.shapeSelectionMat = new Material(shader);
			inCreator.iconSelectionMat = new Material(shader);
			inCreator.iconPatternSelectionMat = new Material(shader);
			inCreator.backgroundSelectionMat = new Material(shader);
			inCreator.crestPreviewMat = new Material(shader);
			foreach (string choice in new[] { "Shape", "ShapeColor", "BackgroundPattern", "BackgroundColor1", "BackgroundColor2", "Icon", "IconPattern", "IconColor1", "IconColor2" })
			{
				FieldInfo selectorField = typeof(UI_Window_Pack_CrestCreator).GetField("selector" + choice);
				FieldInfo viewField = typeof(UI_Window_Pack_CrestCreator).GetField(char.ToLowerInvariant(choice[0]) + choice.Substring(1) + "ScrollView");
				UIScrollView view = (UIScrollView)viewField.GetValue(inCreator);
				UnityEngine.Object.DestroyImmediate(((Component)selectorField.GetValue(inCreator)).gameObject);
				view.gameObject.AddComponent<UITable>();
				UI_Window_Pack_CrestCreator_Selector selector = view.gameObject.AddComponent<UI_Window_Pack_CrestCreator_Selector>();
				selector.scrollView = view;
				selector.windowCreator = inCreator;
				selector.expander = Scenes.NewChild<UI_Window_Pack_CrestCreator_SelectionExpand>(view.gameObject, "Expander");
				selector.widgetDisabled = Scenes.NewChild<UIWidget>(view.gameObject, "Disabled");
				selector.widgetDisabled.gameObject.AddComponent<BoxCollider>().enabled = false;
				selectorField.SetValue(inCreator, selector);
			}
		}
	}
}
