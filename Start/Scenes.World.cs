using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The world's levels: the new player's tutorial (18713) with its guide, helpers, paths, chest
	/// and exit gate; the e-book level (91190) with its book and cameras; the hub's facts sign, movie
	/// screen, clothing store and book spot; the beach's journey-book item; the world levels' ground
	/// and the hub's interactives (Scenes.World.Interactives.cs).
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The UI's fall-through target: a press on no widget goes to the touch manager (world taps, drags, swipes).</summary>
		static partial void AddMainWorld(GameObject inUIRoot)
		{
			NewChild(inUIRoot.transform.Find("Camera").gameObject, "Fallthrough").AddComponent<UI_FallthroughButton>();
		}

		static partial void AddWorldScenes(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("Tutorial", (root, manager) => CreateTutorial(root));
			// The hub's facts sign (FactsChartData 24501), movie screen (MovieChartData 24502), clothing store and book spot beside the spawn point.
			AddToLevel(ioScenes, "TownCenter", root =>
			{
				GameObject facts = NewChild(root, "FactsButton");
				facts.transform.localPosition = new Vector3(2f, 0f, 2f);
				NewChild(facts, "Panel");
				facts.AddComponent<UI_FactsButton>().factsChartID = "24501";
				GameObject screen = NewChild(root, "MovieScreen");
				screen.transform.localPosition = new Vector3(-2f, 0f, 2f);
				screen.AddComponent<MoviePlayer>().movieDefID = "24502";
				// The clothing store (StoreChartData 18101, the store the customiser's shopping popup names).
				GameObject store = NewChild(root, "Store_Clothing");
				store.transform.position = new Vector3(-4f, 0f, 6f);
				store.AddComponent<StoreManager2D>().storeChartDefID = "18101";
				NewChild<UI_EnterStoreButton>(store, "EnterClothingStore");
				// A book spot: near it the e-book button comes up, which opens the e-book shelf.
				NewChild(root, "BookSpot").AddComponent<EBookSplash>().transform.localPosition = new Vector3(0f, 0f, 4f);
			});
			// The beach's journey-book item: a crab (JourneyBookItemChartData 24605) beside the spawn point,
			// shown for 30 s after a 1 s wait, again and again; the camera window photographs it.
			AddToLevel(ioScenes, "Beach", root =>
			{
				JourneybookItem crab = NewChild<JourneybookItem>(root, "Crab");
				crab.itemID = "24605";
				crab.transform.localPosition = new Vector3(0f, 0.5f, 0f);
				WindowClassMap.AddBlankParts(crab);
				crab.itemAnim.clip = new AnimationClip { name = "Walk" };
				crab.itemAnim.clip.SetLength(30f);
				NewChild<JourneybookItemManager>(root, "JourneybookItems").JourneybookItemGroups = new List<JourneybookItemManager.JourneybookItemGroup> {
					new JourneybookItemManager.JourneybookItemGroup { items = new List<JourneybookItem> { crab }, minDelay = 1f, maxDelay = 1f } };
			});
			ioScenes.Add("EBook_Wolf", (root, manager) => CreateEBook(root, "90191", "24401", "24402"));
			AddWorldInteractives(ioScenes);
			AddWorldAR(ioScenes);
		}

		/// <summary>
		/// The tutorial's manager with its parts (blank art): the guide's spawn point, the bridge and
		/// hub paths (shown when the guide leads), the blockers, the chest, the UI manager and its
		/// guide tracker, the lines the guide says (LocalizationChartData 24301-24307) and the hub
		/// gate, opened at the end.
		/// </summary>
		private static void CreateTutorial(GameObject inRoot)
		{
			TutorialManager tutorial = inRoot.AddComponent<TutorialManager>();
			WindowClassMap.AddBlankParts(tutorial);
			TutorialAudio audio = inRoot.AddComponent<TutorialAudio>();
			WindowClassMap.AddBlankParts(audio);
			// No voice lines (no audio art): without their sources each line the guide says shows for 4 s.
			audio.tutorialAudioSource = null;
			audio.repeatAudioSource = null;
			tutorial.peckSpawnPoint.localPosition = new Vector3(0f, 0f, -3f);
			tutorial.bridgePath.gameObject.SetActive(false);
			tutorial.jamaaPath.gameObject.SetActive(false);
			foreach (PeckFootprints path in new[] { tutorial.bridgePath, tutorial.jamaaPath })
			{
				path.gameObject.AddComponent<TweenColor>();
				path.gameObject.AddComponent<TweenScale>();
			}
			// The gate to the hub where the guide walks at the end.
			tutorial.jamaaGate.SetActive(false);
			tutorial.jamaaGate.transform.localPosition = new Vector3(24f, 0f, 7f);
			tutorial.jamaaGate.AddComponent<BoxCollider>().isTrigger = true;
			tutorial.jamaaGate.AddComponent<LevelGate>().toLevelID = "1446";

			// The chest, beside the guide's meeting spot, opens when touched once it has appeared (a world object, not under the UI camera).
			TutorialChest chest = tutorial.chest;
			chest.transform.localPosition = new Vector3(2f, 0f, -2f);
			chest.gameObject.layer = GetLayer.InteractableCollision();
			chest.gameObject.AddComponent<BoxCollider>();
			Touchable chestTouch = chest.gameObject.AddComponent<Touchable>();
			chestTouch.UsesTouchLayerID = "34330";
			chestTouch.isSelectable = false;
			chestTouch.enabled = false;
			foreach (string clip in new[] { "Open", "OpenIdle" })
			{
				chest.chestAnimation.AddClip(new AnimationClip { name = clip }, clip);
			}

			TutorialUIManager ui = tutorial.uiManager;
			NewChild<UIButton>(ui.customizationGUI, "Close");
			NewChild<UILabel>(ui.customizationGUI, "Text");
			ui.customizationGUI.AddComponent<TweenPosition>();
			NewChild<UITexture>(ui.textBubble, "bg");
			ui.tweenPeckUI = ui.peckHolder.gameObject.AddComponent<TweenPosition>();
			ui.peckTracker = NewChild<PeckTracker>(inRoot, "PeckTracker");
			WindowClassMap.AddBlankParts(ui.peckTracker);

			// One line a phase (the last of a phase repeats while the player waits).
			tutorial.welcomeDialogue.Add(new DialogueItem { textID = "24301" });
			tutorial.preCustomizeDialogue.Add(new DialogueItem { textID = "24302" });
			tutorial.customizeDialogue.AddRange(new[] { new DialogueItem { textID = "24303" }, new DialogueItem { textID = "24303" }, new DialogueItem { textID = "24303" }, new DialogueItem { textID = "24303" } });
			tutorial.respondToCustomizationDialogue.Add(new DialogueItem { textID = "24304" });
			tutorial.respondToEmoteDialogue.Add(new DialogueItem { textID = "24305" });
			tutorial.gemCountDialogue.Add(new DialogueItem { textID = "24306" });
			tutorial.tutorialEndDialogue.Add(new DialogueItem { textID = "24307" });
		}
	
		/// <summary>
		/// An e-book level: its 3D and UI cameras, its sounds, and the book: pages that turn with a
		/// swipe (each with its front and back), the cover's title and table of contents, a quiz page
		/// (one question of LocalizationChartData inQuizText: question|right answer|others), the
		/// match page (nine pairs of cards), the sticker page (three spots to find) and the badge page
		/// (three badges), each paying its gems once complete, and its fact popup; the found bits in
		/// user var 24410.
		/// </summary>
		private static void CreateEBook(GameObject inRoot, string inEBookDefID, string inTitleText, string inQuizText)
		{
			GameObject camera3D = NewChild(inRoot, "EBookCamera3D");
			camera3D.transform.localPosition = new Vector3(0f, 0f, -1000f);
			EBookCamera3D eBookCamera = camera3D.AddComponent<EBookCamera3D>();
			eBookCamera.cachedCamera = camera3D.AddComponent<Camera>();
			eBookCamera.cachedCamera.orthographic = true;
			eBookCamera.cachedCamera.orthographicSize = 600f;
			eBookCamera.cachedCamera.farClipPlane = 2000f;
			GameObject cameraUI = NewChild(inRoot, "EBookCameraUI");
			cameraUI.AddComponent<EBookCameraUI>().cachedCamera = cameraUI.AddComponent<Camera>();
			WindowClassMap.AddBlankParts(inRoot.AddComponent<EBookAudio>());

			// The book: its touch area (centre 512 below it) faces the 3D camera.
			GameObject bookObject = NewChild(inRoot, "Book");
			bookObject.transform.localPosition = new Vector3(0f, 512f, 0f);
			EBookGAF book = bookObject.AddComponent<EBookGAF>();
			book.ebookDefID = inEBookDefID;
			book.userVarDefID = "24410";
			EBookGAF.LocRef[] none = new EBookGAF.LocRef[0];
			book.labelFields = new EBookGAF.LabelFields { mapSpeciesSubTitles = none, mapSpeciesSubDescriptions = none, anatomyPartTitles = none, anatomyPartDescriptions = none,
				loreSubTitles = none, loreSubDescriptions = none, funTraitSubTitles = none, funTraitSubDescriptions = none, funSteps = none };
			string[] pageNames = { "Cover", "Quiz", "Match", "Stickers", "Badges", "Back" };
			book.pages = new Transform[pageNames.Length];
			book.pageInfos = new EBookGAF.PageInfo[pageNames.Length];
			for (int i = 0; i < pageNames.Length; i++)
			{
				GameObject page = NewChild(bookObject, pageNames[i]);
				page.AddComponent<EBookPage>();
				book.pages[i] = page.transform;
				book.pageInfos[i] = new EBookGAF.PageInfo { front = NewChild(page, "Front").transform, back = NewChild(page, "Back").transform };
			}
			book.labelFields.coverTitle = new EBookGAF.LocRef { localizationDefID = inTitleText, labelRef = NewChild<UILabel>(book.pageInfos[0].front.gameObject, "Title") };
			NewChild<EBookTableOfContents>(book.pageInfos[0].back.gameObject, "Contents").goToPage = 1;
			book.ebookFactPrefab = Prefabs.NewPrefab("UI_EBookFact").AddComponent<UI_EBookFact>();
			WindowClassMap.AddBlankParts(book.ebookFactPrefab);

			// The quiz: a question with three answers, the answer marks' template, submit, retry and the prize (closed, open).
			GameObject quizPage = book.pageInfos[1].front.gameObject;
			EBookQuizGame quiz = NewChild<EBookQuizGame>(quizPage, "QuizGame");
			GameObject question = NewChild(quizPage, "Question");
			UILabel[] answers = new UILabel[3];
			for (int i = 0; i < answers.Length; i++)
			{
				answers[i] = NewChild<UILabel>(question, "Answer" + i);
			}
			quiz.quiz = new[] { new EBookQuizGame.Quiz { quizObject = question, localizationID = inQuizText, labelQuestion = NewChild<UILabel>(question, "Text"), labelAnswers = answers } };
			quiz.answerAnimatorsPrefab = Prefabs.NewPrefab("AnswerAnimators");
			foreach (string marks in new[] { "Correct", "InCorrect", "Highlight" })
			{
				GameObject group = NewChild(quiz.answerAnimatorsPrefab, marks);
				for (int i = 0; i < answers.Length; i++)
				{
					NewChild(group, marks + i).SetActive(false);
				}
			}
			quiz.submitButtonGameObject = NewChild(quizPage, "Submit");
			quiz.retryButtonGameObject = NewChild(quizPage, "Retry");
			quiz.labelSubmit = NewChild<UILabel>(quiz.submitButtonGameObject, "Label");
			quiz.labelRetry = NewChild<UILabel>(quiz.retryButtonGameObject, "Label");
			quiz.prizeGameObject = NewChild(quizPage, "Prize");
			NewChild(quiz.prizeGameObject, "Closed");
			NewChild(quiz.prizeGameObject, "Open").SetActive(false);

			// The match game: two grids of nine cards (nine faces, each on two cards), just in front of the
			// page (nearer the camera than the book's swipe area) around the book's middle.
			GameObject matchPage = book.pageInfos[2].front.gameObject;
			EBookMatchGame match = NewChild<EBookMatchGame>(matchPage, "MatchGame");
			match.matchCardBackground = Prefabs.NewPrefab("MatchCardBack");
			match.matchCards = new GameObject[9];
			for (int i = 0; i < match.matchCards.Length; i++)
			{
				match.matchCards[i] = Prefabs.NewPrefab("MatchCard" + i);
			}
			match.matchGrids = new UIGrid[2];
			for (int i = 0; i < match.matchGrids.Length; i++)
			{
				UIGrid grid = NewChild<UIGrid>(matchPage, "MatchGrid" + i);
				grid.transform.localPosition = new Vector3(-450f + 600f * i, -400f, -1f);
				grid.maxPerLine = 3;
				grid.cellWidth = 100f;
				grid.cellHeight = 110f;
				match.matchGrids[i] = grid;
			}
			WindowClassMap.AddBlankParts(match);

			// The sticker game: three spots to find (each shows its sticker once found) and the badge game: three badges to tap;
			// the middle is left to the swipe that turns the page.
			GameObject stickerPage = book.pageInfos[3].front.gameObject;
			EBookStickerGame stickers = NewChild<EBookStickerGame>(stickerPage, "StickerGame");
			WindowClassMap.AddBlankParts(stickers);
			GameObject badgePage = book.pageInfos[4].front.gameObject;
			EBookBadgeGame badges = NewChild<EBookBadgeGame>(badgePage, "BadgeGame");
			WindowClassMap.AddBlankParts(badges);
			badges.badges = new EBookBadgeGame.Badge[3];
			for (int i = 0; i < 3; i++)
			{
				GameObject spot = NewChild(stickerPage, "StickerSpot" + i);
				spot.transform.localPosition = new Vector3(-300f + 300f * i, -400f, -1f);
				spot.transform.localScale = new Vector3(100f, 100f, 1f);
				stickers.stickerButtons.Add(spot);
				GameObject sticker = NewChild(stickerPage, "Sticker" + i);
				sticker.transform.localPosition = new Vector3(-300f + 300f * i, -650f, -1f);
				sticker.transform.localScale = new Vector3(100f, 100f, 1f);
				stickers.stickers.Add(sticker);
				GameObject badge = NewChild(badgePage, "Badge" + i);
				badge.transform.localPosition = new Vector3(-300f + 300f * i, -262f, -1f);
				badges.badges[i] = new EBookBadgeGame.Badge { badgeRef = badge, objectRef = NewChild(badge, "Art") };
			}
		}
	}
}
