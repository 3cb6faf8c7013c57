using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>
    /// World jobs whose code compiles on its own: the AR viewer's device check, photos saved
    /// under the persistent data folder, and a dated level variant chosen when travelling.
    /// </summary>
    public class WorldPartsTests
    {
        [Fact]
        public void TheARViewerFindsThisDeviceUnsupportedAndHidesItself()
        {
            Player.Reset();
            GameObject viewer = new GameObject("AR_Viewer");
            AR_DeviceCompatibilityCheck check = viewer.AddComponent<AR_DeviceCompatibilityCheck>();
            Player.Run(2);
            Assert.False(check.CompatibleDevice());
            Assert.False(viewer.activeSelf);
            Assert.False(AR_NativeBridge.CameraHasAuthorization());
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

        [Fact]
        public void TravellingToALevelUsesItsDatedVariantOnlyWhileItRuns()
        {
            LevelOverrideChartData overrides = ScriptableObject.CreateInstance<LevelOverrideChartData>();
            overrides.LoadCSV("DefID,Name,UnityLevelName,BundleID,IsAdditive,DateStart,DateEnd\n"
                + "990001,Winter,TownCenter_Winter,-1,0,2000-01-01,2100-01-01\n"
                + "990002,Old,TownCenter_Old,-1,0,2000-01-01,2001-01-01\n"
                + "990003,Lights,TownCenter_Lights,-1,1,2000-01-01,2100-01-01\n");
            overrides.SetInstance();

            LevelDef running = new LevelDef { UnityLevelName = "TownCenter", levelOverrideRefs = new List<string> { "990002", "990001" } };
            Assert.Equal("TownCenter_Winter", running.UnityLevelName);
            Assert.Null(running.AdditiveUnityLevelName);

            LevelDef over = new LevelDef { UnityLevelName = "TownCenter", levelOverrideRefs = new List<string> { "990002" } };
            Assert.Equal("TownCenter", over.UnityLevelName);

            LevelDef additive = new LevelDef { UnityLevelName = "TownCenter", levelOverrideRefs = new List<string> { "990003" } };
            Assert.Equal("TownCenter", additive.UnityLevelName);
            Assert.Equal("TownCenter_Lights", additive.AdditiveUnityLevelName);
        }
    }
}
