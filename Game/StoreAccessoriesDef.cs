/*
 * Describes one accessory set as a list of accessory IDs plus a calendar reference. LoadEntry
 * reads both after the base fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class StoreAccessoriesDef : BaseDef
{
  public List<string> accessories = new List<string>();
  public string calendarRef;

  public StoreAccessoriesDef()
  {
  }

  public override void LoadEntry()
  {
    base.LoadEntry();

    // Replaces the initializer's empty list with whatever LoadStringList returns.
    accessories = LoadStringList("Accessories", false);
    calendarRef = LoadString("CalendarRef", "Missing");
  }
}
