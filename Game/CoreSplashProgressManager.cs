/*
 * Tracks splash-screen loading progress while managers initialise. Init counts the public instance
 * fields whose names contain "Manager" on SplashCore and Core, skipping repeated names and, on
 * Core, fields marked NonSerialized. That count becomes the total. Each OnCoreInitManager call
 * sends the fraction done and a loading line to UI_Splash, then advances the counter, so Init must
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class CoreSplashProgressManager : CoreManagerBase<CoreSplashProgressManager>
{
	#region MEMBERS, DATA RELATIONS

	private static List<string> _loadingText;
	#endregion
	private static List<string> LoadingText
	{
		get
		{
			// Loads the localized list once, and only after the list chart data exists. Until then
			// it returns null and the label shows blank spaces.
			if (_loadingText == null && ChartDataObject<ListDef, ListChartData>.instance != null)
			{
				_loadingText = ListChartData.GetLocalizedStringsFromListWithDefID("36492");
			}

			return _loadingText;
		}
	}
	#region INIT, UPDATE
	private static float _currentItemNumber = 1;
	private static string _currentItemText = string.Empty;
	private static float _totalItemNumber = 0;
	private static List<string> _initManagerNames = new List<string>();

	public override void Init()
	{
		_totalItemNumber = 0;
		_currentItemNumber = 0;
		_currentItemText = "INIT";

		{
			FieldInfo[] fields = typeof(SplashCore).GetFields(BindingFlags.Instance | BindingFlags.Public);
			for (int i = 0; i < fields.Length; ++i)
			{
				if (!fields[i].Name.Contains("Manager"))
				{
					continue;
				}
				if (_initManagerNames.Contains(fields[i].Name))
				{
					continue;
				}
				_initManagerNames.Add(fields[i].Name);
				_totalItemNumber++;
			}
		}

		{
			FieldInfo[] fields = typeof(Core).GetFields(BindingFlags.Instance | BindingFlags.Public);
			for (int i = 0; i < fields.Length; ++i)
			{
				if (!fields[i].Name.Contains("Manager"))
				{
					continue;
				}
				// Skips names already listed, so a field name present on both SplashCore and Core
				// is counted once.
				if (_initManagerNames.Contains(fields[i].Name))
				{
					continue;
				}

				bool isCounted = true;
				foreach(Attribute attr in fields[i].GetCustomAttributes(true))
				{
					if(attr is NonSerializedAttribute)
					{
						isCounted = false;
						break;
					}
				}
				if(isCounted == false)
				{
					continue;
				}

				_initManagerNames.Add(fields[i].Name);
				_totalItemNumber++;
			}
		}
	}

	public static void OnCoreInitManager(string inName)
	{
		if (UI_Splash.instance == null)
		{
			return;
		}
		_currentItemText = inName;

		// Example: with 4 counted managers, the third call shows 2 / 4 = 0.5, because Init resets
		// the counter to 0.
		UI_Splash.instance.UpdateSlider(_currentItemNumber / _totalItemNumber);
		// The same counter picks the loading line, so the first call uses entry 0.
		UI_Splash.instance.UpdateLabel(LoadingText == null ? "  " : LoadingText[(int)_currentItemNumber]);

		_currentItemNumber++;
	}

	#endregion

	#region ACTION HANDLERS

	#endregion
}
