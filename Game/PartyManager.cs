using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using FENSANOR.NGUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Parties start every SECONDS_BETWEEN_PARTIES; each lasts PARTY_DURATION_SECONDS, so 1500 + 300 =
/// 1800 keeps the open and gap periods filling each slot exactly.
/// </summary>
public class PartyManager : SingletonManagerBase<PartyManager> {
	public const int		PARTY_DURATION_SECONDS		= 1500;		// The number of seconds a party room will be open for invited users
	public const int		NO_PARTY_DURATION_SECONDS	= 300;		// The number of seconds there will be no party between the end of a party and the start of the next party
	public const int		SECONDS_BETWEEN_PARTIES		= 1800;		// The number of seconds between the start of parties
	public const int		TOTAL_PARTIES_TO_SEND		= 12;		// Total number of parties that should be sent to the user

	// Party info class -- contains a start time designation (using a DateTime object) and a reference to the party's definition
	[Serializable]
	public class PartyInfo {
		public PartyDef		partyDef;
		public DateTime		startTime;
	}

	// List of all parties available to the user
	public List<PartyInfo>	parties { get; private set; }

	// Start time of the party schedule
	private DateTime		_partyScheduleStart;
	private string[]		_partyList;

	// Load the party list from Chart Data
	public void LoadPartyList() {
		// Get the global as an array of strings
		string strPartyInfo = GlobalChartData.GetStringWithDefID("38502", string.Empty);
		// Stripping all whitespace lets the configured list span lines and use spaces after commas
		// without breaking int.Parse or the def IDs.
		Regex whitespaceRegex = new Regex("\r|\n|\t| ");
		string[] partyInfo = whitespaceRegex.Replace(strPartyInfo, string.Empty).Split(',');

		// Retrieve the date values from the global (the first three entries)
		int year		= int.Parse(partyInfo[0]);
		int month		= int.Parse(partyInfo[1]);
		int day			= int.Parse(partyInfo[2]);

		// Retrieve the party definition IDs starting with the fourth entry in the array
		_partyList = new string[partyInfo.Length - 3];
		for (int i = 3; i < partyInfo.Length; i++) {
			this._partyList[i - 3] = partyInfo[i];
		}

		// Save the schedule to a client variable
		this._partyScheduleStart = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
	}

	// Update the list of parties
	public void UpdateParties() {
		// If we haven't yet loaded the party list from chart data, do so immediately
		if (_partyList == null) {
			LoadPartyList();
		}

		// Create a new list if it doesn't exist already, otherwise clear it and generate a new list of party info objects
		if (parties == null) {
			parties = new List<PartyInfo>();
		} else {
			parties.Clear();
		}

		// Retrieve the current time and offset it by the No Party period
		DateTime now = DateUtils.Now;
		// Adding the no-party gap moves the slot boundary 300 seconds early, so during the gap
		// before a party the upcoming party counts as current; e.g. 1500 s after start gives 1800,
		// slot 1.
		double currSeconds = (now - _partyScheduleStart).TotalSeconds + NO_PARTY_DURATION_SECONDS;

		// Which party slot since the schedule start are we currently in?
		int currSlot = (int)(currSeconds / SECONDS_BETWEEN_PARTIES);
		// Before the schedule start the seconds are negative and the cast truncates toward zero;
		// clamping keeps the slot from going negative so the modulo index stays in range.
		if (currSlot < 0) {
			currSlot = 0;
		}

		// Which party(index) are we currently in?
		int currIndex = currSlot % _partyList.Length;

		// Calculate the start time of the current party
		DateTime runningPartyTime = _partyScheduleStart.AddSeconds((double)SECONDS_BETWEEN_PARTIES * currSlot);

		// Count the number of parties up to the total parties to send, position ourselves in the list based on the current index
		for (int i = 0; i < TOTAL_PARTIES_TO_SEND; i++) {
			// The def list repeats cyclically, so with fewer defs than TOTAL_PARTIES_TO_SEND the
			// same defs appear again; e.g. 5 defs, index 3 gives 3,4,0,1,2,3,...
			int listIndex = (currIndex + i) % _partyList.Length;
			string partyID = _partyList[listIndex];
			PartyDef partyDef = ChartDataObject<PartyDef, PartyChartData>.GetDefWithDefID(partyID, true);

			// Create a new party info object and add it to the list
			PartyInfo info = new PartyInfo { partyDef = partyDef, startTime = runningPartyTime };
			parties.Add(info);

			// Set up the next start time for the next party
			runningPartyTime = runningPartyTime.AddSeconds(SECONDS_BETWEEN_PARTIES);
		}
	}
}
