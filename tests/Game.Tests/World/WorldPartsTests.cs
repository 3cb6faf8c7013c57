using System;
using System.IO;
using FENSANOR.NGUI;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>
    /// World jobs from the start's hub (offline): the HUD's AR button, which asks first and then loads
    /// the AR level (its device check finds no AR here), and photos saved under the persistent data
    /// folder.
    /// </summary>
    public class WorldPartsTests : IDisposable
    {
        public void Dispose()
        {
            ScreenWorld.Leave();
        }

        /// <summary>
        /// The HUD's AR button asks first (No stays in the hub); Yes loads the AR level, whose toolkit
        /// opens the AR window with its AR camera switched off by the device check; the window's close
        /// goes back to the hub, and the camera (no permission here) is then only named in a notice.
        /// </summary>
        [Fact]
        public void TheHudsARButtonAsksThenOpensTheARWindowWhoseCloseGoesBackToTheHub()
        {
            ScreenWorld.Boot();
            UI_HUD.instance.BtnClicked_AR();
            UIPopup ask = ScreenWorld.WaitOpen<UIPopup>("UI_Popup_YesNo");
            Assert.Equal(LocalizationChartData.GetString("45156"), ask.Message);
            ScreenWorld.Click(ask, "btn_no");
            Player.RunSeconds(1f);
            Assert.Equal("1446", RoomManager.instance.CurrentLevelID);

            UI_HUD.instance.BtnClicked_AR();
            ScreenWorld.Click(ScreenWorld.WaitOpen<UIPopup>("UI_Popup_YesNo"), "btn_yes");
            UI_Window_AJAR ar = ScreenWorld.WaitOpen<UI_Window_AJAR>("UI_Window_AJAR", 1200);
            Assert.Equal("45164", RoomManager.instance.CurrentLevelID);
            Assert.NotNull(ar.ARToolkit);
            Assert.False(ar.cameraAR.gameObject.activeSelf);
            Assert.False(PlayerCamera.instance.CachedCamera.enabled);

            ar.BtnClicked_Close();
            Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading, 1200));
            Assert.True(PlayerCamera.instance.CachedCamera.enabled);
            UI_HUD.instance.BtnClicked_AR();
            Assert.Equal(LocalizationChartData.GetString("45482"), ScreenWorld.WaitOpen<UIPopup>("UI_Popup_OK").Message);
        }

        [Fact]
        public void APhotoIsSavedUnderThePersistentDataFolderAndReadBack()
        {
            byte[] photo = { 137, 80, 78, 71, 1, 2, 3 };
            string name = "WorldTest_JamCam_" + Guid.NewGuid().ToString("N");
            Assert.True(SharedUtils.Save(name, photo));
            string[] files = Directory.GetFiles(Application.persistentDataPath, name, SearchOption.AllDirectories);
            Assert.Single(files);
            Assert.Equal(photo, SharedUtils.Load(name));
            File.Delete(files[0]);
            Assert.Null(SharedUtils.Load(name));
        }
    }
}
