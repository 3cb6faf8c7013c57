/*
 * Passes the how-to-play close button to the game manager, and provides the show and hide methods
 * the game manager calls at each stage of the match.
 */
using UnityEngine;

namespace MiniGames.PVPHotAirBalloon
{
public class PVPHotAirBalloonUIManager : MonoBehaviour {

    PVPHotAirBalloonGameManager _game;

    void Start()
    {
        _game = PVPHotAirBalloonGameManager.instance;
    }

    public void BtnClicked_CloseHowToPlay()
    {
        // Does nothing if no game manager instance was found when Start ran.
        if ( _game )
        {
            _game.ReportHowToPlayClosed();
        }
    }

    public void ShowHowToPlay()
    {

    }

    public void ShowWaitingForPlayer()
    {

    }

    public void HideWaitingForPlayer()
    {

    }

    public void ShowWinnerText()
    {

    }

    public void ShowLoserText()
    {

    }

    public void ShowTieText()
    {

    }

    public void ShowEndGamePopup( int inGemAmount )
    {

    }
}
}
