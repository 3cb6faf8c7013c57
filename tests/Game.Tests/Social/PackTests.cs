using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Packs on the server stand-in, through PackXtHandler, PackManager and PackEventManager: a pack
    /// started as a member starts one (the packs window, a tap on a hideout statue, the allegiance,
    /// name and crest windows: "#pcn", "#pc"), search ("#ps"), and Bob joining ("#pj"); Bob's pack
    /// found in the search window, reported and joined from its info window; a buddy invited from the
    /// invite window and the answers ("#i", "#ia", "#ir"), promoting and kicking ("#prc", "#pk"),
    /// pack chat ("#cc"), the gem tree tapped ("#pgt") and leaving ("#pl"), whose results come back as
    /// pack feed entries ("#fi").
    /// </summary>
    public class PackTests : System.IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();
        readonly PackManager _packs;

        public PackTests()
        {
            _packs = PackManager.instance;
        }

        public void Dispose() { _world.Dispose(); }

        PackResponse CheckName(string inName)
        {
            PackNameCheckMessage check = null;
            CoreMessageManager.AddListener<PackNameCheckMessage>("Network.#pcn", m => check = m);
            PackXtHandler.RequestCheckName(inName);
            Assert.True(_world.Wait(() => check != null));
            return check.PackResponse;
        }

        T Opened<T>(string inId) where T : FENSANOR.NGUI.AJPWWindow
        {
            T window = null;
            Assert.True(_world.Wait(() => (window = AJPWWindowManager.GetWindow<T>(inId)) != null && window.IsOpen), inId + " did not open");
            return window;
        }

        /// <summary>
        /// The player, a member (the try sets the account type), starts a pack: the packs window's start
        /// button takes him to the hideout, a tap on the allegiance's statue opens it, Create, the name
        /// (once the server's check said yes), Next, a random crest, Done; then the certificate and the
        /// hideout's tutorial are closed. His pack.
        /// </summary>
        PackInfo Create(string inName, PackAlpha inAllegiance = PackAlpha.GRAHAM)
        {
            UserInfo.Me.User.accountType = AccountType.Member;
            UI_HUD.instance.BtnClicked_Packs();
            Assert.True(_world.Wait(() => UI_Window_Packs.instance != null && UI_Window_Packs.instance.IsOpen));
            UI_Window_Packs.instance.BtnClicked_StartAPack();
            Assert.True(_world.Wait(() => RoomManager.instance.CurrentLevelID == "45959" && !CoreLoadingManager.IsLoading));
            Touchable_PackAllegiance statue = Object.FindObjectsOfType<Touchable_PackAllegiance>().First(t => t.packAllegiance == inAllegiance);
            Assert.True(_world.Wait(() => statue.GetComponent<Touchable>().UsesTouchLayerID == "34330" && Avatar_Local.instance != null));
            World.InteractiveTests.TapAt(statue.transform.position);
            Opened<UI_Window_PackAllegiance>("UI_Window_PackAllegiance").BtnClicked_Create();
            UI_Window_PackName name = Opened<UI_Window_PackName>("UI_Window_PackName");
            name.userInput.input.value = inName;
            Assert.True(_world.Wait(() => name.userInput.CurrentState == UI_UserInput.STATE.YES));
            name.BtnClicked_Next();
            // Its first crest is a random one; Done is there once the server has accepted it.
            UI_Window_Pack_CrestCreator crest = Opened<UI_Window_Pack_CrestCreator>("UI_Window_Pack_CrestCreator");
            Assert.True(_world.Wait(() => !crest.groupLoadingOn.activeSelf && crest.buttonFinish.isEnabled));
            crest.BtnClicked_Done();
            // Closing the certificate leads a player with buddies on to the invite window.
            Opened<UI_Window_PackCertificate>("UI_Window_PackCertificate").BtnClicked_Close();
            if (_world.Buddies.Buddies.Count > 0) Opened<UI_Window_PackInviteBuddies>("UI_Window_PackInviteBuddies");
            Opened<UI_Window_HideoutTutorial>("UI_Window_HideoutTutorial").Close();
            Assert.Equal(inName, PackManager.myPackInfo.NameNotForDisplay);
            Assert.Equal(inAllegiance, PackManager.myPackInfo.packAllegiance);
            return PackManager.myPackInfo;
        }

        [Fact]
        public void APackStartedAtTheHideoutsStatueIsFoundJoinedAndItsNameTaken()
        {
            PackInfo created = Create("Wolves");
            Assert.Equal(System.DateTime.Now.Date, created.dateCreated.Date);
            Assert.Equal("45959", RoomManager.instance.CurrentLevelID);
            Assert.Equal(PackRole.OWNER, UserInfo.Me.User.packMemberInfo.role);
            Assert.Equal(PackResponse.ERROR_NAME_TAKEN, CheckName("wolves"));

            PackInfo[] found = null;
            _packs.SearchForPacks(PackAlpha.ANY, "wol", false, p => found = p);
            Assert.True(_world.Wait(() => found != null));
            Assert.Equal("Alice", Assert.Single(found).ownerUsername);

            PackJoinMessage joined = null;
            CoreMessageManager.AddListener<PackJoinMessage>("Network.#pj", m => joined = m);
            _world.BobLogsIn();
            _world.Bob("#pj", created.packId.ToString());
            Assert.True(_world.BobGets("#pj", d => d[2] == "1"));
            Assert.True(_world.Wait(() => joined != null));
            Assert.Equal("Bob", joined.Member.username);
            Assert.Null(joined.Pack);
        }

        /// <summary>
        /// The invite window's rows, once listed: the window that founding a pack opens (closing its
        /// certificate, for a player with buddies), else the packs window's invite button's.
        /// </summary>
        UI_Btn_PackInviteBuddy[] InviteRows()
        {
            UI_Window_PackInviteBuddies invite = AJPWWindowManager.GetWindow<UI_Window_PackInviteBuddies>("UI_Window_PackInviteBuddies");
            if (invite == null || !invite.IsOpen)
            {
                UI_HUD.instance.BtnClicked_Packs();
                Opened<UI_Window_Packs>("UI_Window_Packs").BtnClicked_Invite();
                invite = Opened<UI_Window_PackInviteBuddies>("UI_Window_PackInviteBuddies");
            }
            UI_Btn_PackInviteBuddy[] rows = null;
            Assert.True(_world.Wait(() => (rows = invite.buddyGrid.GetComponentsInChildren<UI_Btn_PackInviteBuddy>()).Length > 0));
            return rows;
        }

        [Fact]
        public void ABuddyInvitedFromTheInviteWindowJoinsIsPromotedAndKicked()
        {
            // Bob asks Alice to be her buddy; she accepts in the popup.
            _world.BobLogsIn();
            _world.Bob("ba", "Alice");
            UI_ConfirmBuddy confirm = Opened<UI_ConfirmBuddy>("UI_Popup_ConfirmBuddy");
            Screens.ScreenWorld.Click(confirm, "btn_accept");
            Assert.True(_world.Wait(() => _world.Buddies.IsBuddy("Bob")));

            // Bob has a pack of his own: in the invite window that founding Alice's opens, his row is
            // there, greyed, and adds nothing.
            _world.Bob("#pc", "1", "Bobcats", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9");
            Assert.True(_world.BobGets("#pc", d => d[2] == "1"));
            PackInfo pack = Create("Wolves");
            UI_Btn_PackInviteBuddy row = Assert.Single(InviteRows());
            Assert.Equal("Bob", row.buddyInfo.UserName);
            Assert.True(row.inPack);
            Assert.False(row.GetComponent<UIButton>().isEnabled);
            row.BtnClicked_Add();
            AJPWWindowManager.GetWindow<UI_Window_PackInviteBuddies>("UI_Window_PackInviteBuddies").BtnClicked_Send();

            // He leaves it: now he is invited.
            _world.Bob("#pl");
            Assert.True(_world.BobGets("#fi", d => d[2] == "packLeave"));
            row = Assert.Single(InviteRows());
            Assert.False(row.inPack);
            row.BtnClicked_Add();
            AJPWWindowManager.GetWindow<UI_Window_PackInviteBuddies>("UI_Window_PackInviteBuddies").BtnClicked_Send();
            Assert.True(_world.BobGets("#ii", d => d[2] == pack.packId.ToString() && d[4] == "Alice"));
            Assert.Single(_world.BobGot.FindAll(d => d[0] == "#ii"));
            Assert.True(_world.Wait(() => pack.joinRequests.ContainsKey("Bob")));

            _world.Bob("#ia", pack.packId.ToString());
            Assert.True(_world.Wait(() => pack.GetMemberByName("Bob") != null));
            PackXtHandler.RequestUserRoleChange("Bob", PackRole.LEADER);
            Assert.True(_world.Wait(() => pack.GetMemberByName("Bob").role == PackRole.LEADER));
            PackXtHandler.RequestKickPack("Bob");
            Assert.True(_world.Wait(() => pack.GetMemberByName("Bob") == null));
            Assert.True(_world.BobGets("#fi", d => d[2] == "packKick" && d[3] == "Bob"));
        }

        [Fact]
        public void BobsPackIsFoundInTheSearchWindowReportedAndJoined()
        {
            _world.BobLogsIn();
            _world.Bob("#pc", "1", "Bobcats", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9");
            Assert.True(_world.BobGets("#pc", d => d[2] == "1"));
            UI_HUD.instance.BtnClicked_Packs();
            Opened<UI_Window_Packs>("UI_Window_Packs").BtnClicked_JoinAPack();
            UI_Window_PackSearch search = Opened<UI_Window_PackSearch>("UI_Window_PackSearch");
            search.inputSearch.Text = "bob";
            search.BtnClicked_OnInputSubmit();
            UI_Btn_PackAvailable found = null;
            Assert.True(_world.Wait(() => (found = search.packAvailableGrid.GetComponentInChildren<UI_Btn_PackAvailable>()) != null && found._packInfo.ownerUsername == "Bob"));
            // A name that no pack has finds none; the clear button then empties the field and finds the packs again.
            search.inputSearch.Text = "zzz";
            search.BtnClicked_OnInputSubmit();
            Assert.True(_world.Wait(() => search.packAvailableGrid.GetComponentInChildren<UI_Btn_PackAvailable>() == null));
            int shown = Time.frameCount;
            Assert.True(_world.Wait(() => Time.frameCount > shown + 2));
            search.BtnClicked_ClearSearch();
            Assert.True(_world.Wait(() => (found = search.packAvailableGrid.GetComponentInChildren<UI_Btn_PackAvailable>()) != null && found._packInfo.ownerUsername == "Bob"));
            Assert.Equal(string.Empty, search.inputSearch.Text);
            found.BtnClicked_OpenPackInfo();
            UI_Window_PackInfo info = Opened<UI_Window_PackInfo>("UI_Window_PackInfo");
            UI_PackInfo_PackMember member = null;
            Assert.True(_world.Wait(() => (member = info.packMembersScroll.GetComponentInChildren<UI_PackInfo_PackMember>()) != null));
            Assert.Equal("Bob", member.memberInfo.username);

            // Bob's card reports him, a reason picked; then the pack's Report opens the same window,
            // which names the pack and asks for a reason again: Report without one sends nothing.
            UI_BuddyCard.Open("Bob");
            UI_BuddyCard card = Opened<UI_BuddyCard>("UI_Window_BuddyCard");
            Assert.True(_world.Wait(() => card.userInfo != null && UI_BuddyViewer.instance.spawnedBuddyCardAvatar != null));
            card.BtnClicked_Report();
            UI_Window_Report report = Opened<UI_Window_Report>("UI_Window_Report");
            Assert.True(_world.Wait(() => report.labelReview.text == "Report Bob"));
            report.BtnClicked_SelectReason();
            Object.FindObjectsOfType<UI_Btn_ReportReason>().First(r => r.Rule == ReportPlayerRule.Bully).BtnClicked();
            info.BtnCLicked_ReportPack();
            Assert.True(_world.Wait(() => report.labelReview.text == "Report Bob's pack"));
            Assert.Equal("Pick a reason", report.labelReason.text);
            report.BtnClicked_Report();
            FENSANOR.NGUI.UIPopup pick = Opened<FENSANOR.NGUI.UIPopup>("UI_Popup_OK");
            Assert.Equal("Please pick a reason first.", pick.Message);
            Assert.True(report.IsOpen);
            Assert.False(_world.Server.Received.Exists(r => r[1] == "fr"));
            Screens.ScreenWorld.Click(pick, "btn_ok");

            // Reported for its name: the window names the pack, the report its owner.
            report.BtnClicked_SelectReason();
            Object.FindObjectsOfType<UI_Btn_ReportReason>().First(r => r.Rule == ReportPlayerRule.PackName).BtnClicked();
            report.BtnClicked_Report();
            Assert.True(_world.ServerGot("fr", r => r[2] == "Bob" && r[3] == ((int)ReportPlayerRule.PackName).ToString()));

            // A non-member's Join (once the report's thanks are closed) offers the membership
            // (IAPChartData 45360), its message shown, for a month.
            Screens.ScreenWorld.Click(Opened<FENSANOR.NGUI.UIPopup>("UI_Popup_OK"), "btn_ok");
            info.BtnClicked_Join();
            Opened<UI_Popup_PackUpsell>("UI_Popup_PackUpsell").Btn_Clicked_Join();
            UI_Window_IAP_Details offer = Opened<UI_Window_IAP_Details>("UI_Window_IAP_Details");
            Assert.True(_world.Wait(() => offer.labelName.text == LocalizationChartData.GetString("47767")));
            Assert.Equal(LocalizationChartData.Format("38614", 1), offer.labelIncludesXMonthsOf.text);
            offer.Close();

            // A member joins it.
            UserInfo.Me.User.accountType = AccountType.Member;
            info.BtnClicked_Join();
            Assert.True(_world.Wait(() => PackManager.myPackInfo != null && PackManager.myPackInfo.ownerUsername == "Bob"));
            Assert.True(_world.BobGets("#pj", d => d[3] == "Alice"));
            Assert.Empty(_world.Exceptions);
        }

        [Fact]
        public void AnInviteIsShownAndRefused()
        {
            _world.BobLogsIn();
            _world.Bob("#pc", "1", "Bobcats", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9");
            Assert.True(_world.BobGets("#pc", d => d[2] == "1"));
            int packId = int.Parse(_world.BobGot.Find(d => d[0] == "#pc")[11]);
            _world.Bob("#i", "1", "Alice");
            Assert.True(_world.Wait(() => UserInfo.Me.MyPackInvites.ContainsKey(packId)));
            Assert.Equal("Bob", UserInfo.Me.MyPackInvites[packId].otherUsername);

            _packs.RejectInvite(UserInfo.Me.MyPackInvites[packId]);
            Assert.Empty(UserInfo.Me.MyPackInvites);
            Assert.True(_world.BobGets("#fi", d => d[2] == "packInviteReject" && d[3] == "Alice"));
        }

        [Fact]
        public void PackChatGemTreeAndLeaving()
        {
            PackInfo pack = Create("Wolves");
            _world.BobLogsIn();
            _world.Bob("#pj", pack.packId.ToString());
            Assert.True(_world.Wait(() => pack.GetMemberByName("Bob") != null));

            Player.RunSeconds(1f); // pack chat goes out a second after the last (and the start) at the soonest
            PackXtHandler.SendPackChatMessage("hello pack");
            Assert.True(_world.Wait(() => _packs.feed != null && _packs.feed.Any(f => f is PackFeedChat && f.ToString() == "hello pack")));
            Assert.True(_world.BobGets("#fi", d => d[2] == "packChat" && d[3] == "Alice" && d[6] == "hello pack"));

            // the hideout's gem tree, tapped, gives once an hour; tapped again it has no gems yet
            HideoutGemTree tree = null;
            Assert.True(_world.Wait(() => (tree = Object.FindObjectOfType<HideoutGemTree>()) != null && tree.GetComponent<Touchable>() != null));
            int gems = UserInfo.Me.Gems;
            World.InteractiveTests.TapAt(tree.transform.position);
            Assert.True(_world.Wait(() => UserInfo.Me.Gems > gems));
            Assert.Equal(UserInfo.Me.Gems, _world.Server.GetAccount("Alice").Gems);
            Opened<UI_Popup_CurrencyGift>("UI_Popup_CurrencyGift").Close();
            World.InteractiveTests.TapAt(tree.transform.position);
            FENSANOR.NGUI.UIPopup noGems = Opened<FENSANOR.NGUI.UIPopup>("UI_Popup_OK");
            Assert.Equal("The gem tree has no gems yet. Come back later!", noGems.Message);
            Assert.Single(_world.Server.Received.FindAll(r => r[1] == "#pgt"));

            // the owner leaves: the pack is Bob's
            bool left = false;
            CoreMessageManager.AddListener("Network.#pl", m => left = true);
            PackXtHandler.RequestLeavePack();
            Assert.True(_world.Wait(() => left && !PackManager.inPack && UserInfo.Me.User.packMemberInfo == null));
            Assert.True(_world.BobGets("#fi", d => d[2] == "packRoleChange" && d[3] == "Bob" && d[7] == ((int)PackRole.OWNER).ToString()));
        }

        [Fact]
        public void ALockedPacksJoinRequestIsAcceptedAndThePackRenamed()
        {
            PackInfo pack = Create("Wolves");
            PackXtHandler.RequestLockPack(true);
            Assert.True(_world.Wait(() => pack.locked));
            _world.BobLogsIn();
            _world.Bob("#rj", pack.packId.ToString());
            PackJoinRequestInfo request = null;
            Assert.True(_world.Wait(() => pack.joinRequests.TryGetValue("Bob", out request)));
            Assert.False(request.IsInvite);
            _packs.AcceptJoinRequest(request);
            Assert.True(_world.BobGets("#pj", d => d[2] == "1"));

            PackMembersMessage listed = null;
            CoreMessageManager.AddListener<PackMembersMessage>("Network.#pm", m => listed = m, pack.packId.ToString());
            PackXtHandler.RequestPackMembers(pack.packId);
            Assert.True(_world.Wait(() => listed != null));
            Assert.Equal(new[] { "Alice", "Bob" }, listed.Members.Select(m => m.username).OrderBy(n => n));

            // A name taken is refused ("#pr" with the reason); a new one reaches every member.
            PackRenameFailMessage refused = null;
            CoreMessageManager.AddListener<PackRenameFailMessage>("Network.#pr", m => refused = m);
            PackManager.RenamePack("Wolves");
            Assert.True(_world.Wait(() => refused != null));
            Assert.Equal(((int)PackResponse.ERROR_NAME_TAKEN).ToString(), refused.Failure);
            PackManager.RenamePack("Howlers");
            Assert.True(_world.Wait(() => pack.NameNotForDisplay == "Howlers"));
            Assert.True(_world.BobGets("#fi", d => d[2] == "packRename" && d[7] == "Howlers"));
        }

        [Fact]
        public void TheHideoutsLoyaltyChestGivesOnceADay()
        {
            // The new pack's hideout (hj); the server tells its loyalty chest is ready (#pla).
            Create("Wolves");
            Assert.True(_world.Wait(() => RoomManager.instance.CurrentLevelID == "45959" && !CoreLoadingManager.IsLoading && _packs.packLootAvailable));
            // The hideout spawns the chest and gem tree, which set themselves up to be touched.
            Assert.True(_world.Wait(() => Object.FindObjectsOfType<HideoutItem>().Count(i => i.GetComponent<Touchable>() != null) == 2));
            int gems = UserInfo.Me.Gems;
            _packs.RedeemLootChest();
            Assert.True(_world.Wait(() => UserInfo.Me.Gems > gems));
            Assert.False(_packs.packLootAvailable);
            _packs.RedeemLootChest();
            Assert.True(_world.Wait(() => _world.Server.Received.FindAll(r => r[1] == "#pcl").Count == 2));
            Assert.Equal(UserInfo.Me.Gems, _world.Server.GetAccount("Alice").Gems);
        }

        /// <summary>
        /// The owner edits his pack's crest from the packs window: a random one, checked by the server;
        /// Done saves it ("#pcc") and the window waits for the answer, closing once the certificate opens.
        /// </summary>
        [Fact]
        public void AnEditedCrestIsSavedWhileItsWindowWaitsForTheServer()
        {
            Create("Wolves");
            UI_HUD.instance.BtnClicked_Packs();
            Opened<UI_Window_Packs>("UI_Window_Packs").BtnClicked_EditCrest();
            UI_Window_Pack_CrestCreator crest = Opened<UI_Window_Pack_CrestCreator>("UI_Window_Pack_CrestCreator");
            // The saved crest's options are shown again for two seconds; then Randomize counts.
            Player.Run(180);
            int checks = _world.Server.Received.FindAll(r => r[1] == "#pcv").Count;
            crest.BtnClicked_Randomize();
            Assert.True(_world.Wait(() => _world.Server.Received.FindAll(r => r[1] == "#pcv").Count > checks && crest.buttonFinish.isEnabled, 20000), "checked: " + (_world.Server.Received.FindAll(r => r[1] == "#pcv").Count - checks) + " yes: " + crest.groupYes.activeSelf + " no: " + crest.groupNo.activeSelf);
            crest.BtnClicked_Done();
            Assert.True(crest.IsOpen);
            Assert.False(crest.buttonClose.isEnabled);
            Opened<UI_Window_PackCertificate>("UI_Window_PackCertificate");
            Assert.False(crest.IsOpen);
            Assert.True(_world.Server.Received.Exists(r => r[1] == "#pcc"));
        }
    }
}
