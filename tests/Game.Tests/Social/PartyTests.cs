using System;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>Parties: the schedule the party window shows, built from its charts.</summary>
    public class PartyTests : IDisposable
    {
        public void Dispose()
        {
            CoreDateUtils.ServerOffset = TimeSpan.Zero;
        }

        [Fact]
        public void ScheduleFromTheChartStartsAtTheCurrentPartyAndCyclesItsList()
        {
            Player.Reset();
            var global = ScriptableObject.CreateInstance<GlobalChartData>();
            global.LoadCSV("DefID,Name,Int,Float,String,Bool\n38502,PartySchedule,,,\"2020, 1, 1, 500, 501, 502\",\n");
            global.SetInstance();
            var partyChart = ScriptableObject.CreateInstance<PartyChartData>();
            partyChart.LoadCSV("DefID,Name,LevelRef,ImageRef,LocalizedName,CalendarRef,AlwaysActive\n"
                + "500,Beach,1446,-1,-1,-1,0\n501,Snow,1446,-1,-1,-1,0\n502,Jungle,1446,-1,-1,-1,0\n");
            partyChart.SetInstance();

            // Ten minutes into the fourth party slot (slot 3) since the schedule start.
            DateTime start = new DateTime(2020, 1, 1, 0, 0, 0);
            DateTime now = start.AddSeconds(3 * PartyManager.SECONDS_BETWEEN_PARTIES + 600);
            CoreDateUtils.ServerOffset = now - DateTime.Now;

            var manager = new GameObject("parties").AddComponent<PartyManager>();
            manager.UpdateParties();

            Assert.Equal(PartyManager.TOTAL_PARTIES_TO_SEND, manager.parties.Count);
            Assert.Equal("500", manager.parties[0].partyDef.defID);
            Assert.Equal(start.AddSeconds(3 * PartyManager.SECONDS_BETWEEN_PARTIES), manager.parties[0].startTime);
            Assert.Equal("501", manager.parties[1].partyDef.defID);
            Assert.Equal("502", manager.parties[2].partyDef.defID);
            Assert.Equal("500", manager.parties[3].partyDef.defID);
            Assert.Equal(TimeSpan.FromSeconds(PartyManager.SECONDS_BETWEEN_PARTIES), manager.parties[1].startTime - manager.parties[0].startTime);

            // In the gap before the next party, the next one already counts as current.
            CoreDateUtils.ServerOffset = start.AddSeconds(4 * PartyManager.SECONDS_BETWEEN_PARTIES - 100) - DateTime.Now;
            manager.UpdateParties();
            Assert.Equal("501", manager.parties[0].partyDef.defID);
            Assert.Equal("1446", manager.parties[0].partyDef.levelRef);
        }
    }
}
