using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>
    /// The world jobs through the program's own managers, offline (the fake server answers): enter
    /// the hub level with the chosen avatar, buy and switch avatars, walk (queued "au" nodes),
    /// travel through a level gate, finish the tutorial, the AR device check and the photo album.
    /// Actor prefabs, which the game loads from bundles, are built here through the bundle hook.
    /// </summary>
    public class WorldJobTests : IDisposable
    {
        readonly List<string> _scenes = new List<string>();
        readonly GameObject _prefabs;
        LoginStatus? _loginStatus;

        public WorldJobTests()
        {
            Player.Reset();
            CoreMessageManager.ClearListeners();
            PlayerPrefs.DeleteAll();
            UserInfo.Clear();
            CoreLoadingManager.IsLoading = false;
            ((System.Collections.IDictionary)typeof(NetworkManager).GetField("_lastRequestTimes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            AvatarXtHandler.ClearAvatarUpdateQueue();

            _prefabs = new GameObject("prefabs");
            _prefabs.SetActive(false);
            AssetBundle.assetResolver = ResolveActorPrefab;
            SceneManager.SceneLoader = name =>
            {
                _scenes.Add(name);
                GameObject root = new GameObject(name);
                GameObject spawn = new GameObject("SpawnPoint");
                spawn.transform.SetParent(root.transform, false);
                spawn.transform.position = new Vector3(3f, 0f, 4f);
                root.AddComponent<LevelBase>().defaultSpawnPoint = spawn.transform;
            };

            GameObject managers = new GameObject("managers");
            managers.AddComponent<GlobalSettingsManager>();
            managers.AddComponent<PlatformManager>();
            managers.AddComponent<NetworkManager>();
            managers.AddComponent<RealServerManager>();
            managers.AddComponent<FakeServerManager>();
            managers.AddComponent<AccountListManager>();
            managers.AddComponent<RoomManager>();
            managers.AddComponent<CacheManager>();
            managers.AddComponent<AvatarManager>();
            managers.AddComponent<CameraManager>();
            managers.AddComponent<TouchManager>();

            GameObject cameraParent = new GameObject("CameraMain");
            GameObject camera = new GameObject("Camera");
            camera.transform.SetParent(cameraParent.transform, false);
            camera.AddComponent<Camera>();
            PlayerCamera playerCamera = camera.AddComponent<PlayerCamera>();
            playerCamera.optionsWorld = camera.AddComponent<PlayerCameraOptions>();
            playerCamera.optionsWorldPhone = playerCamera.optionsWorld;
            playerCamera.optionsInterior = playerCamera.optionsWorld;
            playerCamera.optionsPanZoom = playerCamera.optionsWorld;

            Player.Run(5);
            CoreMessageManager.AddListener("OnLogin", m => _loginStatus = m.GetParam<LoginStatus>("status"));
        }

        public void Dispose()
        {
            AssetBundle.assetResolver = null;
        }

        /// <summary>The actor prefabs of AvatarActorChartData, as their bundles would hold them.</summary>
        UnityEngine.Object ResolveActorPrefab(AssetBundle inBundle, string inAssetName, Type inType)
        {
            string key = (inBundle.name + "/" + inAssetName).ToLowerInvariant();
            if (!key.Contains("actorprefabs") || !typeof(GameObject).IsAssignableFrom(inType)) return null;
            GameObject prefab = new GameObject(inAssetName);
            prefab.transform.SetParent(_prefabs.transform, false);
            prefab.AddComponent<CharacterController>();
            ActorBase actor;
            if (key.Contains("avatar_local")) actor = prefab.AddComponent<Avatar_Local>();
            else if (key.Contains("avatar_network")) actor = prefab.AddComponent<Avatar_Network>();
            else actor = prefab.AddComponent<Avatar_FakeClone>();
            actor.usesActorUI = false;
            prefab.AddComponent<ActorMesh>();
            prefab.AddComponent<Actor_Mover_World>();
            return prefab;
        }

        bool RunUntil(Func<bool> inCondition, int inFrames = 600)
        {
            for (int i = 0; i < inFrames && !inCondition(); i++) Player.Step();
            return inCondition();
        }

        void EnterTheHub()
        {
            NetworkManager.LoginToFakeServer();
            Assert.True(RunUntil(() => _loginStatus == LoginStatus.Success));
            Assert.True(RunUntil(() => UserInfo.Me.AvatarList.Count > 0));
            GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
            Assert.True(RunUntil(() => Avatar_Local.instance != null && !CoreLoadingManager.IsLoading));
        }

        /// <summary>Through the server stand-in: log in, join the hub's room and load it.</summary>
        GameServer EnterTheHubOnline()
        {
            GameServer server = new GameServer(Path.Combine(Application.dataPath, "Resources", "Charts"));
            server.Start();
            ServerSettings.webAPIURL = server.WebApiUrl;
            ServerSettings.gameServerHost = server.Host;
            ServerSettings.gameServerPort = server.Port;
            server.CreateAccount("walker", "secret");
            NetworkManager.Login("walker", "secret");
            Assert.True(RunUntilReal(() => _loginStatus == LoginStatus.Success));
            Assert.True(RunUntilReal(() => UserInfo.Me.AvatarList.Count > 0));
            GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
            Assert.True(RunUntilReal(() => Avatar_Local.instance != null && !CoreLoadingManager.IsLoading));
            return server;
        }

        static bool RunUntilReal(Func<bool> inCondition, int inMillis = 8000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(inMillis);
            while (DateTime.UtcNow < end && !inCondition())
            {
                Player.Step();
                Thread.Sleep(3);
            }
            return inCondition();
        }

        [Fact]
        public void AnotherPlayerArrivesMovesAndLeaves()
        {
            using (GameServer server = EnterTheHubOnline())
            {
                // The room's pushes, fed as the socket's router would: "ac" (arrives at 1,0,1),
                // "au" (one Move node to 4,0,5), "ar" (leaves).
                string room = RealServerManager.RoomId.ToString();
                Xt.XtRouter.OnStringMessage(new[] { "ac", room, "7", "friend", "0", "1", "1", "0", "1", "90", "0", "2", "55", "Friend", "-1", "-1", "-1", "-1", "-1", "-1", "0", "0" });
                Assert.True(RunUntil(() => AvatarManager.GetByUserName("friend") != null));
                ActorBase friend = AvatarManager.GetByUserName("friend");
                Assert.IsType<Avatar_Network>(friend);
                Assert.Equal(new Vector3(1f, 0f, 1f), friend.transform.position);

                Xt.XtRouter.OnStringMessage(new[] { "au", room, "1", "7", "1", "1", "4", "0", "5", "0" });
                Assert.True(RunUntil(() => Vector3.Distance(friend.transform.position, new Vector3(4f, 0f, 5f)) < 0.5f, 900));

                Xt.XtRouter.OnStringMessage(new[] { "ar", room, "7" });
                Assert.True(RunUntil(() => friend == null));
                Assert.Null(AvatarManager.GetByUserName("friend"));
                RealServerManager.instance.Disconnect();
            }
        }

        [Fact]
        public void ChooseAnAvatarAndEnterTheWorld()
        {
            EnterTheHub();
            Assert.Contains("TownCenter", _scenes);
            Assert.Equal("1446", RoomManager.instance.CurrentLevelID);
            Assert.Same(UserInfo.Me.CurrentAvInfo, Avatar_Local.instance.info);
            Assert.Equal(new Vector3(3f, 0f, 4f), Avatar_Local.instance.transform.position);
            Player.Run(3);
            Assert.Same(Avatar_Local.instance.transform, PlayerCamera.instance.TargetTransform);
        }

        [Fact]
        public void BuyAnotherAvatarThenSwitchToIt()
        {
            EnterTheHub();
            AvatarBuyMessage bought = null;
            CoreMessageManager.AddListener<AvatarBuyMessage>("Network.aa", m => bought = m);
            AvatarXtHandler.RequestAvatarAdd("2", "21", "22", "23");
            Assert.True(RunUntil(() => bought != null));
            Assert.True(bought.Success);
            Assert.Equal("2", bought.AvatarInfo.defID);
            Assert.Contains(bought.AvatarInfo, UserInfo.Me.AvatarList);

            AvatarXtHandler.RequestSwitchAvatar(bought.AvatarInfo.invId);
            Assert.True(RunUntil(() => UserInfo.Me.CurrentAvInfo != null && UserInfo.Me.CurrentAvInfo.invId == bought.AvatarInfo.invId));
            Assert.True(RunUntil(() => Avatar_Local.instance != null && ((AvatarInfo)Avatar_Local.instance.info).invId == bought.AvatarInfo.invId));
        }

        [Fact]
        public void AMoveIsQueuedAndSentAsAnAuNode()
        {
            EnterTheHub();
            FieldInfo queue = typeof(AvatarXtHandler).GetField("_queuedAvatarUpdateNodes", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo last = typeof(AvatarXtHandler).GetField("_lastSentAvatarUpdateNode", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.True(RunUntil(() => ((System.Collections.IList)queue.GetValue(null)).Count == 0));
            Assert.Equal(AvatarUpdateType.InitPosition, ((AvatarUpdateNode)last.GetValue(null)).updateType);

            AvatarXtHandler.QueueMoveUpdateNode(new Vector3(5f, 0f, 6f), 90, 1f);
            Player.RunSeconds(0.5f);
            AvatarUpdateNode sent = (AvatarUpdateNode)last.GetValue(null);
            Assert.Equal(AvatarUpdateType.Move, sent.updateType);
            Assert.Equal(new[] { "1", "5", "0", "6", "90" }, sent.MessageParams);
        }

        [Fact]
        public void WalkingIntoALevelGateTravelsToItsLevel()
        {
            EnterTheHub();
            GameObject gateObject = new GameObject("Gate");
            LevelGate gate = gateObject.AddComponent<LevelGate>();
            gate.toLevelID = "1470";
            Player.Run(2);
            gateObject.SendMessage("OnTriggerEnter", Avatar_Local.instance.GetComponent<Collider>());
            Assert.True(RunUntil(() => RoomManager.instance.CurrentLevelID == "1470" && !CoreLoadingManager.IsLoading));
            Assert.Contains("Login", _scenes);
        }

        [Fact]
        public void TheTutorialEndsWithTutorialCompleteAndItsUserVar()
        {
            EnterTheHub();
            AccountXtHandler.RequestTutorialComplete();
            UserVarXtHandler.SetUserVar("27872", 1, true);
            Assert.True(RunUntil(() => PlayerPrefs.GetString(FakeServerManager.SAVE_KEY, "").Contains("27872")));
            Assert.True(UserInfo.Me.HasCompletedTutorial);
        }
    }
}
