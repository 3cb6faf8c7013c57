using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The den and shop part of the scenes: a den level's floor and walls (the den collision items are
	/// placed on), its hotspot spots and the hotspot camera's mount; the hub's furniture store entrance;
	/// in Main, the UI's fall-through object that passes touches on the world to the touch manager.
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
		/// flooring go on), the highlight box of the item being placed, the hotspot camera's mount, and one hotspot zone holding a spot per
		/// HotSpotLocationChartData row of the level's den.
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
