/*
 * Keeps two in-memory key-value stores, each loaded from its file when the instance is built and
 * written back as escaped key-tab-value lines. Every getter reads through GetString or HasKey,
 * which look in the requested store first and then in the other. Every setter goes through
 * SetString, which moves a key into the requested store so it never sits in both. Typed values are
 * stored as invariant-culture text, so parsing does not depend on the device locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Local settings by key, kept in two files under Application.persistentDataPath: the settings
/// ("prefs", inPrefs true) and the other saved data ("NonPrefs", inPrefs false). A key lives in
/// one of them; reading looks in the one named first, then the other. A set writes its file at
/// once when inSaveNow, else on Save. One line per key: key, tab, value (\t, \n, \\ escaped).
/// </summary>
public class CoreLocalSaveManager
{
	public const string PrefsFileName = "LocalSettings.txt";
	public const string NonPrefsFileName = "NonPrefs.txt";

	private static CoreLocalSaveManager _instance;

	private readonly Dictionary<string, string> _prefs;
	private readonly Dictionary<string, string> _nonPrefs;
	private readonly string _folder;

	/// <summary>
	/// Built lazily as a LocalSaveManager, so the first access reads both files.
	/// </summary>
	public static CoreLocalSaveManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LocalSaveManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Forgets the loaded settings, so the next use reads the files again (a reset, or a test that
	/// changes the data folder).
	/// </summary>
	public static void ReloadInstance()
	{
		_instance = null;
	}

	/// <summary>
	/// Both files are read only here, so later changes to them are seen only after ReloadInstance
	/// and a new instance.
	/// </summary>
	public CoreLocalSaveManager()
	{
		_folder = Application.persistentDataPath;
		_prefs = ReadFile(PrefsFileName);
		_nonPrefs = ReadFile(NonPrefsFileName);
	}

	#region Strings
	public string GetString(string inKey, bool inPrefs = true)
	{
		string value;
		// A key missing from both stores yields an empty string, not null.
		if (Store(inPrefs).TryGetValue(inKey, out value) || Store(!inPrefs).TryGetValue(inKey, out value))
		{
			return value;
		}
		return string.Empty;
	}

	public void SetString(string inKey, string inValue, bool inPrefs = true, bool inSaveNow = true)
	{
		// Null or empty keys are ignored, which also keeps out lines that ReadFile would skip.
		if (string.IsNullOrEmpty(inKey))
		{
			return;
		}
		Store(inPrefs)[inKey] = inValue ?? string.Empty;
		// Removing the key from the other store moves it; that store's file is saved as well only
		// when it held the key.
		bool removedOther = Store(!inPrefs).Remove(inKey);
		if (inSaveNow)
		{
			Save(inPrefs);
			if (removedOther)
			{
				Save(!inPrefs);
			}
		}
	}

	public bool HasKey(string inKey, bool inPrefs = true)
	{
		return Store(inPrefs).ContainsKey(inKey) || Store(!inPrefs).ContainsKey(inKey);
	}

	public void DeleteKey(string inKey, bool inPrefs = true)
	{
		// DeleteKey always saves at once, unlike the setters, and only the files that held the
		// key.
		bool a = Store(inPrefs).Remove(inKey);
		bool b = Store(!inPrefs).Remove(inKey);
		if (a)
		{
			Save(inPrefs);
		}
		if (b)
		{
			Save(!inPrefs);
		}
	}

	public void DeleteAll()
	{
		_prefs.Clear();
		_nonPrefs.Clear();
		Save(true);
		Save(false);
	}
	#endregion

	#region Typed values
	public int GetInt(string inKey, bool inPrefs)
	{
		return GetInt(inKey, 0, inPrefs);
	}

	public int GetInt(string inKey, int inDefault = 0, bool inPrefs = true)
	{
		int value;
		// HasKey is checked first so a missing key returns inDefault; a value that is not an
		// integer also gives inDefault.
		return HasKey(inKey, inPrefs) && int.TryParse(GetString(inKey, inPrefs), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : inDefault;
	}

	public void SetInt(string inKey, int inValue, bool inPrefs = true, bool inSaveNow = true)
	{
		SetString(inKey, inValue.ToString(CultureInfo.InvariantCulture), inPrefs, inSaveNow);
	}

	public float GetFloat(string inKey, float inDefault = 0f, bool inPrefs = true)
	{
		float value;
		return HasKey(inKey, inPrefs) && float.TryParse(GetString(inKey, inPrefs), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : inDefault;
	}

	public void SetFloat(string inKey, float inValue, bool inPrefs = true, bool inSaveNow = true)
	{
		// The R format writes a float that parses back to the same value.
		SetString(inKey, inValue.ToString("R", CultureInfo.InvariantCulture), inPrefs, inSaveNow);
	}

	public bool GetBool(string inKey, bool inDefault = false, bool inPrefs = true)
	{
		if (!HasKey(inKey, inPrefs))
		{
			return inDefault;
		}
		string value = GetString(inKey, inPrefs);
		// Only "1", or "true" in any case, reads as true; any other text, including "0", is false.
		return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
	}

	public void SetBool(string inKey, bool inValue, bool inPrefs = true, bool inSaveNow = true)
	{
		SetString(inKey, inValue ? "1" : "0", inPrefs, inSaveNow);
	}

	public Vector3 GetVector3(string inKey, Vector3 inDefault = new Vector3(), bool inPrefs = true)
	{
		if (!HasKey(inKey, inPrefs))
		{
			return inDefault;
		}
		string[] parts = GetString(inKey, inPrefs).Split(',');
		float x, y, z;
		// Needs exactly three comma-separated parts. The invariant culture writes a decimal point,
		// so commas only ever separate the parts.
		if (parts.Length == 3
			&& float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			&& float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
			&& float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
		{
			return new Vector3(x, y, z);
		}
		return inDefault;
	}

	public void SetVector3(string inKey, Vector3 inValue, bool inPrefs = true, bool inSaveNow = true)
	{
		SetString(inKey, string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", inValue.x, inValue.y, inValue.z), inPrefs, inSaveNow);
	}
	#endregion

	#region Files
	/// <summary>
	/// Writes the store's file.
	/// </summary>
	public void Save(bool inPrefs = true)
	{
		Dictionary<string, string> store = Store(inPrefs);
		StringBuilder text = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in store)
		{
			text.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
		}
		// Writes to a .tmp file and then copies it over the real file, so a failed write leaves
		// the old file in place. Any error is logged and swallowed.
		try
		{
			Directory.CreateDirectory(_folder);
			string path = Path.Combine(_folder, inPrefs ? PrefsFileName : NonPrefsFileName);
			string temp = path + ".tmp";
			File.WriteAllText(temp, text.ToString(), Encoding.UTF8);
			File.Copy(temp, path, true);
			File.Delete(temp);
		}
		catch (Exception e)
		{
			Dbg.LogError("Local save failed: " + e.Message);
		}
	}

	private Dictionary<string, string> Store(bool inPrefs)
	{
		return inPrefs ? _prefs : _nonPrefs;
	}

	private Dictionary<string, string> ReadFile(string inFileName)
	{
		Dictionary<string, string> store = new Dictionary<string, string>();
		string path = Path.Combine(_folder, inFileName);
		if (!File.Exists(path))
		{
			return store;
		}
		string[] lines = File.ReadAllText(path, Encoding.UTF8).Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			int tab = lines[i].IndexOf('\t');
			// tab > 0 skips blank lines, lines without a tab and lines with an empty key. A
			// repeated key keeps its last value.
			if (tab > 0)
			{
				store[Unescape(lines[i].Substring(0, tab))] = Unescape(lines[i].Substring(tab + 1));
			}
		}
		return store;
	}

	private static string Escape(string inText)
	{
		// Backslashes are doubled first, so the escapes added afterwards are not escaped again.
		// Tab, newline and carriage return are escaped so a value always stays on one line.
		return (inText ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	private static string Unescape(string inText)
	{
		StringBuilder result = new StringBuilder(inText.Length);
		for (int i = 0; i < inText.Length; i++)
		{
			char c = inText[i];
			// A trailing lone backslash is kept as it is. An unknown escape keeps the character
			// after the backslash, so an escaped backslash gives one backslash.
			if (c == '\\' && i + 1 < inText.Length)
			{
				char n = inText[++i];
				result.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			else
			{
				result.Append(c);
			}
		}
		return result.ToString();
	}
	#endregion
}
