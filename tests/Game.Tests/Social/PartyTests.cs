using System;
using System.Linq;
using FENSANOR.NGUI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Parties offline, in the program as the start runs it: the schedule the party window shows
    /// (GlobalChartData's party schedule over PartyChartData), and going to the party on now from
    /// the window's button (the fake server's "sj" → "rj" loads its level).
    /// </summary>
    public class PartyTests : IDisposable
    {
        static readonly DateTime ScheduleStart = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public PartyTests()
        {
            Screens.ScreenWorld.Boot();
        }

        public void Dispose()
        {
            CoreDateUtils.ServerOffset = TimeSpan.Zero;
            Screens.ScreenWorld.Leave();
        }

        /// <summary>Puts the clock this long after the schedule's start.</summary>
        static void At(double inSeconds)
        {
            CoreDateUtils.ServerOffset = ScheduleStart.AddSeconds(inSeconds) - DateUtils.Now + CoreDateUtils.ServerOffset;
        }

        [Fact]
        public void ScheduleFromTheChartStartsAtTheCurrentPartyAndCyclesItsList()
        {
            // Ten minutes into the fourth party slot (slot 3): the schedule's second party.
            At(3 * PartyManager.SECONDS_BETWEEN_PARTIES + 600);
            PartyManager manager = PartyManager.instance;
            manager.UpdateParties();

            Assert.Equal(PartyManager.TOTAL_PARTIES_TO_SEND, manager.parties.Count);
            Assert.Equal(new[] { "71402", "71401", "71402", "71401" }, manager.parties.Take(4).Select(p => p.partyDef.defID));
            Assert.True(Math.Abs((manager.parties[0].startTime - ScheduleStart.AddSeconds(3 * PartyManager.SECONDS_BETWEEN_PARTIES)).TotalSeconds) < 1);
            Assert.Equal(TimeSpan.FromSeconds(PartyManager.SECONDS_BETWEEN_PARTIES), manager.parties[1].startTime - manager.parties[0].startTime);

            // In the gap before the next party, the next one already counts as current.
            At(4 * PartyManager.SECONDS_BETWEEN_PARTIES - 100);
            manager.UpdateParties();
            Assert.Equal("71401", manager.parties[0].partyDef.defID);
            Assert.Equal("71501", manager.parties[0].partyDef.levelRef);
        }

        [Fact]
        public void ThePartyOnNowIsJoinedFromThePartyWindow()
        {
            At(3 * PartyManager.SECONDS_BETWEEN_PARTIES + 600);
            UI_HUD.instance.BtnClicked_Parties();
            UI_Window_Parties window = Screens.ScreenWorld.WaitOpen<UI_Window_Parties>("UI_Window_Parties");
            Assert.True(window.IsOpen);
            UI_Btn_Party now = window.GetComponentsInChildren<UI_Btn_Party>().First(b => b.name == "0");
            Player.Run(2);
            now.BtnClicked_GotoParty();
            Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "71502" && !CoreLoadingManager.IsLoading, 1500));
        }
    }
}
