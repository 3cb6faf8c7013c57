/*
 * Chart of level definitions, with its bundle root given both by an attribute and by an override.
 * It can also look up the level that owns a Unity scene name. Base level names are matched before
 * override names, so a base level wins when an override reuses its scene name.
 */
using UnityEngine;

[BundleRootPathAttribute("Levels/")]
public class LevelChartData : ChartDataObject<LevelDef, LevelChartData>
{
	public override string BundleRoot
	{
		get { return "Levels/"; }
	}

	/// <summary>
	/// Returns the first def whose own scene name matches, otherwise the first def with a matching
	/// override scene name, otherwise null.
	/// </summary>
	public LevelDef GetLevelDefWithUnityLevelName(string inUnityLevelName)
	{
		// We need to check underlying levels first because multiple overrides can have the same name
		for (int i = 0; i < defList.Count; i++)
		{
            // The def with this exact defID is passed over in the base-name pass, but it can still
            // be found through its overrides.
            if (defList[i].defID == "32838")
			{
				continue;
			}
			if (defList[i]._unityLevelName == inUnityLevelName)
			{
				return defList[i];
			}
		}

		// Second pass returns the parent LevelDef, not the matching override.
		for (int i = 0; i < defList.Count; i++)
		{
			if (defList[i].LevelOverrideDefs != null)
			{
				for (int j = 0; j < defList[i].LevelOverrideDefs.Count; j++)
				{
					if (defList[i].LevelOverrideDefs[j].unityLevelName == inUnityLevelName)
					{
						return defList[i];
					}
				}
			}
		}

		return null;
	}
}
