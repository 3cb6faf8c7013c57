/*
 * Checks that GlobalChartData parses CSV text into defs looked up by DefID, and that the shipped
 * charts load with the version and strings the splash needs, read through the global, localization
 * and list charts.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
    public class ChartTests
    {
        [Fact]
        public void ChartReadsDefsFromCsvByIdAndAnswersNullForAMissingId()
        {
            var chart = ScriptableObject.CreateInstance<GlobalChartData>();
            // Row 100 has a quoted cell holding a comma and a doubled quote, which must read back
            // as one cell with one quote; row 101 leaves every value cell empty.
            chart.LoadCSV("DefID,Name,Int,Float,String,Bool\n"
                + "100,Plain,7,2.5,\"a, quoted\"\"one\",1\n"
                + "101,Empty,,,,\n");
            chart.SetInstance();

            GlobalDef def = GlobalChartData.GetDefWithDefID("100");
            Assert.Equal(7, def.intValue);
            Assert.Equal(2.5f, def.floatValue);
            Assert.Equal("a, quoted\"one", def.stringValue);
            Assert.True(def.boolValue);
            GlobalDef empty = GlobalChartData.GetDefWithDefID("101");
            // Empty cells give defaults: the text Missing for a string and false for a bool.
            Assert.Equal("Missing", empty.stringValue);
            Assert.False(empty.boolValue);

            // An unknown ID gives null here, and the int lookup gives the default passed in.
            Assert.Null(GlobalChartData.GetDefWithDefID("999", true));
            Assert.Equal(5, GlobalChartData.GetIntWithDefID("999", 5));
            Assert.Equal(new[] { "100", "101" }, GlobalChartData.GetDefIDs());
        }

        [Fact]
        public void ShippedChartsGiveTheSplashTheRequiredVersionAndItsStrings()
        {
            Player.Reset();
            ScriptableObject.CreateInstance<GlobalChartData>().SetInstance();
            GlobalChartData.EditorDownloadAndReloadCSVChart();
            Assert.Equal(Application.version, GlobalChartData.GetStringWithDefID("17379"));
            Assert.StartsWith("No internet", LocalizationChartData.instance.Get("22002", "-1"));
            Assert.Equal("-1", LocalizationChartData.instance.Get("99999999", "-1"));
            Assert.Equal(new[] { "Loading...", "Getting things ready..." }, ListChartData.GetLocalizedStringsFromListWithDefID("36492").GetRange(0, 2));
        }
    }
}
