using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Packs on the server stand-in, through PackXtHandler, PackManager and PackEventManager: the
    /// name check ("#pcn"), create ("#pc"), search ("#ps"), and Bob joining ("#pj").
    /// </summary>
    public class PackTests : System.IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();
        readonly PackManager _packs;

        public PackTests()
        {
            var go = new GameObject("packs");
            _packs = go.AddComponent<PackManager>();
            go.AddComponent<PackEventManager>();
            Player.Run(3);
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

        [Fact]
        public void HideoutLootChest()
        {
            // #pla: the loyalty chest is ready, pushed by the server (no stand-in keeps loot).
            SocialWorld.Push("#pla", "-1", "1", "1");
            Assert.True(_packs.packLootAvailable);
            _packs.LootChestRedeemed();
            Assert.False(_packs.packLootAvailable);
        }
    }
}
