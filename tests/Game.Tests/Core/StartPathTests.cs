/*
 * Runs the splash scene from a fresh player under three failing start conditions. Each case must
 * leave the Core singleton unmade and show its own error text on the splash label. StartSplash
 * resets the player, the message listeners and the splash error before loading the scene, so each
 * case starts clean.
 */
using GameStart;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Core
{
    public class StartPathTests
    {
        private static void StartSplash()
        {
            Player.Reset();
            CoreMessageManager.ClearListeners();
            SplashManager.initError = SplashError.NONE;
            Scenes.Register();
            SceneManager.LoadScene("Splash");
        }

        [Theory]
        [InlineData("0.9", true, false, "20553")]
        [InlineData("1.0", false, false, "22002")]
        [InlineData("1.0", true, true, "20556")]
        public void FailedSplashCheckShowsItsErrorAndMainIsNotLoaded(string installedVersion, bool online, bool updating, string errorTextID)
        {
            Application.version = installedVersion;
            Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            StartSplash();
            if (updating)
            {
                GlobalChartData charts = ScriptableObject.CreateInstance<GlobalChartData>();
                // Loaded as the global chart after the splash starts. Its rows set RequiredVersion
                // to 1.0 and BuildUpdating to true for the updating case.
                charts.LoadCSV("DefID,Name,Int,Float,String,Bool\n17379,RequiredVersion,0,0,1.0,0\n19650,BuildUpdating,0,0,,1\n");
                charts.SetInstance();
            }

            Player.Run(600);

            Assert.True(CoreBase<global::Core>.instance == null);
            Assert.Equal(LocalizationChartData.GetString(errorTextID), UI_Splash.instance.labelProgressText.text);
            // Application values are static, so they are put back for the tests that follow.
            Application.version = "1.0";
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
