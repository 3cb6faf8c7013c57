/*
 * Timed banner that writes the same text to a front label and a back label and then opens for the
 * given time through MGUITimedGroup. A win condition is turned into localized text using fixed
 * definition IDs.
 */
using UnityEngine;

namespace MiniGames.UI
{
    [DG.DeInspektor.Attributes.DeComponentDescription("MiniGame UI Group for displaying large centered Text (i.e. You Win!). Inherits from MGUITimedGroup and therefore shares that functionality")]
    public class MGUIInfoGroup : MGUITimedGroup
    {
        [SerializeField] UILabel _labelFront;
        [SerializeField] UILabel _labelBack;
        
        /// <summary>
        /// Any value other than FAILURE, SUCCESS or TIE leaves the text empty but still opens the
        /// group.
        /// </summary>
        public void Open(EWinCondition inWinCondition, float inTimeToDisplay = -1.0f)
        {
            var displayText = string.Empty;
            switch (inWinCondition)
            {
                case EWinCondition.FAILURE:
                    displayText = LocalizationChartData.GetString("27454");
                    break;
                case EWinCondition.SUCCESS:
                    displayText = LocalizationChartData.GetString("27455");
                    break;
                case EWinCondition.TIE:
                    displayText = LocalizationChartData.GetString("19800");
                    break;
            }
            
            Open(displayText, inTimeToDisplay);
        }

        public void Open(string inTextToDisplay, float inTimeToDisplay = -1.0f)
        {
            // Both labels always get the same string.
            _labelFront.text = _labelBack.text = inTextToDisplay;
            Open(inTimeToDisplay);
        }
    }
}
