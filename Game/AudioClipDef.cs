using System;

/// <summary>
/// One audio clip: its bundle path under the clip chart's root ("Audio/Sounds/" + BundleID).
/// </summary>
[Serializable]
public class AudioClipDef : BundledDef
{
}
