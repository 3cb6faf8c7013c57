using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Holds the charts the managers read through its fields (each public chart field not set in the
/// scene gets the chart's shared instance). In the online chart mode it fetches every held chart
/// from the chart server and reloads it; with local charts it does nothing more. DBEntries lists
/// the charts loaded so far, one entry per chart.
/// </summary>
public class CoreChartDataManager : CoreManagerBase<CoreChartDataManager>
{
	/// <summary>
	/// One chart as loaded: its name and where its rows came from.
	/// </summary>
	public class DBEntry
	{
		public string name;
		public string source;
		public bool open = true;

		public void CloseConnection()
		{
			open = false;
		}
	}

	public SystemLocalizationChartData systemLocalizationChartData;

	private static int _downloadCount;
	private readonly Dictionary<string, DBEntry> _dbEntries = new Dictionary<string, DBEntry>();

	public static bool IsDownloading
	{
		get { return _downloadCount > 0; }
	}

	public Dictionary<string, DBEntry> DBEntries
	{
		get { return _dbEntries; }
	}

	public override bool HasInitCoroutine()
	{
		return true;
	}

	public override IEnumerator InitCoroutine()
	{
		FillChartFields();
		yield return GCR.instance.StartCoroutine(GetCurrentHashesAndDownloadDBsIfNeeded(false));
		yield return GCR.instance.StartCoroutine(OnChartsLoaded());
	}

	/// <summary>
	/// Work to do once the charts are in (links between charts).
	/// </summary>
	protected virtual IEnumerator OnChartsLoaded()
	{
		yield break;
	}

	private IEnumerable<FieldInfo> ChartFields()
	{
		FieldInfo[] fields = GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
		for (int i = 0; i < fields.Length; i++)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(fields[i].FieldType) && fields[i].FieldType.GetMethod("LazyReload") != null)
			{
				yield return fields[i];
			}
		}
	}

	public void FillChartFields()
	{
		foreach (FieldInfo field in ChartFields())
		{
			object chart = field.GetValue(this);
			if (chart == null || (chart is UnityEngine.Object && (UnityEngine.Object)chart == null))
			{
				PropertyInfo instanceProperty = field.FieldType.GetProperty("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
				chart = instanceProperty != null ? instanceProperty.GetValue(null, null) : null;
				field.SetValue(this, chart);
			}
			else
			{
				MethodInfo setInstance = field.FieldType.GetMethod("SetInstance");
				setInstance.Invoke(chart, null);
			}
			if (chart != null && !_dbEntries.ContainsKey(field.FieldType.Name))
			{
				DBEntry entry = new DBEntry();
				entry.name = field.FieldType.Name;
				entry.source = "Charts/" + field.FieldType.Name;
				_dbEntries[entry.name] = entry;
			}
		}
	}

	/// <summary>
	/// Online chart mode: fetches each held chart from the chart server, waits for all, reloads
	/// them. Local charts: nothing to do.
	/// </summary>
	public IEnumerator GetCurrentHashesAndDownloadDBsIfNeeded(bool inShowProgress = true)
	{
		CoreGlobalSettingsManager settings = CoreGlobalSettingsManager.coreInstance;
		if (settings == null || settings.chartMode != ChartMode.ONLINE_WITHOUT_DOWNLOAD)
		{
			yield break;
		}
		FillChartFields();
		List<object> charts = new List<object>();
		foreach (FieldInfo field in ChartFields())
		{
			object chart = field.GetValue(this);
			if (chart != null)
			{
				charts.Add(chart);
			}
		}
		_downloadCount++;
		try
		{
			for (int i = 0; i < charts.Count; i++)
			{
				charts[i].GetType().GetMethod("StartDownloadCSVChartRunTime").Invoke(charts[i], null);
			}
			for (int i = 0; i < charts.Count; i++)
			{
				FieldInfo isDownloading = charts[i].GetType().GetField("isDownloading");
				while ((bool)isDownloading.GetValue(charts[i]))
				{
					yield return null;
				}
				charts[i].GetType().GetMethod("LazyReload").Invoke(charts[i], null);
				DBEntry entry;
				if (_dbEntries.TryGetValue(charts[i].GetType().Name, out entry))
				{
					entry.source = "server";
				}
			}
		}
		finally
		{
			_downloadCount--;
		}
		if (inShowProgress)
		{
			Log("Charts reloaded: " + charts.Count);
		}
	}
}
