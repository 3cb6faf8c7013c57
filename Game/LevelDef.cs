/*
 * Holds one level's chart row, with scene, bundle, music and lighting settings plus an avatar
 * whitelist and a calendar gate. The first available override from its override list can replace
 * some of these values. A non-additive override replaces the base BundleID and UnityLevelName. An
 * additive one leaves them alone and exposes its own values through the Additive properties. Every
 * override-aware getter re-resolves CurrentOverrideDef on each read, so a change in an override's
 * availability is picked up without reloading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelDef : BaseDef
{
    public List<string> levelOverrideRefs;

    /// <summary>
    /// Built on first read from levelOverrideRefs and kept from then on, so refs changed after that
    /// first read are not reflected.
    /// </summary>
    private List<LevelOverrideDef> _levelOverrideDefs;
    public List<LevelOverrideDef> LevelOverrideDefs
    {
        get
        {
            if (_levelOverrideDefs == null)
            {
                _levelOverrideDefs = ChartDataObject<LevelOverrideDef, LevelOverrideChartData>.GetDefsWithDefIDs(levelOverrideRefs, true);
            }
            return _levelOverrideDefs;
        }
    }

	protected string _bundleID;
    /// <summary>
    /// Example: with an available non-additive override whose bundleID is set, that value is
    /// returned. An empty bundleID or an additive override falls back to _bundleID.
    /// </summary>
    public string BundleID
    {
        get
        {
            if ((CurrentOverrideDef != null)
                && !String.IsNullOrEmpty(CurrentOverrideDef.bundleID) && CurrentOverrideDef.isAdditive == false)
            {
                return CurrentOverrideDef.bundleID;
            }
            return _bundleID;
        }
        set { _bundleID = value; }
    }

    public string _unityLevelName;
    public string UnityLevelName
    {
        get
        {
	        if ((CurrentOverrideDef != null)
		        && !String.IsNullOrEmpty(CurrentOverrideDef.unityLevelName) && CurrentOverrideDef.isAdditive == false)
	        {
		        return CurrentOverrideDef.unityLevelName;
	        }
	        return _unityLevelName;
        }
        set { _unityLevelName = value; }
    }
    /// <summary>
    /// Null unless the current override is additive and names a scene, so callers can treat null as
    /// nothing extra to load.
    /// </summary>
    public string AdditiveUnityLevelName
    {
        get
        {
			if ((CurrentOverrideDef != null)
			    && !String.IsNullOrEmpty(CurrentOverrideDef.unityLevelName) && CurrentOverrideDef.isAdditive == true)
	        {
		        return CurrentOverrideDef.unityLevelName;
	        }
	        return null;
        }
    }

	/// <summary>
	/// Mirrors AdditiveUnityLevelName for the bundle, and checks its own bundleID independently of
	/// the scene name.
	/// </summary>
	public string AdditiveBundleID
	{
		get
		{
			if ((CurrentOverrideDef != null)
			    && !String.IsNullOrEmpty(CurrentOverrideDef.bundleID) && CurrentOverrideDef.isAdditive == true)
			{
				return CurrentOverrideDef.bundleID;
			}
			return null;
		}
	}

    protected string _musicTrackID;
    /// <summary>
    /// Unlike the other overrides, this one ignores isAdditive and only needs a valid music def ID.
    /// The property has no setter, so _musicTrackID is set only by LoadEntry.
    /// </summary>
    public string MusicTrackID
    {
        get
        {
            if ((CurrentOverrideDef != null)
                && BaseDef.isValidDefID(CurrentOverrideDef.musicTrackID))
            {
                return CurrentOverrideDef.musicTrackID;
            }
            return _musicTrackID;
        }
    }

    public ELevelType levelType;
    public string tempImageBundleID;
    public string localizedNameID;
    public string calendarRef;

    /// <summary>
    /// A level with no valid calendar ref, or whose calendar def can't be found, counts as
    /// available.
    /// </summary>
    public bool IsAvailable
    {
        get
        {
            if (!isValidDefID(calendarRef))
            {
                return true;
            }
            CalendarDef cal = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(calendarRef, true);
            if (cal == null) return true;
            return cal.IsAvailable;
        }
    }

    public LevelEnvironmentType environmentType;
    public bool isSharded;
    public bool isTopLevel;
    public bool isInterior = false;
    public Vector3 shadowLightRotation;
    public string shadowLightColorID;
    public List<string> allowedAvatars;             // Whether the current avatar is allowed on this level

    /// <summary>
    /// Reads each column of this level's chart row into the fields. Base values go into the
    /// underscore fields that the override-aware getters fall back to.
    /// </summary>
    public override void LoadEntry()
    {
        base.LoadEntry();
        calendarRef = LoadString("CalendarRef");
        _bundleID = LoadString("BundleID");
        _unityLevelName = LoadString("UnityLevelName");
        _musicTrackID = LoadString("MusicTrackID");
        levelType = (ELevelType)LoadInt("LevelType");
        tempImageBundleID = LoadString("TempImageBundleID");
        localizedNameID = LoadString("LocalizedName");
        levelOverrideRefs = LoadStringList("LevelOverrideRefs");
        environmentType = (LevelEnvironmentType)LoadInt("EnvironmentType");
        isSharded = LoadBool("IsSharded");
        isTopLevel = LoadBool("IsTopLevel");
        isInterior = LoadBool("IsInterior");
        shadowLightRotation = LoadVector3("ShadowLightRotation");
        shadowLightColorID = LoadString("ShadowLightColor");
        allowedAvatars = LoadStringList("AllowedAvatars");
        levelOverrideRefs = LoadStringList("LevelOverrideRefs");
    }

    /// <summary>
    /// An empty whitelist allows every avatar. Otherwise the avatar's def ID must appear in it.
    /// </summary>
    public bool IsAvatarAllowed(string inAvatarDefId)
    {
        return allowedAvatars.Count == 0 ||     // If the array is empty we assume ALL characters are allowed
            allowedAvatars.Contains(inAvatarDefId);
    }

    /// <summary>
    /// Picks the first available override in list order, so list order sets priority when several
    /// are active at once.
    /// </summary>
    public LevelOverrideDef CurrentOverrideDef
    {
        get
        {
            for (int i = 0; i < LevelOverrideDefs.Count; i++)
            {
                if (LevelOverrideDefs[i].IsAvailable)
                {
                    return LevelOverrideDefs[i];
                }
            }
            return null;
        }
    }
}
