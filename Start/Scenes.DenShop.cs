using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The den and shop part of the scenes: a den level's floor and walls (the den collision items are
	/// placed on), its hotspot spots and the hotspot camera's mount, its scene music; the hub's furniture store entrance;
	/// in Main, the UI's fall-through object that passes touches on the world to the touch manager, and the den songs' music.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The hub's furniture store (StoreChartData).</summary>
		public const string HUB_STORE = "9960";

		static partial void AddDenShopScenes(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			AddToLevel(ioScenes, "TownCenter", root =>
			{
				// A store entrance: its button comes up under the store manager and opens the store.
				GameObject store = NewChild(root, "Store_Furniture");
				store.transform.position = new Vector3(4f, 0f, 6f);
				StoreManager2D storeManager = store.AddComponent<StoreManager2D>();
				storeManager.storeChartDefID = HUB_STORE;
				storeManager.storeSkin = UI_Shop.EStoreSkin.GEM;
				NewChild<UI_EnterStoreButton>(store, "EnterStore");
			});
		}

		static partial void AddMainDenShop(GameObject inUIRoot)
		{
			NewChild<UI_FallthroughButton>(inUIRoot, "Fallthrough");
		}

		/// <summary>
		/// A den's room: a 30 x 30 floor before the spawn point and walls at its back and left (den
		/// collision, seen by the physics from their bounds, with the renderers the wallpaper and
		/// flooring go on), the highlight box of the item being placed, the hotspot camera's mount, one hotspot zone holding a spot per
		/// HotSpotLocationChartData row of the level's den, and a den's scene music.
		/// </summary>
		private static void AddDenRoom(GameObject inRoot, LevelDef inLevel)
		{
			DenManager den = inRoot.GetComponent<DenManager>();
			den.Den = inRoot;
			den.DenFloors.Add(DenSurface(inRoot, "Floor", new Vector3(0f, -0.1f, 5f), new Vector3(30f, 0.2f, 30f)));
			den.DenWalls.Add(DenSurface(inRoot, "WallBack", new Vector3(0f, 4f, 20f), new Vector3(30f, 8f, 0.2f)));
			den.DenWalls.Add(DenSurface(inRoot, "WallLeft", new Vector3(-15f, 4f, 5f), new Vector3(0.2f, 8f, 30f)));
			// The highlight box around the item being placed.
			GameObject highlight = NewChild(inRoot, "PlacementObject");
			highlight.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Color"));
			inRoot.GetComponent<DenItemManager>().PlacementObject = highlight;

			HotSpotManager hotSpots = inRoot.GetComponent<HotSpotManager>();
			hotSpots.cameraMount = NewChild(inRoot, "HotSpotCameraMount").transform;
			hotSpots.cameraMount.position = new Vector3(0f, 8f, -9f);
			hotSpots.cameraMount.LookAt(Vector3.zero);
			hotSpots.uiHotSpotZonePrefab = Prefabs.NewPrefab("UI_HotSpotZone").AddComponent<UI_HotSpotZone>();
			UI_HotSpotLocation spotUI = Prefabs.NewPrefab("UI_HotSpotLocation").AddComponent<UI_HotSpotLocation>();
			WindowClassMap.AddBlankParts(spotUI);
			hotSpots.uiHotSpotLocationPrefab = spotUI;

			GameObject group = NewChild(inRoot, "HotSpots");
			group.transform.position = new Vector3(0f, 0f, 8f);
			NewChild<HotSpotZone>(group, "Zone").cameraMount = NewChild(group, "ZoneCameraMount").transform;
			float x = -6f;
			foreach (HotSpotLocationDef spot in ChartDataObject<HotSpotLocationDef, HotSpotLocationChartData>.instance.defList)
			{
				DenDef spotDen = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(spot.denRef, true);
				if (spotDen == null || spotDen.levelRef != inLevel.defID)
				{
					continue;
				}
				GameObject place = NewChild(group, "Spot " + spot.defName);
				place.transform.localPosition = new Vector3(x, 0f, 0f);
				x += 3f;
				place.SetActive(false);
				HotSpotLocation location = place.AddComponent<HotSpotLocation>();
				location.hotSpotLocationDefID = spot.defID;
				location.cameraMount = NewChild(place, "CameraMount").transform;
				location.spawnLocation = NewChild(place, "SpawnLocation").transform;
				place.SetActive(true);
			}

			// A den's scene music: its own tune (the default den song) until a chosen song takes over.
			if (inLevel.levelType == ELevelType.DEN) MusicSource(NewChild(NewChild<CoreSceneMusic>(inRoot, "SceneMusic").gameObject, "Music Source"), DenSongs["30209"]);
		}

		/// <summary>The den songs' music (DenAudioChartData rows by their bundle ids): their clips, blank, under Audio/Music.</summary>
		internal static readonly Dictionary<string, string> DenSongs = new Dictionary<string, string> { { "9601", "Song" }, { "30209", "DenMusicDefault" } };

		/// <summary>The audio manager's den music mapping: a music source a den song, which a chosen song plays through the den's scene music.</summary>
		internal static DenMusicMapping DenMusic()
		{
			DenMusicMapping mapping = ScriptableObject.CreateInstance<DenMusicMapping>();
			List<DenMusicMapEntry> entries = new List<DenMusicMapEntry>();
			foreach (KeyValuePair<string, string> song in DenSongs)
			{
				entries.Add(new DenMusicMapEntry { name = song.Value, denAudioDefID = song.Key, musicFile = MusicSource(Prefabs.NewPrefab(song.Value), song.Value) });
			}
			typeof(DenMusicMapping).GetField("denMusicMaps", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(mapping, entries.ToArray());
			return mapping;
		}

		private static CoreAudioSource MusicSource(GameObject inObject, string inBundleID)
		{
			inObject.AddComponent<AudioSource>().playOnAwake = false;
			CoreAudioSource source = inObject.AddComponent<CoreAudioSource>();
			source.bundledAssetsAudioClipPath = "Audio/Music/" + inBundleID + "/";
			return source;
		}

		private static GameObject DenSurface(GameObject inRoot, string inName, Vector3 inCenter, Vector3 inSize)
		{
			GameObject surface = NewChild(inRoot, inName);
			surface.layer = GetLayer.DenCollision();
			surface.transform.position = inCenter;
			surface.AddComponent<BoxCollider>().size = inSize;
			surface.AddComponent<MeshRenderer>();
			return surface;
		}
	}
}
