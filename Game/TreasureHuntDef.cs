/*
 * Describes one treasure hunt: text and image keys, prize, map position, difficulty, animation
 * bundles, allowed avatars and an availability window. LoadEntry reads the columns and the add and
 * remove dates. IsAvailable compares DateUtils.Now against that window and treats a non-positive
 * date as unset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TreasureHuntDef : BaseDef
{
  public float treasureHuntTimeHours;
  public string localizedNameID;
  public string prizeRef;
  public string localizedDescription;
  public Vector3 mapPosition;
  public int cost;
  public string treasureHuntDifficultyRef;
  public List<string> animationPathBundleIDs = new List<string>();
  public string overridingImageRef;
  public string overridingLocalizationRef;
  public List<string> allowedAvatars = new List<string>();
  protected long _dateAdd;
  protected long _dateRemove;

  public long DateAdd
  {
    get{ return _dateAdd; }
  }
  public long DateRemove
  {
    get{ return _dateRemove; }
  }

  public TreasureHuntDef()
  {
  }

  public override void LoadEntry()
  {
    base.LoadEntry();

    localizedNameID = LoadString("LocalizedName", "Missing");
    prizeRef = LoadString("PrizeRef", "Missing");
    mapPosition = LoadVector3("MapPosition");
    animationPathBundleIDs = LoadStringList("AnimationPathBundlesIDs", false);
    allowedAvatars = LoadStringList("AllowedAvatars", false);
    localizedDescription = LoadString("LocalizedDescription", "Missing");
    // Always set to zero, since no column feeds it.
    treasureHuntTimeHours = 0.0f;
    treasureHuntDifficultyRef = LoadString("JourneyDifficultyRef", "Missing");
    overridingImageRef = LoadString("OverridingImageRef", "Missing");
    overridingLocalizationRef = LoadString("OverridingLocalizationRef", "Missing");
    _dateAdd = LoadDate("DateAdd");
    _dateRemove = LoadDate("DateRemove");
    if (_dateRemove > 0)
    {
      // A set removal date moves ten days later. TicksPerDay is 864,000,000,000, so the shift adds
      // 8,640,000,000,000 ticks.
      _dateRemove += TimeSpan.TicksPerDay * 10;
    }
  }

  public bool IsAvailable
  {
    get
    {
      // With neither date set, the hunt is always available. With only one date set, that bound
      // alone applies: removal is exclusive and addition is inclusive. With both set,
      // DateUtils.IsDateInRange decides.
      if(_dateAdd <= 0 && _dateRemove <= 0)
        return true;

      long now = DateUtils.Now.Ticks;
      if(_dateAdd <= 0)
        return now < _dateRemove;
      if(_dateRemove <= 0)
        return now >= _dateAdd;
      return DateUtils.IsDateInRange(now, _dateAdd, _dateRemove);
    }
  }
}
