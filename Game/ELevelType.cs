using System;

/// <summary>
/// This enum defines the high level levels "containers" for different
/// functionality in Animaljam. 
/// 
/// The "WORLD" is the main default container, and most content falls within this type.
/// The other levels represent distinct town structures or windows, like the den, minigame and lobby levels.
/// 
/// All levels should be registered with the LevelManager via an ELevelType so it
/// knows what type of loading operation to perform.
/// </summary>
[Serializable]
public enum ELevelType
{
	WORLD,
	MINIGAME,
	DEN,
	LOBBY,
	TUTORIAL,
	PARTY,
	WORLDGAME,
	QUEST,
	QUEST_STAGING,
	HIDEOUT,
	/// <summary>
	/// HIDEOUT ends the implicit run at 9, so ten new members fit before MAIN_MENU's fixed 20.
	/// </summary>
	MAIN_MENU = 20,
	EDITOR = 50,
}
