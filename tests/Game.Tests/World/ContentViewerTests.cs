using System;
using System.Collections.Generic;
using System.Linq;
using FENSANOR.NGUI;
using Game.Tests.Screens;
using GameServerStandIn;
using MiniGames;
using MiniGames.JourneysMineSweeper;
using UnityEngine;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>
    /// The content viewers from the start's hub (offline): an e-book launched like a minigame from
    /// a book spot's button and the e-book shelf (its match page's pairs pay its gems), the journey book (its tutorial and region pages, and
    /// an item found by photographing it), a facts button's window paging through its fact, a movie
    /// screen that the HUD gives a button playing its movie (the program's e-book level, hub sign and
    /// screen, window layouts and chart rows).
    /// </summary>
    public class ContentViewerTests : IDisposable
    {
        public ContentViewerTests()
        {
            ScreenWorld.Boot();
        }

        public void Dispose()
        {
            ScreenWorld.Leave();
        }

        /// <summary>The hub's book spot, its e-book button, the shelf's book (90191): the e-book's level (91190) up.</summary>
        internal static void OpenTheEBookFromTheShelf()
        {
            // The hub's book spot, near the avatar's spawn point, shows the floating e-book button; it opens the shelf.
            EBookSplash spot = UnityEngine.Object.FindObjectOfType<EBookSplash>();
            Assert.True(Player.RunUntil(() => spot.Button != null && spot.Button.gameObject.activeSelf, 10));
            spot.Button.BtnClicked_EBook();
            UI_Window_EBook shelf = ScreenWorld.WaitOpen<UI_Window_EBook>("UI_Window_EBook");
            Assert.True(shelf != null && shelf.IsOpen);

            // The shelf's page system shows a button for each listed e-book; the book's button joins its game.
            UI_Btn_EBook book = null;
            Assert.True(Player.RunUntil(() => (book = shelf.GetComponentsInChildren<UI_Btn_EBook>(true).FirstOrDefault(b => b.ebookDef != null)) != null, 300));
            Assert.Equal("90191", book.ebookDef.defID);
            book.BtnClicked_Ebook();
            Assert.True(Player.RunUntil(() => MiniGameBase.baseInstance != null && MiniGameBase.baseInstance.miniGameID == "90190" && !CoreLoadingManager.IsLoading, 600));
            Assert.Equal("91190", RoomManager.instance.CurrentLevelID);
            Assert.Equal(ELevelType.MINIGAME, RoomManager.instance.CurrentLevelDef.levelType);
        }

        [Fact]
        public void AnEBookFromTheShelfIsLaunchedLikeAMiniGameAndLeftBackToTheHub()
        {
            OpenTheEBookFromTheShelf();
            // The level holds the book, its pages and its quiz; the book's close button goes back.
            Assert.True(Player.RunUntil(() => EBookGAF.instance != null && EBookQuizGame.instance != null && EBookCamera3D.instance != null, 60));
            Assert.Equal(6, EBookGAF.instance.pages.Length);
            Assert.Equal("Where do wolves live together?", EBookQuizGame.instance.quiz[0].labelQuestion.text);

            // A swipe to the left turns to the next page, a short one does not; swiped page by page to the last.
            Player.RunSeconds(1f);
            Swipe(-10f);
            Assert.Equal(0, TurnedPages());
            for (int page = 1; page <= EBookGAF.instance.pages.Length; page++)
            {
                Swipe(-300f);
                Assert.True(Player.RunUntil(() => TurnedPages() == page, 300));
            }
            EBookCamera3D.instance.BtnClicked_Close();
            Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading, 600));
        }

        /// <summary>
        /// The e-book's match page: a wrong pair turns back, the nine pairs matched, the gift popup's
        /// gems (50) reach the account.
        /// </summary>
        [Fact]
        public void MatchingTheEBooksPairsPaysItsGems()
        {
            OpenTheEBookFromTheShelf();
            int gems = UserInfo.Me.Gems;
            MatchTheEBooksPairs(true);
            Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems + 50, 120));
        }

        /// <summary>
        /// On the e-book's match page (the third, two swipes on): with inMistakeFirst two cards of
        /// different faces turn back; each face's two cards tapped stay matched; once all nine pairs
        /// are, the gift popup with the page's gems (MiniGameBalanceChartData 25815) is taken (OK).
        /// </summary>
        internal static void MatchTheEBooksPairs(bool inMistakeFirst)
        {
            Player.RunSeconds(1f);
            Swipe(-300f);
            Swipe(-300f);
            EBookMatch[] cards = null;
            Assert.True(Player.RunUntil(() => (cards = UnityEngine.Object.FindObjectsOfType<EBookMatch>()).Length == 18, 120));
            List<IGrouping<int, EBookMatch>> pairs = cards.GroupBy(c => c.idx).ToList();
            Assert.Equal(9, pairs.Count);
            Assert.All(pairs, p => Assert.Equal(2, p.Count()));
            if (inMistakeFirst)
            {
                TapCard(pairs[0].First());
                TapCard(pairs[1].First());
                Assert.True(Player.RunUntil(() => EBookMatchGame.instance.cardsFlipped == 0 && EBookMatchGame.instance.CanFlipMatchCard(), 120));
                Assert.DoesNotContain(cards, c => c.isMatched);
            }
            foreach (IGrouping<int, EBookMatch> pair in pairs)
            {
                TapCard(pair.First());
                TapCard(pair.Last());
                Assert.True(Player.RunUntil(() => pair.All(c => c.isMatched), 120));
            }
            UI_Popup_Gift gift = null;
            Assert.True(DenShop.DenShopWorld.Wait(() => (gift = AJPWWindowManager.GetWindow("UI_Popup_Gift") as UI_Popup_Gift) != null && gift.IsOpen, 600));
            gift.BtnClicked_OK();
        }

        /// <summary>A tap where the e-book's camera sees the card, then its flip's time.</summary>
        static void TapCard(EBookMatch inCard)
        {
            InteractiveTests.Tap(EBookCamera3D.instance.cachedCamera.WorldToScreenPoint(inCard.transform.position));
            Player.RunSeconds(0.6f);
        }

        /// <summary>The e-book's pages that lie turned (at 180 degrees).</summary>
        static int TurnedPages()
        {
            return EBookGAF.instance.pages.Count(p => Mathf.Abs(Mathf.DeltaAngle(p.transform.localEulerAngles.y, 180f)) < 0.01f);
        }

        /// <summary>The mouse pressed at the screen's middle, moved by inDX in three steps and let go.</summary>
        static void Swipe(float inDX)
        {
            Vector3 at = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Input.SetMouse(at, 0, true);
            Player.Run(3);
            for (int i = 1; i <= 3; i++)
            {
                Input.SetMouse(at + new Vector3(inDX * i / 3f, 0f, 0f), 0, true);
                Player.Run(3);
            }
            Input.SetMouse(at + new Vector3(inDX, 0f, 0f), 0, false);
            Player.RunSeconds(2f);
        }

        [Fact]
        public void TheJourneyBookShowsItsTutorialRecordsItsDismissalAndTurnsItsRegionPages()
        {
            GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Journeybook"));
            UI_Window_Journeybook book = ScreenWorld.WaitOpen<UI_Window_Journeybook>("UI_Window_Journeybook");
            Assert.True(book.tutorialWindow.IsOpen);
            book.BtnClicked_TutorialOK();
            Assert.True(UserInfo.Me.GetUserVarBit("20515", 9));
            Assert.True(Player.RunUntil(() => !book.tutorialWindow.IsOpen, 120));

            // One tab a region page; the first page shows, titled from its region.
            UI_JourneybookRegionPage[] pages = book.groupPages.GetComponentsInChildren<UI_JourneybookRegionPage>(true);
            Assert.Equal(2, pages.Length);
            Assert.Equal(2, book.groupTabs.GetComponentsInChildren<UI_Btn_JourneybookPageTab>(true).Length);
            Player.Run(2);
            Assert.Equal("Town", pages[0].pageTitle.text);
            Assert.True(pages[0].contentGroup.activeSelf);

            // Next shows the second page and puts the first away; next again wraps to the first.
            book.BtnClicked_NextPage();
            Player.RunSeconds(0.6f);
            Assert.True(pages[1].contentGroup.activeSelf);
            Assert.False(pages[0].contentGroup.activeSelf);
            book.BtnClicked_NextPage();
            Player.RunSeconds(0.6f);
            Assert.True(pages[0].contentGroup.activeSelf);
            Assert.False(pages[1].contentGroup.activeSelf);
        }

        [Fact]
        public void PhotographingARevealedJourneyBookItemRecordsItAndShowsItsFact()
        {
            // The beach's crab, beside the avatar, shows itself a second after the level comes up.
            GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1448"));
            Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "1448" && !CoreLoadingManager.IsLoading && Avatar_Local.instance != null, 3000));
            JourneybookItem crab = UnityEngine.Object.FindObjectOfType<JourneybookItem>();
            GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_JamCam"));
            UI_Window_JamCam camera = ScreenWorld.WaitOpen<UI_Window_JamCam>("UI_Window_JamCam");

            // The camera window frames it; its shutter records it and shows its fact.
            Assert.True(Player.RunUntil(() => crab.IsRevealed && crab.IsInCameraView, 300));
            camera.BtnClicked_TakePic();
            Assert.True(UserInfo.Me.GetUserVarBit("24607", 1));
            UI_Window_JourneybookFact fact = null;
            Assert.True(Player.RunUntil(() => (fact = AJPWWindowManager.GetWindow("UI_Window_JourneybookFact") as UI_Window_JourneybookFact) != null && fact.IsOpen && fact.title.text == "Red crab", 120));
            Assert.Equal("It walks sideways.", fact.content.text);
        }

        [Fact]
        public void TwoPhotosTakenWithTheCameraAreSavedListedInTheAlbumAndDeletedThere()
        {
            // The shutter's capture runs once the camera has drawn its frame (OnPostRender).
            GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_JamCam"));
            UI_Window_JamCam camera = ScreenWorld.WaitOpen<UI_Window_JamCam>("UI_Window_JamCam");
            Player.Run(2);
            for (int i = 0; i < 2; i++)
            {
                camera.BtnClicked_TakePic();
                Player.Run(10);
                camera.BtnClicked_SavePhoto();
                Player.Run(10);
            }
            Assert.Equal(2, UI_Window_JamCam.picturesSaved.Count(saved => saved));

            camera.BtnClicked_GotoAlbum();
            Assert.NotNull(ScreenWorld.WaitOpen<UI_Window_PhotoAlbum>("UI_Window_PhotoAlbum"));
            Assert.Equal(2, UI_Window_PhotoAlbum.activePhotos);

            // Delete mode, the first photo picked and deleted: the other photo's tile still opens it,
            // the one texture the camera keeps for it.
            UI_Window_PhotoAlbum album = AJPWWindowManager.GetWindow("UI_Window_PhotoAlbum") as UI_Window_PhotoAlbum;
            UI_Btn_PhotoAlbum_Item[] tiles = album.GetComponentsInChildren<UI_Btn_PhotoAlbum_Item>().OrderBy(t => t.index).ToArray();
            album.BtnClicked_DeletePhotos();
            tiles[0].BtnClicked();
            album.BtnClicked_DeletePhotos();
            Assert.True(Player.RunUntil(() => UI_Window_PhotoAlbum.activePhotos == 1, 120));
            tiles[1].BtnClicked();
            UI_Window_PhotoFocus focus = ScreenWorld.WaitOpen<UI_Window_PhotoFocus>("UI_Window_PhotoFocus");
            Assert.NotNull(focus.textureFocus.mainTexture);
            Assert.Same(UI_Window_JamCam.pictureRoll[1], focus.textureFocus.mainTexture);
            focus.Close();

            // Delete mode, select all, delete: the album and the camera's saved slots are empty.
            album.BtnClicked_DeletePhotos();
            album.BtnClicked_SelectAll();
            album.BtnClicked_DeletePhotos();
            Assert.True(Player.RunUntil(() => UI_Window_PhotoAlbum.activePhotos == 0, 120));
            Assert.DoesNotContain(true, UI_Window_JamCam.picturesSaved);
        }

        [Fact]
        public void AFactsButtonOpensItsFactAndTheArrowsPageThroughIt()
        {
            // The hub's facts sign.
            UI_FactsButton button = UnityEngine.Object.FindObjectOfType<UI_FactsButton>();
            Assert.Equal("24501", button.factsChartID);
            button.BtnClicked_OpenFactWindow();
            UI_Window_Facts facts = ScreenWorld.WaitOpen<UI_Window_Facts>("UI_Window_Facts");
            Assert.True(Player.RunUntil(() => facts.labelTitle.text == "Wolves", 120));
            Assert.Equal("Wolves live in packs.", facts.labelFactDescription.text);
            facts.ChangeImage(true);
            Assert.Equal("A pack can roam far.", facts.labelFactDescription.text);
            facts.ChangeImage(true);
            Assert.Equal("Wolves live in packs.", facts.labelFactDescription.text);
        }

        [Fact]
        public void AMovieScreenGetsAButtonThatPlaysItsMovieWhileItRuns()
        {
            int started = 0;
            CoreMessageManager.AddListener("OnMovieStart", m => started++);

            // The hub's movie screen, given its button by the HUD.
            MoviePlayer screen = UnityEngine.Object.FindObjectOfType<MoviePlayer>();
            UI_MoviePlayer button = screen.GetComponentInChildren<UI_MoviePlayer>();
            Assert.NotNull(button);
            button.BtnClicked_MoviePlayer();
            Assert.True(Player.RunUntil(() => started == 1, 10));
            Assert.Equal("Movies/Wolves.mp4", MoviePlayer.LastPlayedURL);

            // A screen whose movie the chart does not hold plays nothing.
            screen.movieDefID = "-1";
            button.BtnClicked_MoviePlayer();
            Player.Run(5);
            Assert.Equal(1, started);
        }
    }

    /// <summary>
    /// A feature tutorial the HUD opens on a level's arrival, through the start's own login menu
    /// to the server stand-in (the HUD checks these tutorials only online).
    /// </summary>
    public class FeatureTutorialTests : IDisposable
    {
        readonly GameServer _server = ScreenWorld.BootOnline("visitor");

        public void Dispose()
        {
            AssetBundle.assetResolver = null;
            if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
            _server.Dispose();
        }

        [Fact]
        public void TheCarnivalsTutorialOpensOnTheFirstVisitAndClosingItIsRecorded()
        {
            GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("37842"));
            UI_Window_Tutorial_Carnival tutorial = null;
            Assert.True(Network.ServerStandIn.RunUntil(() => (tutorial = AJPWWindowManager.GetWindow<UI_Window_Tutorial_Carnival>("UI_Window_Tutorial_Carnival")) != null && tutorial.IsOpen));
            Assert.Equal("Enjoy 3 free tickets at the carnival!", tutorial.labelEnjoyFreeXTickets.text);

            tutorial.Close();
            Account visitor = _server.GetAccount("visitor");
            Assert.True(Network.ServerStandIn.RunUntil(() => visitor.UserVars.ContainsKey("20515") && (visitor.UserVars["20515"] & 1 << 13) != 0));
            Assert.True(UserInfo.Me.GetUserVarBit("20515", 13));
        }
    }

    /// <summary>
    /// The prize wheel that the journey's exit opens (its prize, PrizeChartData 5401, holds two
    /// chests): launched from the hub and played on the screen until a walk reaches the exit.
    /// </summary>
    public class PrizeWheelTests : MiniGames.MiniGameTestBase
    {
        /// <summary>The mouse moved onto the journey's cell x, row y where its camera shows it, and a click there.</summary>
        static void TapCell(JourneysMineSweeperGameManager inGame, int inX, int inY)
        {
            Vector3 at = inGame.gameCamera.WorldToScreenPoint(inGame._gameBoard.transform.TransformPoint(new Vector3(inX, 0f, -inY)));
            at.z = 0f;
            Input.SetMouse(at);
            Player.Run(1);
            Input.SetMouse(at, 0, true);
            Player.Run(2);
            Input.SetMouse(at, 0, false);
        }

        /// <summary>The board's objects of that name at cell x, row y (or anywhere, for a negative x).</summary>
        static bool OnBoard(JourneysMineSweeperGameManager inGame, string inName, int inX = -1, int inY = 0)
        {
            return inGame._gameBoard.GetComponentsInChildren<Transform>().Any(t => t.name == inName
                && (inX < 0 || Vector3.Distance(t.localPosition, new Vector3(inX, 0f, -inY)) < 0.01f));
        }

        [Fact]
        public void TheJourneysExitOpensTheWheelWhoseSpinStopsOnTheChestTheServerDrewAndPaysIt()
        {
            // The player walks the exit's row from the open start area; a phantom on the way ends the
            // walk, and the player closes the game and plays again.
            JourneysMineSweeperGameManager game = null;
            UI_Window_SpinWheel window = null;
            for (int attempt = 0; window == null; attempt++)
            {
                Assert.True(attempt < 15, "no walk reached the exit");
                game = FromStart<JourneysMineSweeperGameManager>("90119");
                Assert.True(Player.RunUntil(() => game.CanTouchTap(), 120));
                int row = -Mathf.RoundToInt(game._objExit.transform.localPosition.z);
                for (int x = 2; x < 4 && game.CanTouchTap(); x++)
                {
                    TapCell(game, x, row);
                    Assert.True(Player.RunUntil(() => (game.CanTouchTap() && OnBoard(game, "JourneyAvatar(Clone)", x, row)) || OnBoard(game, "Phantom"), 600));
                }
                if (game.CanTouchTap())
                {
                    TapCell(game, 4, row);
                    window = ScreenWorld.WaitOpen<UI_Window_SpinWheel>(UIWindowId.SpinWheel);
                }
                if (window == null)
                {
                    Assert.True(OnBoard(game, "Phantom"));
                    game.uiManager.BtnClicked_Closed();
                    Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !LevelManager.IsLoading && !CoreLoadingManager.IsLoading, 600));
                }
            }

            // A sector a chest of the prize; the spin button spins the wheel until it stops.
            InteractivePrizeWheel wheel = window.prizeWheel;
            Transform[] images = wheel.wheel.GetComponentsInChildren<Transform>().Where(t => t.name == "ImagePosition").ToArray();
            Assert.Equal(2, images.Length);
            UICamera.Click(window.spinButton.gameObject);
            Assert.False(window.spinButton.isEnabled);
            Assert.True(Player.RunUntil(() => !wheel.enabled, 600));
            Assert.True(wheel.wheel.freezeRotation);

            // The sector whose prize faces up is the chest the server drew: a second later it is
            // picked and paid beside the treasures walked onto.
            Transform up = images.OrderByDescending(t => t.position.y - wheel.wheel.transform.position.y).First();
            string icon = up.parent.GetComponentsInChildren<Transform>().First(t => t.name.StartsWith("Icon")).name;
            PrizeChestDef chest = PrizeChestChartData.GetDefWithDefID(PrizeChartData.GetDefWithDefID("5401").prizeChestRefArray[int.Parse(icon.Substring(4))]);
            Player.RunSeconds(2f);
            Assert.Equal(int.Parse(game.uiManager.labelGems.text) + chest.gems, GemsEarned());
        }
    }
}
