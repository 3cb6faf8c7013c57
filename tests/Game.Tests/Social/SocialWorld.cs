using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServerStandIn;
using FENSANOR.NGUI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// The running program for the social jobs, as the start runs it online: the server stand-in on
    /// free loopback ports, the start's scenes and prefabs, logged in as "Alice" through the login
    /// menu and in the hub. "Bob" is another player on the same server, a bare socket client the
    /// test drives.
    /// </summary>
    public class SocialWorld : IDisposable
    {
        public readonly GameServer Server;
        public readonly BuddyManager Buddies;
        public readonly JagManager Jags;
        Game.Tests.MiniGames.SecondClient _bob;
        /// <summary>The server's messages to Bob since he logged in.</summary>
        public List<string[]> BobGot { get { return _bob.Got; } }

        public SocialWorld()
        {
            Server = Screens.ScreenWorld.BootOnline("Alice");
            Server.CreateAccount("Bob", "secret").Avatars.Add(new GameServerStandIn.Avatar { InvId = 1, DefId = "1", Name = "Bob" });
            // The day's first login opens the news, the daily spin and the daily gift calendar, one after
            // the other: the player closes each, the calendar last.
            UI_Window_DailyGifts calendar = null;
            Assert.True(Wait(() =>
            {
                foreach (string id in new[] { "UI_Window_JamaaJournal", "UI_Window_DailySpin" })
                {
                    FENSANOR.NGUI.AJPWWindow shown = AJPWWindowManager.GetWindow<FENSANOR.NGUI.AJPWWindow>(id);
                    if (shown != null && shown.IsOpen) shown.Close();
                }
                return (calendar = AJPWWindowManager.GetWindow<UI_Window_DailyGifts>("UI_Window_DailyGifts")) != null && calendar.IsOpen;
            }));
            calendar.Close();
            Assert.True(Wait(() => !calendar.IsOpen));
            Buddies = BuddyManager.instance;
            Jags = JagManager.instance;
            Application.logMessageReceived += OnLog;
        }

        /// <summary>The exceptions the program logged since the boot (a message handler's is caught and logged where it is dispatched).</summary>
        public readonly List<string> Exceptions = new List<string>();

        void OnLog(string inText, string inStack, LogType inType)
        {
            if (inType == LogType.Exception) Exceptions.Add(inText + "\n" + inStack);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            if (_bob != null) _bob.Disconnect();
            if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
            Server.Dispose();
            Screens.ScreenWorld.Leave();
        }

        /// <summary>Runs frames (pausing for the real sockets) until the condition holds.</summary>
        public bool Wait(Func<bool> inCondition, int inMillis = 8000)
        {
            return Network.ServerStandIn.RunUntil(() => { if (_bob != null) _bob.ProcessEventQueue(); return inCondition(); }, inMillis);
        }

        /// <summary>Bob logs in (web login for his token, then the game zone).</summary>
        public void BobLogsIn()
        {
            _bob = new Game.Tests.MiniGames.SecondClient(Server, "Bob", "secret");
        }

        public void BobLogsOut()
        {
            _bob.Disconnect();
            _bob = null;
        }

        /// <summary>Bob says something in his room (text or phrase def id, ChatType), as the client's chat does.</summary>
        public void BobSays(string inText, ChatType inType)
        {
            _bob.Say(inText + "%" + (int)inType);
        }

        /// <summary>Bob sends a request (command, parameters).</summary>
        public void Bob(string inCmd, params string[] inParams)
        {
            _bob.Send(inCmd, inParams);
        }

        /// <summary>True once Bob got a reply of that command (and the test's extra check on it).</summary>
        public bool BobGets(string inCmd, Func<string[], bool> inCheck = null)
        {
            return Wait(() => BobGot.Exists(d => d[0] == inCmd && (inCheck == null || inCheck(d))));
        }

        /// <summary>True once the server got this request from Alice.</summary>
        public bool ServerGot(string inCmd, Func<string[], bool> inCheck = null)
        {
            return Wait(() => Server.Received.Exists(r => r[0] == "Alice" && r[1] == inCmd && (inCheck == null || inCheck(r))));
        }
    }
}
