/// <summary>
/// Serializable room kinds with fixed values; Quest and Quest_Staging are 1000 and 1001.
/// </summary>
[System.Serializable]
public enum RoomType
{
	World = 0,
	MiniGame = 10,
	Den = 30,
	Party = 40,
	FFM = 60,
	Lobby = 70,
	Quest = 1000,
	Quest_Staging = 1001
}
