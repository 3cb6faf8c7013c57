/// <summary>
/// What a bundle load does with the asset: hand it back, an instance of it, keep the bundle for
/// the whole session, load a level, or only make sure the bundle is downloaded.
/// </summary>
public enum BundleLoadType
{
	LoadAsset,
	InstantiateAsset,
	GlobalAsset,
	Level,
	DownloadAsset
}
