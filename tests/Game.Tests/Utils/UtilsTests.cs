/*
 * Checks the date helpers while the game's clock is shifted away from local time, the
 * connection-check coroutine driven frame by frame until its callback answers, and the packing of
 * eight emote choices into one number. The static settings these tests change (the server offset,
 * the check address, the device's reachability) are put back in finally blocks, so a failed assert
 * does not leak them into other tests.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests.Utils
{
    public class UtilsTests
    {
        [Fact]
        public void DatesFollowTheServerClockAndCountWeekdaysFromMonday()
        {
            try
            {
                // Moves the game's clock to the next Monday, 10:00 local time.
                DateTime local = DateTime.Now;
                // The added 7 keeps the difference non-negative before the modulo: on a Wednesday
                // (3) it gives (1 - 3 + 7) % 7 = 5 days, and on a Monday it gives 0, so the target
                // can be earlier today and the offset negative.
                int daysToMonday = ((int)DayOfWeek.Monday - (int)local.DayOfWeek + 7) % 7;
                DateTime monday = local.Date.AddDays(daysToMonday).AddHours(10);
                // The asserts below expect the game's clock to read local time shifted by this
                // offset.
                CoreDateUtils.ServerOffset = monday - local;

                Assert.Equal(DayOfWeek.Monday, DateUtils.Now.DayOfWeek);
                Assert.True(CoreDateUtils.IsToday(CalendarDef.EDate.MONDAY));
                Assert.False(CoreDateUtils.IsToday(CalendarDef.EDate.SUNDAY));
                Assert.True(CoreDateUtils.IsTomorrow(CalendarDef.EDate.TUESDAY));
                // The test expects EVERYDAY not to count as today.
                Assert.False(CoreDateUtils.IsToday(CalendarDef.EDate.EVERYDAY));
                // The expected value packs the date as yyyymmdd, e.g. 13 December 2026 becomes
                // 20261213.
                Assert.Equal(monday.Year * 10000 + monday.Month * 100 + monday.Day, DateUtils.DateToInt());
            }
            finally
            {
                CoreDateUtils.ServerOffset = TimeSpan.Zero;
            }

            Assert.Equal(20261213, DateUtils.DateToInt(new DateTime(2026, 12, 13)));
            // The timestamp is in milliseconds: 86401000 ms is one day and one second after the
            // epoch.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 1, DateTimeKind.Utc), CoreDateUtils.FromUnixTimestampUtc(86401000L));
            // The range includes its lower bound (100) and excludes its upper bound (200).
            Assert.True(CoreDateUtils.IsDateInRange(100, 100, 200));
            Assert.False(CoreDateUtils.IsDateInRange(200, 100, 200));
            // The input is in ticks; 23:59 is still the 13th.
            Assert.Equal(13, DateUtils.GetDayOfMonth(new DateTime(2026, 12, 13, 23, 59, 0).Ticks));
        }

        [Fact]
        public void ConnectionCheckFollowsTheDeviceAndTheLocalCheckAddress()
        {
            NetworkReachability before = Application.internetReachability;
            string urlBefore = CoreSharedUtils.InternetCheckURL;
            try
            {
                // With an empty check address the result follows only the device's reachability,
                // as the next two checks show.
                CoreSharedUtils.InternetCheckURL = string.Empty;
                Application.internetReachability = NetworkReachability.NotReachable;
                Assert.False(RunCheck());

                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                Assert.True(RunCheck());

                // Nothing listens on port 1 of this machine: the device is on a network, but the
                // check address does not answer.
                CoreSharedUtils.InternetCheckURL = "http://127.0.0.1:1/";
                Assert.False(RunCheck());
                Assert.False(CoreSharedUtils.LastInternetConnected);
            }
            finally
            {
                Application.internetReachability = before;
                CoreSharedUtils.InternetCheckURL = urlBefore;
            }
        }

        /// <summary>
        /// Starts the check as a coroutine and steps the frame loop until the callback sets the
        /// result or ten seconds of wall time pass; a null result at the end fails the test.
        /// </summary>
        static bool RunCheck()
        {
            Player.Reset();
            bool? result = null;
            GCR.instance.StartCoroutine(CoreSharedUtils.InternetConnected(connected => result = connected));
            Stopwatch watch = Stopwatch.StartNew();
            while (result == null && watch.ElapsedMilliseconds < 10000)
            {
                Player.Step();
                // The short sleep lets wall time pass between frames for the request to the check
                // address.
                Thread.Sleep(2);
            }
            Assert.NotNull(result);
            return result.Value;
        }

        [Fact]
        public void PersistentEmoteChoicesSurviveThePackedNumber()
        {
            int[] choices = { 3, 1, 4, 1, 5, 9, 2, 6 };
            int packed = SharedUtils.GetIntFromPersistentEmoteIndices(choices);
            Assert.Equal(choices, SharedUtils.GetPersistentEmoteIndicesFromInt(packed.ToString()));

            int[] few = SharedUtils.GetPersistentEmoteIndicesFromInt(SharedUtils.GetIntFromPersistentEmoteIndices(new[] { 7, 0, 2 }).ToString());
            // With fewer than eight choices, the missing ones come back as 0.
            Assert.Equal(new[] { 7, 0, 2, 0, 0, 0, 0, 0 }, few);
            // Text that does not parse gives eight zeros.
            Assert.Equal(new int[8], SharedUtils.GetPersistentEmoteIndicesFromInt("not a number"));
        }
    }
}
