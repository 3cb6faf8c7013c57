/*
 * Round-trips local settings through files in a temporary folder and reads the shipped colour
 * chart. The save test points Application.persistentDataPath at a fresh folder, reloads the save
 * manager so it reads from there, writes values with several flag combinations, saves, and reloads
 * again to read them back. The finally block restores the path and reloads once more so later
 * tests get a manager on the real folder. The colour test resets the player and loads the shipped
 * chart before looking up rows.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
    public class LocalSaveAndChartTests
    {
        [Fact]
        public void LocalSettingsAreSavedToAFileAndLoadedBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "game-tests-localsave-" + System.Guid.NewGuid().ToString("N"));
            string before = Application.persistentDataPath;
            Application.persistentDataPath = folder;
            try
            {
                CoreLocalSaveManager.ReloadInstance();
                CoreLocalSaveManager save = CoreLocalSaveManager.instance;
                // The reloaded instance is the game's LocalSaveManager, not only the core base
                // type.
                Assert.IsType<LocalSaveManager>(save);
                // The tab and newline inside the value check that they survive the file's format.
                save.SetString(LocalSaveManager.JAMAAJOURNALVERSION, "journal\tv2\nline", true, true);
                save.SetInt("ExpirationPopupDate", 13, true, true);
                save.SetBool("JustRegistered", true, true, true);
                save.SetFloat("SoundVolume", 0.25f, true, false);
                save.SetString("SavedToken", "abc", false, true);
                save.Save(true);
                Assert.True(File.Exists(Path.Combine(folder, CoreLocalSaveManager.PrefsFileName)));

                // A fresh start reads the files again.
                CoreLocalSaveManager.ReloadInstance();
                CoreLocalSaveManager loaded = CoreLocalSaveManager.instance;
                // A new object, so the values below come from the files and not from memory.
                Assert.NotSame(save, loaded);
                Assert.Equal("journal\tv2\nline", loaded.GetString(LocalSaveManager.JAMAAJOURNALVERSION, true));
                Assert.Equal(13, loaded.GetInt("ExpirationPopupDate", true));
                Assert.True(loaded.GetBool("JustRegistered", false, true));
                Assert.Equal(0.25f, loaded.GetFloat("SoundVolume", 1f));
                Assert.Equal("abc", loaded.GetString("SavedToken"));
                // Missing keys give the default passed in, or an empty string when none is given.
                Assert.Equal(7, loaded.GetInt("Missing", 7, true));
                Assert.Equal(string.Empty, loaded.GetString("Missing"));

                loaded.DeleteKey("JustRegistered", true);
                CoreLocalSaveManager.ReloadInstance();
                // The deletion is persisted: after another reload the key is gone while the other
                // keys remain.
                Assert.False(CoreLocalSaveManager.instance.HasKey("JustRegistered"));
                Assert.Equal(13, CoreLocalSaveManager.instance.GetInt("ExpirationPopupDate", true));
            }
            finally
            {
                Application.persistentDataPath = before;
                CoreLocalSaveManager.ReloadInstance();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ColorChartReadsItsShippedRowsByIdWithTheWheelListsAndNullForAMissingId()
        {
            Player.Reset();
            ScriptableObject.CreateInstance<ColorChartData>().SetInstance();
            ColorChartData.instance.LazyReload();

            ColorDef blue = ColorChartData.GetDefWithDefID("3004");
            Assert.Equal("Blue", blue.defName);
            // Components are given as bytes over 255, with full alpha.
            Assert.Equal(new Color(0x3A / 255f, 0x6F / 255f, 0xD8 / 255f, 1f), blue.primaryColor);
            Assert.Contains(blue, ColorChartData.instance.AvatarEyeColorList);
            Assert.Contains(blue, ColorChartData.instance.AvatarBodyColorList);
            Assert.DoesNotContain(blue, ColorChartData.instance.AvatarPatternColorList);
            // The eye wheel holds exactly these three IDs, in this order.
            Assert.Equal(new[] { "3004", "3005", "3006" }, ColorChartData.instance.AvatarEyeColorList.ConvertAll(d => d.defID));

            // An unknown ID gives null when true is passed.
            Assert.Null(ColorChartData.GetDefWithDefID("424242", true));
        }
    }
}
