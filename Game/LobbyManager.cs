/*
 * Tracks the local player's current lobby and its start countdown from network messages delivered
 * through CoreMessageManager. Listeners are registered in MStart and removed in MOnDestroy, which
 * also resets the shared static state. Join and leave messages set or clear the lobby, update
 * messages add or remove a username from its player list, and countdown messages set the seconds
 * remaining, which MUpdate lowers each frame down to zero. Joining a minigame room clears both the
 * lobby and the countdown.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyInfo
{
    public int id;
    public string minigameDefId;
    public List<string> players;

    public LobbyInfo(int id, string minigameDefId, List<string> players)
    {
        this.id = id;
        this.minigameDefId = minigameDefId;
        this.players = players;
    }
}

/// <summary>
/// Lobby state is exposed through static properties, so readers need no instance, and only this
/// class's handlers can write them.
/// </summary>
public class LobbyManager : SingletonManagerBase<LobbyManager>
{
    public static LobbyInfo MyLobbyInfo { get; private set; }
    public static float Countdown { get; private set; }

    public override void MStart()
    {
        base.MStart();

        CoreMessageManager.AddListener<LobbyJoinMessage>("Network.lj", OnLobbyJoined);
        CoreMessageManager.AddListener<LobbyLeaveMessage>("Network.ll", OnLobbyLeave);
        CoreMessageManager.AddListener<LobbyUpdateMessage>("Network.lu", OnLobbyUpdate);
        CoreMessageManager.AddListener<LobbyCountdownMessage>("Network.lcd", OnLobbyCountdown);
        CoreMessageManager.AddListener<LobbyAbortMessage>("Network.la", OnLobbyAbort);
        CoreMessageManager.AddListener<RoomJoinSuccessMessage>("Network.rj.success", OnRoomJoinSuccess);
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        CoreMessageManager.RemoveListener<LobbyJoinMessage>("Network.lj", OnLobbyJoined);
        CoreMessageManager.RemoveListener<LobbyLeaveMessage>("Network.ll", OnLobbyLeave);
        CoreMessageManager.RemoveListener<LobbyUpdateMessage>("Network.lu", OnLobbyUpdate);
        CoreMessageManager.RemoveListener<LobbyCountdownMessage>("Network.lcd", OnLobbyCountdown);
        CoreMessageManager.RemoveListener<LobbyAbortMessage>("Network.la", OnLobbyAbort);
        CoreMessageManager.RemoveListener<RoomJoinSuccessMessage>("Network.rj.success", OnRoomJoinSuccess);

        MyLobbyInfo = null;
        Countdown = 0f;
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // Counts down only while the value is positive. For example, 0.01 left with a deltaTime of
        // 0.016 gives -0.006, which is clamped to 0, so the countdown never goes negative.
        if (Countdown > 0f)
        {
            Countdown -= Time.deltaTime;
            if (Countdown < 0f)
                Countdown = 0f;
        }
    }

    private void OnLobbyJoined(LobbyJoinMessage msg)
    {
        // A failed join leaves the previous lobby in place.
        if (msg.Success)
            MyLobbyInfo = msg.Lobby;
    }

    private void OnLobbyLeave(LobbyLeaveMessage msg)
    {
        if (msg.Success)
            MyLobbyInfo = null;
    }

    /// <summary>
    /// List.Remove takes out only the first matching name and does nothing if the name is absent.
    /// </summary>
    private void OnLobbyUpdate(LobbyUpdateMessage msg)
    {
        if (msg.Joined)
            MyLobbyInfo.players.Add(msg.Username);
        else
            MyLobbyInfo.players.Remove(msg.Username);
    }

    private void OnLobbyCountdown(LobbyCountdownMessage msg)
    {
        Countdown = msg.SecondsUntilStart;
    }

    private void OnLobbyAbort(LobbyAbortMessage msg)
    {
        Countdown = 0f;
    }

    /// <summary>
    /// Only a minigame room clears the lobby and countdown; other level types leave both untouched.
    /// </summary>
    private void OnRoomJoinSuccess(RoomJoinSuccessMessage msg)
    {
        if (msg.LevelDef.levelType == ELevelType.MINIGAME)
        {
            Countdown = 0f;
            MyLobbyInfo = null;
        }
    }
}
