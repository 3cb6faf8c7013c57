/*
 * Declares the MazeRunner audio singleton type, which adds nothing to MiniGameAudio.
 */
using MiniGames;
using UnityEngine;

namespace MiniGames.MazeRunner
{
	public class MazeRunnerAudio : MiniGameAudio<MazeRunnerAudio>
	{
	}
}
