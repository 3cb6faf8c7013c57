using System;
using System.Collections.Generic;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>
    /// Travel from the start's hub (ScreenWorld.Boot): the HUD's 3D world map (the program's layout:
    /// a place for each top-level level), a gate that opens the map.
    /// </summary>
    public class WorldMapTests : IDisposable
    {
        const string Beach = "1448";

        public void Dispose()
        {
            ScreenWorld.Leave();
        }

        static bool In(string inLevelID)
        {
            return SingletonManagerBase<RoomManager>.instance.CurrentLevelID == inLevelID && !CoreLoadingManager.IsLoading && Avatar_Local.instance != null;
        }

        [Fact]
        public void HoldingAPlaceOnTheMapTravelsThere()
        {
            ScreenWorld.Boot();
            UI_HUD.instance.BtnClicked_OpenMap();
            Assert.True(Player.RunUntil(() => UI_Window_Map3D.instance != null && UI_Window_Map3D.instance.IsOpen && UI_Window_Map3D.instance.buttons.allButtons.Count > 0, 600));
            // A place for each top-level level of the level chart; the beach's place.
            UI_Btn_Map3D placeButton = UI_Window_Map3D.instance.buttons.allButtons.Find(b => b.GetComponentInParent<UI_Btn_Map3D_Location>().levelID == Beach);
            Assert.Equal(2, UI_Window_Map3D.instance.buttons.allButtons.Count);
            // The world and 3D UI cameras are off while the map shows.
            Assert.False(PlayerCamera.instance.CachedCamera.enabled);
            Assert.False(Camera3D.instance.cachedCamera.enabled);

            // Pressing and holding the place for its 1.75 s travels to its level.
            placeButton.ToggleGoIndicatorOn();
            Player.RunSeconds(1f);
            Assert.True(UI_Window_Map3D.instance != null && UI_Window_Map3D.instance.IsOpen);
            Assert.True(Player.RunUntil(() => In(Beach), 3000));
            Assert.Null(UI_Window_Map3D.instance);
            Assert.True(PlayerCamera.instance.CachedCamera.enabled);
            Assert.True(Camera3D.instance.cachedCamera.enabled);
        }

        [Fact]
        public void AMapGateOpensTheWorldMapWithItsPlaces()
        {
            ScreenWorld.Boot();
            // (The test's own gate: no level holds one.)
            GameObject gateObject = new GameObject("MapGate");
            gateObject.transform.position = Avatar_Local.instance.transform.position + new Vector3(2f, 0f, 0f);
            gateObject.AddComponent<BoxCollider>().isTrigger = true;
            LevelGate gate = gateObject.AddComponent<LevelGate>();
            gate.type = LevelGateType.OpenMap;
            Player.Run(2);
            WorldJobTests.Walk("Horizontal", 1f, () => UI_Window_Map3D.instance != null && UI_Window_Map3D.instance.IsOpen);
            Player.Run(2);
            Assert.Equal(2, UI_Window_Map3D.instance.buttons.allButtons.Count);
        }
    }
}
