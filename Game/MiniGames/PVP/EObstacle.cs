namespace MiniGames.PVP
{
	/// <summary>
	/// Obstacle slots on a wood chop tree tile, in the order of the tile's obstacle objects
	/// (slot 0 is the beehive and slot 3 the bird, which carry looping sounds).
	/// </summary>
	public enum EObstacle
	{
		BEEHIVE,
		SNAKE,
		SPIDER,
		BIRD,
	}
}
