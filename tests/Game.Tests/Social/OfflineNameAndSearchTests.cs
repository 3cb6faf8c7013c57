/*
 * Runs offline against the DenShopWorld fake server, which a new world creates for each test and
 * Dispose tears down. OpenTheNameWindow waits for the local avatar's name bar and opens the name
 * window from it. It returns only after the generator has filled its third selector and produced a
 * name. A name is checked in three places: when it is kept, when the same name is refused without
 * a rename being sent, and again after a relogin. Searches and the player's own buddy card use the
 * fake server's answers for players.
 */
using System.Linq;
using FENSANOR.NGUI;
using Game.Tests.DenShop;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// The fake server's answers for names and players: a name chosen in the name window is kept as
    /// its parts ("a|b|c"), so the window knows it again; a player search ("ag") finds nobody but the
    /// player, whose own card it answers.
    /// </summary>
    public class OfflineNameAndSearchTests : System.IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        static UI_Window_CreateAName OpenTheNameWindow()
        {
            UI_AvatarName avatarName = null;
            // Several name bars can exist, so FirstOrDefault picks the one of type AVATAR. The
            // wait allows up to 600.
            Assert.True(DenShopWorld.Wait(() => (avatarName = Object.FindObjectsOfType<UI_AvatarName>().FirstOrDefault(n => n.type == UI_AvatarName.Type.AVATAR)) != null, 600));
            avatarName.BtnClicked_ChangeAvatarName();
            UI_Window_CreateAName names = ScreenWorld.WaitOpen<UI_Window_CreateAName>("UI_Window_CreateAName");
            Assert.True(DenShopWorld.Wait(() => names.nameGenerator.nameSelector03.localizedID != "-1" && !string.IsNullOrEmpty(names.generatedName), 600));
            return names;
        }

        [Fact]
        public void ANewNameIsKeptAndTheSameNameAgainIsRefusedByTheNameWindow()
        {
            UI_HUD.instance.BtnClicked_CustomizeAvatar();
            UI_Window_CreateAName names = OpenTheNameWindow();
            string chosen = names.generatedName;
            // Confirms the generated name. The wait that follows holds until the avatar's
            // localized name equals it.
            names.BtnClicked_EditName();
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.CurrentAvInfo.LocalizedName == chosen));

            // The window finds the name's three parts again: the same name is refused, nothing sent.
            names = OpenTheNameWindow();
            Assert.Equal(chosen, names.generatedName);
            bool renamed = false;
            // Any Network.arn reply would mean a rename went out. For the same name, none may
            // come.
            CoreMessageManager.AddListener<AvatarRenameMessage>("Network.arn", m => renamed = true);
            names.BtnClicked_EditName();
            UIPopup same = ScreenWorld.WaitOpen<UIPopup>("UI_Popup_OK");
            Assert.Equal(LocalizationChartData.GetString("35563"), same.Message);
            // Runs the player a few frames so that a late rename reply would still be caught.
            Player.Run(5);
            Assert.False(renamed);
            same.Close();
            names.Close();

            // After a relogin the kept name must still be there, so it came back from the fake
            // server and not only from local state.
            DenShopWorld.Relogin();
            Assert.Equal(chosen, UserInfo.Me.CurrentAvInfo.LocalizedName);
        }

        [Fact]
        public void ASearchFindsNobodyElseTheOwnNameIsRefusedAndTheOwnCardIsAnswered()
        {
            // The login windows are closed first so the HUD buttons can be reached.
            DenShopWorld.CloseTheLoginWindows();
            UI_HUD.instance.BtnClicked_OpenBuddyList();
            ScreenWorld.WaitOpen<UI_BuddyList>("UI_Window_BuddyList").BtnClicked_OpenSearchWindow();
            UI_Window_Search_User search = ScreenWorld.WaitOpen<UI_Window_Search_User>("UI_Window_Search_User");
            // The player's own name must get row 2579, and an unknown name must get row 2578.
            search.SearchString = UserInfo.Me.UserName;
            search.BtnClicked_SearchForUser();
            UIPopup own = ScreenWorld.WaitOpen<UIPopup>("UI_Popup_OK");
            Assert.Equal(LocalizationChartData.GetString("2579"), own.Message);
            ScreenWorld.Click(own, "btn_ok");
            Assert.True(DenShopWorld.Wait(() => !own.IsOpen));

            search.SearchString = "nobodyhere";
            search.BtnClicked_SearchForUser();
            UIPopup notFound = ScreenWorld.WaitOpen<UIPopup>("UI_Popup_OK");
            Assert.Equal(LocalizationChartData.GetString("2578"), notFound.Message);
            ScreenWorld.Click(notFound, "btn_ok");
            // The search's loading group must hide again after a search that found nobody.
            Assert.True(DenShopWorld.Wait(() => !search.groupLoadingUserSearch.activeSelf));

            // The player's own card, from his avatar's name bar: the server answers his profile.
            search.Close();
            // Opens the card from the avatar's name bar. The wait passes once any label, inactive
            // ones included, shows the player's localized name.
            Avatar_Local.instance.ActorUI.OpenBuddyCard();
            UI_BuddyCard card = ScreenWorld.WaitOpen<UI_BuddyCard>("UI_Window_BuddyCard");
            Assert.True(DenShopWorld.Wait(() => card.GetComponentsInChildren<UILabel>(true).Any(l => l.text == UserInfo.Me.CurrentAvInfo.LocalizedName), 600));
        }
    }
}
