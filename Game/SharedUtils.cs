using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's helpers. Derives from CoreSharedUtils, so the core members (Zero, SetActive,
/// ClearAssets, CoreReset ...) are reached under both names. Members that need the game's item,
/// user or bundle classes are in the SharedUtils.*.cs parts.
/// </summary>
public partial class SharedUtils : CoreSharedUtils
{
	protected SharedUtils() { }

	#region Types

	/// <summary>
	/// Which size of an image def to load: the Device* values follow the device's quality.
	/// </summary>
	public enum EImageQuality
	{
		DeviceLow,
		DeviceHigh,
		Low,
		Medium,
		High,
		HQ
	}

	/// <summary>
	/// Kinds of inventory with their own size limit. The values line up by position with
	/// UI_Window_RecycleItem.ERecycleType.
	/// </summary>
	public enum EInventoryType
	{
		NONE,
		DEN,
		DEN_ACC,
		AVATAR,
		AVATAR_ACC,
		PET,
		DEN_AUDIO,
		HOTSPOT,
		PET_ACC,
		JAGS
	}

	/// <summary>
	/// A camera that shows one avatar in a window, placed from the avatar's size.
	/// </summary>
	[Serializable]
	public class UIAvatarCamera
	{
		public Camera camera;
		/// <summary>
		/// Local position of the camera for an avatar of scale 1.
		/// </summary>
		public Vector3 basePosition = new Vector3(0f, 1f, -5f);
		/// <summary>
		/// Field of view for an avatar of scale 1.
		/// </summary>
		public float baseFieldOfView = 30f;
	}

	#endregion

	#region Limits and constants

	public const int UserNameLengthMin = 3;
	public const int UserNameLengthMax = 20;
	public const int PasswordLengthMin = 6;
	public const int PasswordLengthMax = 20;

	/// <summary>
	/// The game's fonts have no Cyrillic glyphs, so Russian text input is not offered.
	/// </summary>
	public static bool RussianSupported = false;

	/// <summary>
	/// Colour of an item name that costs sapphires.
	/// </summary>
	public static readonly Color colorIsSapphireLabel = new Color(0f, 181f / 255f, 1f, 1f);

	/// <summary>
	/// Most pets and most accessories one den room holds.
	/// </summary>
	public static int DenPetsRoomMax = 3;
	public static int DenAccessoriesRoomMax = 50;

	/// <summary>
	/// Height the UI root is laid out for: phones get a smaller height, so the UI draws larger.
	/// </summary>
	public static int rootResolution
	{
		get { return GetClientDeviceType() == 1 ? 1536 : 1800; }
	}

	#endregion

	#region Activation and colours

	/// <summary>
	/// Activates a UI object only when its state changes, so widgets are not rebuilt needlessly.
	/// </summary>
	public static void SetActiveUI(GameObject inObject, bool isActive)
	{
		if (inObject == null)
		{
			return;
		}

		if (inObject.activeSelf != isActive)
		{
			NGUITools.SetActive(inObject, isActive);
		}
	}

	public static void SetActiveUI(Component inComponent, bool isActive)
	{
		if (inComponent == null)
		{
			return;
		}

		SetActiveUI(inComponent.gameObject, isActive);
	}

	/// <summary>
	/// Colour from 0-255 components.
	/// </summary>
	public static Color SetColor(float inRed, float inGreen, float inBlue, float inAlpha = 255f)
	{
		return new Color(inRed / 255f, inGreen / 255f, inBlue / 255f, inAlpha / 255f);
	}

	#endregion

	#region Numbers and text

	/// <summary>
	/// Whole number with thousands separators: 1234567 gives "1,234,567".
	/// </summary>
	public static string FormatNumber(long inNumber)
	{
		return inNumber.ToString("#,0", CultureInfo.InvariantCulture);
	}

	public static string FormatNumber(double inNumber)
	{
		return FormatNumber((long)Math.Round(inNumber, MidpointRounding.AwayFromZero));
	}

	/// <summary>
	/// 1 gives "1st", 2 "2nd", 3 "3rd", 11-13 "11th".."13th", 21 "21st".
	/// </summary>
	public static string Ordinal(int inNumber)
	{
		int lastTwo = Math.Abs(inNumber) % 100;
		string suffix = "th";
		if (lastTwo < 11 || lastTwo > 13)
		{
			switch (Math.Abs(inNumber) % 10)
			{
				case 1: suffix = "st"; break;
				case 2: suffix = "nd"; break;
				case 3: suffix = "rd"; break;
			}
		}
		return inNumber.ToString(CultureInfo.InvariantCulture) + suffix;
	}

	public static bool IsOdd(int inNumber)
	{
		return (inNumber & 1) != 0;
	}

	/// <summary>
	/// Short time left: the two largest units, e.g. 3700 s gives "1h 1m", 90061 s "1d 1h",
	/// 45 s "45s".
	/// </summary>
	public static string LocalizeTimeSimple(long inSeconds)
	{
		if (inSeconds < 0)
		{
			inSeconds = 0;
		}

		long days = inSeconds / 86400;
		long hours = (inSeconds % 86400) / 3600;
		long minutes = (inSeconds % 3600) / 60;
		long seconds = inSeconds % 60;

		if (days > 0)
		{
			return hours > 0 ? days + "d " + hours + "h" : days + "d";
		}
		if (hours > 0)
		{
			return minutes > 0 ? hours + "h " + minutes + "m" : hours + "h";
		}
		if (minutes > 0)
		{
			return seconds > 0 ? minutes + "m " + seconds + "s" : minutes + "m";
		}
		return seconds + "s";
	}

	/// <summary>
	/// The name shown for a user. A guest still carries the generated default name, which is shown
	/// as it is; an unknown status with no name shows nothing.
	/// </summary>
	public static string GetDisplayUserName(string inUserName, UserNameStatus inStatus)
	{
		if (string.IsNullOrEmpty(inUserName) || (inStatus == UserNameStatus.Unknown && inUserName.Trim().Length == 0))
		{
			return string.Empty;
		}

		return inUserName.Trim();
	}

	/// <summary>
	/// "1|2|3" with separator '|' gives {1, 2, 3}; parts that are not numbers are skipped.
	/// </summary>
	public static HashSet<int> StringToIntSet(string inText, char inSeparator)
	{
		HashSet<int> result = new HashSet<int>();
		if (string.IsNullOrEmpty(inText))
		{
			return result;
		}

		string[] parts = inText.Split(inSeparator);
		for (int i = 0; i < parts.Length; i++)
		{
			int value;
			if (int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				result.Add(value);
			}
		}
		return result;
	}

	#endregion

	#region Maths and randomness

	/// <summary>
	/// Where inValue lies between inMin and inMax, from 0 to 1 (clamped).
	/// </summary>
	public static float GetPercentage(float inValue, float inMin, float inMax)
	{
		if (Mathf.Approximately(inMax, inMin))
		{
			return inValue >= inMax ? 1f : 0f;
		}
		return Mathf.Clamp01((inValue - inMin) / (inMax - inMin));
	}

	/// <summary>
	/// The value at inPercent (0-1, clamped) of the way from inMin to inMax.
	/// </summary>
	public static float GetValueFromPercentage(float inPercent, float inMin, float inMax)
	{
		return Mathf.Lerp(inMin, inMax, inPercent);
	}

	/// <summary>
	/// Maps inValue from the range inFromMin..inFromMax onto inToMin..inToMax (not clamped).
	/// </summary>
	public static float Map(float inValue, float inFromMin, float inFromMax, float inToMin, float inToMax)
	{
		if (Mathf.Approximately(inFromMax, inFromMin))
		{
			return inToMin;
		}
		return inToMin + (inValue - inFromMin) * (inToMax - inToMin) / (inFromMax - inFromMin);
	}

	/// <summary>
	/// A random whole number from inMin to inMax, both included.
	/// </summary>
	public static int Randomize(int inMin, int inMax)
	{
		if (inMax < inMin)
		{
			return inMin;
		}
		return UnityEngine.Random.Range(inMin, inMax + 1);
	}

	/// <summary>
	/// A random number from inMin to inMax.
	/// </summary>
	public static float Randomize(float inMin, float inMax)
	{
		return UnityEngine.Random.Range(inMin, inMax);
	}

	/// <summary>
	/// A random entry of the list (default for an empty list).
	/// </summary>
	public static T Random<T>(IList<T> inList)
	{
		if (inList == null || inList.Count == 0)
		{
			return default(T);
		}
		return inList[UnityEngine.Random.Range(0, inList.Count)];
	}

	/// <summary>
	/// Shuffles the list in place (Fisher-Yates).
	/// </summary>
	public static void ShuffleList<T>(IList<T> inList)
	{
		if (inList == null)
		{
			return;
		}

		for (int i = inList.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T temp = inList[i];
			inList[i] = inList[j];
			inList[j] = temp;
		}
	}

	public static void ShuffleArray<T>(T[] inArray)
	{
		ShuffleList<T>(inArray);
	}

	/// <summary>
	/// Whether a screen point (pixels) lies on the screen.
	/// </summary>
	public static bool PointOnScreen(Vector3 inPoint)
	{
		return inPoint.x >= 0f && inPoint.y >= 0f && inPoint.x <= Screen.width && inPoint.y <= Screen.height;
	}

	/// <summary>
	/// A random point inside the box collider, in world space.
	/// </summary>
	public static Vector3 GetRandomPointInBoxCollider(BoxCollider inCollider)
	{
		Vector3 half = inCollider.size * 0.5f;
		Vector3 local = inCollider.center + new Vector3(
			UnityEngine.Random.Range(-half.x, half.x),
			UnityEngine.Random.Range(-half.y, half.y),
			UnityEngine.Random.Range(-half.z, half.z));
		return inCollider.transform.TransformPoint(local);
	}

	#endregion

	#region Objects

	public static UnityEngine.Object Instance(UnityEngine.Object inOriginal)
	{
		return ObjectExtensions.Instance(inOriginal);
	}

	public static UnityEngine.Object Instance(UnityEngine.Object inOriginal, Vector3 inPosition)
	{
		return ObjectExtensions.Instance(inOriginal, inPosition, Quaternion.identity);
	}

	public static UnityEngine.Object Instance(UnityEngine.Object inOriginal, Vector3 inPosition, Quaternion inRotation)
	{
		return ObjectExtensions.Instance(inOriginal, inPosition, inRotation);
	}

	public static UnityEngine.Object Instantiate(UnityEngine.Object inOriginal)
	{
		return ObjectExtensions.Instance(inOriginal);
	}

	public static T Instantiate<T>(T inOriginal) where T : UnityEngine.Object
	{
		return ObjectExtensions.Instance(inOriginal) as T;
	}

	public static void DestroyChildren(Transform inParent)
	{
		TransformExtensions.DestroyChildren(inParent);
	}

	public static void DestroyChildren(GameObject inParent)
	{
		if (inParent != null)
		{
			TransformExtensions.DestroyChildren(inParent.transform);
		}
	}

	/// <summary>
	/// Puts the object (and, if asked, all its children) on a layer.
	/// </summary>
	public static void SetLayer(GameObject inObject, int inLayer, bool inRecursive)
	{
		if (inObject == null)
		{
			return;
		}

		if (inRecursive)
		{
			GameObjectExtensions.SetLayerRecursively(inObject, inLayer);
		}
		else
		{
			inObject.layer = inLayer;
		}
	}

	public static List<Renderer> GetRenderers(Transform inRoot, bool inIncludeInactive)
	{
		return GetComponentList<Renderer>(inRoot, inIncludeInactive);
	}

	public static List<UILabel> GetLabels(Transform inRoot, bool inIncludeInactive)
	{
		return GetComponentList<UILabel>(inRoot, inIncludeInactive);
	}

	public static List<UIPanel> GetPanels(Transform inRoot, bool inIncludeInactive)
	{
		return GetComponentList<UIPanel>(inRoot, inIncludeInactive);
	}

	private static List<T> GetComponentList<T>(Transform inRoot, bool inIncludeInactive) where T : Component
	{
		List<T> result = new List<T>();
		if (inRoot != null)
		{
			result.AddRange(inRoot.GetComponentsInChildren<T>(inIncludeInactive));
		}
		return result;
	}

	/// <summary>
	/// Sets a widget's height and keeps its aspect: the width follows in proportion.
	/// </summary>
	public static void SetWidgetSize(UIWidget inWidget, int inHeight)
	{
		if (inWidget == null)
		{
			return;
		}

		int width = inWidget.height > 0 ? Mathf.RoundToInt(inWidget.width * (inHeight / (float)inWidget.height)) : inHeight;
		inWidget.SetDimensions(width, inHeight);
	}

	/// <summary>
	/// Frees a texture the game loaded or made at run time.
	/// </summary>
	public static void Unload(Texture inTexture)
	{
		if (inTexture != null)
		{
			UnityEngine.Object.Destroy(inTexture);
		}
	}

	#endregion

	#region Files

	/// <summary>
	/// Folder where Save/Load/Delete keep their files.
	/// </summary>
	public static string SaveFolder
	{
		get { return Path.Combine(PersistentDataPathUtil.PersistentDataPath, "saves"); }
	}

	private static string GetSavePath(string inFileName)
	{
		return Path.Combine(SaveFolder, inFileName);
	}

	public static bool Save(string inFileName, byte[] inData)
	{
		try
		{
			Directory.CreateDirectory(SaveFolder);
			File.WriteAllBytes(GetSavePath(inFileName), inData ?? new byte[0]);
			return true;
		}
		catch (Exception e)
		{
			Dbg.LogError("Save failed for " + inFileName + ": " + e.Message);
			return false;
		}
	}

	/// <summary>
	/// The file's bytes, or null when there is no such file.
	/// </summary>
	public static byte[] Load(string inFileName)
	{
		string path = GetSavePath(inFileName);
		if (!File.Exists(path))
		{
			return null;
		}

		try
		{
			return File.ReadAllBytes(path);
		}
		catch (Exception e)
		{
			Dbg.LogError("Load failed for " + inFileName + ": " + e.Message);
			return null;
		}
	}

	/// <summary>
	/// Deletes a saved file; true when a file was there and is gone.
	/// </summary>
	public static bool Delete(string inFileName)
	{
		string path = GetSavePath(inFileName);
		if (!File.Exists(path))
		{
			return false;
		}

		try
		{
			File.Delete(path);
			return true;
		}
		catch (Exception e)
		{
			Dbg.LogError("Delete failed for " + inFileName + ": " + e.Message);
			return false;
		}
	}

	/// <summary>
	/// MD5 of the bytes as lower-case hex (empty for null).
	/// </summary>
	public static string CalculateCheckSum(byte[] inData)
	{
		if (inData == null)
		{
			return string.Empty;
		}

		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(inData);
			StringBuilder builder = new StringBuilder(hash.Length * 2);
			for (int i = 0; i < hash.Length; i++)
			{
				builder.Append(hash[i].ToString("x2", CultureInfo.InvariantCulture));
			}
			return builder.ToString();
		}
	}

	#endregion

	#region Persistent emotes

	/// <summary>
	/// Bits per choice when the choices of a persistent emote are packed into one number.
	/// </summary>
	public const int PersistentEmoteBitsPerIndex = 4;
	public const int PersistentEmoteIndexCount = 32 / PersistentEmoteBitsPerIndex;

	/// <summary>
	/// Packs up to 8 choices (0-15 each) into one number, the first choice in the lowest bits.
	/// </summary>
	public static int GetIntFromPersistentEmoteIndices(int[] inIndices)
	{
		int result = 0;
		if (inIndices == null)
		{
			return result;
		}

		int mask = (1 << PersistentEmoteBitsPerIndex) - 1;
		for (int i = 0; i < inIndices.Length && i < PersistentEmoteIndexCount; i++)
		{
			result |= (inIndices[i] & mask) << (i * PersistentEmoteBitsPerIndex);
		}
		return result;
	}

	/// <summary>
	/// Unpacks the choices of GetIntFromPersistentEmoteIndices; always 8 entries (empty or bad
	/// text gives all zeros).
	/// </summary>
	public static int[] GetPersistentEmoteIndicesFromInt(int inPacked)
	{
		int[] result = new int[PersistentEmoteIndexCount];
		int mask = (1 << PersistentEmoteBitsPerIndex) - 1;
		for (int i = 0; i < PersistentEmoteIndexCount; i++)
		{
			result[i] = (inPacked >> (i * PersistentEmoteBitsPerIndex)) & mask;
		}
		return result;
	}

	public static int[] GetPersistentEmoteIndicesFromInt(string inPacked)
	{
		int packed;
		int.TryParse(inPacked, NumberStyles.Integer, CultureInfo.InvariantCulture, out packed);
		return GetPersistentEmoteIndicesFromInt(packed);
	}

	/// <summary>
	/// For each piece of a persistent emote, the list of bundle ids to choose from.
	/// </summary>
	public static List<List<string>> GetPersistentEmoteBundleIDsWithEmoteDefID(string inEmoteDefID)
	{
		List<List<string>> result = new List<List<string>>();
		AvatarEmoteDef def = ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID(inEmoteDefID, true);
		if (def == null || def.persistentListsDefIDs == null)
		{
			return result;
		}

		for (int i = 0; i < def.persistentListsDefIDs.Count; i++)
		{
			List<string> list = ListChartData.GetListWithDefID(def.persistentListsDefIDs[i]);
			result.Add(list != null ? list : new List<string>());
		}
		return result;
	}

	#endregion

	#region Screen rotation and quitting

	/// <summary>
	/// Whether the device may not rotate at all.
	/// </summary>
	public static bool IsAllRotationDisabled()
	{
		return !Screen.autorotateToPortrait && !Screen.autorotateToPortraitUpsideDown &&
			!Screen.autorotateToLandscapeLeft && !Screen.autorotateToLandscapeRight;
	}

	/// <summary>
	/// Lets the device rotate between the allowed orientations, after first turning it to
	/// inOrientation; inOnDone runs once the turn has been applied (next frame).
	/// </summary>
	public static void EnableAutoRotate(bool inLandscape = true, bool inPortrait = true, ScreenOrientation inOrientation = ScreenOrientation.Unknown, Action inOnDone = null)
	{
		Screen.autorotateToLandscapeLeft = inLandscape;
		Screen.autorotateToLandscapeRight = inLandscape;
		Screen.autorotateToPortrait = inPortrait;
		Screen.autorotateToPortraitUpsideDown = inPortrait;

		GCR.instance.StartCoroutine(RotateThenAllow(inOrientation, true, inOnDone));
	}

	/// <summary>
	/// Stops all rotation; the screen is turned to inOrientation unless it is Unknown.
	/// </summary>
	public static void DisableAutoRotate(ScreenOrientation inOrientation, Action inOnDone)
	{
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;

		GCR.instance.StartCoroutine(RotateThenAllow(inOrientation, false, inOnDone));
	}

	private static IEnumerator RotateThenAllow(ScreenOrientation inOrientation, bool inAutoRotate, Action inOnDone)
	{
		if (inOrientation != ScreenOrientation.Unknown && inOrientation != ScreenOrientation.AutoRotation)
		{
			Screen.orientation = inOrientation;
			yield return null;
		}

		if (inAutoRotate)
		{
			Screen.orientation = ScreenOrientation.AutoRotation;
		}

		if (inOnDone != null)
		{
			inOnDone();
		}
	}

	/// <summary>
	/// The back key on the splash (Android) quits the game.
	/// </summary>
	public static void CheckForAndroidQuit()
	{
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
		{
			OnAndroidQuit(null);
		}
	}

	/// <summary>
	/// Listener of "OnAndroidQuit": the back key on the first screen leaves the game.
	/// </summary>
	public static void OnAndroidQuit(Message inMessage)
	{
		Dbg.Log("Quit from the back key");
		Application.Quit();
	}

	/// <summary>
	/// The quit button of desktop builds.
	/// </summary>
	public static void StandaloneQuit()
	{
		if (CorePlatformUtils.IsStandalone)
		{
			Application.Quit();
		}
	}

	#endregion
}

namespace FENSANOR.NGUI
{
	/// <summary>
	/// The game's helpers under their UI namespace name; same members as the global SharedUtils.
	/// </summary>
	public class SharedUtils : global::SharedUtils
	{
		protected SharedUtils() { }
	}
}
