using System;

/// <summary>
/// A def whose asset lives in a bundle: the "BundleID" column, under its chart's BundleRoot.
/// </summary>
[Serializable]
public abstract class BundledDef : BaseDef
{
	public string bundleID;

	[NonSerialized]
	public string bundleRoot = string.Empty;

	public string fullBundleID
	{
		get { return bundleRoot + bundleID; }
	}

	public override void LoadEntry()
	{
		base.LoadEntry();
		bundleID = LoadString("BundleID", "Missing");
	}
}
