/// <summary>
/// Global game settings by def id: each row holds an int, a float, a string and a bool.
/// </summary>
public class GlobalChartData : ChartDataObject<GlobalDef, GlobalChartData>
{
	private System.Collections.Generic.HashSet<string> _superNaughtyWords;

	/// <summary>
	/// Words that are never allowed in chat: the comma-separated String of the def named
	/// "SuperNaughtyWords", lower case.
	/// </summary>
	public System.Collections.Generic.HashSet<string> SuperNaughtyWords
	{
		get
		{
			if (_superNaughtyWords == null)
			{
				_superNaughtyWords = new System.Collections.Generic.HashSet<string>();
				GlobalDef def = GetDefWithDefName("SuperNaughtyWords", true);
				if (def != null && BaseDef.isValidDefID(def.stringValue))
				{
					foreach (string word in def.stringValue.Split(','))
					{
						if (word.Trim().Length > 0)
						{
							_superNaughtyWords.Add(word.Trim().ToLowerInvariant());
						}
					}
				}
			}
			return _superNaughtyWords;
		}
	}

	public static int GetIntWithDefID(string inDefID, int inDefault = 0)
	{
		GlobalDef def = GetDefWithDefID(inDefID, true);
		return def != null ? def.intValue : inDefault;
	}

	public static float GetFloatWithDefID(string inDefID, float inDefault = 0f)
	{
		GlobalDef def = GetDefWithDefID(inDefID, true);
		return def != null ? def.floatValue : inDefault;
	}

	public static string GetStringWithDefID(string inDefID, string inDefault = "Missing")
	{
		GlobalDef def = GetDefWithDefID(inDefID, true);
		return def != null ? def.stringValue : inDefault;
	}

	public static bool GetBoolWithDefID(string inDefID, bool inDefault = false)
	{
		GlobalDef def = GetDefWithDefID(inDefID, true);
		return def != null ? def.boolValue : inDefault;
	}
}
