/*
 * Serializable grouping of a named queue, its downloading bundles, and its BundleQueue.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class BundleDownloadQueue {
	public string editorQueueName;
	public List<DownloadingBundle> bundles = new List<DownloadingBundle>();
	public BundleQueue queue;
}
