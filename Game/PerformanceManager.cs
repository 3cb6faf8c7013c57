/*
 * Samples frame rate while monitoring is on and periodically posts it as JSON, together with
 * build, device, memory, room, session and event data, to an endpoint chosen by server tier.
 * MStart reads the chart settings once (guarded by the static _initialized) and subscribes to
 * login; a successful login decides whether this user is monitored and, if so, starts a repeating
 * send coroutine on GCR and subscribes to core resets and room joins. MUpdate feeds _fpsValues,
 * and each report drains it along with _events. Room joins and core resets flush a report at once
 * and restart the timer. Nearly all state is static, so it survives the manager being recreated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine.EventSystems;


public class PerformanceManager : SingletonManagerBase<PerformanceManager> {
    /// <summary>
    /// Filled from AverageFps, MinFps and MaxFps, which return -1 only when no samples exist, so
    /// IsValid is false exactly when nothing was sampled.
    /// </summary>
    [Serializable]
    struct FpsMetric {
        public int a;
        public int m;
        public int x;
        public bool IsValid { get { return !(a == -1 || m == -1 || x == -1); } }
    }
    [Serializable]
    struct BuildMetric {
        /// <summary>
        /// v holds the current build string; t is always set to 1 in MStart.
        /// </summary>
        public string v;
        public int t;
    }
    [Serializable]
    struct DeviceMetric {
        public string os;
        public string t;
         /// <summary>
         /// Integer value of Application.platform.
         /// </summary>
         public int p;
    }
    [Serializable]
    struct MemoryMetric {
        public uint us; // total allocated memory
        public uint h; // heap only total allocated memory
    }

    [Serializable]
    struct PerformanceMetric {
        public string dv;
        public BuildMetric b;
        public int d; // duration
        public PerformanceManager.EventMetric[] e;
        public DeviceMetric de;
        public string s; // session id
        public FpsMetric f;
        public string r; // room def id
        public int u; // db user id        
        public MemoryMetric me;
        public string t; // timestamp
    }

    /// <summary>
    /// Generated once when the class is first used, so every report from one run shares the same
    /// session id.
    /// </summary>
    static Guid _sessionId = Guid.NewGuid();
    /// <summary>
    /// Grows by one sample per monitored frame and is cleared only after a report is posted.
    /// </summary>
    static List<int> _fpsValues = new List<int>();
    static List<EventMetric> _events = new List<EventMetric>();
    /// <summary>
    /// Seconds between scheduled reports, copied from the instance field in MStart.
    /// </summary>
    static int _duration;
    static string _roomDefId = "-1";
    static string _dataVersion;
    static bool _doMonitor = false;
    public string dataVersion;
    /// <summary>
    /// Used as a divisor on the user id in OnLogin; Four, for example, monitors ids 0, 4, 8 and so
    /// on.
    /// </summary>
    public enum PerformanceMonitoringLevel {
        One = 1,
        Two = 2,
        Four = 4,
        Eight = 8,
        Sixteen = 16,
        ThirtyTwo = 32,
        SixtyFour = 64,
    }
    public enum Event {
        CoreReset = 0
    }

    [Serializable]
    struct EventMetric {
        /// <summary>
        /// Integer value of an Event member; o is measured from _lastTs, the start of the current
        /// reporting period.
        /// </summary>
        public int t; // type 
        public int o; // offset in ms from the beginning of reporting period
    }

    /// <summary>
    /// Integer division truncates: samples 59, 60, 60 give 179 / 3 = 59.
    /// </summary>
    static int AverageFps {
        get {
            if (_fpsValues.Count < 1) return -1;
            var sum = 0;
            foreach (int value in _fpsValues) sum += value;
            return sum / _fpsValues.Count;
        }
    }

    static int MinFps {
        get {
            if (_fpsValues.Count < 1) return -1;
            int min = _fpsValues[0];
            foreach (int value in _fpsValues) {
                if (value < min) {
                    min = value;
                }
            }
            return min;
        }
    }
    static int MaxFps {
        get {
            if (_fpsValues.Count < 1) return -1;
            int max = 0;
            foreach (int value in _fpsValues) {
                if (value > max) {
                    max = value;
                }
            }
            return max;
        }
    }

    public PerformanceMonitoringLevel monitoringLevel;
    public int duration;
    /// <summary>
    /// Static so a manager recreated after a reset skips the one-time reads and keeps the stored
    /// build, device and endpoint.
    /// </summary>
    static bool _initialized = false;

    public override void MStart() {
        if (!_initialized) {
            _build = new BuildMetric {
                v = GlobalSettingsManager.instance.currentBuild,
                t = 1
            };

            _device = new DeviceMetric {
                os = UnityEngine.SystemInfo.operatingSystem,
               p = (int) UnityEngine.Application.platform,
                t = UnityEngine.SystemInfo.deviceModel
            };

            base.MStart();
            URLDef urlDef = ChartDataObject<URLDef, URLChartData>.GetDefWithDefID("33446", true);
            // STAGE and PROD use their own URL; every other tier uses the dev URL.
            switch (GlobalSettingsManager.instance.serverTier) {
                case ServerTier.STAGE:
                    _endpoint = urlDef.stage;
                    break;
                case ServerTier.PROD:
                    _endpoint = urlDef.prod;
                    break;
                default:
                    _endpoint = urlDef.dev;
                    break;
            }
            GlobalDef durationDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("33448", true);
            this.duration = durationDef.intValue;
            GlobalDef dataVersionDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("33457", true);
            // Formatted with one decimal place, e.g. 3 becomes "3.0".
            this.dataVersion = dataVersionDef.floatValue.ToString("0.0");
            PerformanceManager._dataVersion = dataVersion;
            PerformanceManager._duration = this.duration;
            _initialized = true;
        }
        // Each new manager (after a reset) reads its own level; the rest above is kept once.
        GlobalDef levelDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("33447", true);
        this.monitoringLevel = (PerformanceMonitoringLevel)levelDef.intValue;

        // The CoreReset and room-join listeners are added only once OnLogin decides to monitor.
        CoreMessageManager.AddListener("OnLogin", OnLogin);
    }

    public override void MOnDestroy() {
        base.MOnDestroy();
        CoreMessageManager.RemoveListener("CoreReset", OnCoreReset);
        CoreMessageManager.RemoveListener("OnLogin", OnLogin);
        CoreMessageManager.RemoveListener<RoomJoinSuccessMessage>("Network.rj.success", OnJoinRoomSuccess);
    }

    public override void MUpdate() {
        base.MUpdate();
        // Loading frames are skipped so load screens do not pull the statistics down.
        if (_doMonitor && !CoreLoadingManager.IsLoading) {
            _fpsValues.Add((int)Math.Round(CorePlatformManager.CurrentFPS));
        }
    }
    static bool _stopped;
    /// <summary>
    /// Loops until stopped from outside. _stopped is reset here so a freshly started loop sends
    /// again after SendMetricsNowAndReset set it true.
    /// </summary>
    static IEnumerator WaitAndSendPerformanceMetrics() {
        _stopped = false;
        while (true) {
            yield return new WaitForSeconds(_duration);
            if (!_stopped) {
                SendPerformanceMetricsAndReset();
            }
        }
    }
    static DateTime _lastTs;

    /// <summary>
    /// Posts one report and starts a new period. Every early return leaves the samples, events and
    /// _lastTs untouched, so that data rolls into the next report.
    /// </summary>
    private static void SendPerformanceMetricsAndReset() {
        
         if (_doMonitor) {
            DateTime now = DateTime.Now;
            int duration = (int)Math.Round((now - _lastTs).TotalSeconds);
            // A period under half a second rounds to zero and is skipped.
            if (duration <= 0) {
                // we called this twice?
                return;
            }

            if(_roomDefId == "0") {
                return;
            }

            FpsMetric fpsMetric = new FpsMetric {
                a = AverageFps,
                m = MinFps,
                x = MaxFps
            };
            if (!fpsMetric.IsValid) {
                return;
            }

            // us comes from total allocated memory and h from total reserved memory.
            MemoryMetric memoryMetric = new MemoryMetric {
                us = System.Convert.ToUInt32(Profiler.GetTotalAllocatedMemoryLong() / 100000L),
                h = System.Convert.ToUInt32(Profiler.GetTotalReservedMemoryLong() / 100000L)
            };
            PerformanceMetric perfMetric = new PerformanceMetric {
                dv = _dataVersion,
                b = _build,
                d = duration,
                de = _device,
                e = _events.ToArray(),
                s = _sessionId .ToString(),
                f = fpsMetric,
                r = _roomDefId,
                u = UserInfo.Me.DbUserId,
                me = memoryMetric,
                // Format timestamp in UTC
                t = _lastTs.ToUniversalTime().ToString("yyyy-MM-dd H:mm:ss")
            };
            if (_roomDefId == string.Empty)
                return;

            // The JSON body is posted as UTF-8 bytes.
            WWW www = new WWW(_endpoint, Encoding.UTF8.GetBytes(JsonUtility.ToJson(perfMetric)));

            // The next period starts at this send.
            _lastTs = now;
            _fpsValues.Clear();
            _events.Clear();
        }
    }


    static string _userId;
    static string _endpoint;
    static BuildMetric _build;
    static DeviceMetric _device;

    private void OnCoreReset(Message inMessage) {
        // Added before the flush so the reset appears in the report it interrupts.
        EventMetric eventMetric = new EventMetric {
            t = (int)Event.CoreReset,
            o = (int)(DateTime.Now - _lastTs).TotalMilliseconds
        };
        _events.Add(eventMetric);
        SendMetricsNowAndReset();
    }
    static Coroutine _metricCoroutine;
    private void OnLogin(Message inMessage) {
        LoginStatus status = inMessage.GetParam<LoginStatus>("status");
        if (status == LoginStatus.Success) {
            // Non-prod users are always monitored; on prod, e.g. with level Four, user 12 is
            // monitored and user 13 is not.
            _doMonitor = (UserInfo.Me.DbUserId % (int)monitoringLevel == 0) || !NetworkManager.IsProd;

            if (_doMonitor) {
                // A running loop from an earlier login is stopped first so only one timer sends.
                if (_metricCoroutine != null) {
                    GCR.instance.StopCoroutine(_metricCoroutine);
                }
                // The first reporting period starts at login.
                _lastTs = DateTime.Now;
                _metricCoroutine = GCR.instance.StartCoroutine(WaitAndSendPerformanceMetrics());
                CoreMessageManager.AddListener("CoreReset", OnCoreReset);
                CoreMessageManager.AddListener<RoomJoinSuccessMessage>("Network.rj.success", OnJoinRoomSuccess);
            }
        }
    }
    private void OnJoinRoomSuccess(RoomJoinSuccessMessage inMessage) {
        if (RoomManager.instance != null) {
            // Sent before the new room id is set, so the report flushed here carries the room the
            // samples came from.
            SendMetricsNowAndReset();
            _roomDefId = RoomManager.instance.CurrentLevelDef.defID;
        }
    }
    /// <summary>
    /// Restarts the timer after the forced send so the next scheduled report comes a full duration
    /// later.
    /// </summary>
    private void SendMetricsNowAndReset() {
        _stopped = true;
        if (_metricCoroutine != null) {
            GCR.instance.StopCoroutine(_metricCoroutine);
        }
        SendPerformanceMetricsAndReset();
        _metricCoroutine = GCR.instance.StartCoroutine(WaitAndSendPerformanceMetrics());
    }
}
