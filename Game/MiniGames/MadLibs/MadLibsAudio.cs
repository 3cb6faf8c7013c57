/*
 * Gives MadLibs its own audio type through the shared generic mini-game audio base.
 */
using UnityEngine;

namespace MiniGames.MadLibs
{
public class MadLibsAudio : MiniGameAudio<MadLibsAudio> {}
}
