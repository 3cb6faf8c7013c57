using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bundled data of one foot accessory: its front/back placement options per avatar kind. An
/// entry with an empty avatar id applies to every avatar kind that has no entry of its own.
/// </summary>
public class AvatarAccessoryFootDataObject : ScriptableObject
{
	public List<AvatarAccessoryFootOptions> options = new List<AvatarAccessoryFootOptions>();

	public AvatarAccessoryFootOptions GetAccessoryOptionsForAvatarID(string inAvatarDefID)
	{
		AvatarAccessoryFootOptions cFallback = null;
		for (int i = 0; i < options.Count; i++)
		{
			AvatarAccessoryFootOptions cOptions = options[i];
			if (cOptions == null)
			{
				continue;
			}
			if (cOptions.avatarDefID == inAvatarDefID)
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
