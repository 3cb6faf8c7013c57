/*
 * Declares a subclass of MiniGameAudio typed on itself, with no members.
 */
using UnityEngine;

namespace MiniGames.PVPHotAirBalloon
{
    public class PVPHotAirBalloonAudio : MiniGameAudio<PVPHotAirBalloonAudio>
    {
        
    }
}
