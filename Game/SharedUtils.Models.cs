using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item models and avatars shown in windows: loading them from bundles, placing them on a dais,
/// colouring them.
/// </summary>
public partial class SharedUtils
{
	/// <summary>
	/// Actor prefabs used for avatars and pets shown in windows.
	/// </summary>
	public const string UIAvatarPrefabDefID = "22087";
	public const string UIPetPrefabDefID = "30212";

	#region Colours

	/// <summary>
	/// Tints every material below the object with one colour def (main colour).
	/// </summary>
	public static void ChangeColor(GameObject inObject, string inColorDefID)
	{
		ColorDef color = GetColorDef(inColorDefID);
		if (inObject == null || color == null)
		{
			return;
		}
		inObject.transform.SetAllChildShaderColor("_Color", color.primaryColor);
	}

	/// <summary>
	/// Sets the item's tint channels (red, green, blue and alpha masks of the item shader) to
	/// colour defs; "-1" or unknown ids leave a channel as it is.
	/// </summary>
	public static void ChangeColor(GameObject inObject, string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID)
	{
		if (inObject == null)
		{
			return;
		}

		string[] channels = { "_RedColor", "_GreenColor", "_BlueColor", "_AlphaColor" };
		string[] colors = { inColor1DefID, inColor2DefID, inColor3DefID, inColor4DefID };
		for (int i = 0; i < channels.Length; i++)
		{
			ColorDef color = GetColorDef(colors[i]);
			if (color != null)
			{
				inObject.transform.SetAllChildColors(channels[i], color.primaryColor);
			}
		}
	}

	/// <summary>
	/// Moves the item to the colour set after inColorIndex (wrapping round) and applies it, or,
	/// with inUseGivenIndex, applies set inColorIndex itself (the first set for -1);
	/// outColorIndex is the set now shown.
	/// </summary>
	public static void ChangeColor(GameObject inObject, PurchasableDef inDef, int inColorIndex, out int outColorIndex, bool inUseGivenIndex = false)
	{
		outColorIndex = inColorIndex;
		List<List<string>> sets = GetColorSets(inDef);
		if (sets == null || sets.Count == 0)
		{
			return;
		}

		outColorIndex = inUseGivenIndex
			? Mathf.Clamp(inColorIndex, 0, sets.Count - 1)
			: (Mathf.Max(-1, inColorIndex) + 1) % sets.Count;
		List<string> set = sets[outColorIndex];
		ChangeColor(inObject,
			set.Count > 0 ? set[0] : "-1",
			set.Count > 1 ? set[1] : "-1",
			set.Count > 2 ? set[2] : "-1",
			set.Count > 3 ? set[3] : "-1");
	}

	/// <summary>
	/// Sets one colour value of a material from a colour def.
	/// </summary>
	public static void SetMatParam(Material inMaterial, string inProperty, string inColorDefID)
	{
		ColorDef color = GetColorDef(inColorDefID);
		if (inMaterial != null && color != null)
		{
			inMaterial.SetColor(inProperty, color.primaryColor);
		}
	}

	public static void SetMatParam(Material inMaterial, string inProperty, Color inColor)
	{
		if (inMaterial != null)
		{
			inMaterial.SetColor(inProperty, inColor);
		}
	}

	private static ColorDef GetColorDef(string inColorDefID)
	{
		if (!BaseDef.isValidDefID(inColorDefID))
		{
			return null;
		}
		return ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(inColorDefID, true);
	}

	private static List<List<string>> GetColorSets(BaseDef inDef)
	{
		if (inDef is AvatarAccessoryDef)
		{
			return ((AvatarAccessoryDef)inDef).colorDefIDs;
		}
		if (inDef is DenAccessoryDef)
		{
			return ((DenAccessoryDef)inDef).colorDefIDs;
		}
		return null;
	}

	#endregion

	#region Models

	/// <summary>
	/// The model of the right quality from an accessory's quality set (the best one there is at
	/// or below the asked quality; None asks for the device's quality).
	/// </summary>
	public static GameObject GetModelFromDataQuality(string inPath, DataQuality inDataQuality, AssetQualityLevel inQuality)
	{
		if (inDataQuality == null)
		{
			Dbg.LogWarning("No quality set at " + inPath);
			return null;
		}

		AssetQualityLevel quality = inQuality;
		if (quality == AssetQualityLevel.None)
		{
			quality = DeviceQuality();
		}

		GameObject high = inDataQuality.highQuality;
		GameObject medium = inDataQuality.mediumQuality;
		GameObject low = inDataQuality.lowQuality;
		switch (quality)
		{
			case AssetQualityLevel.High:
				return high != null ? high : (medium != null ? medium : low);
			case AssetQualityLevel.Medium:
				return medium != null ? medium : (low != null ? low : high);
			default:
				return low != null ? low : (medium != null ? medium : high);
		}
	}

	private static AssetQualityLevel DeviceQuality()
	{
		switch (CoreGlobalSettingsManager.instance != null ? CoreGlobalSettingsManager.instance.quality : GlobalSettingsData.AssetQuality.High)
		{
			case GlobalSettingsData.AssetQuality.Low:
				return AssetQualityLevel.Low;
			case GlobalSettingsData.AssetQuality.Medium:
				return AssetQualityLevel.Medium;
			default:
				return AssetQualityLevel.High;
		}
	}

	/// <summary>
	/// Where the model of a clothing item is in its bundle.
	/// </summary>
	public static IEnumerator GetAvatarAccessoryModelPath(string inDefID, Action<string> inCallback, Action inOnMissing = null, GameObject inOwner = null)
	{
		AvatarAccessoryDef def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inDefID, true);
		if (def == null)
		{
			if (inOnMissing != null)
			{
				inOnMissing();
			}
			yield break;
		}

		inCallback(def.fullBundleID + "/Model/");
	}

	/// <summary>
	/// A new copy of a clothing item's model in the device's quality (null when it cannot load).
	/// </summary>
	public static IEnumerator GetAvatarAccessoryModel(string inDefID, Action<GameObject> inCallback)
	{
		AvatarAccessoryDef def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inDefID, true);
		if (def == null)
		{
			inCallback(null);
			yield break;
		}

		string path = def.fullBundleID + "/DataQuality/";
		DataQuality dataQuality = null;
		yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<DataQuality>(path, loaded => dataQuality = loaded, BundleLoadType.LoadAsset, BundleQueue.UI));

		GameObject model = GetModelFromDataQuality(path, dataQuality, AssetQualityLevel.None);
		GameObject copy = model != null ? (GameObject)Instance(model) : null;
		if (copy != null)
		{
			copy.transform.SplitAllMaterials();
		}
		inCallback(copy);
	}

	/// <summary>
	/// A new copy of a den item's model (null when it cannot load). With an owner, the loaded asset
	/// is cached for as long as the owner lives.
	/// </summary>
	public static IEnumerator GetDenAccessoryModel(string inDefID, Action<GameObject> inCallback, GameObject inOwner = null)
	{
		DenAccessoryDef def = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(inDefID, true);
		if (def == null)
		{
			inCallback(null);
			yield break;
		}

		GameObject model = null;
		yield return GCR.instance.StartCoroutine(LoadModel(def.fullBundleID + "/Model/", inOwner, loaded => model = loaded));
		inCallback(model != null ? (GameObject)Instance(model) : null);
	}

	private static IEnumerator LoadModel(string inPath, GameObject inOwner, Action<GameObject> inCallback)
	{
		if (inOwner != null)
		{
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<GameObject>(inPath, inOwner, BundleLoadType.LoadAsset, BundleQueue.UI, inCallback));
		}
		else
		{
			yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(inPath, inCallback, BundleLoadType.LoadAsset, BundleQueue.UI));
		}
	}

	/// <summary>
	/// Shows an item under inParent: avatars and pets as actors, clothing, den items, den rooms
	/// and currency bags as their models, placed and sized by the def's UI values, coloured with
	/// the given colour defs. inIcon (if any) is hidden once a model is shown.
	/// </summary>
	public static IEnumerator GetModel(GameObject inParent, UITexture inIcon, BaseDef inDef,
		string inColor1DefID = "-1", string inColor2DefID = "-1", string inColor3DefID = "-1", string inColor4DefID = "-1",
		bool inPlaceForUI = true, bool inSetLayer = true, bool inSplitMaterials = true, ActorInfo inActorInfo = null)
	{
		if (inParent == null || inDef == null)
		{
			yield break;
		}

		AvatarDef avatarDef = inDef as AvatarDef;
		if (avatarDef != null)
		{
			ActorInfo info = inActorInfo;
			if (info == null)
			{
				info = avatarDef.isPet ? (ActorInfo)PetInfo.CreateDefault(avatarDef) : AvatarInfo.CreateDefault(avatarDef);
			}
			yield return GCR.instance.StartCoroutine(SpawnAvatar(info, inParent.transform, inPlaceForUI, inSetLayer));
			SetActive(inIcon, false);
			yield break;
		}

		string path = null;
		Vector3 position = Vector3.zero;
		Vector3 rotation = Vector3.zero;
		float scale = 1f;

		PurchasableDef purchasable = inDef as PurchasableDef;
		if (purchasable != null)
		{
			position = purchasable.uiPosition;
			rotation = purchasable.uiRotation;
			scale = purchasable.uiScale;
		}

		GameObject model = null;
		if (inDef is AvatarAccessoryDef)
		{
			yield return GCR.instance.StartCoroutine(GetAvatarAccessoryModel(inDef.defID, loaded => model = loaded));
		}
		else
		{
			if (inDef is DenAccessoryDef)
			{
				path = ((DenAccessoryDef)inDef).fullBundleID + "/Model/";
			}
			else if (inDef is DenDef)
			{
				path = "DenMaquettes/" + ((DenDef)inDef).bundleID + "/Model/";
			}
			else if (inDef is CurrencyDef)
			{
				CurrencyDef currency = (CurrencyDef)inDef;
				path = currency.bundleID + "/Model/";
				position = currency.uiPosition;
				rotation = currency.uiRotation;
				scale = currency.uiScale;
			}

			if (path == null)
			{
				// Songs, pack statuses and the like have no model; their icon stays.
				yield break;
			}

			GameObject asset = null;
			yield return GCR.instance.StartCoroutine(LoadModel(path, inParent, loaded => asset = loaded));
			model = asset != null ? (GameObject)Instance(asset) : null;
		}

		if (model == null || inParent == null)
		{
			if (model != null)
			{
				UnityEngine.Object.Destroy(model);
			}
			yield break;
		}

		model.transform.SetParent(inParent.transform, false);
		if (inPlaceForUI)
		{
			model.transform.localPosition = position;
			model.transform.localRotation = Quaternion.Euler(rotation);
			model.transform.localScale = Vector3.one * (scale > 0f ? scale : 1f);
		}
		else
		{
			model.transform.localPosition = Vector3.zero;
			model.transform.localRotation = Quaternion.identity;
		}

		if (inSetLayer)
		{
			model.transform.SetLayer(inParent.layer);
		}

		if (inSplitMaterials)
		{
			model.transform.SplitAllMaterials();
		}

		ChangeColor(model, inColor1DefID, inColor2DefID, inColor3DefID, inColor4DefID);
		SetActive(inIcon, false);
	}

	/// <summary>
	/// The form the gift popup calls, with its own parameter names: instantiate places the model
	/// for the UI, overrideMaterial sets its layer, overrideColor splits its materials for colouring.
	/// </summary>
	public static IEnumerator GetModel(GameObject inParent, UITexture inIcon, BaseDef inDef, string color1DefID, string color2DefID, string color3DefID, string color4DefID, bool instantiate, bool overrideMaterial, bool overrideColor)
	{
		return GetModel(inParent, inIcon, inDef, color1DefID, color2DefID, color3DefID, color4DefID, instantiate, overrideMaterial, overrideColor, null);
	}

	public static IEnumerator GetModel(GameObject inParent, UITexture inIcon, BaseDef inDef, bool inPlaceForUI, bool inSetLayer, bool inSplitMaterials)
	{
		return GetModel(inParent, inIcon, inDef, "-1", "-1", "-1", "-1", inPlaceForUI, inSetLayer, inSplitMaterials);
	}

	public static IEnumerator GetModel(GameObject inParent, UITexture inIcon, HotspotItemInfo inInfo, bool inPlaceForUI, bool inSetLayer, bool inSplitMaterials)
	{
		if (inInfo == null)
		{
			return GetModel(inParent, inIcon, (BaseDef)null);
		}
		return GetModel(inParent, inIcon, inInfo.def, inInfo.color1DefID, inInfo.color2DefID, inInfo.color3DefID, inInfo.color4DefID, inPlaceForUI, inSetLayer, inSplitMaterials);
	}

	/// <summary>
	/// Loads the bundled model at inModelPath and, if there is one, its attachment at
	/// inAttachmentPath; each copy is put at the origin of inParent (on its layer) and handed to
	/// inLoaded.
	/// </summary>
	public static IEnumerator GetModel(string inModelPath, string inAttachmentPath, Transform inParent, Action<GameObject> inLoaded)
	{
		string[] paths = { inModelPath, inAttachmentPath };
		for (int i = 0; i < paths.Length; i++)
		{
			if (string.IsNullOrEmpty(paths[i]))
			{
				continue;
			}

			GameObject model = null;
			yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(paths[i], loaded => model = loaded, BundleLoadType.InstantiateAsset, BundleQueue.UI));
			if (model == null)
			{
				continue;
			}
			if (inParent == null)
			{
				UnityEngine.Object.Destroy(model);
				yield break;
			}

			model.transform.SetParentAndResetToZero(inParent);
			model.transform.SetLayer(inParent.gameObject.layer);
			if (inLoaded != null)
			{
				inLoaded(model);
			}
		}
	}

	#endregion

	#region Avatars in windows

	/// <summary>
	/// Creates the actor of an avatar or pet under inParent and waits until it is built.
	/// inPlaceForUI turns it on the dais and sizes it by its def; inSetLayer puts it on the
	/// parent's layer (so the window's camera draws it).
	/// </summary>
	public static IEnumerator SpawnAvatar(ActorInfo inInfo, Transform inParent, bool inPlaceForUI, bool inSetLayer, Action<ActorBase> inCallback = null)
	{
		if (inInfo == null)
		{
			if (inCallback != null) inCallback(null);
			yield break;
		}

		string prefab = inInfo is PetInfo ? UIPetPrefabDefID : UIAvatarPrefabDefID;
		ActorBase actor = null;
		yield return GCR.instance.StartCoroutine(AvatarManager.CreateAvatarAndWait(prefab, inInfo, Vector3.zero, Quaternion.identity, created => actor = created));

		if (actor == null || inParent == null)
		{
			if (inCallback != null) inCallback(actor);
			yield break;
		}

		actor.transform.SetActiveFXRecursively(false);
		actor.transform.SetParent(inParent, false);
		actor.transform.localPosition = Vector3.zero;
		actor.transform.localScale = Vector3.one;

		AvatarDef def = inInfo.Def;
		if (inPlaceForUI && def != null)
		{
			actor.transform.SetDaisRotation(def, !(inInfo is PetInfo));
			actor.transform.localPosition = def.uiPosition;
			if (def.uiScale > 0f)
			{
				actor.transform.localScale = Vector3.one * def.uiScale;
			}
		}

		if (inSetLayer)
		{
			actor.transform.SetLayer(inParent.gameObject.layer);
		}

		yield return GCR.instance.StartCoroutine(AdjustAvatarParticles(actor));

		if (inCallback != null)
		{
			inCallback(actor);
		}
	}

	public static IEnumerator SpawnPet(PetInfo inInfo, Transform inParent, bool inPlaceForUI, bool inSetLayer, Action<ActorBase> inCallback = null)
	{
		return SpawnAvatar(inInfo, inParent, inPlaceForUI, inSetLayer, inCallback);
	}

	/// <summary>
	/// Once the actor is built, puts its particle effects (sparkles) on its layer, scaled with the
	/// actor, and turns them back on.
	/// </summary>
	public static IEnumerator AdjustAvatarParticles(ActorBase inActor)
	{
		while (inActor != null && inActor.Mesh != null && !inActor.Mesh.finishedBuilding)
		{
			yield return null;
		}

		if (inActor == null)
		{
			yield break;
		}

		int layer = inActor.gameObject.layer;
		float scale = inActor.transform.lossyScale.y;
		ParticleSystem[] systems = inActor.GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < systems.Length; i++)
		{
			systems[i].gameObject.layer = layer;
			if (scale > 0f && !Mathf.Approximately(scale, 1f))
			{
				systems[i].SetStartSize(systems[i].main.startSize.constant * scale);
			}
		}
		inActor.transform.SetActiveFXRecursively(true);
	}

	/// <summary>
	/// Turns a model on its dais: see TransformExtensions.SetDaisRotation.
	/// </summary>
	public static void SetDaisRotation(Transform inTransform, BaseDef inDef, bool inUseDaisRotation = true)
	{
		inTransform.SetDaisRotation(inDef, inUseDaisRotation);
	}

	/// <summary>
	/// Moves a window's avatar camera back (and widens it) for big avatars, so the whole avatar
	/// stays in view: the camera's distance grows with the def's UI scale.
	/// </summary>
	public static void AdjustCameraForAvatarSize(AvatarDef inDef, UIAvatarCamera inCamera, bool inAdjustDistance)
	{
		if (inDef == null || inCamera == null || inCamera.camera == null)
		{
			return;
		}

		float scale = inDef.uiScale > 0f ? inDef.uiScale : 1f;
		if (inAdjustDistance)
		{
			inCamera.camera.transform.localPosition = new Vector3(inCamera.basePosition.x, inCamera.basePosition.y * scale, inCamera.basePosition.z * scale);
			inCamera.camera.fieldOfView = inCamera.baseFieldOfView;
		}
		else
		{
			inCamera.camera.transform.localPosition = inCamera.basePosition;
			inCamera.camera.fieldOfView = Mathf.Clamp(inCamera.baseFieldOfView * scale, 1f, 179f);
		}
	}

	/// <summary>
	/// Loads the customizer's backdrop for the type (from the "UI/CustomizerData" list) under
	/// inParent.
	/// </summary>
	public static void LoadCustomizerEnvironment(CustomizerData.ECustomizerType inType, Transform inParent)
	{
		GCR.instance.StartCoroutine(LoadCustomizerEnvironmentRoutine(inType, inParent));
	}

	private static IEnumerator LoadCustomizerEnvironmentRoutine(CustomizerData.ECustomizerType inType, Transform inParent)
	{
		CustomizerData data = null;
		yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<CustomizerData>("UI/CustomizerData", loaded => data = loaded, BundleLoadType.LoadAsset, BundleQueue.UI));
		CustomizerData.CustomizerInfo info = data != null ? data.GetCustomizerInfo(inType) : null;
		BundleIDDef bundleDef = info != null ? ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(info.environmentBundleID, true) : null;
		if (bundleDef == null)
		{
			yield break;
		}

		GameObject environment = null;
		yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(bundleDef.path, loaded => environment = loaded, BundleLoadType.InstantiateAsset, BundleQueue.UI));
		if (environment == null)
		{
			yield break;
		}
		if (inParent == null)
		{
			UnityEngine.Object.Destroy(environment);
			yield break;
		}

		environment.transform.SetParentAndResetToZero(inParent);
		environment.transform.localScale = Vector3.one;
		environment.transform.SetLayer(inParent.gameObject.layer);
	}

	#endregion
}
