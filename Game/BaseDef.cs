using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One row of a chart. The chart hands each row to LoadEntry, which reads its columns through
/// the Load* helpers; a missing or empty cell gives the helper's default.
/// </summary>
[Serializable]
public class BaseDef
{
	public string defID;
	public string defName;
	public string lowerDefName;

	/// <summary>
	/// The chart the def was read from, by name ("AvatarAccessoryChart" for AvatarAccessoryChartData).
	/// </summary>
	[NonSerialized]
	public string parentChartName;

	[NonSerialized]
	private Dictionary<string, string> _entry;

	public void SetEntry(Dictionary<string, string> inEntry)
	{
		_entry = inEntry;
	}

	public virtual void LoadEntry()
	{
		defID = LoadString("DefID");
		defName = LoadString("Name", string.Empty);
		lowerDefName = defName.ToLowerInvariant();
	}

	protected static bool IsZero(int inValue)
	{
		return inValue == 0;
	}

	/// <summary>
	/// "-1", "Missing" and empty strings stand for "no def" in the charts.
	/// </summary>
	public static bool isValidDefID(string inDefID)
	{
		return !string.IsNullOrEmpty(inDefID) && inDefID != "-1" && inDefID != "Missing";
	}

	protected bool TryGetCell(string inColumn, out string outValue)
	{
		outValue = null;
		if (_entry == null || inColumn == null || !_entry.TryGetValue(inColumn, out outValue))
		{
			return false;
		}
		return !string.IsNullOrEmpty(outValue);
	}

	public string LoadString(string inColumn, string inDefault = "-1")
	{
		string value;
		return TryGetCell(inColumn, out value) ? value : inDefault;
	}

	public int LoadInt(string inColumn, int inDefault = -1)
	{
		string value;
		int result;
		if (TryGetCell(inColumn, out value) && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
		{
			return result;
		}
		float asFloat;
		if (value != null && float.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out asFloat))
		{
			return (int)asFloat;
		}
		return inDefault;
	}

	public float LoadFloat(string inColumn, float inDefault = 0f)
	{
		string value;
		float result;
		if (TryGetCell(inColumn, out value) && float.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
		{
			return result;
		}
		return inDefault;
	}

	public bool LoadBool(string inColumn, bool inDefault = false)
	{
		string value;
		if (!TryGetCell(inColumn, out value))
		{
			return inDefault;
		}
		value = value.Trim();
		if (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("yes", StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}
		if (value == "0" || value.Equals("false", StringComparison.OrdinalIgnoreCase) || value.Equals("no", StringComparison.OrdinalIgnoreCase))
		{
			return false;
		}
		return inDefault;
	}

	public List<string> LoadStringList(string inColumn, bool inTrim = true)
	{
		return LoadStringList(inColumn, ',', inTrim);
	}

	/// <summary>
	/// Splits the cell on the separator; an empty cell gives an empty list.
	/// </summary>
	public List<string> LoadStringList(string inColumn, char inSeparator, bool inTrim = true)
	{
		List<string> result = new List<string>();
		string value;
		if (!TryGetCell(inColumn, out value))
		{
			return result;
		}
		foreach (string part in value.Split(inSeparator))
		{
			string item = inTrim ? part.Trim() : part;
			if (item.Length > 0)
			{
				result.Add(item);
			}
		}
		return result;
	}

	/// <summary>
	/// Colour ref groups: groups are separated by '|', the refs of a group by ','.
	/// </summary>
	public List<List<string>> LoadColorRefList(string inColumn)
	{
		List<List<string>> result = new List<List<string>>();
		foreach (string group in LoadStringList(inColumn, '|'))
		{
			List<string> refs = new List<string>();
			foreach (string part in group.Split(','))
			{
				if (part.Trim().Length > 0)
				{
					refs.Add(part.Trim());
				}
			}
			result.Add(refs);
		}
		return result;
	}

	private float[] LoadFloats(string inColumn)
	{
		List<string> parts = LoadStringList(inColumn, inColumn != null && LoadString(inColumn, string.Empty).Contains("|") ? '|' : ',');
		float[] result = new float[parts.Count];
		for (int i = 0; i < parts.Count; i++)
		{
			float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out result[i]);
		}
		return result;
	}

	public Vector2 LoadVector2(string inColumn)
	{
		float[] v = LoadFloats(inColumn);
		return new Vector2(v.Length > 0 ? v[0] : 0f, v.Length > 1 ? v[1] : 0f);
	}

	public Vector3 LoadVector3(string inColumn)
	{
		float[] v = LoadFloats(inColumn);
		return new Vector3(v.Length > 0 ? v[0] : 0f, v.Length > 1 ? v[1] : 0f, v.Length > 2 ? v[2] : 0f);
	}

	/// <summary>
	/// "#RRGGBB[AA]" or "r,g,b[,a]" with channels in 0..1 (or 0..255 when any is above 1).
	/// A missing cell gives white.
	/// </summary>
	public Color LoadColor(string inColumn)
	{
		string value = LoadString(inColumn, string.Empty).Trim();
		if (value.StartsWith("#") && (value.Length == 7 || value.Length == 9))
		{
			uint rgba = uint.Parse(value.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			if (value.Length == 7)
			{
				rgba = (rgba << 8) | 0xFF;
			}
			return new Color(((rgba >> 24) & 0xFF) / 255f, ((rgba >> 16) & 0xFF) / 255f, ((rgba >> 8) & 0xFF) / 255f, (rgba & 0xFF) / 255f);
		}
		float[] v = LoadFloats(inColumn);
		if (v.Length < 3)
		{
			return Color.white;
		}
		float scale = (v[0] > 1f || v[1] > 1f || v[2] > 1f) ? 255f : 1f;
		return new Color(v[0] / scale, v[1] / scale, v[2] / scale, v.Length > 3 ? v[3] / scale : 1f);
	}

	/// <summary>
	/// A date cell as UTC ticks; 0 when the cell is empty or not a date.
	/// </summary>
	public long LoadDate(string inColumn)
	{
		string value;
		DateTime date;
		if (TryGetCell(inColumn, out value) && DateTime.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
		{
			return date.Ticks;
		}
		return 0;
	}
}
