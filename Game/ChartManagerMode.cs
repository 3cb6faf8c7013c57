/*
 * Enum choosing between downloading world assets from a server and using local ones.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public enum ChartManagerMode
{
	[Tooltip("Download latest World assets from Web Server")]
	DownloadChart,
	[Tooltip("Use whatever World asset are available locally")]
	LocalChart
}
