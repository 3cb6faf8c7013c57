using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Records the game's analytics events locally (kept in a list and written to the log); nothing
/// is sent anywhere. A timed event's duration is the time since the def's previous event, or since
/// the manager started.
/// </summary>
public class AnalyticsManager : SingletonManagerBase<AnalyticsManager>
{
	public struct Event
	{
		public string defID;
		public string name;
		public string[] values;
		public float duration;
		public float time;
	}

	/// <summary>
	/// How many of the latest events are kept.
	/// </summary>
	public int maxKeptEvents = 200;

	public bool logEvents = true;

	private readonly List<Event> _events = new List<Event>();
	private readonly Dictionary<string, float> _lastEventTime = new Dictionary<string, float>();

	public List<Event> Events { get { return _events; } }

	public void AJEvent(AnalyticsDef inDef, params object[] inValues)
	{
		Record(inDef, inValues, -1f);
	}

	public void AJEventTimedEnd(AnalyticsDef inDef, params object[] inValues)
	{
		if (inDef == null)
		{
			return;
		}
		float since;
		if (!_lastEventTime.TryGetValue(inDef.defID, out since))
		{
			since = 0f;
		}
		Record(inDef, inValues, Time.realtimeSinceStartup - since);
	}

	private void Record(AnalyticsDef inDef, object[] inValues, float inDuration)
	{
		if (inDef == null)
		{
			return;
		}
		float now = Time.realtimeSinceStartup;
		Event e = new Event();
		e.defID = inDef.defID;
		e.name = string.IsNullOrEmpty(inDef.eventName) ? inDef.defName : inDef.eventName;
		e.values = new string[inValues != null ? inValues.Length : 0];
		for (int i = 0; i < e.values.Length; i++)
		{
			e.values[i] = inValues[i] != null ? inValues[i].ToString() : string.Empty;
		}
		e.duration = inDuration;
		e.time = now;
		_events.Add(e);
		if (_events.Count > maxKeptEvents)
		{
			_events.RemoveAt(0);
		}
		_lastEventTime[inDef.defID] = now;
		if (logEvents)
		{
			StringBuilder text = new StringBuilder("Analytics: ").Append(e.name);
			if (e.values.Length > 0)
			{
				text.Append(" [").Append(string.Join(", ", e.values)).Append(']');
			}
			if (inDuration >= 0f)
			{
				text.Append(" after ").Append(inDuration.ToString("0.00")).Append(" s");
			}
			Log(text.ToString());
		}
	}
}
