/*
 * Holds an accessory's four color definition IDs and tracks, separately for land and water
 * environments, which avatar inventory IDs currently have it equipped.
 */
using System;
using System.Collections.Generic;

public class AvatarAccessoryInfo : PurchasedItemInfo
{
    // map from envType -> avatar invIDs
	Dictionary<EnvironmentType, HashSet<int>> _avatarsEquippedOnByEnviroType;

	public string color1DefID;
	public string color2DefID;
	public string color3DefID;
	public string color4DefID;

	public AvatarAccessoryInfo()
	{
        // Both environment keys are created up front so the indexers in SetEquipped and IsEquipped
        // find a set; a key missing from the dictionary would throw KeyNotFoundException.
        _avatarsEquippedOnByEnviroType = new Dictionary<EnvironmentType, HashSet<int>> ();
        _avatarsEquippedOnByEnviroType.Add (EnvironmentType.Land, new HashSet<int>());
        _avatarsEquippedOnByEnviroType.Add (EnvironmentType.Water, new HashSet<int>());
	}

    public void SetEquipped(int inAvatarInvId, EnvironmentType inEnvType, bool inSet)
    {
		if (inSet)
        	_avatarsEquippedOnByEnviroType[inEnvType].Add (inAvatarInvId);
		else
			_avatarsEquippedOnByEnviroType[inEnvType].Remove (inAvatarInvId);
    }

    public bool IsEquipped(int inAvatarInvId, EnvironmentType inEnvType)
    {
		return _avatarsEquippedOnByEnviroType[inEnvType].Contains (inAvatarInvId);
    }

	// init both environments at once
    public void SetEquippedOnSets(HashSet<int> inLandAvatarsEquippedOn, HashSet<int> inOceanAvatarsEquippedOn)
    {
		// The caller's set instances are stored by reference, so later SetEquipped calls modify
		// those same sets.
		_avatarsEquippedOnByEnviroType[EnvironmentType.Land] = inLandAvatarsEquippedOn;
		_avatarsEquippedOnByEnviroType[EnvironmentType.Water] = inOceanAvatarsEquippedOn;
    }

}
