using MiniGames.MatchingCube;
using System;

namespace MiniGames.MatchingCube
{
    // This is a data storage class, used for all data that'll need to be persisted for our game.
    [Serializable]
	public class MatchingCubeData : MiniGameData 
	{

	}
	
}
