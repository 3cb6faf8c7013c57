/*
 * Serializable data type for the hot cocoa game that adds no members to MiniGameData.
 */
namespace MiniGames.HotCocoaMachine {
[System.Serializable]
public class HotCocoaData : MiniGameData {
}
}
