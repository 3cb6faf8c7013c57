using System;
using System.Collections.Generic;
using MiniGames.PopN;
using MiniGames.PvpTrivia;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The scenes of the PVP games PopN and PvpTrivia: each game's own objects under its level root,
	/// as the scene files would hold them (blank art; the objects the code reads, casts at or
	/// instantiates, the tweens whose ends move a trivia round on).
	/// </summary>
	public static partial class Scenes
	{
		static partial void AddMiniGameScenesPopNTrivia(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("MG_PopN", (root, manager) => FillPopN(root, (PopNGameManager)manager));
			ioScenes.Add("MG_PvpTrivia", (root, manager) => FillPvpTrivia(root, (PvpTriviaGameManager)manager));
		}

		#region PopN

		/// <summary>
		/// PopN: the camera (the main one) looking at the sky, a 30 s round; the balloon of each
		/// kind (yellow, purple, a mine, a bonus: a ball a press on the screen hits) and its burst
		/// effects as prefabs; the spawn points below the view (two rows of eight for the players'
		/// balloons, four each for the mines and the bonus); the winners' effects off; the texts for
		/// ready, won and lost.
		/// </summary>
		private static void FillPopN(GameObject inRoot, PopNGameManager inGame)
		{
			inGame.gameCamera = GameCamera(inRoot, new Vector3(0f, 0f, -10f), Vector3.zero);
			inGame.gameRoundTime = 30;
			BalloonManager balloons = NewChild<BalloonManager>(inRoot, "Balloons");
			balloons.balloonInfo = new BalloonManager.BalloonInfo { balloonFrequency = 2f, balloonMagnitude = 0.5f, balloonTimingOffset = 1f, scoreValue = 10, scoreValueBad = 10, scoreValueBonus = 30 };
			GameObject burst = Template(inRoot, "BalloonBurst"), burstWrong = Template(inRoot, "BalloonBurstWrong"), burstMine = Template(inRoot, "BalloonBurstMine");
			Func<BalloonType, GameObject[]> prefab = inType =>
			{
				BalloonMover mover = Template<BalloonMover>(inRoot, inType + "Balloon", typeof(SphereCollider));
				mover.balloonType = inType;
				mover.balloonBurstFX = burst;
				mover.balloonBurstWrongFX = burstWrong;
				mover.balloonBurstFXNegative = burstMine;
				return new[] { mover.gameObject };
			};
			balloons.yellowBalloons = prefab(BalloonType.Yellow);
			balloons.purpleBalloons = prefab(BalloonType.Purple);
			balloons.negativeBalloons = prefab(BalloonType.Negative);
			balloons.positiveBalloons = prefab(BalloonType.Positive);
			Func<string, int, float, Transform[]> points = (inName, inCount, inOffset) =>
			{
				Transform[] row = new Transform[inCount];
				for (int i = 0; i < inCount; i++)
				{
					row[i] = NewChild(balloons.gameObject, inName + i).transform;
					row[i].localPosition = new Vector3(-4f + inOffset + 8f * i / (inCount - 1), -5f, 0f);
				}
				return row;
			};
			balloons.spawnPoints = points("Spawn", 8, 0f);
			balloons.spawnPoints2 = points("SpawnB", 8, 0.5f);
			balloons.spawnPointsBad = points("SpawnMine", 4, 0.25f);
			balloons.spawnPointsBonus = points("SpawnBonus", 4, 0.75f);
			inGame.balloons = balloons;
			FillScene(inGame, inRoot);
			inGame.player1.winnerFX.SetActive(false);
			inGame.player2.winnerFX.SetActive(false);
			inGame.uiManager.readyTextDefID = "90601";
			inGame.uiManager.winnerTextDefID = "17646";
			inGame.uiManager.loserTextDefID = "17828";
		}

		#endregion

		#region PvpTrivia

		/// <summary>
		/// PvpTrivia: the camera; an answer effect a question (five); the three answer buttons (each
		/// calls its Answer click); the end popup (its gem count ticking); the UI's tweens whose ends
		/// the round waits on: the questions' frame coming in (group 50: ready for the first
		/// question), the reaction to an answer (55: the answer goes to the server), the answers
		/// sliding out (52: ready for the next one) and the answer clock (70, 15 s: time is up).
		/// </summary>
		private static void FillPvpTrivia(GameObject inRoot, PvpTriviaGameManager inGame)
		{
			inGame.gameCamera = GameCamera(inRoot, new Vector3(0f, 0f, -10f), Vector3.zero);
			inGame._answerFXs = new GameObject[5];
			for (int i = 0; i < inGame._answerFXs.Length; i++)
			{
				inGame._answerFXs[i] = Template(inRoot, "AnswerFX" + i);
			}
			PvpTriviaUIManager ui = NewChild<PvpTriviaUIManager>(inRoot, "UI");
			inGame.uiManager = ui;
			EventDelegate.Callback[] clicks = { inGame.Answer1Click, inGame.Answer2Click, inGame.Answer3Click };
			UIButton[] answers = new UIButton[3];
			for (int i = 0; i < 3; i++)
			{
				answers[i] = NewChild<UIButton>(ui.gameObject, "Answer" + (i + 1));
				answers[i].gameObject.AddComponent<BoxCollider>();
				EventDelegate.Add(answers[i].onClick, clicks[i]);
			}
			ui.answerOneButton = answers[0];
			ui.answerTwoButton = answers[1];
			ui.answerThreeButton = answers[2];
			ui.groupEndGamePopup = NewChild(inRoot, "EndGamePopup");
			PvpTriviaEndGamePopUp end = ui.groupEndGamePopup.AddComponent<PvpTriviaEndGamePopUp>();
			FillScene(end, end.gameObject, 1);
			end.labelNumGems.gameObject.AddComponent<UI_Tick>();
			FillScene(inGame, inRoot);
			TriviaTween(ui, 50, 0.5f, ui.QuestionFrameAnimationComplete);
			TriviaTween(ui, 55, 0.5f, ui.HandleAnswerReactionAnimationComplete);
			TriviaTween(ui, 52, 0.5f, ui.QuestionAnswerSlideOutComplete);
			TriviaTween(ui, 70, 15f, ui.HandleTimerTweenComplete);
		}

		/// <summary>A tween of the trivia UI's group, still until the game plays it, ending in its handler.</summary>
		private static void TriviaTween(PvpTriviaUIManager inUI, int inGroup, float inSeconds, EventDelegate.Callback inDone)
		{
			TweenScale tween = NewChild<TweenScale>(inUI.gameObject, "Tween" + inGroup);
			tween.from = tween.to = Vector3.one;
			tween.duration = inSeconds;
			tween.tweenGroup = inGroup;
			tween.enabled = false;
			EventDelegate.Add(tween.onFinished, inDone);
		}

		#endregion
	}
}
