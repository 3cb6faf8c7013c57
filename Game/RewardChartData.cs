/*
 * Applies or clears rewards through the current user's variables. The public string overloads
 * fetch the def with GetDefWithDefID and forward it to private overloads, which return silently on
 * a null def. Triggering calls SetUserVar with true. Resetting calls it with false for both the
 * trigger and the tracking variables.
 */
using UnityEngine;

public class RewardChartData : ChartDataObject<RewardDef, RewardChartData>
{
  public RewardChartData()
  {
  }

  public static void TriggerReward(string inRewardDefID)
  {
    RewardDef cRewardDef = RewardChartData.GetDefWithDefID(inRewardDefID, true);
    RewardChartData.TriggerReward(cRewardDef);
  }

  public static void ResetRewardTracking(string inRewardDefID)
  {
    RewardDef cRewardDef = RewardChartData.GetDefWithDefID(inRewardDefID, true);
    RewardChartData.ResetRewardTracking(cRewardDef);
  }

  private static void TriggerReward(RewardDef inReward)
  {
    if (inReward == null)
    {
      return;
    }

    // Only IsBitSet acts. Any other trigger type does nothing.
    switch (inReward.TriggerType)
    {
      case ERewardTriggerType.IsBitSet:
      {
        UserInfo.Me.SetUserVar(inReward.TriggerUserVarDefID, inReward.TriggerValue, true, false);
        break;
      }
    }
  }

  private static void ResetRewardTracking(RewardDef inReward)
  {
    if (inReward == null)
    {
      return;
    }

    UserInfo.Me.SetUserVar(inReward.TriggerUserVarDefID, inReward.TriggerValue, false, false);
    UserInfo.Me.SetUserVar(inReward.TrackingUserVarDefID, inReward.TrackingBit, false, false);
  }
}
