using System;
using System.Collections.Generic;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>
    /// Travel from the start's hub (ScreenWorld.Boot): the HUD's 3D world map (the program's layout:
    /// a land, and a place of it for each top-level level), a gate that opens the map.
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
        public void PressingALandThenHoldingItsPlaceTravelsThere()
        {
            ScreenWorld.Boot();
            TravelByMap(Beach);
            Assert.Null(UI_Window_Map3D.instance);
            Assert.True(PlayerCamera.instance.CachedCamera.enabled);
            Assert.True(Camera3D.instance.cachedCamera.enabled);
        }

        /// <summary>
        /// The player's way from the HUD to a top-level level: the map button, the land (the map zooms
        /// to it and its places take presses), then its place for that level, held for its 1.75 s.
        /// </summary>
        internal static void TravelByMap(string inLevelID)
        {
            // Each window the login opens closes the windows open before it, the map too.
            DenShop.DenShopWorld.CloseTheLoginWindows();
            UI_HUD.instance.BtnClicked_OpenMap();
            Assert.True(Player.RunUntil(() => UI_Window_Map3D.instance != null && UI_Window_Map3D.instance.IsOpen && UI_Window_Map3D.instance.buttons.allButtons.Count > 0, 600));
            List<UI_Btn_Map3D> buttons = UI_Window_Map3D.instance.buttons.allButtons;
            // The land, and a place of that land for each top-level level of the level chart.
            UI_Btn_Map3D land = buttons.Find(b => b.enumButtonType == UI_Window_Map3D.EButtonType.LAND);
            UI_Btn_Map3D place = buttons.Find(b => b != land && b.GetComponentInParent<UI_Btn_Map3D_Location>().levelID == inLevelID);
            Assert.Equal(3, buttons.Count);
            Assert.Same(land, place.parentLand);
            // The world and 3D UI cameras are off while the map shows; the places wait for their land.
            Assert.False(PlayerCamera.instance.CachedCamera.enabled);
            Assert.False(Camera3D.instance.cachedCamera.enabled);
            Player.RunSeconds(0.5f);
            Assert.False(place.newCollider.enabled);

            land.BtnClicked();
            Player.RunSeconds(1f);
            Assert.True(land.isSelected);
            Assert.True(place.newCollider.enabled);
            Assert.Equal(UI_Window_Map3D.instance.locations.Jamaa.position, UI_Window_Map3D.instance.tweenCam.position);

            // Let go before its 1.75 s, the place stays; pressed and held for them, it travels to its level.
            place.ToggleGoIndicatorOn();
            Player.RunSeconds(1f);
            place.ToggleGoIndicatorOff();
            Player.RunSeconds(1f);
            Assert.True(UI_Window_Map3D.instance != null && UI_Window_Map3D.instance.IsOpen);
            place.ToggleGoIndicatorOn();
            Player.RunSeconds(1f);
            Assert.True(UI_Window_Map3D.instance != null && UI_Window_Map3D.instance.IsOpen);
            Assert.True(Player.RunUntil(() => In(inLevelID), 3000));
        }

        [Fact]
        public void TheBeachsMapGateOpensTheWorldMapWithItsPlaces()
        {
            ScreenWorld.Boot();
            TravelByMap(Beach);
            // The beach's gate south of its spawn point.
            Player.Run(2);
            WorldJobTests.Walk("Vertical", -1f, () => UI_Window_Map3D.instance != null && UI_Window_Map3D.instance.IsOpen);
            Player.Run(2);
            Assert.Equal(3, UI_Window_Map3D.instance.buttons.allButtons.Count);
            Assert.Equal(Beach, SingletonManagerBase<RoomManager>.instance.CurrentLevelID);
        }
    }
}
