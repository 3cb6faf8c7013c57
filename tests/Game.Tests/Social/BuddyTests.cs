using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Buddies between two players on the server stand-in: Alice (the program, through
    /// BuddyXtHandler and BuddyManager) and Bob (a bare client).
    /// </summary>
    public class BuddyTests : System.IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void AddAcceptStatusJoinRemoveBlockAndUnblock()
        {
            var events = new List<string>();
            foreach (string name in new[] { "OnBuddyAdded", "OnBuddyStatusChanged", "OnBuddyRemoved", "OnUserBlocked", "OnUserUnblocked" })
            {
                string n = name;
                CoreMessageManager.AddListener(n, m => events.Add(n));
            }
            _world.BobLogsIn();

            // ba: Bob is asked; his bac makes them buddies on both sides.
            BuddyXtHandler.RequestBuddyAdd("Bob");
            Assert.True(_world.BobGets("bar", d => d[2] == "Alice"));
            _world.Bob("bac", "Alice", "1");
            Assert.True(_world.Wait(() => _world.Buddies.IsBuddy("bob")));
            Assert.True(_world.Buddies.GetBuddyByUserName("Bob").IsOnline);

            // brj: Bob is in the hub; joining him asks for his room.
            _world.Bob("rj", "TownCenter#3", "0");
            Assert.True(_world.BobGets("rj"));
            BuddyXtHandler.RequestBuddyRoomJoin("Bob");
            Assert.True(_world.ServerGot("rj", r => r[2] == "TownCenter#3"));

            // bs: Bob logs out.
            _world.BobLogsOut();
            Assert.True(_world.Wait(() => !_world.Buddies.GetBuddyByUserName("Bob").IsOnline));

            BuddyXtHandler.RequestBuddyRemove("Bob");
            Assert.True(_world.Wait(() => !_world.Buddies.IsBuddy("Bob")));
            BuddyXtHandler.RequestBuddyBlock("Bob");
            Assert.True(_world.Wait(() => _world.Buddies.IsBlocked("Bob")));
            BuddyXtHandler.RequestBuddyUnblock("Bob");
            Assert.True(_world.Wait(() => !_world.Buddies.IsBlocked("Bob")));

            Assert.Equal(new[] { "OnBuddyAdded", "OnBuddyStatusChanged", "OnBuddyRemoved", "OnUserBlocked", "OnUserUnblocked" }, events);
        }

        [Fact]
        public void TheBuddyCardAsksBobToBeABuddy()
        {
            _world.BobLogsIn();
            _world.Bob("rj", RoomManager.instance.CurrentRoomName, "0");
            Assert.True(_world.BobGets("rj"));
            UI_BuddyCard.Open("Bob");
            UI_BuddyCard card = null;
            Assert.True(_world.Wait(() => (card = UI_BuddyCard.instance) != null && card.IsOpen && UI_BuddyViewer.instance.spawnedBuddyCardAvatar != null));
            Assert.Equal("Bob", card.userInfo.UserName);
            // Her own card and then his again are tapped at once: the answer about her comes first,
            // and the card still ends with his avatar.
            bool bobAnswered = false;
            CoreMessageManager.AddListener<AvatarGetMessage>("Network.ag", m => bobAnswered |= m.AvatarInfo != null && m.AvatarInfo.userName == "Bob");
            UI_BuddyCard.Open("Alice");
            UI_BuddyCard.Open("Bob");
            Assert.True(_world.Wait(() => bobAnswered));
            Assert.True(_world.Wait(() => card.userInfo.UserName == "Bob" && UI_BuddyViewer.instance.spawnedBuddyCardAvatar != null && UI_BuddyViewer.instance.spawnedBuddyCardAvatar.info.userName == "Bob"));
            card.BtnClicked_AddOrRemoveBuddy();
            Assert.True(_world.BobGets("bar", d => d[2] == "Alice"));
            _world.Bob("bac", "Alice", "1");
            Assert.True(_world.Wait(() => _world.Buddies.IsBuddy("Bob")));
            UI_Popup_BuddyRequestAccepted accepted = null;
            Assert.True(_world.Wait(() => (accepted = AJPWWindowManager.GetWindow<UI_Popup_BuddyRequestAccepted>("UI_Popup_BuddyRequestAccepted")) != null && accepted.IsOpen));
            Assert.Equal("Bob is now your buddy!", accepted.Message);
            // It plays and closes by itself.
            Assert.True(_world.Wait(() => !accepted.IsOpen));
        }

        /// <summary>Alice opens Bob's card (his profile, "ag") and closes it: the pet it showed (inv id, first colour).</summary>
        string PetOnBobsCard()
        {
            UI_BuddyCard.Open("Bob");
            Assert.True(_world.Wait(() => UI_BuddyCard.instance != null && UI_BuddyCard.instance.IsOpen && UI_BuddyViewer.instance._spawnedPetAvatar != null));
            var pet = (PetInfo)UI_BuddyViewer.instance._spawnedPetAvatar.info;
            string shown = pet.invId + " " + pet.colorBody1DefID;
            UI_BuddyCard.instance.Close();
            Assert.True(_world.Wait(() => AJPWWindowManager.GetWindow<UI_BuddyCard>("UI_Window_BuddyCard") == null));
            return shown;
        }

        [Fact]
        public void BobsCardShowsThePetHeTookAlongLastAsHeLastColouredIt()
        {
            // Bob, away from her room, adopts a bunny and takes it along: his card shows it.
            _world.BobLogsIn();
            _world.Bob("pb", "1", "9201", "11", "12", "3001", "3002", "3004", "2956");
            Assert.True(_world.BobGets("pb", d => d[2] == "1"));
            string first = _world.BobGot.Last(d => d[0] == "pb")[5];
            _world.Bob("ps", first);
            Assert.True(_world.BobGets("ps"));
            Assert.Equal(first + " 3001", PetOnBobsCard());
            // A second bunny taken along instead is shown in its place.
            _world.Bob("pb", "1", "9201", "21", "22", "3002", "3002", "3004", "2956");
            Assert.True(_world.Wait(() => _world.BobGot.Count(d => d[0] == "pb") == 2));
            string second = _world.BobGot.Last(d => d[0] == "pb")[5];
            _world.Bob("ps", second);
            Assert.True(_world.Wait(() => _world.BobGot.Count(d => d[0] == "ps") == 2));
            Assert.Equal(second + " 3002", PetOnBobsCard());
            // In the customiser he colours the first blue and takes it along again: the card shows it so.
            _world.Bob("az", "1", first, "0", "1", first, "0", "0", "3004", "3001", "3001", "2956");
            Assert.True(_world.Wait(() => _world.BobGot.Count(d => d[0] == "ps") == 3));
            Assert.Equal(first + " 3004", PetOnBobsCard());
        }

        /// <summary>Bob asks Alice to be her buddy; her confirm popup's button of that name answers.</summary>
        void BobAsksAndAliceAnswers(string inButton)
        {
            _world.Bob("ba", "Alice");
            UI_ConfirmBuddy confirm = null;
            Assert.True(_world.Wait(() => (confirm = AJPWWindowManager.GetWindow<UI_ConfirmBuddy>("UI_Popup_ConfirmBuddy")) != null && confirm.IsOpen));
            Assert.Equal("Bob wants to be your buddy!", confirm.Message);
            UICamera.Click(System.Array.Find(confirm.GetComponentsInChildren<UnityEngine.Transform>(true), t => t.name == inButton).gameObject);
            Assert.True(_world.Wait(() => !confirm.IsOpen));
        }

        [Fact]
        public void BobsSecondRequestIsAcceptedWithTheConfirmPopupsButtonAndHisCardOpens()
        {
            _world.BobLogsIn();
            BobAsksAndAliceAnswers("btn_deny");
            Assert.True(_world.ServerGot("bac", r => r[2] == "Bob" && r[3] == "0"));
            BobAsksAndAliceAnswers("btn_accept");
            Assert.True(_world.BobGets("bac", d => d[2] == "Alice"));
            Assert.True(_world.Wait(() => _world.Buddies.IsBuddy("Bob")));

            // The buddy list's Online tab lists him while he is online, and not once he has left.
            UI_HUD.instance.BtnClicked_OpenBuddyList();
            UI_BuddyList list = null;
            Assert.True(_world.Wait(() => (list = AJPWWindowManager.GetWindow<UI_BuddyList>("UI_Window_BuddyList")) != null && list.IsOpen));
            list.BtnClicked_OnlineBuddies();
            System.Func<int> onlineRows = () => list.gridOnlineBuddies.GetComponentsInChildren<UI_BuddyRow>().Length;
            Assert.True(_world.Wait(() => list.groupOnlineBuddies.activeInHierarchy && onlineRows() == 1));
            UI_BuddyRow row = list.gridOnlineBuddies.GetComponentInChildren<UI_BuddyRow>();
            Assert.Equal("Bob", row.buddyInfo.UserInfo.UserName);
            Assert.All(list.GetComponentsInChildren<UI_BuddyRow>(), r => Assert.NotNull(r.buddyInfo)); // no blank row: the row template is not shown

            // His row opens his card (whose avatar the server sends, "ag"); the popups' requests are done.
            row.OnClick();
            Assert.True(_world.Wait(() => UI_BuddyCard.instance != null && UI_BuddyCard.instance.IsOpen && UI_BuddyViewer.instance.spawnedBuddyCardAvatar != null));
            Assert.Empty(_world.Exceptions);
            _world.BobLogsOut();
            Assert.True(_world.Wait(() => onlineRows() == 0));
        }
    }
}
