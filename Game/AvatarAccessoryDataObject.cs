using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bundled data of one (non-foot) accessory: its placement options per avatar kind. An entry
/// with an empty avatar id applies to every avatar kind that has no entry of its own.
/// </summary>
public class AvatarAccessoryDataObject : ScriptableObject
{
	public List<AvatarAccessoryOptions> options = new List<AvatarAccessoryOptions>();
	public bool useJiggle;

	public AvatarAccessoryOptions GetAccessoryOptionsForAvatarDef(AvatarDef inAvatarDef)
	{
		if (inAvatarDef == null)
		{
			return null;
		}

		AvatarAccessoryOptions cFallback = null;
		for (int i = 0; i < options.Count; i++)
		{
			AvatarAccessoryOptions cOptions = options[i];
			if (cOptions == null)
			{
				continue;
			}
			if (cOptions.avatarDefID == inAvatarDef.defID)
			{
				return cOptions;
			}
			if (cFallback == null && string.IsNullOrEmpty(cOptions.avatarDefID))
			{
				cFallback = cOptions;
			}
		}
		return cFallback;
	}
}
