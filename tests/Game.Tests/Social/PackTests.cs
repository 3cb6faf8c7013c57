using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Packs on the server stand-in, through PackXtHandler, PackManager and PackEventManager: the
    /// name check ("#pcn"), create ("#pc"), search ("#ps"), and Bob joining ("#pj"); invites and their
    /// answers ("#i", "#ia", "#ir"), promoting and kicking ("#prc", "#pk"), pack chat ("#cc"), the
    /// gem tree ("#pgt") and leaving ("#pl"), whose results come back as pack feed entries ("#fi").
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

        [Fact]
        public void CreatedPackIsFoundJoinedAndItsNameTaken()
        {
            Assert.Equal(PackResponse.SUCCESS, CheckName("Wolves"));
            PackInfo created = null;
            PackManager.CreatePack(new PackInfo(0, PackAlpha.COSMO, false, "Alice", UserNameStatus.Moderated, LanguageId.English, "Wolves", false, false, 1, 0,
                "1", "2", "3", "4", "5", "6", "7", "8", "9"), p => created = p);
            Assert.True(_world.Wait(() => created != null));
            Assert.Equal(created.packId, PackManager.myPackInfo.packId);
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

        PackInfo Create(string inName)
        {
            PackInfo created = null;
            PackManager.CreatePack(new PackInfo(0, PackAlpha.COSMO, false, "Alice", UserNameStatus.Moderated, LanguageId.English, inName, false, false, 1, 0,
                "1", "2", "3", "4", "5", "6", "7", "8", "9"), p => created = p);
            Assert.True(_world.Wait(() => created != null));
            return PackManager.myPackInfo;
        }

        [Fact]
        public void AnInvitedBuddyJoinsIsPromotedAndKicked()
        {
            PackInfo pack = Create("Wolves");
            _world.BobLogsIn();
            PackManager.InviteBuddies(new List<BuddyInfo> { new BuddyInfo(UserInfo.Create("Bob", UserNameStatus.Moderated), OnlineStatus.ONLINE) });
            Assert.True(_world.BobGets("#ii", d => d[2] == pack.packId.ToString() && d[4] == "Alice"));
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

            // the gem tree gives once an hour
            int gems = UserInfo.Me.Gems;
            _packs.RedeemGemTree();
            Assert.True(_world.Wait(() => UserInfo.Me.Gems > gems));
            Assert.Equal(UserInfo.Me.Gems, _world.Server.GetAccount("Alice").Gems);
            gems = UserInfo.Me.Gems;
            _packs.RedeemGemTree();
            Assert.True(_world.Wait(() => _world.Server.Received.FindAll(r => r[1] == "#pgt").Count == 2));
            Assert.Equal(gems, _world.Server.GetAccount("Alice").Gems);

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
            Create("Wolves");
            // hj: the pack's hideout; the server tells its loyalty chest is ready (#pla)
            RoomManager.instance.LoadHideoutLevel();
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
    }
}
