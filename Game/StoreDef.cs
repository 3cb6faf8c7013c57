/*
 * Describes a store: the accessory set references it offers, its localized name key, and a debug
 * flag. LoadEntry reads them, passing false as the flag's fallback argument.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class StoreDef : BaseDef
{
  public List<string> storeAccessoryRef = new List<string>();
  public string localizedNameID;
  public bool isDebug;

  public StoreDef()
  {
  }

  public override void LoadEntry()
  {
    base.LoadEntry();

    storeAccessoryRef = LoadStringList("StoreAccessoryRef", false);
    localizedNameID = LoadString("LocalizedName", "Missing");
    isDebug = LoadBool("IsDebugStore", false);
  }
}
