using System;

using UnityEngine;

namespace MiniGames
{
	[System.Serializable]
	public abstract class MiniGameData
	{
		/// <summary>
		/// These values name the shared data project and table that the game definitions live in.
		/// </summary>
		protected const int cProjectID = 44;
		protected const string cChartName = "MiniGame";

		protected MiniGameData()
		{}

		/// <summary>
		/// Outside play mode this finds a MiniGameBase in the scene. It requires one to be present,
		/// because otherwise mgb is null.
		/// </summary>
		protected string GetMiniGameDefID()
		{
			string gameDefID = null;
			if (MiniGameBase.baseInstance)
			{
				gameDefID = MiniGameBase.baseInstance.miniGameID;
			}
			else
			{
				MiniGameBase mgb = UnityEngine.Object.FindObjectOfType<MiniGameBase>();
				gameDefID = mgb.miniGameID;
			}
			return gameDefID;
		}

		public void SaveDataToChart()
		{
			string json = JsonUtility.ToJson(this);

			// Quotes are escaped before the data is queued, because the receiving side does not
			// handle raw quotes.
			json = json.Replace("\"", "\\\""); // SBApp does not handle quotes.
			// The mini-game ID must parse as an unsigned integer.
			SBDataServer.QueueChange(cProjectID, cChartName, new SBPROP(uint.Parse(GetMiniGameDefID()), "GameDataJson", json));

			SBDataServer.WriteQueue("Writing " + GetType().ToString() + " to chart.", FinishedSaveToChart, null);
		}

		void FinishedSaveToChart(WyrmTale.JSON inDataObject)
		{
			// Nothing special to do
		}

		public void LoadDataFromChart()
		{
			MiniGameDef chartData = null;

			// if the game is playing, we can get the minigame data from the
			// MiniGameBase instance, otherwise we just pull the data from
			// chart.
			if (Application.isPlaying)
			{
				chartData = ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(GetMiniGameDefID(), true);
			}
			else
			{
				ChartDataObject<MiniGameDef, MiniGameChartData>.EditorDownloadAndReloadCSVChart();
				chartData = ChartDataObject<MiniGameDef, MiniGameChartData>.EditorGetDefWithDefID(GetMiniGameDefID(), true);
			}

			if (chartData != null)
			{
				string json = chartData.gameDataJson;
				// This overwrites only the fields present in the JSON. Fields missing from it keep
				// their current values.
				JsonUtility.FromJsonOverwrite(json, this);
			}
		}
	}
}
