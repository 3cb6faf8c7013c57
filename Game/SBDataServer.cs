using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Chart edits made in the program (the item editor, minigame data): QueueChange collects
/// property changes by project and chart, WriteQueue records them with a comment. There is no
/// chart server here: the edits are appended to "ChartEdits.txt" under
/// Application.persistentDataPath, one JSON line per change.
/// </summary>
public static class SBDataServer
{
	public const string EditsFileName = "ChartEdits.txt";

	private struct Change
	{
		public int projectID;
		public string chartName;
		public SBPROP prop;
	}

	private static readonly List<Change> _queue = new List<Change>();

	public static int QueuedCount
	{
		get { return _queue.Count; }
	}

	public static void QueueChange(int inProjectID, string inChartName, SBPROP inProp)
	{
		if (inProp == null)
		{
			return;
		}
		Change change = new Change();
		change.projectID = inProjectID;
		change.chartName = inChartName;
		change.prop = inProp;
		_queue.Add(change);
	}

	public static void WriteQueue(string inComment, Action<WyrmTale.JSON> inOnSuccess, Action<string> inOnError)
	{
		StringBuilder text = new StringBuilder();
		for (int i = 0; i < _queue.Count; i++)
		{
			text.Append("{\"project\":").Append(_queue[i].projectID)
				.Append(",\"chart\":\"").Append(_queue[i].chartName).Append('"')
				.Append(",\"comment\":\"").Append((inComment ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"")).Append('"')
				.Append(",\"change\":").Append(_queue[i].prop.toJson()).Append("}\n");
		}
		int count = _queue.Count;
		try
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.AppendAllText(Path.Combine(Application.persistentDataPath, EditsFileName), text.ToString());
		}
		catch (Exception e)
		{
			if (inOnError != null)
			{
				inOnError(e.Message);
			}
			return;
		}
		_queue.Clear();
		if (inOnSuccess != null)
		{
			WyrmTale.JSON result = new WyrmTale.JSON();
			result["success"] = true;
			result["count"] = count;
			inOnSuccess(result);
		}
	}
}
