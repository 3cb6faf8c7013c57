using UnityEngine;

namespace MiniGames.FourGem
{
    /// <summary>
    /// Custom mini game ui actions to handle game over popup callbacks
    /// </summary>
    public class FourGemUIActions : MiniGameUIActions
    {
        private void Start()
        {
        }

        private void PopupClosed()
        {
        }

        public override void ButtonGreen(MiniGamePopupType inType)
        {
        }

        public override void ButtonRed(MiniGamePopupType inType)
        {
        }
    }
}
