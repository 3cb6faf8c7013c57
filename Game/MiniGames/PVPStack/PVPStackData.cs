using System;

namespace MiniGames.PVPStack {
/// <summary>
/// Constant game variables.
/// </summary>
[Serializable]
public class PVPStackData : MiniGameData {
    
    // Gem Combo Count ; number of gems for that combo.
    public int[]        gemComboLevels;
    /// <summary>
    /// Paired by index with gemComboLevels, so both arrays need the same length.
    /// </summary>
    public int[]        gemComboLevelAmounts;
    
    // Given when a player stacks the layer within a UI groups set place.
    // Stacks higher then the last group get more gems.
    public int[]        stackBonusHeights;
    /// <summary>
    /// Paired by index with stackBonusHeights; the two arrays must line up.
    /// </summary>
    public int[]        stackBonusGemAmounts;
    
    // Gems awarded to the round winner and loser.
    public int          gemPayoutWin                = 150;
    /// <summary>
    /// Default payout for the losing player, half of the win amount.
    /// </summary>
    public int          gemPayoutLose               = 75;
    
    public float        roundLength                 = 60.0f;
    
    /// <summary>
    /// Distance threshold for a combo placement, in world units.
    /// </summary>
    public float        comboDistance               = 0.05f;
    
    public float        howToPlayDuration           = 10.0f;
    public int          gemsPerCategoryWin          = 50;
    
}

}
