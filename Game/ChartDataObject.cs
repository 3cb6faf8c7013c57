/*
 * Turns a CSV table into defs, indexed by def id, behind one shared instance per chart type. The
 * first use of instance creates it and runs LazyReload, which reads the downloaded text if a fetch
 * has finished, otherwise the shipped text asset, and hands it to LoadCSV. LoadCSV parses rows
 * with ParseCSV, fills each def from a header-keyed entry and keeps those with a valid id. The
 * static lookups all go through instance, so they trigger that first load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// What every chart is, whatever its defs: the reset keeps these alive.
/// </summary>
public abstract class ChartDataObject : ScriptableObject
{
}

/// <summary>
/// A chart: the defs of one CSV table, by def id. The table is the text asset "Charts/&lt;chart
/// class name&gt;" that ships with the program; online it can be fetched from ChartServerURL
/// first. The static members work on the shared instance, which loads itself on first use.
/// </summary>
public class ChartDataObject<TDef, TChart> : ChartDataObject
	where TDef : BaseDef, new()
	where TChart : ChartDataObject<TDef, TChart>
{
	/// <summary>
	/// Where StartDownloadCSVChartRunTime fetches "&lt;chart class name&gt;.csv" from; a setting
	/// that points at this machine.
	/// </summary>
	public static string ChartServerURL = "http://127.0.0.1:8085/charts/";

	private static TChart _instance;

	public ChartManagerMode initMode = ChartManagerMode.LocalChart;
	/// <summary>
	/// True from the start of StartDownloadCSVChartRunTime until its request completes, whether or
	/// not it succeeded.
	/// </summary>
	public bool isDownloading;
	public List<TDef> defList = new List<TDef>();

	[NonSerialized]
	public Dictionary<string, TDef> defIDDict = new Dictionary<string, TDef>();
	[NonSerialized]
	private string _downloadedCSV;

	public static TChart instance
	{
		get
		{
			if (_instance == null)
			{
				// Created and loaded on first access, so the first static call pays for parsing
				// the whole chart.
				_instance = CreateInstance<TChart>();
				_instance.LazyReload();
			}
			return _instance;
		}
	}

	public virtual string BundleRoot
	{
		get
		{
			BundleRootPathAttribute attribute = (BundleRootPathAttribute)Attribute.GetCustomAttribute(GetType(), typeof(BundleRootPathAttribute));
			// Empty when the chart type has no BundleRootPath attribute, so a def's fullBundleID
			// is then just its bundleID.
			return attribute != null ? attribute.pathName : string.Empty;
		}
	}

	public virtual bool Localized
	{
		get { return false; }
	}

	public virtual string DatabaseName
	{
		get { return "charts_" + typeof(TChart).Name; }
	}

	public virtual bool SortInEditor
	{
		get { return false; }
	}

	public void SetInstance()
	{
		// Every later static call reads this object instead of the lazily created one.
		_instance = (TChart)this;
	}

	/// <summary>
	/// Fetches the chart's CSV from ChartServerURL; LazyReload then reads it.
	/// </summary>
	public void StartDownloadCSVChartRunTime()
	{
		isDownloading = true;
		UnityWebRequest request = UnityWebRequest.Get(ChartServerURL + typeof(TChart).Name + ".csv");
		UnityWebRequestAsyncOperation operation = request.SendWebRequest();
		// Runs later; the fetched text is stored but not applied until LazyReload is called again.
		operation.completed += op =>
		{
			if (string.IsNullOrEmpty(request.error) && request.downloadHandler != null)
			{
				_downloadedCSV = request.downloadHandler.text;
			}
			else
			{
				Debug.LogWarning(typeof(TChart).Name + ": chart download failed: " + request.error);
			}
			isDownloading = false;
		};
	}

	/// <summary>
	/// Reloads the defs from the downloaded text if there is one, else from the shipped chart.
	/// </summary>
	public void LazyReload()
	{
		string csv = _downloadedCSV;
		if (csv == null)
		{
			TextAsset asset = Resources.Load<TextAsset>("Charts/" + typeof(TChart).Name);
			csv = asset != null ? asset.text : null;
		}
		LoadCSV(csv);
	}

	public void LoadCSV(string inCSV)
	{
		// Replaced before any check, so null or empty text leaves the chart with no defs rather
		// than the old ones.
		defList = new List<TDef>();
		defIDDict = new Dictionary<string, TDef>();
		if (string.IsNullOrEmpty(inCSV))
		{
			return;
		}
		List<List<string>> rows = ParseCSV(inCSV);
		if (rows.Count == 0)
		{
			return;
		}
		List<string> headerNames = rows[0];
		for (int r = 1; r < rows.Count; r++)
		{
			Dictionary<string, string> entry = new Dictionary<string, string>();
			// Pairs cells with headers up to the shorter of the two, so extra cells are dropped
			// and missing ones are absent from the entry.
			for (int c = 0; c < headerNames.Count && c < rows[r].Count; c++)
			{
				entry[headerNames[c]] = rows[r][c];
			}
			TDef def = new TDef();
			BundledDef bundledDef = def as BundledDef;
			if (bundledDef != null)
			{
				bundledDef.bundleRoot = BundleRoot;
			}
			// A trailing "Data" is cut from the class name, e.g. "ListChartData" becomes
			// "ListChart".
			def.parentChartName = typeof(TChart).Name.EndsWith("Data") ? typeof(TChart).Name.Substring(0, typeof(TChart).Name.Length - 4) : typeof(TChart).Name;
			def.SetEntry(entry);
			def.LoadEntry();
			// The entry is only reachable during LoadEntry and is cleared afterwards.
			def.SetEntry(null);
			// With a repeated id, defList keeps both defs while defIDDict keeps the later one.
			if (!BaseDef.isValidDefID(def.defID))
			{
				continue;
			}
			defList.Add(def);
			defIDDict[def.defID] = def;
		}
	}

	/// <summary>
	/// Comma-separated rows with double-quoted cells ("" inside quotes is a quote); blank lines
	/// are skipped.
	/// </summary>
	public static List<List<string>> ParseCSV(string inCSV)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < inCSV.Length; i++)
		{
			char c = inCSV[i];
			if (quoted)
			{
				// A doubled quote inside a quoted cell is one literal quote, e.g. "a""b" becomes
				// a"b.
				if (c == '"' && i + 1 < inCSV.Length && inCSV[i + 1] == '"')
				{
					cell.Append('"');
					i++;
				}
				else if (c == '"')
				{
					quoted = false;
				}
				else
				{
					cell.Append(c);
				}
			}
			else if (c == '"')
			{
				// A quote outside quoting only starts quoting and is not kept, even in the middle
				// of a cell.
				quoted = true;
			}
			else if (c == ',')
			{
				row.Add(cell.ToString());
				cell.Length = 0;
			}
			else if (c == '\n' || c == '\r')
			{
				// A CR LF pair counts as one row break.
				if (c == '\r' && i + 1 < inCSV.Length && inCSV[i + 1] == '\n')
				{
					i++;
				}
				row.Add(cell.ToString());
				cell.Length = 0;
				// A row made of a single empty cell is a blank line and is dropped.
				if (row.Count > 1 || row[0].Length > 0)
				{
					rows.Add(row);
				}
				row = new List<string>();
			}
			else
			{
				cell.Append(c);
			}
		}
		// The last row is kept even without a closing line break.
		row.Add(cell.ToString());
		if (row.Count > 1 || row[0].Length > 0)
		{
			rows.Add(row);
		}
		return rows;
	}

	protected TDef Find(string inDefID)
	{
		if (defIDDict == null || inDefID == null)
		{
			return null;
		}
		TDef def;
		defIDDict.TryGetValue(inDefID, out def);
		return def;
	}

	public static TDef GetDefWithDefID(string inDefID, bool suppressError = false)
	{
		TDef def = instance.Find(inDefID);
		if (def == null && !suppressError)
		{
			Debug.LogWarning(typeof(TChart).Name + ": no def with id " + inDefID);
		}
		return def;
	}

	public static TDef EditorGetDefWithDefID(string inDefID, bool suppressError = false)
	{
		return GetDefWithDefID(inDefID, suppressError);
	}

	public static List<TDef> GetDefsWithDefIDs(List<string> inDefIDs, bool suppressError = false)
	{
		List<TDef> defs = new List<TDef>();
		if (inDefIDs == null)
		{
			return defs;
		}
		foreach (string id in inDefIDs)
		{
			TDef def = GetDefWithDefID(id, suppressError);
			if (def != null)
			{
				defs.Add(def);
			}
		}
		return defs;
	}

	public static TDef GetDefWithDefName(string inDefName, bool suppressError = false)
	{
		// Linear scan that returns the first def with this name.
		foreach (TDef def in instance.defList)
		{
			if (def.defName == inDefName)
			{
				return def;
			}
		}
		if (!suppressError)
		{
			Debug.LogWarning(typeof(TChart).Name + ": no def named " + inDefName);
		}
		return null;
	}

	public static List<string> GetDefIDs()
	{
		List<string> ids = new List<string>();
		foreach (TDef def in instance.defList)
		{
			ids.Add(def.defID);
		}
		return ids;
	}

	public static void EditorDownloadAndReloadCSVChart()
	{
		instance.LazyReload();
	}

	public static TDef GetRandomDef()
	{
		List<TDef> defs = instance.defList;
		// The int overload of Random.Range excludes its upper bound, so the index stays within
		// 0..Count-1.
		return defs.Count == 0 ? null : defs[UnityEngine.Random.Range(0, defs.Count)];
	}
}
