using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using FENSANOR.NGUI;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>
    /// The world jobs through the program's own managers, offline (the fake server answers) or
    /// through the server stand-in: enter the hub level with the chosen avatar, buy, switch and
    /// rename avatars, save a customised look, moves sent as "au" nodes, the new player's tutorial.
    /// The program starts as the start runs it (its scenes and bundle hook, GameStart.Scenes and
    /// GameStart.Prefabs); a level's spawn point is its root.
    /// </summary>
    public partial class WorldJobTests : IDisposable
    {
        readonly List<string> _scenes = new List<string>();
        GameServer _server;
        LoginStatus? _loginStatus;

        /// <summary>The program as the start runs it, at its login menu, with the server stand-in.</summary>
        void StartAtLogin()
        {
            _server = Network.ServerStandIn.StartClean();

            // The program as the start runs it: its scenes (Main, then the login level) and bundles.
            AssetBundle.assetResolver = GameStart.Prefabs.Resolve;
            GameStart.Scenes.Register();
            SceneManager.SceneLoader = name =>
            {
                _scenes.Add(name);
                GameStart.Scenes.Load(name);
            };
            GameStart.Scenes.CreateMain();
            Assert.True(Player.RunUntil(() => AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login) is UI_Window_Account_Login login && login.IsOpen, 3000));
            CoreMessageManager.AddListener("OnLogin", m => _loginStatus = m.GetParam<LoginStatus>("status"));
        }

        public void Dispose()
        {
            Input.SetAxis("Horizontal", 0f);
            Input.SetAxis("Vertical", 0f);
            AssetBundle.assetResolver = null;
            if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
            _server?.Dispose();
        }

        bool RunUntil(Func<bool> inCondition, int inFrames = 600)
        {
            for (int i = 0; i < inFrames && !inCondition(); i++) Player.Step();
            return inCondition();
        }

        void EnterTheHub()
        {
            StartAtLogin();
            NetworkManager.LoginToFakeServer();
            Network.ServerStandIn.RunUntil(() => _loginStatus == LoginStatus.Success, 3000);
            Assert.Equal(LoginStatus.Success, _loginStatus);
            Assert.True(RunUntil(() => UserInfo.Me.AvatarList.Count > 0));
            GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
            Network.ServerStandIn.RunUntil(() => Avatar_Local.instance != null && !CoreLoadingManager.IsLoading, 4000);
            Assert.True(Avatar_Local.instance != null);
        }

        /// <summary>The program as the start runs it with --online (ScreenWorld.BootOnline), in the hub.</summary>
        void EnterTheHubOnline(string inName = "walker")
        {
            _server = Screens.ScreenWorld.BootOnline(inName);
        }

        /// <summary>An account with one wolf avatar on the server stand-in.</summary>
        Account NewAccount(string inName)
        {
            Account account = _server.CreateAccount(inName, "secret");
            account.Avatars.Add(new Avatar { InvId = account.NextInvId++, DefId = "1", Name = inName });
            return account;
        }

        List<string[]> Sent(string inCmd)
        {
            return _server.Received.FindAll(r => r[1] == inCmd);
        }

        [Fact]
        public void ChooseAnAvatarAndEnterTheWorld()
        {
            EnterTheHub();
            Assert.Contains("TownCenter", _scenes);
            Assert.Equal("1446", RoomManager.instance.CurrentLevelID);
            Assert.Same(UserInfo.Me.CurrentAvInfo, Avatar_Local.instance.info);
            Assert.Equal(Vector3.zero, Avatar_Local.instance.transform.position);
            Player.Run(3);
            Assert.Same(Avatar_Local.instance.transform, PlayerCamera.instance.TargetTransform);
        }

        [Fact]
        public void BuyAnotherAvatarSwitchToItAndRenameIt()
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

            AvatarXtHandler.RequestAvatarRename(bought.AvatarInfo.invId, "39102", "39104", "39106");
            string renamed = LocalizationChartData.GetString("39102") + " " + LocalizationChartData.GetString("39104") + LocalizationChartData.GetString("39106");
            Assert.True(RunUntil(() => bought.AvatarInfo.LocalizedName == renamed));
        }

        /// <summary>
        /// The avatar store online (the HUD's switch button, the animals menu's add): a tiger, shown at
        /// 50, is bought with a player's 100 and named from its parts; a second one, shown at 100, is
        /// refused with the 50 left (the need-gems popup asks 50 more, nothing is sent); with the
        /// e-book's match gems (50) it is bought for 100.
        /// </summary>
        [Fact]
        public void TheAvatarStoreChargesAnAvatarOnceMoreForEachCopyOwned()
        {
            EnterTheHubOnline("buyer");
            Account buyer = _server.GetAccount("buyer");
            DenShop.DenShopWorld.CloseTheLoginWindows();
            AvatarBuyMessage bought = null;
            CoreMessageManager.AddListener<AvatarBuyMessage>("Network.aa", m => bought = m);
            NameTheChosenAvatar(ChooseTheTigerInTheAvatarStore("50"));
            Assert.True(Network.ServerStandIn.RunUntil(() => bought != null && UserInfo.Me.Gems == 50));
            Assert.Equal(50, buyer.Gems);
            Assert.Contains(buyer.Avatars, x => x.DefId == "3");

            ChooseTheTigerInTheAvatarStore("100").BtnClicked_CreateAvatar();
            UIPopup needGems = Screens.ScreenWorld.WaitOpen<UIPopup>("UI_Popup_NeedGems");
            Assert.Equal(string.Format(LocalizationChartData.GetString("17393"), LocalizationChartData.GetString("24103"), 50, "Gems"), needGems.Message);
            needGems.Close();
            Assert.Single(Sent("ab"));

            AJPWWindowManager.CloseWindow("UI_Window_AvatarCreate");
            ContentViewerTests.OpenTheEBookFromTheShelf();
            ContentViewerTests.MatchTheEBooksPairs(false);
            Assert.True(Network.ServerStandIn.RunUntil(() => UserInfo.Me.Gems == 100));
            EBookCamera3D.instance.BtnClicked_Close();
            Assert.True(Network.ServerStandIn.RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading && Avatar_Local.instance != null));
            bought = null;
            NameTheChosenAvatar(ChooseTheTigerInTheAvatarStore("100"));
            Assert.True(Network.ServerStandIn.RunUntil(() => bought != null && UserInfo.Me.Gems == 0));
            Assert.True(bought.Success);
            Assert.Equal(0, buyer.Gems);
            Assert.Equal(3, buyer.Avatars.Count);
        }

        /// <summary>The HUD's switch button, the animals menu's add: the avatar store with its tiger chosen, showing inPrice.</summary>
        static UI_Window_AvatarCreate ChooseTheTigerInTheAvatarStore(string inPrice)
        {
            UI_HUD.instance.BtnClicked_SwitchAvatar();
            UI_AvatarCustomizer customizer = Screens.ScreenWorld.WaitOpen<UI_AvatarCustomizer>("UI_Window_AvatarCustomize");
            Assert.True(DenShop.DenShopWorld.Wait(() => customizer.windowClothing.menuAvatarSwitch.IsOpen, 600));
            customizer.windowClothing.menuAvatarSwitch.BtnClicked_AddAvatar();
            UI_Window_AvatarCreate store = Screens.ScreenWorld.WaitOpen<UI_Window_AvatarCreate>("UI_Window_AvatarCreate");
            UI_Btn_AvatarSelect tiger = null;
            Assert.True(DenShop.DenShopWorld.Wait(() => (tiger = Array.Find(UnityEngine.Object.FindObjectsOfType<UI_Btn_AvatarSelect>(), b => b.actorInfo != null && b.actorInfo.defID == "3")) != null, 600));
            Player.Run(30);
            tiger.BtnClicked_AvatarButton();
            Assert.True(DenShop.DenShopWorld.Wait(() => store.bundleItemPrice.text == inPrice, 120));
            return store;
        }

        /// <summary>The store's buy: the name window's OK names the avatar and asks the server for it.</summary>
        static void NameTheChosenAvatar(UI_Window_AvatarCreate inStore)
        {
            inStore.BtnClicked_CreateAvatar();
            UI_Window_CreateAName name = Screens.ScreenWorld.WaitOpen<UI_Window_CreateAName>("UI_Window_CreateAName");
            Player.Run(60);
            name.BtnClicked_OK();
        }

        [Fact]
        public void ACustomisedLookIsSavedAndComesBackWithTheAvatarData()
        {
            EnterTheHub();
            AvatarInfo avatar = UserInfo.Me.CurrentAvInfo;
            // What UI_AvatarCustomizer sends when the window closes with a new look.
            AvatarCustomizeRequestMessage request = new AvatarCustomizeRequestMessage { newAvatarInvId = avatar.invId };
            request.AddAvatar(avatar.invId, null, null, new AvatarCustomizeRequestMessage.Avatar.Appearance {
                colorBody1DefId = "3002", colorBody2DefId = "3003", colorPatternDefId = "3001", colorEyeDefId = "3004",
                patternDefId = "-1", eyeDefId = "-1", hasEyelashes = true });
            AvatarXtHandler.RequestCustomize(request);
            avatar.colorBody1DefID = "-1";

            AvatarXtHandler.RequestAvatarData(avatar, AvatarDataItemListRequest.None);
            Assert.True(RunUntil(() => avatar.colorBody1DefID == "3002"));
            Assert.Equal("3001", avatar.colorPatternDefID);
            Assert.True(avatar.hasEyelashes);
        }

        [Fact]
        public void AMoveIsQueuedAndSentAsAnAuNode()
        {
            EnterTheHubOnline();
            Assert.True(Network.ServerStandIn.RunUntil(() => Sent("au").Count > 0));
            Assert.Equal(new[] { "walker", "au", "0", "0", "0", "0", "0" }, Sent("au")[0]);

            AvatarXtHandler.QueueMoveUpdateNode(new Vector3(4f, 0f, 5f), 45, 1f);
            AvatarXtHandler.QueueMoveUpdateNode(new Vector3(5f, 0f, 6f), 90, 1f);
            Assert.True(Network.ServerStandIn.RunUntil(() => Sent("au").Count > 1));
            Player.RunSeconds(0.5f);
            Assert.Equal(2, Sent("au").Count);
            Assert.Equal(new[] { "walker", "au", "1", "5", "0", "6", "90" }, Sent("au")[1]);
        }

        /// <summary>
        /// A new player from the login menu (start new: an avatar, its name, a guest account) lands
        /// in the tutorial and plays it: close to the guide, the avatar button, the customiser's
        /// steps, an emote, the chest touched (its gems reach the account), the gem count, then walks out through the
        /// opened gate to the hub, which completes the tutorial.
        /// </summary>
        [Fact]
        public void ANewPlayerIsSentToTheTutorialAndLeavingItCompletesIt()
        {
            StartAtLogin();
            UI_Window_Account_Login login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login);
            login.BtnClicked_FirstPlay_StartNew();
            UI_Window_AvatarCreate create = null;
            Assert.True(Network.ServerStandIn.RunUntil(() => (create = AJPWWindowManager.GetWindow<UI_Window_AvatarCreate>(UIWindowId.AvatarCreate)) != null && create.IsOpen && UnityEngine.Object.FindObjectsOfType<UI_Btn_AvatarSelect>().Length > 1));
            Player.Run(60);
            UnityEngine.Object.FindObjectsOfType<UI_Btn_AvatarSelect>()[1].BtnClicked_AvatarButton();
            Player.Run(30);
            create.BtnClicked_CreateAccount_Next();
            UI_Window_CreateAName name = null;
            Assert.True(Network.ServerStandIn.RunUntil(() => (name = AJPWWindowManager.GetWindow<UI_Window_CreateAName>(UIWindowId.CreateName)) != null && name.IsOpen));
            Player.Run(60);
            name.BtnClicked_OK();
            Assert.True(Network.ServerStandIn.RunUntil(() => RoomManager.instance.CurrentLevelID == "18713" && TutorialManager.instance != null && Avatar_Local.instance != null && !CoreLoadingManager.IsLoading, 20000));
            Account newbie = _server.GetAccount(UserInfo.Me.UserName);
            Assert.False(UserInfo.Me.HasCompletedTutorial);
            TutorialUIManager tutorialUI = TutorialManager.instance.uiManager;

            // The guide comes over the bridge; then the avatar button opens the customiser, whose Next steps and close button lead on.
            Assert.True(Network.ServerStandIn.RunUntil(() => UI_HUD.instance.avatarButton.isEnabled, 60000));
            UICamera.Click(UI_HUD.instance.avatarButton.gameObject);
            Assert.True(Network.ServerStandIn.RunUntil(() => UI_AvatarCustomizer.instance != null && tutorialUI.nextBtn.gameObject.activeInHierarchy, 20000));
            for (int i = 0; i < 4; i++)
            {
                Player.RunSeconds(2f);
                UICamera.Click(tutorialUI.nextBtn.gameObject);
            }
            Player.RunSeconds(2f);
            UICamera.Click(UI_AvatarCustomizer.instance.customizeCloseBtn);

            // An emote, then the chest that appears is touched: its gems come in a gift popup.
            Assert.True(Network.ServerStandIn.RunUntil(() => UI_HUD.instance.emoteButton.isEnabled, 60000));
            UICamera.Click(UI_HUD.instance.emoteButton.gameObject);
            UI_Btn_Emoticon emote = null;
            Assert.True(Network.ServerStandIn.RunUntil(() => (emote = UnityEngine.Object.FindObjectOfType<UI_Btn_Emoticon>()) != null));
            emote.Emote();
            Touchable chest = TutorialManager.instance.chest.GetComponent<Touchable>();
            Assert.True(Network.ServerStandIn.RunUntil(() => chest.enabled, 60000));
            InteractiveTests.TapAt(chest.transform.position);
            UI_Popup_Gift gift = null;
            Assert.True(Network.ServerStandIn.RunUntil(() => (gift = AJPWWindowManager.GetWindow("UI_Popup_Gift") as UI_Popup_Gift) != null && gift.IsOpen, 20000));
            Player.RunSeconds(1f);
            gift.BtnClicked_OK();
            // The chest's bundle (BundlePackChartData 17717) reached the account: a new player's 100 and its 50.
            Assert.True(Network.ServerStandIn.RunUntil(() => newbie.Gems == 150 && UserInfo.Me.Gems == 150));

            // The gem count: once the guide's focus circle marks the gems, the currency button; then the gate opens and the player walks out through it to the hub.
            GameObject focus = tutorialUI.focusCircle;
            Assert.True(Network.ServerStandIn.RunUntil(() => focus.activeSelf && focus.transform.parent == UI_HUD.instance.currencyButton.transform, 30000));
            UICamera.Click(UI_HUD.instance.currencyButton.gameObject);
            GameObject gate = TutorialManager.instance.jamaaGate;
            Assert.True(Network.ServerStandIn.RunUntil(() => gate.activeSelf, 30000));
            Assert.Empty(Sent("utc"));
            Transform avatar = Avatar_Local.instance.transform;
            Walk("Horizontal", 1f, () => avatar.position.x >= gate.transform.position.x);
            Walk("Vertical", 1f, () => RoomManager.instance.CurrentLevelID == "1446");
            Assert.True(Network.ServerStandIn.RunUntil(() => !CoreLoadingManager.IsLoading && newbie.UserVars.ContainsKey("27872")));
            Assert.Single(Sent("utc"));
            Assert.Equal(2, newbie.PendingFlags & 2);
            Assert.Equal(1, newbie.UserVars["27872"]);
        }

        /// <summary>Holds the keyboard axis (the game's own movement; x right, z up on screen) until the condition holds.</summary>
        internal static void Walk(string inAxis, float inValue, Func<bool> inUntil)
        {
            Input.SetAxis(inAxis, inValue);
            bool reached = Network.ServerStandIn.RunUntil(inUntil, 15000);
            Input.SetAxis(inAxis, 0f);
            Assert.True(reached);
        }

        /// <summary>
        /// Under a locale whose decimal separator is a comma, the player's moves go to the server with
        /// a decimal point, and another player's moves sent with one are read as such.
        /// </summary>
        [Fact]
        public void UnderACommaLocaleMovesGoAndComeWithADecimalPoint()
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                EnterTheHubOnline();
                NewAccount("friend");
                MiniGames.SecondClient friendClient = new MiniGames.SecondClient(_server, "friend", "secret");
                friendClient.Send("rj", RoomManager.instance.CurrentRoomName, "0");
                Assert.True(Network.ServerStandIn.RunUntil(() => AvatarManager.GetByUserName("friend") != null));
                ActorBase friend = AvatarManager.GetByUserName("friend");
                friendClient.Send("au", "1", "2.5", "0", "3.5", "0");
                Vector3 spot = new Vector3(2.5f, 0f, 3.5f);
                Network.ServerStandIn.RunUntil(() => Vector3.Distance(friend.transform.position, spot) < 0.1f || friend.transform.position.magnitude > 10f);
                Player.RunSeconds(3f);
                Assert.True(Vector3.Distance(friend.transform.position, spot) < 0.1f, "at " + friend.transform.position);

                Transform avatar = Avatar_Local.instance.transform;
                Walk("Horizontal", 1f, () => avatar.position.x > 0.5f);
                Assert.True(Network.ServerStandIn.RunUntil(() => Sent("au").Exists(r => r[0] == "walker" && r[3] != "0")));
                Assert.InRange(float.Parse(Sent("au").Find(r => r[0] == "walker" && r[3] != "0")[3], CultureInfo.InvariantCulture), 0.01f, avatar.position.x + 0.1f);
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
            }
        }
    }
}
