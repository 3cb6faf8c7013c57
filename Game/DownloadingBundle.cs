using System;

/// <summary>
/// A bundle waiting in, or taken from, one of the bundle manager's download queues.
/// </summary>
[Serializable]
public class DownloadingBundle : RuntimeBundle
{
	public BundleQueue queue;
}
