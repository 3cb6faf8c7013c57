using UnityEngine;

/// <summary>
/// A dated variant of a level (a holiday version of a world level, say). While it is available
/// the level uses its scene, bundle and music: a plain override replaces the level's own scene
/// and bundle, an additive one is loaded on top of them.
/// </summary>
[System.Serializable]
public class LevelOverrideDef : BaseDef
{
	public string unityLevelName;
	public string bundleID;
	public string musicTrackID;
	public bool isAdditive;
	public long dateStart;
	public long dateEnd;

	public override void LoadEntry()
	{
		base.LoadEntry();
		unityLevelName = LoadString("UnityLevelName", string.Empty);
		bundleID = LoadString("BundleID", string.Empty);
		musicTrackID = LoadString("MusicTrackID");
		isAdditive = LoadBool("IsAdditive");
		dateStart = LoadDate("DateStart");
		dateEnd = LoadDate("DateEnd");
	}

	/// <summary>
	/// Between its start and end dates; a date of 0 or less leaves that side open.
	/// </summary>
	public bool IsAvailable
	{
		get
		{
			long now = CoreDateUtils.Now.ToUniversalTime().Ticks;
			return (dateStart <= 0 || now >= dateStart) && (dateEnd <= 0 || now < dateEnd);
		}
	}
}
