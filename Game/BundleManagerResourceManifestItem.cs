/*
 * Plain data pair linking a bundle file name to a resource path.
 */
using UnityEngine;

#region resource manifest data classess
public class BundleManagerResourceManifestItem {
	public string bundleFileName;
	public string resourcePath;
}

#endregion
