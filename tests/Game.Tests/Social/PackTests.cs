using Game.Tests.DenShop;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Packs, logged in offline: searching ("#ps"), the name check ("#pcn"), and the hideout's
    /// loyalty chest ("#pla"), through PackManager and PackXtHandler; the answers are pushed as the
    /// server sends them (no stand-in keeps packs).
    /// </summary>
    public class PackTests : System.IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void SearchNameCheckAndHideoutRewards()
        {
            var go = new GameObject("packs");
            var packs = go.AddComponent<PackManager>();
            go.AddComponent<PackEventManager>();
            Player.Run(3);

            // #ps: one pack (id, allegiance, locked, owner, owner name status, language, name,
            // moderated, members, created, 9 crest fields).
            PackInfo[] found = null;
            packs.SearchForPacks(PackAlpha.ANY, "Wolves", false, p => found = p);
            SocialWorld.Push(new[] { "#ps", "-1", "1", "501", "1", "0", "Alpha", "2", "0", "Wolves", "1", "3", "1700000000",
                "1", "2", "3", "4", "5", "6", "7", "8", "9" });
            Assert.Single(found);
            Assert.Equal("Alpha", found[0].ownerUsername);
            Assert.Same(found, PackManager.searchedPackInfo);

            PackNameCheckMessage check = null;
            CoreMessageManager.AddListener<PackNameCheckMessage>("Network.#pcn", m => check = m);
            PackXtHandler.RequestCheckName("Wolves");
            SocialWorld.Push(new[] { "#pcn", "-1", ((int)PackResponse.ERROR_NAME_TAKEN).ToString() });
            Assert.Equal(PackResponse.ERROR_NAME_TAKEN, check.PackResponse);

            SocialWorld.Push(new[] { "#pla", "-1", "1", "1" });
            Assert.True(packs.packLootAvailable);
            packs.LootChestRedeemed();
            Assert.False(packs.packLootAvailable);
        }
    }
}
