using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>Parties: joining a party's level from the hub, offline through the fake server ("sj" → "rj").</summary>
    public class PartyJoinTests
    {
        [Fact]
        public void JoinAPartyLoadsItsLevel()
        {
            Player.Reset();
            CoreMessageManager.ClearListeners();
            PlayerPrefs.DeleteAll();
            UserInfo.Clear();
            var scenes = new List<string>();
            SceneManager.SceneLoader = name => scenes.Add(name);
            var go = new GameObject("managers");
            go.AddComponent<GlobalSettingsManager>();
            go.AddComponent<NetworkManager>();
            go.AddComponent<RealServerManager>();
            go.AddComponent<FakeServerManager>();
            go.AddComponent<AccountListManager>();
            go.AddComponent<RoomManager>();
            Player.Run(3);
            var parties = ScriptableObject.CreateInstance<PartyChartData>();
            parties.LoadCSV("DefID,Name,LevelRef,ImageRef,LocalizedName,CalendarRef,AlwaysActive\n500,Beach,1446,-1,-1,-1,1\n");
            parties.SetInstance();
            LoginStatus? login = null;
            CoreMessageManager.AddListener("OnLogin", m => login = m.GetParam<LoginStatus>("status"));
            NetworkManager.LoginToFakeServer();
            Assert.True(Player.RunUntil(() => login != null, 200));
            Assert.Equal(LoginStatus.Success, login);

            bool levelLoaded = false;
            CoreMessageManager.AddListener("LevelLoaded", m => levelLoaded = true);
            RoomManager.instance.LoadPartyLevel("500");
            Assert.True(Player.RunUntil(() => levelLoaded && !CoreLoadingManager.IsLoading, 600));
            Assert.Equal("1446", RoomManager.instance.CurrentLevelID);
            Assert.Contains("TownCenter", scenes);
        }
    }
}
