/*
 * Schedules treasure hunts by pairing a date reference with the list of treasure hunt IDs read
 * from the JourneyRefArray column.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TreasureHuntScheduleDef : BaseDef
{
  public string dateRef;
  public List<string> treasureHuntRefArray = new List<string>();


  public TreasureHuntScheduleDef()
  {
  }

  public override void LoadEntry()
  {
    base.LoadEntry();

    treasureHuntRefArray = LoadStringList("JourneyRefArray", false);
    dateRef = LoadString("DateRef", "Missing");
  }
}
