/*
 * Holds one reward row: its trigger variable, trigger type and value, prize chest reference, and
 * tracking variable and bit. LoadEntry reads each column after the base fields, with "Missing" as
 * the string fallback.
 */
using UnityEngine;
using System;

[Serializable]
public class RewardDef : BaseDef
{
  public string TriggerUserVarDefID;
  public ERewardTriggerType TriggerType;
  public int TriggerValue;
  public string PrizeChestDefID;
  public string TrackingUserVarDefID;
  public int TrackingBit;

  public RewardDef()
  {
  }

  public override void LoadEntry()
  {
    base.LoadEntry();


    TriggerUserVarDefID = LoadString("TriggerUserVarRef", "Missing");
    // The stored integer maps straight onto ERewardTriggerType's underlying values.
    TriggerType = (ERewardTriggerType)LoadInt("TriggerType");
    TriggerValue = LoadInt("TriggerValue");
    PrizeChestDefID = LoadString("PrizeChestRef", "Missing");
    TrackingUserVarDefID = LoadString("TrackingUserVarRef", "Missing");
    TrackingBit = LoadInt("TrackingUserVarBit");
  }
}
