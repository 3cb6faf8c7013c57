/*
 * Results panel with two layouts, gems only or gems plus bonus gems. Each Open overload activates
 * one layout, deactivates the other, gives that layout's tickers a range from 0 to their totals,
 * resets them and then opens through MGUIGroup.
 */
using UnityEngine;

namespace MiniGames.UI
{
    [DG.DeInspektor.Attributes.DeComponentDescription("MiniGame UI Group for displaying results. Displays a \"Good Game\" window with a gems earned ticker and optional bonus gems ticker")]
    public class MGUIBasicResultsGroup : MGUIGroup
    {
        #region Gems Only
        
        [DG.DeInspektor.Attributes.DeHeader("Gems Earned Only")]
        [SerializeField] GameObject _gemsOnlyGroup;
        [SerializeField] UI_Tick _gemTicker_gemsOnly; 
        
        #endregion // Gems Only
        
        #region Gems and Bonus Gems
        
        [DG.DeInspektor.Attributes.DeDivider]
        [DG.DeInspektor.Attributes.DeHeader("Gems Earned & Bonus Gems")]
        [SerializeField] GameObject _gemsAndBonusGemsGroup;
        [SerializeField] UI_Tick _gemTicker_gemsAndBonusGems;
        [SerializeField] UI_Tick _bonusGemTicker_gemsAndBonusGems; 
        
        #endregion // Gems and Bonus Gems
        
        /// <summary>
        /// Turns the bonus layout off, so a previous bonus result does not stay visible.
        /// </summary>
        public void Open(int inGemsEarned)
        {
            _gemsOnlyGroup.SetActive(true);
            _gemsAndBonusGemsGroup.SetActive(false);

            _gemTicker_gemsOnly.m_min = 0;
            _gemTicker_gemsOnly.m_max = inGemsEarned;
            _gemTicker_gemsOnly.Reset();
            
            Open();
        }
        
        public void Open(int inGemsEarned, int inBonusGemsEarned)
        {
            _gemsOnlyGroup.SetActive(false);
            _gemsAndBonusGemsGroup.SetActive(true);

            _gemTicker_gemsAndBonusGems.m_min = 0;
            // The main ticker counts to the combined total. For example, 40 earned plus 10 bonus
            // gives a main ticker of 50 and a bonus ticker of 10.
            _gemTicker_gemsAndBonusGems.m_max = inGemsEarned + inBonusGemsEarned;
            _gemTicker_gemsAndBonusGems.Reset();

            _bonusGemTicker_gemsAndBonusGems.m_min = 0;
            _bonusGemTicker_gemsAndBonusGems.m_max = inBonusGemsEarned;
            _bonusGemTicker_gemsAndBonusGems.Reset();
            
            Open();
        }
    }
}
