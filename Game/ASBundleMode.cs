/// <summary>
/// Whether asset bundles come only from the ones that ship with the program or may be updated
/// from the bundle server.
/// </summary>
public enum ASBundleMode
{
	UseIncludedBundles,
	UseUpdatedBundles
}
