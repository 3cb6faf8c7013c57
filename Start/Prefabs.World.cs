using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The world's window layouts: the 3D world map (a land, and a place for each top-level level of
	/// the level chart), the journey book (a page for each region of its chart, holding that region's items)
	/// and its item fact popup (two photo slides), the photo album (its page lays out its photos in a grid).
	/// </summary>
	public static partial class Prefabs
	{
		/// <summary>The items each journey book region's page shows (JourneyBookItemChartData by region).</summary>
		private static readonly Dictionary<string, string[]> JourneyBookRegionItems = new Dictionary<string, string[]>
		{
			{ "24601", new[] { "24604" } },
			{ "24602", new[] { "24605" } }
		};

		static partial void AddWorldLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts)
		{
			ioLayouts.Add("ui_window_map3d", NewWorldMap);
			ioLayouts.Add("ui_window_journeybook", NewJourneyBook);
			ioLayouts.Add("ui_window_journeybookfact", NewJourneyBookFact);
			ioLayouts.Add("ui_window_photoalbum", NewPhotoAlbum);
			ioLayouts.Add("ui_window_actions", NewActions);
		}

		/// <summary>
		/// The world map: its view of all lands, its land (pressed to zoom in), and a place of that land
		/// (held to travel there) for each top-level level; its place button shows its building icon in an icon group.
		/// </summary>
		private static GameObject NewWorldMap(string inName)
		{
			// Saved inactive, like the window's prefab: it wakes once the window manager shows it.
			GameObject map = NewPrefab(inName);
			map.SetActive(false);
			Transform view = Scenes.NewChild<Transform>(map, "View");
			// Its land (a mesh), named after the lobby level: pressed, the map zooms to it and its places take presses.
			UI_Btn_Map3D_Location land = Scenes.NewChild<UI_Btn_Map3D_Location>(view.gameObject, "Jamaa");
			land.type = UI_Window_Map3D.EButtonType.LAND;
			land.land = UI_Window_Map3D.ELands.JAMAA;
			land.levelID = "1446";
			land.gameObject.AddComponent<MeshRenderer>();
			foreach (LevelDef level in ChartDataObject<LevelDef, LevelChartData>.instance.defList)
			{
				if (level.isTopLevel)
				{
					UI_Btn_Map3D_Location place = Scenes.NewChild<UI_Btn_Map3D_Location>(view.gameObject, "Place" + level.defID);
					place.land = UI_Window_Map3D.ELands.JAMAA;
					place.levelID = level.defID;
					// Its building's mesh, tinted while held (blank art).
					place.gameObject.AddComponent<MeshRenderer>();
				}
			}
			UI_Window_Map3D window = map.AddComponent<UI_Window_Map3D>();
			WindowClassMap.AddBlankParts(window);
			// Its land buttons are the ones it spawns for its lands, none blank.
			foreach (System.Reflection.FieldInfo landButton in typeof(UI_Window_Map3D.LandButtons).GetFields())
			{
				UnityEngine.Object.DestroyImmediate(((Component)landButton.GetValue(window.landButtons)).gameObject);
			}
			window.landButtons = new UI_Window_Map3D.LandButtons();
			UI_Btn_Map3D button = NewPrefab("UI_Btn_Map3D").AddComponent<UI_Btn_Map3D>();
			button.transIcon = Scenes.NewChild<UIWidget>(button.gameObject, "Icon").transform;
			button.textureBuildingType = Scenes.NewChild<UITexture>(button.transIcon.gameObject, "Texture");
			WindowClassMap.AddBlankParts(button);
			window.buildings.buttonPrefab = button;
			window.locations.Start = window.locations.All = view;
			// The camera's viewpoint on its land, nearer than the view of all lands.
			window.locations.Jamaa = Scenes.NewChild<Transform>(map, "JamaaView");
			window.locations.Jamaa.localPosition = new Vector3(0f, -10f, 10f);
			return map;
		}

		/// <summary>
		/// The journey book: a region page for each row of its region chart (title, background, reward
		/// groups, and an item for each of the region's items), the tab template and the tutorial popup.
		/// </summary>
		private static GameObject NewJourneyBook(string inName)
		{
			GameObject root = NewPrefab(inName);
			UI_Window_Journeybook book = root.AddComponent<UI_Window_Journeybook>();
			WindowClassMap.AddBlankParts(book);
			foreach (JourneyBookRegionDef region in ChartDataObject<JourneyBookRegionDef, JourneyBookRegionChartData>.instance.defList)
			{
				UI_JourneybookRegionPage page = NewPrefab("Page" + region.defID).AddComponent<UI_JourneybookRegionPage>();
				page.regionID = region.defID;
				WindowClassMap.AddBlankParts(page);
				string[] items;
				JourneyBookRegionItems.TryGetValue(region.defID, out items);
				foreach (string itemID in items ?? new string[0])
				{
					UI_JourneybookItem item = Scenes.NewChild<UI_JourneybookItem>(page.contentGroup, "Item" + itemID);
					item.itemID = itemID;
					WindowClassMap.AddBlankParts(item);
				}
				book.PagePrefabs.Add(page);
			}
			book.TabPrefab = NewPrefab("UI_Btn_JourneybookPageTab").AddComponent<UI_Btn_JourneybookPageTab>();
			WindowClassMap.AddBlankParts(book.TabPrefab);
			book.tutorialWindow = Scenes.NewChild<FENSANOR.NGUI.AJPWWindow>(root, "Tutorial");
			WindowClassMap.AddBlankParts(book.tutorialWindow);
			book.tutorialWindow.gameObject.SetActive(false);
			return root;
		}

		/// <summary>
		/// The journey book's item fact popup: its two photo slides, each with its image downloader. It
		/// opens once loaded (the popup queue loads a window that is no popup class, and opens only one
		/// already loaded).
		/// </summary>
		private static GameObject NewJourneyBookFact(string inName)
		{
			GameObject root = NewPrefab(inName);
			UI_Window_JourneybookFact window = root.AddComponent<UI_Window_JourneybookFact>();
			window.OpenOnStart = true;
			WindowClassMap.AddBlankParts(window);
			foreach (UI_Btn_FactPhoto slide in new[] { window.photoBtnA, window.photoBtnB })
			{
				slide.imageDownloader = Scenes.NewChild<UI_DownloadAndAssignImage>(slide.gameObject, "Image");
				slide.imageDownloader.gameObject.AddComponent<UITexture>();
			}
			return root;
		}
	
		/// <summary>The photo album: its page template lays out the page's photos in a grid.</summary>
		private static GameObject NewPhotoAlbum(string inName)
		{
			GameObject root = NewPrefab(inName);
			UI_Window_PhotoAlbum album = root.AddComponent<UI_Window_PhotoAlbum>();
			WindowClassMap.AddBlankParts(album);
			album.photoAlbumPagePrefab.gameObject.AddComponent<UIGrid>();
			return root;
		}
	}
}
