using System.IO;
using UnityEngine;

/// <summary>
/// The bundle manifest: every bundle the bundle server offers, by file name.
/// </summary>
public class ManifestChartData : ChartDataObject<ManifestDef, ManifestChartData>
{
	/// <summary>
	/// Where bundles are downloaded from (a setting; points at this machine).
	/// </summary>
	public static string BundleServerURL = "http://127.0.0.1:8085/bundles/";

	public static string BundleCacheFolder
	{
		get { return Path.Combine(Application.persistentDataPath, "BundleCache"); }
	}
}
