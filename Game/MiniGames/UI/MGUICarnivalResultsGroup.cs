/*
 * Results panel that sets the score and tickets-earned tickers to count from 0 to the given values
 * and then opens through MGUIGroup.
 */
using UnityEngine;

namespace MiniGames.UI
{
    [DG.DeInspektor.Attributes.DeComponentDescription("MiniGame UI Group for displaying results for a carnival game. Displays a \"Great Job\" window with score and tickets earned fields")]
    public class MGUICarnivalResultsGroup : MGUIGroup
    {
        #region Inspector
        
        [SerializeField] UI_Tick _scoreTicker;
        [SerializeField] UI_Tick _ticketsEarnedTicker;
        
        #endregion // Inspector
        
        #region Methods
        
        public void Open(int inScore, int inTicketsEarned)
        {
            _scoreTicker.m_min = 0;
            _scoreTicker.m_max = inScore;
            _scoreTicker.Reset();
            
            _ticketsEarnedTicker.m_min = 0;
            _ticketsEarnedTicker.m_max = inTicketsEarned;
            // Only the tickets ticker is given a delay here (1.0); the score ticker keeps whatever
            // delay is set on it.
            _ticketsEarnedTicker.m_delay = 1.0f;
            _ticketsEarnedTicker.Reset();

            Open();
        }
        
        #endregion // Methods
    }
}
